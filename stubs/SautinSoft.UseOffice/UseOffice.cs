// Stands in for SautinSoft.UseOffice, which drives Microsoft Office: converts with Debian's LibreOffice
// (soffice --headless) in a temporary folder.
using System.Diagnostics;
using System.IO;

namespace SautinSoft.UseOffice
{
    public enum eDirection
    {
        HTML_to_DOC,
        HTML_to_DOCX
    }

    public class UseOffice
    {
        // 0 when the target was written, 1 when the conversion gave nothing.
        public int ConvertFile(string sourceFileName, string destFileName, eDirection direction)
        {
            string extension = direction == eDirection.HTML_to_DOC ? "doc" : "docx";
            string filter = direction == eDirection.HTML_to_DOC ? "doc:\"MS Word 97\"" : "docx:\"MS Word 2007 XML\"";
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                string source = Path.Combine(folder, "message.html");
                File.Copy(sourceFileName, source);
                var startInfo = new ProcessStartInfo("soffice", "--headless --infilter=\"HTML (StarWriter)\" --convert-to " + filter + " --outdir \"" + folder + "\" \"" + source + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (var process = Process.Start(startInfo))
                {
                    process.StandardError.ReadToEndAsync();
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
                string result = Path.ChangeExtension(source, extension);
                if (!File.Exists(result))
                    return 1;
                File.Copy(result, destFileName, true);
                return 0;
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
