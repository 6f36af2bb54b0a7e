// Stands in for NReco.PdfGenerator's HtmlToPdfConverter, which wraps wkhtmltopdf: runs Debian's wkhtmltopdf.
// The page goes in on standard input (wkhtmltopdf refuses a file whose name lacks .html) and the PDF comes
// back on standard output.
using System;
using System.Diagnostics;
using System.IO;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath)
        {
            var html = File.ReadAllBytes(htmlFilePath);
            var startInfo = new ProcessStartInfo("wkhtmltopdf", "--quiet --encoding utf-8 - -")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(startInfo))
            using (var pdf = new MemoryStream())
            {
                var output = process.StandardOutput.BaseStream.CopyToAsync(pdf);
                var errors = process.StandardError.ReadToEndAsync();
                process.StandardInput.BaseStream.Write(html, 0, html.Length);
                process.StandardInput.Close();
                output.Wait();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("wkhtmltopdf: " + errors.Result);
                File.WriteAllBytes(outputPdfFilePath, pdf.ToArray());
            }
        }
    }
}
