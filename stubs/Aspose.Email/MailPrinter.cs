// Plain stand-in for Aspose.Email's MailPrinter. The real one renders a message to XPS; a renderer is not
// rebuilt here, so Print writes the message's HTML body to the path.
using System.IO;
using Aspose.Email.Mail;

namespace Aspose.Email.Printing
{
    public enum MessageFormattingFlags
    {
        None
    }

    public enum PrintFormat
    {
        Xps
    }

    public class MailPrinter
    {
        public MessageFormattingFlags FormattingFlags { get; set; }

        public void Print(MailMessage message, string path, PrintFormat format)
        {
            File.WriteAllText(path, message.HtmlBody);
        }
    }
}
