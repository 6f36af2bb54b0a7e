using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Aspose.Email.Outlook.Pst;
using iTextSharp.text.pdf;
using MimeKit;
using MsgReader.Outlook;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorreRen.Tests
{
    // Each test opens the sample in the window, picks an output, converts and reads what was written.
    public class ConversionTests : IDisposable
    {
        /// <summary>
        /// Resolved against the test assembly's base directory, so data/sample.pst has to be copied
        /// beside the built tests.
        /// </summary>
        private static readonly string SamplePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.pst");
        /// <summary>
        /// Four characters repeated 25 times give 100 characters, 300 bytes in UTF-8; the tests
        /// expect this message, the fifth in Inbox, to be saved under the number 5.
        /// </summary>
        private static readonly string LongSubject = string.Concat(Enumerable.Repeat("会议纪要", 25));
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, named with
        /// a fresh GUID.
        /// </summary>
        private readonly string output = Path.Combine(Path.GetTempPath(), "norreren-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(output))
                Directory.Delete(output, true);
        }

        /// <summary>
        /// The form is disposed before the folder is listed. The folder is never emptied first, so
        /// a second call in the same test returns the files of both runs, and Directory.GetFiles
        /// throws if no run created the folder.
        /// </summary>
        private string[] Convert(int outputIndex, Action<frmMainControl> setUp = null)
        {
            using (var form = new frmMainControl())
            {
                form.Show();
                form.OpenPst(SamplePath);
                form.cmbOutputType.SelectedIndex = outputIndex;
                form.txtOutputFolder.Text = output;
                setUp?.Invoke(form);
                form.btnConvert.PerformClick();
            }
            return Directory.GetFiles(output, "*", SearchOption.AllDirectories);
        }

        /// <summary>
        /// A node stays checked only if its text starts with "Inbox" and entry 3268, as Label
        /// starts a label, so the file node, the root and every other folder, Projects under Inbox
        /// included, end unchecked.
        /// </summary>
        private static void CheckOnlyInbox(frmMainControl form)
        {
            foreach (var node in Nodes(form.tvFolders.Nodes))
                node.Checked = node.Text.StartsWith("Inbox" + StringTable.Get(3268));
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        // the file written for a message: the folder, StringTable 5405, the name, the extension's id
        private static string Written(string[] files, string folder, string name, params int[] extensions) =>
            files.Single(f => Path.GetFileName(f) == folder + StringTable.Get(5405) + name + string.Concat(extensions.Select(StringTable.Get)));

        /// <summary>
        /// For example, Label("Inbox", 5) is "Inbox", entry 3268, "5" and entry 3271 joined with
        /// nothing between.
        /// </summary>
        private static string Label(string folder, int count) => folder + StringTable.Get(3268) + count + StringTable.Get(3271);

        [Fact]
        public void OpeningShowsTheFoldersCheckedWithTheirCounts()
        {
            using (var form = new frmMainControl())
            {
                form.OpenPst(SamplePath);
                var top = form.tvFolders.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("sample.pst", top.Text);
                var root = top.Nodes.Cast<TreeNode>().Single();
                Assert.Equal(Label(StringTable.Get(697), 0), root.Text);
                // The four folders are compared in order, and Inbox's count of 5 leaves out the
                // message in Projects below it.
                Assert.Equal(new[] { Label("Inbox", 5), Label("Newsletters", 26), Label("Contacts", 1), Label("Calendar", 1) }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(Label("Projects", 1), root.Nodes[0].Nodes[0].Text);
                Assert.All(Nodes(form.tvFolders.Nodes), n => Assert.True(n.Checked));
            }
        }

        [Fact]
        public void TheTrialWritesTwentyFiveMessagesOfAFolder()
        {
            // Newsletters is labelled with 26 messages, yet only 25 of its files may be written,
            // while all 5 in Inbox are.
            var files = Convert(2);
            Assert.Equal(25, files.Count(f => Path.GetFileName(f).StartsWith("Newsletters" + StringTable.Get(5405))));
            Assert.Equal(5, files.Count(f => Path.GetFileName(f).StartsWith("Inbox" + StringTable.Get(5405))));
        }

        [Fact]
        public void SubjectsThatCantBeFileNamesStillGetFiles()
        {
            var files = Convert(2);
            // Left out of the name are the colons, slash, quotes, angle brackets and question
            // mark, giving "Re plan AB go now"; "???" keeps nothing and the long subject is too
            // long, so both fall back to their place in Inbox, 4 and 5.
            Assert.Equal("Re: plan A/B: \"go\" <now>?", MimeMessage.Load(Written(files, "Inbox", "Re plan AB go now", 7925)).Subject);
            Assert.Equal("???", MimeMessage.Load(Written(files, "Inbox", "4", 7925)).Subject);
            Assert.Equal(LongSubject, MimeMessage.Load(Written(files, "Inbox", "5", 7925)).Subject);
        }

        [Fact]
        public void ANameTooLongForTheDiskFallsBackToTheMessageNumber()
        {
            // This first run writes into the same folder, so files holds its 8000 file as well as
            // the 8018 file of the second run.
            Convert(7, CheckOnlyInbox);
            var files = Convert(10, CheckOnlyInbox);
            Assert.Contains(LongSubject, File.ReadAllText(Written(files, "Inbox", "5", 8000)));
            using (var docx = ZipFile.OpenRead(Written(files, "Inbox", "5", 8018)))
                Assert.NotNull(docx.GetEntry("word/document.xml"));
        }

        [Fact]
        public void Pst()
        {
            // Output index 0 with the folder structure kept gives one PST, sample_1.pst, where
            // Inbox sits inside the folder named by entry 697, with Projects inside Inbox.
            var files = Convert(0, form => form.chkSaveFolderStructure.Checked = true);
            Assert.Equal(new[] { "sample_1.pst" }, files.Select(Path.GetFileName));
            var written = PersonalStorage.FromFile(files[0]);
            var inbox = written.RootFolder.GetSubFolder(StringTable.Get(697)).GetSubFolder("Inbox");
            Assert.Equal(5, inbox.ContentCount);
            Assert.Equal(1, inbox.GetSubFolder("Projects").ContentCount);
            var message = written.ExtractMessage(inbox.GetContents(0, 1)[0]);
            Assert.Equal("Quarterly report", message.Subject);
            Assert.Equal("figures.txt", message.Attachments.Single().LongFileName);
        }

        [Fact]
        public void PstIsSplitAtTheSizeSet()
        {
            var files = Convert(0, form =>
            {
                form.chkReindexPst.Checked = true;
                // With a size of zero the test expects at least a second file, sample_2.pst.
                form.numPstSize.Value = 0;
            });
            Assert.Contains(Path.Combine(output, "sample_2.pst"), files);
            Assert.Equal(33, files.Sum(f => XDocument.Load(f).Descendants("Message").Count()));
        }

        [Fact]
        public void Msg()
        {
            var files = Convert(1);
            using (var message = new Storage.Message(Written(files, "Inbox", "Quarterly report", 7499)))
            {
                Assert.Equal("Quarterly report", message.Subject);
                Assert.Equal("figures.txt", message.Attachments.Cast<Storage.Attachment>().Single().FileName);
            }
        }

        [Fact]
        public void Eml()
        {
            var message = MimeMessage.Load(Written(Convert(2), "Inbox", "Quarterly report", 7925));
            Assert.Equal("Quarterly report", message.Subject);
            Assert.Equal("carol@example.com", message.Cc.Mailboxes.Single().Address);
            Assert.Equal("figures.txt", message.Attachments.Single().ContentDisposition.FileName);
        }

        [Fact]
        public void Html()
        {
            // The page must show entry 7831 before the subject, and the HTML body must stay markup
            // rather than text.
            var html = File.ReadAllText(Written(Convert(3), "Inbox", "Lunch on Friday", 7526));
            Assert.Contains(StringTable.Get(7831) + "Lunch on Friday", html);
            Assert.Contains("<p>Shall we meet at <b>noon</b>?</p>", html);
        }

        [Fact]
        public void Emlx()
        {
            var files = Convert(4);
            Assert.Equal("Lunch on Friday", MimeMessage.Load(Written(files, "Inbox", "Lunch on Friday", 7925, 7934)).Subject);
        }

        [Fact]
        public void Mbox()
        {
            var files = Convert(5);
            var subjects = new List<string>();
            // Index 5 writes one mbox per folder, named after the folder itself, so "Inbox"
            // appears twice in the name.
            using (var stream = File.OpenRead(Written(files, "Inbox", "Inbox", 7488)))
            {
                var parser = new MimeParser(stream, MimeFormat.Mbox);
                while (!parser.IsEndOfStream)
                    subjects.Add(parser.ParseMessage().Subject);
            }
            // MimeParser in Mbox mode splits the file at its From lines; the five Inbox subjects
            // must come out in order.
            Assert.Equal(new[] { "Quarterly report", "Lunch on Friday", "Re: plan A/B: \"go\" <now>?", "???", LongSubject }, subjects);
        }

        [Fact]
        public void PdfWithAttachmentsEmbedded()
        {
            // Only Inbox is checked, so nothing from Newsletters may be written.
            var files = Convert(6, CheckOnlyInbox);
            Assert.DoesNotContain(files, f => f.Contains("Newsletters"));
            string pdf = Written(files, "Inbox", "Quarterly report", 7937);
            var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            string text = pdftotext.StandardOutput.ReadToEnd();
            Assert.Contains("Quarterly report", text);
            Assert.Contains("The quarterly figures are attached.", text);
            var reader = new PdfReader(pdf);
            // The Names array under EmbeddedFiles alternates names and file specifications, so
            // index 1 holds the first file specification, whose EF/F stream carries the
            // attachment's bytes.
            var embedded = reader.Catalog.GetAsDict(PdfName.Names).GetAsDict(PdfName.Embeddedfiles).GetAsArray(PdfName.Names);
            var fileSpecification = (PdfDictionary)PdfReader.GetPdfObject(embedded[1]);
            var stream = (PrStream)PdfReader.GetPdfObject(fileSpecification.GetAsDict(PdfName.EF).Get(PdfName.F));
            Assert.Equal("Q1 revenue: 120\n", Encoding.UTF8.GetString(PdfReader.GetStreamBytes(stream)));
        }

        [Fact]
        public void Printed()
        {
            var files = Convert(7);
            var printed = File.ReadAllText(Written(files, "Inbox", "Quarterly report", 8000));
            Assert.Contains(StringTable.Get(7831) + "Quarterly report", printed);
            Assert.Contains("The quarterly figures are attached.", printed);
            // an attachment with no name: its message is printed, and nothing is saved under the attachment folder's own path
            Assert.Contains("Kickoff is on Monday.", File.ReadAllText(Written(files, "Projects", "Project kickoff", 8000)));
            Assert.DoesNotContain(files, f => f.EndsWith(StringTable.Get(7966) + StringTable.Get(5405)));
        }

        [Fact]
        public void Mhtml()
        {
            var message = MimeMessage.Load(Written(Convert(8), "Inbox", "Lunch on Friday", 7508));
            Assert.IsType<MultipartRelated>(message.Body);
            Assert.Contains("<b>noon</b>", message.HtmlBody);
        }

        [Fact]
        public void Doc()
        {
            var doc = File.ReadAllBytes(Written(Convert(9, CheckOnlyInbox), "Inbox", "Quarterly report", 8009));
            // The first eight bytes, read little-endian, must be the compound file signature D0 CF
            // 11 E0 A1 B1 1A E1.
            Assert.Equal(0xE11AB1A1E011CFD0, BitConverter.ToUInt64(doc, 0));
            // Decoding as UTF-16 from byte 0 and again from byte 1 finds the text whether it
            // starts at an even or an odd offset.
            string text = Encoding.Unicode.GetString(doc) + Encoding.Unicode.GetString(doc, 1, doc.Length - 1);
            Assert.Contains("Quarterly report", text);
            Assert.Contains("The quarterly figures are attached.", text);
        }

        [Fact]
        public void Docx()
        {
            using (var docx = ZipFile.OpenRead(Written(Convert(10, CheckOnlyInbox), "Inbox", "Quarterly report", 8018)))
            using (var document = new StreamReader(docx.GetEntry("word/document.xml").Open()))
            {
                string xml = document.ReadToEnd();
                Assert.Contains("Quarterly report", xml);
                Assert.Contains("The quarterly figures are attached.", xml);
            }
        }

        [Fact]
        public void EmlDatedAsTheMessage()
        {
            // The file's last write time must equal the message's date rather than the time of
            // conversion, compared in local time as GetLastWriteTime returns it.
            string eml = Written(Convert(11), "Inbox", "Quarterly report", 7925);
            Assert.Equal("Quarterly report", MimeMessage.Load(eml).Subject);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), File.GetLastWriteTime(eml));
        }

        [Fact]
        public void LotusNotesDatabase()
        {
            var files = Convert(12);
            Assert.Equal(new[] { "sample.nsf" }, files.Select(Path.GetFileName));
            var documents = XDocument.Load(files[0]).Root.Elements("Document").ToList();
            Assert.Equal(33, documents.Count);
            var document = documents.Single(d => d.Elements("Item").Any(i => i.Value == "Quarterly report"));
            // Single throws if the named item is missing or occurs twice; ReplaceItemValue keeps
            // one item per name.
            string Item(int id) => document.Elements("Item").Single(i => (string)i.Attribute("Name") == StringTable.Get(id)).Value;
            Assert.Equal("Bob Stone", Item(9102));
            Assert.Equal("Carol White", Item(9115));
            Assert.Equal("Alice Martin <alice@example.com>", Item(9151));
            Assert.Equal("2024-05-01T10:00:00", Item(9160));
            Assert.Contains("The quarterly figures are attached.", document.Element("MIMEEntity").Value);
            Assert.Equal("UTEgcmV2ZW51ZTogMTIwCg==", document.Element("RichTextItem").Element("EmbeddedObject").Value);
            // The folder is stored as a full path: entry 697, a backslash, then Inbox.
            Assert.Equal(StringTable.Get(697) + "\\Inbox", document.Element("Folder").Value);
        }
    }
}
