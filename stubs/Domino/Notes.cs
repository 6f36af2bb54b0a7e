// Plain stand-in for the Lotus Notes client's COM library (Interop.Domino). Notes is a host program and is
// not rebuilt: a database is one readable XML file at its path, holding each saved document with its items,
// its MIME body, its embedded files and its folders. Nothing is sent anywhere.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Domino
{
    public enum ACLLEVEL
    {
        ACLLEVEL_READER
    }

    public enum EOL_TYPE
    {
        EOL_NONE
    }

    public enum MIME_ENCODING
    {
        ENC_IDENTITY_8BIT
    }

    public enum EMBED_TYPE
    {
        EMBED_ATTACHMENT
    }

    public class NotesSession
    {
        /// <summary>
        /// The password is ignored and nothing is checked, whereas the Notes client's Initialize
        /// signs in with the user ID's password.
        /// </summary>
        public void Initialize(string pPassword = "")
        {
        }

        public NotesDatabase GetDatabase(string server, string dbfile, bool createonfail = true)
        {
            if (!File.Exists(dbfile) && !createonfail)
                throw new FileNotFoundException("Database not found", dbfile);
            return new NotesDatabase(dbfile);
        }

        public NotesStream CreateStream() => new NotesStream();
    }

    public class NotesDatabase
    {
        private readonly string filePath;
        private readonly XDocument document;

        internal NotesDatabase(string filePath)
        {
            this.filePath = filePath;
            if (File.Exists(filePath))
                using (var stream = File.OpenRead(filePath))
                    document = XDocument.Load(stream);
            else
                document = new XDocument(new XElement("NotesDatabase"));
        }

        public NotesDocument CreateDocument() => new NotesDocument(this);

        // A new, empty database at the given path.
        public NotesDatabase CreateFromTemplate(string server, string dbfile, bool inherit, int maxsize = 0)
        {
            // The inherit and maxsize arguments are ignored and nothing of this database's design
            // is copied, whereas Notes builds the new database from this one as its template.
            File.Delete(dbfile);
            var database = new NotesDatabase(dbfile);
            database.Write();
            return database;
        }

        public void GrantAccess(string name, ACLLEVEL level)
        {
            document.Root.Add(new XElement("Access", new XAttribute("Name", name), new XAttribute("Level", level)));
            Write();
        }

        internal void Add(XElement documentElement) => document.Root.Add(documentElement);

        internal void Write()
        {
            using (var stream = File.Create(filePath))
                document.Save(stream);
        }
    }

    public class NotesDocument
    {
        private readonly NotesDatabase database;
        private readonly XElement element = new XElement("Document");

        internal NotesDocument(NotesDatabase database)
        {
            this.database = database;
        }

        public NotesItem ReplaceItemValue(string itemName, object value)
        {
            element.Elements("Item").Where(i => (string)i.Attribute("Name") == itemName).Remove();
            var item = new XElement("Item", new XAttribute("Name", itemName), value);
            element.Add(item);
            return new NotesItem(item);
        }

        public NotesMIMEEntity CreateMIMEEntity(string itemName = "Body")
        {
            var entity = new XElement("MIMEEntity", new XAttribute("Name", itemName));
            element.Add(entity);
            return new NotesMIMEEntity(entity);
        }

        public NotesRichTextItem CreateRichTextItem(string itemName)
        {
            var item = new XElement("RichTextItem", new XAttribute("Name", itemName));
            element.Add(item);
            return new NotesRichTextItem(item);
        }

        /// <summary>
        /// Always true without running anything, whereas Notes runs the form's formulas and
        /// validation on the document.
        /// </summary>
        public bool ComputeWithForm(bool doDataTypes, bool raiseError) => true;

        public bool Save(bool force, bool createResponse, bool markRead = false)
        {
            if (element.Parent == null)
                database.Add(element);
            database.Write();
            return true;
        }

        public void PutInFolder(string folderName, bool createOnFail = true)
        {
            element.Add(new XElement("Folder", folderName));
            if (element.Parent != null)
                database.Write();
        }
    }

    public class NotesItem
    {
        internal NotesItem(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }
    }

    public class NotesRichTextItem : NotesItem
    {
        internal NotesRichTextItem(XElement element) : base(element)
        {
        }

        // Keeps the file's bytes at once: the caller may delete the source right after.
        public NotesEmbeddedObject EmbedObject(EMBED_TYPE type, string oleClass, string source, string name)
        {
            Element.Add(new XElement("EmbeddedObject", new XAttribute("FileName", Path.GetFileName(source)), Convert.ToBase64String(File.ReadAllBytes(source))));
            return new NotesEmbeddedObject();
        }
    }

    public class NotesEmbeddedObject
    {
    }

    public class NotesStream
    {
        private readonly StringBuilder text = new StringBuilder();

        internal string Text => text.ToString();

        public int WriteText(string pText, EOL_TYPE eol)
        {
            text.Append(pText);
            return Encoding.UTF8.GetByteCount(pText);
        }
    }

    public class NotesMIMEEntity
    {
        private readonly XElement element;

        internal NotesMIMEEntity(XElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// The encoding argument is ignored and the text is stored as written, whereas Notes
        /// encodes the content with it.
        /// </summary>
        public void SetContentFromText(NotesStream stream, string contentType, MIME_ENCODING encoding)
        {
            element.SetAttributeValue("ContentType", contentType);
            element.Value = stream.Text;
        }
    }
}
