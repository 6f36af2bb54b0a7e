// Stand-in for Aspose.Email's MboxrdStorageWriter: appends each message to an mbox file in the mboxrd
// form ("From " line, the message with "From " lines quoted by one more ">", a blank line).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Mail;
using MimeKit;

namespace Aspose.Email.Formats.Mbox
{
    public class MboxrdStorageWriter : IDisposable
    {
        private readonly Stream stream;

        public MboxrdStorageWriter(string path, bool leaveOpen)
        {
            stream = File.Create(path);
        }

        public void WriteMessage(MailMessage message)
        {
            string text;
            using (var content = new MemoryStream())
            {
                message.ToMime().WriteTo(new FormatOptions { NewLineFormat = NewLineFormat.Unix }, content);
                text = Encoding.UTF8.GetString(content.ToArray()).TrimEnd('\n');
            }
            string sender = message.From.Address.Length > 0 ? message.From.Address : "MAILER-DAEMON";
            var entry = new StringBuilder("From " + sender + " " + message.Date.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "\n");
            entry.Append(Regex.Replace(text, "^(>*From )", ">$1", RegexOptions.Multiline));
            entry.Append("\n\n");
            var bytes = Encoding.UTF8.GetBytes(entry.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}
