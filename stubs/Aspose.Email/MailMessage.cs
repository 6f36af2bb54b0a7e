// Stand-in for Aspose.Email's MailMessage: MIME is read and written by MimeKit, .msg is written by MsgKit
// and read by MsgReader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MimeKit;
using MsgReader.Outlook;

namespace Aspose.Email.Mail
{
    public sealed class SaveOptions
    {
        public static readonly SaveOptions DefaultEml = new SaveOptions();
        public static readonly SaveOptions DefaultMsgUnicode = new SaveOptions();
        public static readonly SaveOptions DefaultHtml = new SaveOptions();
        public static readonly SaveOptions DefaultMhtml = new SaveOptions();
    }

    public class MailAddress
    {
        public MailAddress(string address, string displayName)
        {
            Address = address ?? string.Empty;
            DisplayName = displayName ?? string.Empty;
        }

        public string Address { get; }
        public string DisplayName { get; }

        public override string ToString() => DisplayName.Length == 0 ? Address : DisplayName + " <" + Address + ">";
    }

    public class MailAddressCollection : List<MailAddress>
    {
        public override string ToString() => string.Join(", ", this);
    }

    public class Attachment
    {
        public Attachment(string name, byte[] data)
        {
            ContentType = new System.Net.Mime.ContentType(MimeTypes.GetMimeType(name ?? string.Empty)) { Name = name };
            Data = data;
        }

        public System.Net.Mime.ContentType ContentType { get; }
        public string Name => ContentType.Name;
        public string ContentId { get; set; }
        public byte[] Data { get; }

        public void Save(string path) => File.WriteAllBytes(path, Data);
    }

    public class MailMessage
    {
        public MailAddress From { get; set; } = new MailAddress(string.Empty, string.Empty);
        public MailAddressCollection To { get; } = new MailAddressCollection();
        public MailAddressCollection CC { get; } = new MailAddressCollection();
        public MailAddressCollection Bcc { get; } = new MailAddressCollection();
        public string Subject { get; set; } = string.Empty;
        public DateTime Date { get; set; }
        public string Body { get; set; } = string.Empty;
        public string HtmlBody { get; set; } = string.Empty;
        public Encoding BodyEncoding { get; set; } = Encoding.UTF8;
        public List<Attachment> Attachments { get; } = new List<Attachment>();
        public List<Attachment> LinkedResources { get; } = new List<Attachment>();

        // A .msg, told by its compound file signature, else MIME.
        public static MailMessage Load(string path)
        {
            var data = File.ReadAllBytes(path);
            if (data.Length > 8 && BitConverter.ToUInt64(data, 0) == 0xE11AB1A1E011CFD0)
                return FromMsg(new MemoryStream(data));
            return FromMime(MimeMessage.Load(new MemoryStream(data)));
        }

        public void Save(string path, SaveOptions options)
        {
            // The format is chosen by comparing against the four shared instances, so any other
            // SaveOptions is written as MIME, whereas Aspose.Email chooses the format by the
            // options' type.
            if (options == SaveOptions.DefaultMsgUnicode)
                File.WriteAllBytes(path, ToMsg());
            else if (options == SaveOptions.DefaultHtml)
                File.WriteAllText(path, Html());
            else
                using (var stream = File.Create(path))
                    ToMime(options == SaveOptions.DefaultMhtml).WriteTo(stream);
        }

        // MIME; for MHTML the HTML and its inline parts as multipart/related.
        internal MimeMessage ToMime(bool mhtml = false)
        {
            var mime = new MimeMessage { Subject = Subject, Date = Date };
            if (From.Address.Length > 0)
                mime.From.Add(new MailboxAddress(From.DisplayName, From.Address));
            mime.To.AddRange(To.Select(a => new MailboxAddress(a.DisplayName, a.Address)));
            mime.Cc.AddRange(CC.Select(a => new MailboxAddress(a.DisplayName, a.Address)));
            mime.Bcc.AddRange(Bcc.Select(a => new MailboxAddress(a.DisplayName, a.Address)));
            var builder = new BodyBuilder();
            if (mhtml)
                builder.HtmlBody = Html();
            else
            {
                builder.TextBody = Body;
                builder.HtmlBody = HtmlBody.Length > 0 ? HtmlBody : null;
                foreach (var attachment in Attachments)
                {
                    // MimeKit asks a file name; a nameless attachment stays nameless
                    var part = (MimePart)builder.Attachments.Add(attachment.Name ?? "attachment", attachment.Data);
                    part.FileName = attachment.Name;
                }
            }
            foreach (var resource in LinkedResources)
                builder.LinkedResources.Add(resource.Name, resource.Data).ContentId = resource.ContentId;
            mime.Body = builder.ToMessageBody();
            if (mhtml && !(mime.Body is MultipartRelated))
                mime.Body = new MultipartRelated { mime.Body };
            return mime;
        }

        private string Html() => HtmlBody.Length > 0 ? HtmlBody : "<pre>" + WebUtility.HtmlEncode(Body) + "</pre>";

        private static MailMessage FromMime(MimeMessage mime)
        {
            var message = new MailMessage { Subject = mime.Subject ?? string.Empty, Date = mime.Date.LocalDateTime, Body = mime.TextBody ?? string.Empty, HtmlBody = mime.HtmlBody ?? string.Empty };
            var from = mime.From.Mailboxes.FirstOrDefault();
            if (from != null)
                message.From = new MailAddress(from.Address, from.Name);
            message.To.AddRange(mime.To.Mailboxes.Select(a => new MailAddress(a.Address, a.Name)));
            message.CC.AddRange(mime.Cc.Mailboxes.Select(a => new MailAddress(a.Address, a.Name)));
            message.Bcc.AddRange(mime.Bcc.Mailboxes.Select(a => new MailAddress(a.Address, a.Name)));
            foreach (var part in mime.BodyParts.OfType<MimePart>().Where(p => p.IsAttachment || p.ContentId != null))
            {
                using (var content = new MemoryStream())
                {
                    part.Content.DecodeTo(content);
                    var attachment = new Attachment(part.FileName ?? part.ContentId, content.ToArray()) { ContentId = part.ContentId };
                    (part.IsAttachment ? message.Attachments : message.LinkedResources).Add(attachment);
                }
            }
            return message;
        }

        private static MailMessage FromMsg(Stream stream)
        {
            using (var msg = new Storage.Message(stream, FileAccess.Read, false))
            {
                var message = new MailMessage { Subject = msg.Subject ?? string.Empty, Date = msg.SentOn?.LocalDateTime ?? DateTime.MinValue, Body = msg.BodyText ?? string.Empty, HtmlBody = msg.BodyHtml ?? string.Empty };
                if (msg.Sender != null)
                    message.From = new MailAddress(msg.Sender.Email, msg.Sender.DisplayName);
                foreach (var recipient in msg.Recipients)
                {
                    var addresses = recipient.Type == RecipientType.Cc ? message.CC : recipient.Type == RecipientType.Bcc ? message.Bcc : message.To;
                    addresses.Add(new MailAddress(recipient.Email, recipient.DisplayName));
                }
                foreach (var part in msg.Attachments.OfType<Storage.Attachment>())
                {
                    var attachment = new Attachment(part.FileName, part.Data) { ContentId = part.ContentId };
                    (part.IsInline ? message.LinkedResources : message.Attachments).Add(attachment);
                }
                return message;
            }
        }

        private byte[] ToMsg()
        {
            using (var email = new MsgKit.Email(new MsgKit.Sender(From.Address, From.DisplayName), Subject))
            using (var stream = new MemoryStream())
            {
                foreach (var address in To)
                    email.Recipients.AddTo(address.Address, address.DisplayName);
                foreach (var address in CC)
                    email.Recipients.AddCc(address.Address, address.DisplayName);
                foreach (var address in Bcc)
                    email.Recipients.AddBcc(address.Address, address.DisplayName);
                email.SentOn = Date;
                email.BodyText = Body;
                if (HtmlBody.Length > 0)
                    email.BodyHtml = HtmlBody;
                foreach (var attachment in Attachments)
                    email.Attachments.Add(new MemoryStream(attachment.Data), attachment.Name);
                foreach (var resource in LinkedResources)
                    email.Attachments.Add(new MemoryStream(resource.Data), resource.Name, -1, true, resource.ContentId);
                email.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
