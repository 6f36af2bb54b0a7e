// Stand-in for Aspose.Email's MAPI message classes: a message as the PST stand-in keeps it, and its
// conversion to and from a MailMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Aspose.Email.Mail;

namespace Aspose.Email.Outlook
{
    public interface IMapiMessageItem
    {
    }

    public class MapiMessage : IMapiMessageItem
    {
        public string MessageClass { get; set; } = "IPM.Note";
        public string Subject { get; set; } = string.Empty;
        public string SenderName { get; set; } = string.Empty;
        public string SenderEmailAddress { get; set; } = string.Empty;
        public DateTime DeliveryTime { get; set; }
        public string Body { get; set; } = string.Empty;
        public string BodyHtml { get; set; } = string.Empty;
        public List<MapiRecipient> Recipients { get; } = new List<MapiRecipient>();
        public List<MapiAttachment> Attachments { get; } = new List<MapiAttachment>();
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public string DisplayTo => DisplayRecipients("To");
        public string DisplayCc => DisplayRecipients("Cc");
        public string DisplayBcc => DisplayRecipients("Bcc");

        private string DisplayRecipients(string type) =>
            string.Join("; ", Recipients.Where(r => r.Type == type).Select(r => r.DisplayName));

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            var mapi = new MapiMessage
            {
                Subject = message.Subject,
                SenderName = message.From.DisplayName,
                SenderEmailAddress = message.From.Address,
                DeliveryTime = message.Date,
                Body = message.Body,
                BodyHtml = message.HtmlBody
            };
            AddRecipients(mapi, "To", message.To);
            AddRecipients(mapi, "Cc", message.CC);
            AddRecipients(mapi, "Bcc", message.Bcc);
            // Linked resources are dropped in this stub, while Aspose.Email keeps inline images as
            // attachments of the MAPI message.
            foreach (var attachment in message.Attachments)
                mapi.Attachments.Add(new MapiAttachment(attachment.Name, attachment.Data));
            return mapi;
        }

        private static void AddRecipients(MapiMessage mapi, string type, MailAddressCollection addresses)
        {
            foreach (var address in addresses)
                mapi.Recipients.Add(new MapiRecipient { Type = type, DisplayName = address.DisplayName, EmailAddress = address.Address });
        }

        // A contact for IPM.Contact, an appointment for IPM.Appointment, else nothing.
        public IMapiMessageItem ToMapiMessageItem()
        {
            if (MessageClass.StartsWith("IPM.Contact"))
                return new MapiContact(Properties);
            if (MessageClass.StartsWith("IPM.Appointment"))
                return new MapiCalendar(this);
            return null;
        }

        internal static MapiMessage FromXml(XElement element)
        {
            var mapi = new MapiMessage
            {
                MessageClass = (string)element.Attribute("MessageClass") ?? "IPM.Note",
                Subject = (string)element.Attribute("Subject") ?? string.Empty,
                SenderName = (string)element.Attribute("SenderName") ?? string.Empty,
                SenderEmailAddress = (string)element.Attribute("SenderEmailAddress") ?? string.Empty,
                DeliveryTime = (DateTime?)element.Attribute("DeliveryTime") ?? DateTime.MinValue,
                Body = (string)element.Element("Body") ?? string.Empty,
                BodyHtml = (string)element.Element("BodyHtml") ?? string.Empty
            };
            foreach (var recipient in element.Elements("Recipient"))
                mapi.Recipients.Add(new MapiRecipient { Type = (string)recipient.Attribute("Type"), DisplayName = (string)recipient.Attribute("DisplayName"), EmailAddress = (string)recipient.Attribute("EmailAddress") });
            foreach (var attachment in element.Elements("Attachment"))
                mapi.Attachments.Add(new MapiAttachment((string)attachment.Attribute("LongFileName"), Convert.FromBase64String(attachment.Value)));
            foreach (var property in element.Elements("Property"))
                mapi.Properties[(string)property.Attribute("Name")] = property.Value;
            return mapi;
        }

        internal XElement ToXml() =>
            new XElement("Message",
                new XAttribute("MessageClass", MessageClass),
                new XAttribute("Subject", Subject),
                new XAttribute("SenderName", SenderName),
                new XAttribute("SenderEmailAddress", SenderEmailAddress),
                new XAttribute("DeliveryTime", DeliveryTime),
                Recipients.Select(r => new XElement("Recipient", new XAttribute("Type", r.Type), new XAttribute("DisplayName", r.DisplayName), new XAttribute("EmailAddress", r.EmailAddress))),
                new XElement("Body", Body),
                new XElement("BodyHtml", BodyHtml),
                Attachments.Select(a => new XElement("Attachment", a.LongFileName == null ? null : new XAttribute("LongFileName", a.LongFileName), Convert.ToBase64String(a.BinaryData))),
                Properties.Select(p => new XElement("Property", new XAttribute("Name", p.Key), p.Value)));
    }

    public class MapiRecipient
    {
        public string Type { get; set; }
        public string DisplayName { get; set; }
        public string EmailAddress { get; set; }
    }

    public class MapiAttachment
    {
        public MapiAttachment(string name, byte[] data)
        {
            LongFileName = name;
            DisplayName = name;
            FileName = name;
            BinaryData = data;
        }

        public string LongFileName { get; }
        public string DisplayName { get; }
        public string FileName { get; }
        public byte[] BinaryData { get; }

        public void Save(string path) => System.IO.File.WriteAllBytes(path, BinaryData);
    }

    public class MailMessageInterpretorFactory
    {
        public static MailMessageInterpretorFactory Instance { get; } = new MailMessageInterpretorFactory();

        /// <summary>
        /// This stub ignores messageClass, while Aspose.Email returns an interpreter chosen by the
        /// message class.
        /// </summary>
        public MailMessageInterpretor GetIntepretor(string messageClass) => new MailMessageInterpretor();
    }

    public class MailMessageInterpretor
    {
        public MailMessage Interpret(MapiMessage mapi)
        {
            var message = new MailMessage
            {
                From = new MailAddress(mapi.SenderEmailAddress, mapi.SenderName),
                Subject = mapi.Subject,
                Date = mapi.DeliveryTime,
                Body = mapi.Body,
                HtmlBody = mapi.BodyHtml
            };
            foreach (var recipient in mapi.Recipients)
            {
                var addresses = recipient.Type == "Cc" ? message.CC : recipient.Type == "Bcc" ? message.Bcc : message.To;
                addresses.Add(new MailAddress(recipient.EmailAddress, recipient.DisplayName));
            }
            foreach (var attachment in mapi.Attachments)
                message.Attachments.Add(new Attachment(attachment.LongFileName, attachment.BinaryData));
            return message;
        }
    }
}
