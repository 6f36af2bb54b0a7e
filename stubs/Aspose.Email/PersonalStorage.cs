// Stand-in for Aspose.Email's PST classes. No served package reads or writes Outlook's PST format, so this
// plain stand-in keeps a PST as one XML file (<PersonalStorage><Folder …><Message …/></Folder></PersonalStorage>,
// laid out in README.md) and writes it at once whenever a folder or a message is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Aspose.Email.Outlook.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public class PersonalStorage : IDisposable
    {
        private readonly string path;
        private readonly XDocument document;

        private PersonalStorage(string path, XDocument document)
        {
            this.path = path;
            this.document = document;
            RootFolder = new FolderInfo(this, document.Root.Element("Folder"));
        }

        public FolderInfo RootFolder { get; }

        public static PersonalStorage FromFile(string path)
        {
            using (var stream = File.OpenRead(path))
                return new PersonalStorage(path, XDocument.Load(stream));
        }

        /// <summary>
        /// The version argument is ignored and the file is always XML, whereas Aspose.Email writes
        /// a real PST in the chosen format.
        /// </summary>
        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            var root = new XElement("Folder", new XAttribute("DisplayName", ""), new XAttribute("ContainerClass", ""));
            var pst = new PersonalStorage(path, new XDocument(new XElement("PersonalStorage", root)));
            pst.Save();
            return pst;
        }

        public MapiMessage ExtractMessage(MessageInfo messageInfo) => MapiMessage.FromXml(messageInfo.Element);

        public List<MapiAttachment> ExtractAttachments(MessageInfo messageInfo) => ExtractMessage(messageInfo).Attachments;

        internal void Save()
        {
            using (var stream = File.Create(path))
                document.Save(stream);
        }

        /// <summary>
        /// Empty in this stub, since each change is already on disk; Aspose.Email's PersonalStorage
        /// releases its open file here.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class FolderInfo
    {
        private readonly PersonalStorage pst;
        private readonly XElement element;

        internal FolderInfo(PersonalStorage pst, XElement element)
        {
            this.pst = pst;
            this.element = element;
        }

        public string DisplayName => (string)element.Attribute("DisplayName") ?? string.Empty;

        public string ContainerClass => (string)element.Attribute("ContainerClass") ?? string.Empty;

        public int ContentCount => element.Elements("Message").Count();

        public bool HasSubFolders => element.Elements("Folder").Any();

        public List<FolderInfo> GetSubFolders() => element.Elements("Folder").Select(e => new FolderInfo(pst, e)).ToList();

        public FolderInfo GetSubFolder(string name) => GetSubFolders().FirstOrDefault(f => f.DisplayName == name);

        public FolderInfo AddSubFolder(string name) => AddSubFolder(name, "IPF.Note");

        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            var folder = new XElement("Folder", new XAttribute("DisplayName", name), new XAttribute("ContainerClass", containerClass));
            element.Add(folder);
            pst.Save();
            return new FolderInfo(pst, folder);
        }

        public List<MessageInfo> GetContents(int startIndex, int count) =>
            element.Elements("Message").Skip(startIndex).Take(count).Select(e => new MessageInfo(e)).ToList();

        public void AddMessage(MapiMessage message)
        {
            element.Add(message.ToXml());
            pst.Save();
        }
    }

    public class MessageInfo
    {
        internal MessageInfo(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }
    }
}
