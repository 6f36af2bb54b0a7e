/*
 * Converts the messages of a PST mailbox, read with Aspose.Email, into the output chosen in
 * cmbOutputType. The outputs are a new PST that can roll over by size, MSG, EML, MHTML or HTML
 * files, one MBOX per folder, PDF, MailPrinter output, DOC or DOCX, EML with calendars merged into
 * one ICS file, or Lotus Notes databases. OpenPst fills a check-box tree with one node per folder.
 * btnConvert_Click collects the checked node paths, sets up the per-run fields for the chosen
 * saving type and calls ReadFolderStructure on the root folder. That method recurses through the
 * folders and rebuilds each node's path to decide what to create and what to convert. Everything
 * runs on the UI thread, kept responsive by ShowProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Aspose.Email.Formats.Mbox;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using Aspose.Email.Outlook.Pst;
using Aspose.Email.Printing;
using Domino;
using iTextSharp.text.pdf;
using NReco.PdfGenerator;
using SautinSoft.UseOffice;

namespace NorreRen
{
    public partial class frmMainControl : System.Windows.Forms.Form
    {
        // output list index -> the iSavingType that ReadFolderStructure switches on
        private static readonly Int32[] SavingTypes = { 0, 1, 2, 3, 2, 4, 5, 6, 3, 7, 8, 9, 10 };
        /// <summary>
        /// The PST being read. OpenPst disposes it and replaces it when another file is opened, and
        /// btnConvert_Click passes it into ReadFolderStructure for message and attachment
        /// extraction.
        /// </summary>
        private PersonalStorage pst;
        /// <summary>
        /// Path of the opened PST. Its name without extension is the base for numbered output PSTs
        /// and for the Notes database names.
        /// </summary>
        private string strPstPath = string.Empty;
        /// <summary>
        /// The PST being written when the selected entry maps to saving type 0. btnConvert_Click
        /// creates it, CheckPstSize replaces it when it grows too large, and it is disposed and
        /// cleared after the run. For every other saving type it stays null, and that null is what
        /// makes CheckPstSize return at once.
        /// </summary>
        private PersonalStorage pstOutput;
        /// <summary>
        /// File path of pstOutput. CheckPstSize reads it to measure the current file's length on
        /// disk.
        /// </summary>
        private string strOutputPstPath = string.Empty;
        /// <summary>
        /// Sum of ContentCount over every folder added to the tree, checked or not. It becomes the
        /// progress bar maximum, so the bar can stop short of full when only some folders are
        /// converted.
        /// </summary>
        private Int32 iTotalMessages;
        /// <summary>
        /// Root folder of the current output PST. ReadFolderStructure rebuilds folder paths from
        /// here when the folder structure option is on, and CheckPstSize points it at the new file
        /// after a rollover.
        /// </summary>
        private FolderInfo folderInfo_Root;
        /// <summary>
        /// FullPath of every checked tree node, refilled by AddCheckedPaths before each run.
        /// ReadFolderStructure compares its rebuilt tree paths against these entries, ignoring
        /// case.
        /// </summary>
        private List<string> ListSelectedPath = new List<string>();
        /// <summary>
        /// Selected index of cmbOutputType for the current run. Several indexes share a saving
        /// type, and this value tells them apart: index 4 adds an extra suffix to EML names, and
        /// index 8 writes MHTML instead of HTML.
        /// </summary>
        private Int32 Process_display_selectedType;
        /// <summary>
        /// Copy of chkSaveFolderStructure for the run. When it is set, each output PST folder is
        /// found or created along its full path from the output root, instead of directly under the
        /// folder passed down by the parent.
        /// </summary>
        private bool blSaveFolderStructure;
        /// <summary>
        /// Cleared by btnConvert_Click and set only when a rollover PST can't be created. Both
        /// message loops test it, so once it is set no further message is converted in any folder
        /// for the rest of the run.
        /// </summary>
        private bool blIsSomeProblemOccurred;
        // trial limit of 25 messages per folder: the program has no licence
        private bool blDemo = true;
        /// <summary>
        /// Shortened folder path that ShowProgress puts in lblStatus. ReadFolderStructure sets it
        /// as it enters each folder.
        /// </summary>
        private string strLastFolderName = string.Empty;
        /// <summary>
        /// Set by ReadFolderStructure to the name of a folder that has subfolders before it
        /// descends into them. It is emptied for folders without subfolders and for a folder whose
        /// name equals StringTable.Get(3274).
        /// </summary>
        private string strProcessingFolderName = string.Empty;
        /// <summary>
        /// Caption used for every message box the form shows.
        /// </summary>
        private string strMessageBoxCaption = string.Empty;
        /// <summary>
        /// HTML-to-Word converter. btnConvert_Click creates it only for saving types 7 and 8 and
        /// clears it after the run; the DOC and DOCX branches rely on it existing.
        /// </summary>
        private UseOffice oUseOfficeConverter;
        /// <summary>
        /// Notes session opened only for saving type 10. Both databases below are obtained through
        /// it, and it is cleared after the run.
        /// </summary>
        private NotesSession nd_ExportSession;
        /// <summary>
        /// Notes database that receives mail and calendar documents. It is named after the PST and
        /// placed in the output folder.
        /// </summary>
        private NotesDatabase ldb_MailDatabase;
        /// <summary>
        /// Contacts database. It is created lazily from a template when the first contact item
        /// arrives, and is set to null at the start of every Notes run.
        /// </summary>
        private NotesDatabase ldb_ExportDatabase;
        /// <summary>
        /// Full path, ending in _contacts.nsf, at which the contacts database is created.
        /// </summary>
        private string lotus_ContactsDatabaseName = string.Empty;

        public frmMainControl()
        {
            InitializeComponent();
            // Message boxes use the form title as InitializeComponent left it.
            strMessageBoxCaption = Text;
            // Selecting the first entry gives btnConvert_Click a valid index into SavingTypes from
            // the start. Index 0 maps to saving type 0, a new PST.
            cmbOutputType.SelectedIndex = 0;
        }

        /// <summary>
        /// Lets the user pick one PST file and hands it to OpenPst. Cancelling the dialog leaves
        /// the current file and tree as they were.
        /// </summary>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            using (var openFileDialog = new OpenFileDialog { Filter = "PST (*.pst)|*.pst" })
            {
                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                    OpenPst(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Opens the PST at strPath and rebuilds the folder tree from it. The tree gets a top node
        /// holding only the file name, with the PST root folder as its single child.
        /// ReadFolderStructure starts its tree path from that top node's text, so this shape must
        /// stay in step with how it builds paths. Exceptions from PersonalStorage.FromFile are not
        /// caught here and reach the click handler.
        /// </summary>
        internal void OpenPst(string strPath)
        {
            // The previous PST is released before the new one is opened, so only one source file
            // is held at a time.
            if (pst != null)
                pst.Dispose();
            pst = PersonalStorage.FromFile(strPath);
            strPstPath = strPath;
            txtPstPath.Text = strPath;
            // Reset before the recursive walk, because AddFolderNode adds every folder's
            // ContentCount to this total.
            iTotalMessages = 0;
            tvFolders.Nodes.Clear();
            // The top node text carries no message count. It is the first segment of every
            // FullPath collected later and the starting tree path of the conversion walk.
            var topNode = tvFolders.Nodes.Add(Path.GetFileName(strPath));
            // All nodes start checked, so converting without touching the tree selects every
            // folder.
            topNode.Checked = true;
            AddFolderNode(topNode, pst.RootFolder);
            // Expanding the whole tree shows every folder and its count at once.
            tvFolders.ExpandAll();
        }

        // each node's text is built as ReadFolderStructure builds strMessageCount, so that FullPath matches its strTreePath
        private void AddFolderNode(TreeNode parentNode, FolderInfo folderInfo)
        {
            // Adds one node for this folder and then recurses into each subfolder, so the tree
            // mirrors the PST hierarchy depth-first.
            string strFolderName = folderInfo.DisplayName;
            // A folder with an empty display name gets the StringTable.Get(697) text.
            // ReadFolderStructure applies the same replacement, so both sides compute the same
            // name.
            if (strFolderName.Length == 0)
                strFolderName = StringTable.Get(697);
            // The node text is the folder name, the StringTable.Get(3268) text, the ContentCount
            // and the StringTable.Get(3271) text. For a folder Inbox with 12 items that is Inbox,
            // the first text, 12 and the second text. ReadFolderStructure concatenates the same
            // parts in the same order.
            var node = parentNode.Nodes.Add(strFolderName + StringTable.Get(3268) + folderInfo.ContentCount + StringTable.Get(3271));
            node.Checked = true;
            // Every folder counts here, checked or not, so the progress maximum covers the whole
            // file.
            iTotalMessages += folderInfo.ContentCount;
            foreach (var subFolder in folderInfo.GetSubFolders())
                AddFolderNode(node, subFolder);
        }

        /// <summary>
        /// Puts the chosen directory into txtOutputFolder. btnConvert_Click and NewPstPath both
        /// read that box trimmed, so text typed by hand is used in the same way.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                    txtOutputFolder.Text = folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Runs one whole conversion inside the click handler. It checks that a PST is open and an
        /// output folder is given, then prepares the fields the chosen saving type needs. It walks
        /// the folders with ReadFolderStructure and afterwards releases those fields, so the next
        /// run sets up only what its own type needs. ListSelectedPath and the progress maximum must
        /// be filled before the walk, because ReadFolderStructure reads them for every folder.
        /// </summary>
        private void btnConvert_Click(object sender, EventArgs e)
        {
            // The output folder text is trimmed, so leading or trailing spaces don't become part
            // of directory names.
            string strOutputFolder = txtOutputFolder.Text.Trim();
            // Both conditions are checked before anything is created on disk, so a missing PST or
            // output folder leaves no side effects.
            if (pst == null || strOutputFolder.Length == 0)
            {
                TopMostMessageBox.Show("Open a PST file and choose an output folder first.", strMessageBoxCaption, MessageBoxButtons.OK);
                return;
            }

            // Creates the output folder and any missing parents; an existing folder is accepted as
            // is. File outputs, output PSTs and the Notes databases all go below it.
            Directory.CreateDirectory(strOutputFolder);
            Process_display_selectedType = cmbOutputType.SelectedIndex;
            // Translates the list position into the saving type that ReadFolderStructure branches
            // on. Index 8, for example, gives type 3, the HTML branch, which then sees
            // Process_display_selectedType 8 and writes MHTML. Only indexes 0 to 12 exist in
            // SavingTypes, and any other index throws IndexOutOfRangeException before a message is
            // converted.
            Int32 iSavingType = SavingTypes[Process_display_selectedType];
            // Read once here, so toggling the check box during a run has no effect on that run.
            blSaveFolderStructure = chkSaveFolderStructure.Checked;
            // Cleared at the start of every run, because CheckPstSize can leave it set from the
            // previous run.
            blIsSomeProblemOccurred = false;
            // Rebuilt from the tree for each run, so checking or unchecking nodes between runs
            // takes effect.
            ListSelectedPath.Clear();
            AddCheckedPaths(tvFolders.Nodes);
            // The maximum is set before Value is reset to 0. ShowProgress never raises Value above
            // this maximum.
            progressBar.Maximum = iTotalMessages;
            progressBar.Value = 0;
            // Saving type 0 opens the first free numbered output PST in Unicode format, for
            // example mail_1.pst for mail.pst. Its root becomes the write target of the top-level
            // call.
            if (iSavingType == 0)
            {
                strOutputPstPath = NewPstPath();
                pstOutput = PersonalStorage.Create(strOutputPstPath, FileFormatVersion.Unicode);
                folderInfo_Root = pstOutput.RootFolder;
            }
            else if (iSavingType == 7 || iSavingType == 8)
                oUseOfficeConverter = new UseOffice();
            else if (iSavingType == 10)
            {
                // For Notes output one session is opened and initialised with an empty string. All
                // later Notes work in the run goes through this session.
                nd_ExportSession = new NotesSession();
                nd_ExportSession.Initialize("");
                // The database base path is the output folder plus the PST name without extension.
                // For mail.pst this gives mail.nsf for mail and calendar items and
                // mail_contacts.nsf for contacts.
                string strDatabasePath = Path.Combine(strOutputFolder, Path.GetFileNameWithoutExtension(strPstPath));
                // The mail database comes from the session with its last argument set to true, at
                // the .nsf path built from that base.
                ldb_MailDatabase = nd_ExportSession.GetDatabase("", strDatabasePath + ".nsf", true);
                lotus_ContactsDatabaseName = strDatabasePath + "_contacts.nsf";
                // Left null so that the contacts database is only created when a contact item
                // arrives in this run.
                ldb_ExportDatabase = null;
            }

            // Disabled while the walk runs, because ShowProgress calls Application.DoEvents and a
            // second click would otherwise start a nested conversion.
            btnConvert.Enabled = false;
            // The walk starts at the PST root, with the top tree node's text as the tree path and
            // an empty PST folder path. folderInfo_Root is null here for every saving type except
            // 0.
            ReadFolderStructure(iSavingType, pst.RootFolder, pst, folderInfo_Root, strOutputFolder, tvFolders.Nodes[0].Text, "");
            // ReadFolderStructure catches exceptions inside itself, so control normally returns
            // here and re-enables the button.
            btnConvert.Enabled = true;
            // Disposing the output PST releases the last file written; after that every per-run
            // resource is dropped.
            if (pstOutput != null)
                pstOutput.Dispose();
            pstOutput = null;
            // Cleared so that the next run doesn't start from a root in a disposed PST.
            folderInfo_Root = null;
            oUseOfficeConverter = null;
            nd_ExportSession = null;
            ldb_MailDatabase = null;
            ldb_ExportDatabase = null;
            // The reported count is the progress bar value. It advances for every message that
            // reached ShowProgress, including messages whose conversion then failed, and stops at
            // the maximum.
            lblStatus.Text = "Converted " + progressBar.Value + " messages to " + strOutputFolder;
        }

        /// <summary>
        /// Collects the FullPath of every checked node at any depth, including the top file node.
        /// Recursion goes on below unchecked nodes, so a checked folder under an unchecked parent
        /// is still collected.
        /// </summary>
        private void AddCheckedPaths(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Checked)
                    ListSelectedPath.Add(node.FullPath);
                AddCheckedPaths(node.Nodes);
            }
        }

        // a numbered PST in the output folder that overwrites no file, the input included
        private string NewPstPath()
        {
            string strPath;
            // The counter starts at 0 and is raised before each attempt, so the first name tried
            // ends in _1.
            Int32 i = 0;
            do
            {
                i += 1;
                // Tries base_1.pst, base_2.pst and so on in the output folder until a name is
                // free. For mail.pst, with mail_1.pst and mail_2.pst present, it returns the path
                // ending in mail_3.pst. Each call starts again from 1, so after a rollover the
                // search steps past every file already written.
                strPath = Path.Combine(txtOutputFolder.Text.Trim(), Path.GetFileNameWithoutExtension(strPstPath) + "_" + i + ".pst");
            }
            while (File.Exists(strPath));
            return strPath;
        }

        // when the output PST has reached the size set beside chkReindexPst, go on in the next numbered PST
        private void CheckPstSize(ref FolderInfo folderInfo_Write, string strTreePath, string strCurrentFolder, FolderInfo folderInfo)
        {
            // Returns at once for runs that write no PST, where pstOutput is null, and while the
            // file on disk is smaller than numPstSize megabytes. With numPstSize at 2 the limit is
            // 2 × 1024 × 1024 = 2,097,152 bytes.
            if (pstOutput == null || new FileInfo(strOutputPstPath).Length < numPstSize.Value * 1024 * 1024)
                return;
            // The full PST is disposed before the next one is created, so the old file is released
            // first.
            pstOutput.Dispose();
            try
            {
                // NewPstPath skips every numbered file already present, so the next part gets the
                // next free number.
                strOutputPstPath = NewPstPath();
                pstOutput = PersonalStorage.Create(strOutputPstPath, FileFormatVersion.Unicode);
            }
            catch
            {
                // If the next PST can't be created, pstOutput stays null and
                // blIsSomeProblemOccurred stops every message loop for the rest of the run.
                pstOutput = null;
                blIsSomeProblemOccurred = true;
                return;
            }

            // The new root also becomes the shared folderInfo_Root, so later folders that rebuild
            // their path from the root land in the new file.
            folderInfo_Root = pstOutput.RootFolder;
            folderInfo_Write = folderInfo_Root;
            // The current PST path is recreated in the new file one level at a time. For
            // strCurrentFolder Root\Inbox\Sub this adds Root, then Inbox, then Sub.
            string[] strFolders = strCurrentFolder.Split('\\');
            // Every name except the last is added as a plain folder without a container class.
            for (Int32 i = 0; i < strFolders.Length - 1; i++)
                folderInfo_Write = folderInfo_Write.AddSubFolder(strFolders[i]);
            // Only the last folder receives the source folder's container class. The caller's
            // folderInfo_Write is moved to it through the ref parameter, so the rest of the batch
            // goes into the new file.
            folderInfo_Write = folderInfo_Write.AddSubFolder(strFolders[strFolders.Length - 1], folderInfo.ContainerClass);
        }

        /// <summary>
        /// Advances the bar by one message, never past its maximum, because setting Value above
        /// Maximum throws ArgumentOutOfRangeException.
        /// </summary>
        private void ShowProgress(Int32 iMessageNumber)
        {
            if (progressBar.Value < progressBar.Maximum)
                progressBar.Value += 1;
            // The status shows the shortened folder path and the message number within that
            // folder.
            lblStatus.Text = strLastFolderName + ": " + iMessageNumber;
            // Application.DoEvents lets the form repaint and handle input between messages, since
            // the whole conversion runs inside the click handler.
            Application.DoEvents();
        }

        // a file name from the subject: no characters that a Windows file name can't hold, the message number when nothing is left
        private string FileNameFromSubject(MailMessage message, Int32 iMessageNumber)
        {
            var strName = new StringBuilder();
            // A null subject counts as empty, so such messages fall through to the message number.
            foreach (char c in message.Subject ?? string.Empty)
            {
                // Control characters and the characters backslash, slash, colon, asterisk,
                // question mark, double quote, angle brackets and vertical bar are dropped, not
                // replaced. The subject Re: Q1/Q2? becomes Re Q1Q2.
                if (!char.IsControl(c) && "\\/:*?\"<>|".IndexOf(c) == -1)
                    strName.Append(c);
            }

            // Trimming removes spaces left at either end once characters are dropped.
            string strFileName = strName.ToString().Trim();
            // The name is cut to 100 characters and trimmed again, since the cut can leave a
            // trailing space. Callers add the directory and extension, so this limit bounds only
            // the name part.
            if (strFileName.Length > 100)
                strFileName = strFileName.Substring(0, 100).Trim();
            // A subject made only of spaces or dropped characters gives the message number
            // instead, for example 7, so callers still get a name to probe.
            if (strFileName.Length == 0)
                strFileName = iMessageNumber.ToString();
            return strFileName;
        }

        /// <summary>
        /// Processes one source folder and then its subfolders, recursively. Each call extends
        /// three paths: strCurrentFolder, the backslash-joined folder names used in output PSTs and
        /// Notes; folderPath, the disk directory for file outputs; and strTreePath, which rebuilds
        /// the tree node's FullPath for matching against ListSelectedPath. A folder is created when
        /// any selected path contains its tree path. Its messages are converted only when its tree
        /// path is itself selected. folderInfo_Write is where this folder's PST subfolder is
        /// created, and the subfolders receive it after this call has updated it.
        /// </summary>
        public void ReadFolderStructure(Int32 iSavingType, FolderInfo folderInfo, PersonalStorage pst, FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder)
        {
            // Declared outside the try, so the final catch can dispose it when an exception
            // interrupts an MBOX folder.
            MboxrdStorageWriter oMboxWriter = null;
            try
            {
                // Set only for saving type 9 when this folder's container class equals
                // StringTable.Get(109). That folder's items then go to strCalendarExportFolder
                // instead of folderPath.
                bool blCalendarFolder = false;
                string strCalendarExportFolder = string.Empty;
                // technical folder name, needed to be created in PST
                string strFolderTechnicalName = folderInfo.DisplayName;
                // Empty display names get the same StringTable.Get(697) replacement as in
                // AddFolderNode, which keeps strTreePath equal to the node's FullPath.
                if (strFolderTechnicalName.Length == 0)
                    strFolderTechnicalName = StringTable.Get(697);

                // The separator is added only after the first name, so the root call gives just
                // the root name and a child gives, for example, Root\Inbox.
                if (strCurrentFolder.Length > 0)
                    strCurrentFolder += @"\";
                strCurrentFolder += strFolderTechnicalName;
                string strCurrentFolder_Short = strCurrentFolder;
                // Paths longer than 40 characters keep their last 40 characters behind the
                // StringTable.Get(7462) text, so a 55-character path loses its first 15. Only the
                // status label uses this short form.
                if (strCurrentFolder_Short.Length > 40)
                {
                    strCurrentFolder_Short = strCurrentFolder_Short.Remove(0, strCurrentFolder_Short.Length - 40);
                    strCurrentFolder_Short = StringTable.Get(7462) + strCurrentFolder_Short;
                }
                // Stored in the field, so ShowProgress labels every message of this folder with
                // it.
                strLastFolderName = strCurrentFolder_Short;
                // Built exactly like the node text in AddFolderNode. Appended to the parent's tree
                // path, it reproduces TreeNode.FullPath as long as the tree uses a backslash path
                // separator.
                string strMessageCount = strFolderTechnicalName + StringTable.Get(3268) + folderInfo.ContentCount + StringTable.Get(3271);
                strTreePath += @"\" + strMessageCount;
                bool blRecordFolder = false;
                // The test is Contains, not equality. A checked descendant's FullPath begins with
                // this folder's tree path, so every ancestor of a checked folder is recorded and
                // created even when it is unchecked itself, which keeps the output hierarchy
                // intact.
                for (Int32 i = 0; i <= ListSelectedPath.Count - 1; i++)
                {
                    // Both sides are lowered, so a difference only in letter case still matches.
                    blRecordFolder = ListSelectedPath[i].ToLower().Contains(strTreePath.ToLower());
                    if (blRecordFolder)
                        break;
                }

                // create folder structure (if chosen MessageStore, or if MessageStore contain subfolder) in new pst file ---------------------------------------
                if (iSavingType == 0)
                {
                    // An unrecorded folder has no checked folder at or below it. Nothing is
                    // created for it, and folderInfo_Write is passed down unchanged.
                    if (blRecordFolder)
                    {
                        // With the structure option, the folder is found or created along its
                        // whole path from the output PST root. Folders that already exist there,
                        // such as those recreated after a rollover, are reused instead of being
                        // added again.
                        if (blSaveFolderStructure)
                        {
                            // Any failure while walking the path is swallowed. folderInfo_Write
                            // then stays at the deepest folder reached, which can be the output
                            // root.
                            try
                            {
                                // Each walk starts from the shared root, not from the folder
                                // passed down by the parent.
                                folderInfo_Write = folderInfo_Root;
                                string strCurrentFolder_ForStructure = strCurrentFolder;
                                Int32 intBackSlashPosition = 1;
                                // Each pass takes one name off the front of the path. For
                                // Root\Inbox\Sub the loop steps into or creates Root, then Inbox,
                                // and the final pass handles Sub.
                                while (intBackSlashPosition != -1)
                                {
                                    intBackSlashPosition = strCurrentFolder_ForStructure.IndexOf('\\');
                                    if (intBackSlashPosition != -1)
                                    {
                                        string strParentFolderName = strCurrentFolder_ForStructure.Substring(0, intBackSlashPosition);
                                        // GetSubFolder returns null when the name is absent, and a
                                        // plain folder is then added. Intermediate folders never
                                        // get a container class.
                                        FolderInfo existPath = folderInfo_Write.GetSubFolder(strParentFolderName);
                                        if (existPath == null)
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(strParentFolderName);
                                        else
                                            folderInfo_Write = existPath;
                                        // The name and its separator are removed, so the next pass
                                        // sees the rest of the path.
                                        strCurrentFolder_ForStructure = strCurrentFolder_ForStructure.Remove(0, intBackSlashPosition + 1);
                                    }
                                    else
                                    {
                                        // For the last name only, a missing folder is created with
                                        // a container class. It gets StringTable.Get(18) when the
                                        // source class starts with that text, StringTable.Get(109)
                                        // when it equals that text, and none otherwise. An
                                        // existing folder is reused without changes.
                                        var existFolder = folderInfo_Write.GetSubFolder(strCurrentFolder_ForStructure);
                                        if (existFolder == null)
                                        {
                                            if (folderInfo.ContainerClass.StartsWith(StringTable.Get(18)))
                                            {
                                                var newFolder = folderInfo_Write.AddSubFolder(strCurrentFolder_ForStructure, StringTable.Get(18));
                                                folderInfo_Write = newFolder;
                                            }
                                            else if (folderInfo.ContainerClass == StringTable.Get(109))
                                            {
                                                var newFolder = folderInfo_Write.AddSubFolder(strCurrentFolder_ForStructure, StringTable.Get(109));
                                                folderInfo_Write = newFolder;
                                            }
                                            else
                                            {
                                                var generalFolder = folderInfo_Write.AddSubFolder(strCurrentFolder_ForStructure);
                                                folderInfo_Write = generalFolder;
                                            }
                                        }
                                        else
                                        {
                                            folderInfo_Write = existFolder;
                                        }
                                        // The last name has been handled, so the loop ends here;
                                        // it never gets back to the -1 test in the while
                                        // condition.
                                        break;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        else if (folderInfo.ContainerClass.StartsWith(StringTable.Get(18)))
                        {
                            // Without the structure option, each recorded folder is added directly
                            // under the folder its parent passed down, so the recursion itself
                            // reproduces the nesting. The container class rules are the same as in
                            // the path walk.
                            var newFolder = folderInfo_Write.AddSubFolder(strFolderTechnicalName, StringTable.Get(18));
                            folderInfo_Write = newFolder;
                        }
                        else if (folderInfo.ContainerClass == StringTable.Get(109))
                        {
                            var newFolder = folderInfo_Write.AddSubFolder(strFolderTechnicalName, StringTable.Get(109));
                            folderInfo_Write = newFolder;
                        }
                        else
                        {
                            var generalFolder = folderInfo_Write.AddSubFolder(strFolderTechnicalName);
                            folderInfo_Write = generalFolder;
                        }
                    }
                }

                // create the folder on disk for file results
                else
                {
                    // folderPath grows for every folder, recorded or not, so disk directories
                    // mirror the source hierarchy. With output folder X and folders Root then
                    // Inbox, Inbox's directory is X\Root\Inbox.
                    folderPath += @"\" + strFolderTechnicalName;
                    if (blRecordFolder)
                    {
                        try
                        {
                            // For saving type 9, a folder whose container class equals
                            // StringTable.Get(109) gets no directory of its own. Its items go to a
                            // separate directory next to the output folder's contents.
                            if (iSavingType == 9)
                            {
                                if (folderInfo.ContainerClass == StringTable.Get(109))
                                {
                                    blCalendarFolder = true;
                                    strCalendarExportFolder = folderPath;
                                    // strCurrentFolder is cut out of folderPath, the trailing
                                    // backslash is dropped and StringTable.Get(7469) is appended.
                                    // With output X and strCurrentFolder Root\Calendar,
                                    // X\Root\Calendar becomes X\, then X, then X plus that text.
                                    strCalendarExportFolder = strCalendarExportFolder.Replace(strCurrentFolder, "");
                                    strCalendarExportFolder = strCalendarExportFolder.Remove(strCalendarExportFolder.Length - 1, 1);
                                    strCalendarExportFolder += StringTable.Get(7469);
                                    // If that directory exists, the numbers 1 to 199 are appended
                                    // in turn and the first free name is taken. Each calendar
                                    // folder in each run therefore starts an empty directory,
                                    // unless all 199 exist, in which case the candidate ending in
                                    // 199 is reused.
                                    if (Directory.Exists(strCalendarExportFolder))
                                    {
                                        string strExportFolderName = strCalendarExportFolder;
                                        for (Int32 i = 1; i <= 199; i++)
                                        {
                                            strCalendarExportFolder = strExportFolderName + i.ToString();
                                            if (!Directory.Exists(strCalendarExportFolder))
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    // The directory is created only when the chosen name is free.
                                    if (!Directory.Exists(strCalendarExportFolder))
                                        Directory.CreateDirectory(strCalendarExportFolder);
                                }
                            }
                        }
                        catch
                        {
                        }

                        // Calendar folders in type 9 already have their directory, so only other
                        // recorded folders create folderPath. CreateDirectory also creates any
                        // missing parents.
                        if (!blCalendarFolder)
                            Directory.CreateDirectory(folderPath);
                    }
                }

                // ------------------------------------------------
                // add all messages for result File (EML, MSG, MBOX, HTML, PDF, DOC, DOCX) and result PST
                bool blReadingFolder = false;
                // Unlike the Contains test above, messages are converted only when this exact tree
                // path is checked, ignoring case. An unchecked parent of a checked folder is
                // created but left empty.
                for (Int32 i = 0; i <= ListSelectedPath.Count - 1; i++)
                {
                    if (ListSelectedPath[i].ToLower() == strTreePath.ToLower())
                    {
                        blReadingFolder = true;
                        break;
                    }
                }

                // Folders without items skip the whole message stage, so no MBOX file is opened
                // for them.
                if (folderInfo.ContentCount > 0)
                {
                    if (blReadingFolder)
                    {
                        // MBOX output writes one file per folder. Its name is built from the last
                        // segment of folderPath, which is this folder's own name: folderPath,
                        // StringTable.Get(5405), that name, then StringTable.Get(7488).
                        if (iSavingType == 4)
                        {
                            if (folderInfo.ContentCount > 0)
                            {
                                string strFolderName = string.Empty;
                                // A folderPath without a backslash leaves the name empty.
                                var backslashPosition = folderPath.LastIndexOf('\\');
                                if (backslashPosition != -1)
                                    strFolderName = folderPath.Substring(backslashPosition + 1);
                                var strMboxExportFile = folderPath + StringTable.Get(5405) + strFolderName + StringTable.Get(7488);
                                // The writer stays open across every batch of the folder. It is
                                // disposed after the loop, or by the final catch if the folder
                                // fails midway.
                                oMboxWriter = new MboxrdStorageWriter(strMboxExportFile, false);
                            }
                        }

                        // The item count is read once, before any batch.
                        int contentCount = folderInfo.ContentCount;
                        int i = 0;
                        int messageIndexForResultFile = 0;
                        // messageIndexForResultFile counts the messages started in this folder,
                        // from 1. It numbers the progress display and fallback file names, and the
                        // limit of 25 is checked against it. With blDemo on, a folder of 250 items
                        // stops after the first 25.
                        while (i < contentCount && blIsSomeProblemOccurred == false && (blDemo == false || messageIndexForResultFile < 25))
                        {
                            // The size check runs once per batch of 100, not per message, so an
                            // output PST can pass the limit by up to one batch before it rolls
                            // over.
                            if (chkReindexPst.Checked)
                                CheckPstSize(ref folderInfo_Write, strTreePath, strCurrentFolder, folderInfo);
                            // Items are read in batches of up to 100 by index: a folder of 250
                            // items reads 0-99, 100-199 and 200-249. The index advances by 100
                            // whatever the batch returned.
                            var contents = folderInfo.GetContents(i, 100);
                            i += 100;
                            foreach (MessageInfo messageInfo in contents)
                            {
                                try
                                {
                                    // These checks repeat the while conditions inside the batch,
                                    // so a failed rollover or the 25-message limit also stops the
                                    // current batch, not only the next one.
                                    if (blIsSomeProblemOccurred == true)
                                    {
                                        break;
                                    }
                                    else if (blDemo == true && messageIndexForResultFile >= 25)
                                    {
                                        break;
                                    }

                                    // Counted before conversion, so a message that then fails
                                    // still takes a number and a progress step.
                                    messageIndexForResultFile += 1;
                                    ShowProgress(messageIndexForResultFile);
                                    // The raw MAPI message is extracted from the source PST. The
                                    // PST, Notes and calendar branches read it directly.
                                    var messageMapi = pst.ExtractMessage(messageInfo);
                                    // The interpreter is chosen by the message's class and turns
                                    // the MAPI message into msgResult, the MailMessage most file
                                    // branches start from. An exception anywhere in a message is
                                    // swallowed by the catch around it, and processing moves on to
                                    // the next message.
                                    var mapiInterpretor = MailMessageInterpretorFactory.Instance.GetIntepretor(messageMapi.MessageClass);
                                    var msgResult = mapiInterpretor.Interpret(messageMapi);

                                    // for PST
                                    if (iSavingType == 0)
                                    {
                                        try
                                        {
                                            // The MAPI message is copied unchanged into the
                                            // current output folder. A failure drops only this
                                            // message.
                                            folderInfo_Write.AddMessage(messageMapi);
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    // ---------------------------------------------
                                    // for MSG
                                    else if (iSavingType == 1)
                                    {
                                        string strFileName = string.Empty;
                                        string strFilePath = string.Empty;
                                        // MSG files are named from the subject. If that name
                                        // already exists in folderPath, the message number goes
                                        // after StringTable.Get(6644): message 7 titled Report
                                        // becomes Report, that text, 7, then
                                        // StringTable.Get(7499).
                                        strFileName = FileNameFromSubject(msgResult, messageIndexForResultFile);
                                        strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(7499);
                                        if (File.Exists(strFilePath))
                                        {
                                            strFilePath = string.Empty;
                                            strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(6644) + messageIndexForResultFile.ToString() + StringTable.Get(7499);
                                        }

                                        try
                                        {
                                            // The empty file created here is a probe. If the name
                                            // is accepted, the probe is deleted and the name kept.
                                            // If creation fails, for example because the path is
                                            // too long, the name falls back to the message number
                                            // alone.
                                            using (var createFile = File.Create(strFilePath))
                                            {
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        if (File.Exists(strFilePath))
                                            File.Delete(strFilePath);
                                        else
                                            // if the file can't be created, use a simpler name
                                            strFilePath = folderPath + StringTable.Get(5405) + messageIndexForResultFile.ToString() + StringTable.Get(7499);

                                        // Saved in the Unicode MSG format.
                                        msgResult.Save(strFilePath, SaveOptions.DefaultMsgUnicode);
                                    }
                                    // for HTML / MHTML
                                    else if (iSavingType == 3)
                                    {
                                        // Saving type 3 covers two list entries. Index 8 saves
                                        // MHTML straight from msgResult, using the same
                                        // probe-and-fallback naming with StringTable.Get(7508).
                                        if (Process_display_selectedType == 8)
                                        {
                                            string strFileName;
                                            string strFilePath;
                                            strFileName = string.Empty;
                                            strFilePath = string.Empty;
                                            strFileName = FileNameFromSubject(msgResult, messageIndexForResultFile);
                                            strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(7508);
                                            if (File.Exists(strFilePath))
                                            {
                                                strFilePath = string.Empty;
                                                strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(6644) + messageIndexForResultFile.ToString() + StringTable.Get(7508);
                                            }

                                            try
                                            {
                                                using (var createFile = File.Create(strFilePath))
                                                {
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(strFilePath))
                                                File.Delete(strFilePath);
                                            else
                                                // if the file can't be created, use a simpler name
                                                strFilePath = folderPath + StringTable.Get(5405) + messageIndexForResultFile.ToString() + StringTable.Get(7508);

                                            msgResult.Save(strFilePath, SaveOptions.DefaultMhtml);
                                        }
                                        else
                                        {
                                            // Plain HTML goes through a temporary MSG in the
                                            // target directory, named with StringTable.Get(7517)
                                            // and the message number. It is reloaded as a
                                            // MailMessage before rendering.
                                            string strTempFilePath = folderPath + StringTable.Get(7517) + messageIndexForResultFile.ToString() + StringTable.Get(7499);
                                            msgResult.Save(strTempFilePath, SaveOptions.DefaultMsgUnicode);
                                            try
                                            {
                                                var convertingMessage = MailMessage.Load(strTempFilePath);
                                                string strFileName;
                                                string strFilePath;
                                                strFileName = string.Empty;
                                                strFilePath = string.Empty;
                                                // The name comes from msgResult's subject with the
                                                // StringTable.Get(7526) extension, under the same
                                                // collision and probe rules as the MSG branch.
                                                strFileName = FileNameFromSubject(msgResult, messageIndexForResultFile);
                                                strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(7526);
                                                if (File.Exists(strFilePath))
                                                {
                                                    strFilePath = string.Empty;
                                                    strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(6644) + messageIndexForResultFile.ToString() + StringTable.Get(7526);
                                                }

                                                try
                                                {
                                                    using (var createFile = File.Create(strFilePath))
                                                    {
                                                    }
                                                }
                                                catch
                                                {
                                                }

                                                if (File.Exists(strFilePath))
                                                    File.Delete(strFilePath);
                                                else
                                                    // if the file can't be created, use a simpler name
                                                    strFilePath = folderPath + StringTable.Get(5405) + messageIndexForResultFile.ToString() + StringTable.Get(7526);

                                                // The message is first saved as HTML at its final
                                                // path and then read back as bytes. A header block
                                                // can then be put in front of it and the file
                                                // rewritten.
                                                convertingMessage.Save(strFilePath, SaveOptions.DefaultHtml);
                                                // The temporary MSG is no longer needed once the
                                                // HTML exists.
                                                if (File.Exists(strTempFilePath))
                                                    File.Delete(strTempFilePath);
                                                var messageInBytes = File.ReadAllBytes(strFilePath);
                                                // Converted back to MAPI only to enumerate
                                                // attachments and their names.
                                                var oMessageOld = MapiMessage.FromMailMessage(convertingMessage);
                                                // attachments
                                                var attach = string.Empty;
                                                // Each attachment is listed by its first non-null
                                                // name among LongFileName, DisplayName and FileName.
                                                // Empty names are left out, and every listed name is
                                                // followed by the StringTable.Get(7537) separator.
                                                foreach (MapiAttachment oAtt in oMessageOld.Attachments)
                                                {
                                                    string fileName = string.Empty;
                                                    if (oAtt.LongFileName != null)
                                                        fileName = oAtt.LongFileName;
                                                    else if (oAtt.DisplayName != null)
                                                        fileName = oAtt.DisplayName;
                                                    else if (oAtt.FileName != null)
                                                        fileName = oAtt.FileName;
                                                    if (fileName.Length > 0)
                                                    {
                                                        attach += fileName;
                                                        attach += StringTable.Get(7537);
                                                    }
                                                }
                                                // --------------------------------------------
                                                var fStringToAdd = string.Empty;
                                                var msgCode = string.Empty;
                                                // BodyEncoding's ToString text goes into the opening
                                                // text of the header. A failure leaves it empty.
                                                try
                                                {
                                                    msgCode = convertingMessage.BodyEncoding.ToString();
                                                }
                                                catch
                                                {
                                                }

                                                fStringToAdd = StringTable.Get(7540) + msgCode + StringTable.Get(7684);
                                                try
                                                {
                                                    // Every header field is added inside its own try, so
                                                    // a field that throws, such as a null From when
                                                    // ToString is called, only leaves that line out.
                                                    // Date, From, To and Subject are added when their
                                                    // text is non-empty; CC and Bcc only when they have
                                                    // at least one address.
                                                    if (convertingMessage.Date.ToString().Length > 0)
                                                        fStringToAdd += StringTable.Get(7715) + convertingMessage.Date.ToString() + StringTable.Get(7736);
                                                }
                                                catch
                                                {
                                                }

                                                try
                                                {
                                                    if (convertingMessage.From.ToString().Length > 0)
                                                        fStringToAdd += StringTable.Get(7757) + convertingMessage.From.ToString() + StringTable.Get(7736);
                                                }
                                                catch
                                                {
                                                }

                                                try
                                                {
                                                    if (convertingMessage.To.ToString().Length > 0)
                                                        fStringToAdd += StringTable.Get(7778) + convertingMessage.To.ToString() + StringTable.Get(7736);
                                                }
                                                catch
                                                {
                                                }

                                                try
                                                {
                                                    if (convertingMessage.CC.Count > 0)
                                                        fStringToAdd += StringTable.Get(7795) + convertingMessage.CC.ToString() + StringTable.Get(7736);
                                                }
                                                catch
                                                {
                                                }

                                                try
                                                {
                                                    if (convertingMessage.Bcc.Count > 0)
                                                        fStringToAdd += StringTable.Get(7812) + convertingMessage.Bcc.ToString() + StringTable.Get(7736);
                                                }
                                                catch
                                                {
                                                }

                                                try
                                                {
                                                    if (convertingMessage.Subject.ToString().Length > 0)
                                                        fStringToAdd += StringTable.Get(7831) + convertingMessage.Subject.ToString() + StringTable.Get(7736);
                                                }
                                                catch
                                                {
                                                }

                                                // The attachment line appears only if at least one
                                                // attachment had a name.
                                                if (attach.Length > 0)
                                                    fStringToAdd += StringTable.Get(7858) + attach.ToString() + StringTable.Get(7736);

                                                // ---------------------------------------------
                                                fStringToAdd += StringTable.Get(7891);
                                                // The rendered HTML bytes are decoded as UTF-8 and
                                                // placed after the header, between
                                                // StringTable.Get(7891) and StringTable.Get(7896).
                                                fStringToAdd += Encoding.UTF8.GetString(messageInBytes);
                                                fStringToAdd += StringTable.Get(7896);
                                                // The whole string is written back as UTF-8 over the
                                                // same file, replacing the plain rendering.
                                                File.WriteAllBytes(strFilePath, Encoding.UTF8.GetBytes(fStringToAdd));
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    // for EML
                                    else if (iSavingType == 2)
                                    {
                                        string strFileName = string.Empty;
                                        string strFilePath = string.Empty;
                                        // EML output uses the same naming, probe and fallback as
                                        // the MSG branch, with StringTable.Get(7925) as the
                                        // extension.
                                        strFileName = FileNameFromSubject(msgResult, messageIndexForResultFile);
                                        strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(7925);
                                        if (File.Exists(strFilePath))
                                        {
                                            strFilePath = string.Empty;
                                            strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(6644) + messageIndexForResultFile.ToString() + StringTable.Get(7925);
                                        }

                                        try
                                        {
                                            using (var createFile = File.Create(strFilePath))
                                            {
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        if (File.Exists(strFilePath))
                                            File.Delete(strFilePath);
                                        else
                                            // if the file can't be created, use a simpler name
                                            strFilePath = folderPath + StringTable.Get(5405) + messageIndexForResultFile.ToString() + StringTable.Get(7925);

                                        // List index 4 also maps to this branch and is told apart
                                        // here: it appends StringTable.Get(7934) to whatever name
                                        // was chosen.
                                        if (Process_display_selectedType == 4)
                                            strFilePath += StringTable.Get(7934);
                                        msgResult.Save(strFilePath, SaveOptions.DefaultEml);
                                    }
                                    // for MBOX
                                    else if (iSavingType == 4)
                                    {
                                        // The message is appended to the folder's MBOX file opened
                                        // before the loop.
                                        oMboxWriter.WriteMessage(msgResult);
                                    }
                                    // for PDF with embedded attachments
                                    else if (iSavingType == 5)
                                    {
                                        // PDF follows the HTML branch's steps up to a
                                        // header-plus-body HTML file. Here that file is temporary,
                                        // sits beside the output and is named with
                                        // StringTable.Get(7517), the message number and
                                        // StringTable.Get(7526); it is deleted at the end.
                                        string strTempFilePath = folderPath + StringTable.Get(7517) + messageIndexForResultFile.ToString() + StringTable.Get(7499);
                                        msgResult.Save(strTempFilePath, SaveOptions.DefaultMsgUnicode);
                                        try
                                        {
                                            var convertingMessage = MailMessage.Load(strTempFilePath);
                                            string strConvertingMessage = folderPath + StringTable.Get(7517) + messageIndexForResultFile.ToString() + StringTable.Get(7526);
                                            convertingMessage.Save(strConvertingMessage, SaveOptions.DefaultHtml);
                                            if (File.Exists(strTempFilePath))
                                                File.Delete(strTempFilePath);
                                            var messageInBytes = File.ReadAllBytes(strConvertingMessage);
                                            // The MAPI form of the reloaded message supplies the
                                            // attachment list, used both for the header and for
                                            // embedding into the PDF.
                                            var oMessageOld = MapiMessage.FromMailMessage(convertingMessage);
                                            // attachments
                                            var attach = string.Empty;
                                            foreach (MapiAttachment oAtt in oMessageOld.Attachments)
                                            {
                                                string fileName = string.Empty;
                                                if (oAtt.LongFileName != null)
                                                    fileName = oAtt.LongFileName;
                                                else if (oAtt.DisplayName != null)
                                                    fileName = oAtt.DisplayName;
                                                else if (oAtt.FileName != null)
                                                    fileName = oAtt.FileName;
                                                if (fileName.Length > 0)
                                                {
                                                    attach += fileName;
                                                    attach += StringTable.Get(7537);
                                                }
                                            }
                                            // --------------------------------------------
                                            var fStringToAdd = string.Empty;
                                            var msgCode = string.Empty;
                                            try
                                            {
                                                msgCode = convertingMessage.BodyEncoding.ToString();
                                            }
                                            catch
                                            {
                                            }

                                            fStringToAdd = StringTable.Get(7540) + msgCode + StringTable.Get(7684);
                                            try
                                            {
                                                if (convertingMessage.Date.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7715) + convertingMessage.Date.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.From.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7757) + convertingMessage.From.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.To.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7778) + convertingMessage.To.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.CC.Count > 0)
                                                    fStringToAdd += StringTable.Get(7795) + convertingMessage.CC.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.Bcc.Count > 0)
                                                    fStringToAdd += StringTable.Get(7812) + convertingMessage.Bcc.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.Subject.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7831) + convertingMessage.Subject.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            if (attach.Length > 0)
                                                fStringToAdd += StringTable.Get(7858) + attach.ToString() + StringTable.Get(7736);

                                            // ---------------------------------------------
                                            fStringToAdd += StringTable.Get(7891);
                                            fStringToAdd += Encoding.UTF8.GetString(messageInBytes);
                                            fStringToAdd += StringTable.Get(7896);
                                            // The header-plus-body HTML overwrites the temporary
                                            // rendering; this file is the source of the PDF.
                                            File.WriteAllBytes(strConvertingMessage, Encoding.UTF8.GetBytes(fStringToAdd));
                                            string strFileName = string.Empty;
                                            string strFilePath = string.Empty;
                                            // The PDF name comes from the reloaded message's
                                            // subject, with StringTable.Get(7937) as the extension
                                            // and the usual probe and fallback.
                                            strFileName = FileNameFromSubject(convertingMessage, messageIndexForResultFile);
                                            strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(7937);
                                            if (File.Exists(strFilePath))
                                            {
                                                strFilePath = string.Empty;
                                                strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(6644) + messageIndexForResultFile.ToString() + StringTable.Get(7937);
                                            }

                                            try
                                            {
                                                using (var createFile = File.Create(strFilePath))
                                                {
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(strFilePath))
                                                File.Delete(strFilePath);
                                            else
                                                // if the file can't be created, use a simpler name
                                                strFilePath = folderPath + StringTable.Get(5405) + messageIndexForResultFile.ToString() + StringTable.Get(7937);

                                            // Without attachments, the HTML is rendered straight
                                            // to the final name. With attachments, it is rendered
                                            // to an intermediate file in folderPath,
                                            // StringTable.Get(7946) plus the extension, and
                                            // stamped into the final name afterwards. That
                                            // intermediate name is the same for every message.
                                            string strPdfSourcePath = strFilePath;
                                            if (oMessageOld.Attachments.Count > 0)
                                                strPdfSourcePath = folderPath + StringTable.Get(5405) + StringTable.Get(7946) + StringTable.Get(7937);
                                            var htmlToPdf = new HtmlToPdfConverter();
                                            try
                                            {
                                                // A rendering failure is swallowed here; the file
                                                // check below detects it.
                                                htmlToPdf.GeneratePdfFromFile(strConvertingMessage, null, strPdfSourcePath);
                                            }
                                            catch
                                            {
                                            }

                                            // Fallback: the HTML is copied to the system temp
                                            // directory, rendered there and the PDF copied back.
                                            // This second attempt has no try of its own, so a
                                            // failure abandons the message through the catch
                                            // around the branch.
                                            if (!File.Exists(strPdfSourcePath))
                                            {
                                                string strTempPdfPath = Path.GetTempPath() + StringTable.Get(7946) + StringTable.Get(7937);
                                                string strTempHtmlPath = Path.GetTempPath() + StringTable.Get(7946) + StringTable.Get(7526);
                                                if (File.Exists(strConvertingMessage))
                                                    File.Copy(strConvertingMessage, strTempHtmlPath, true);
                                                htmlToPdf.GeneratePdfFromFile(strTempHtmlPath, null, strTempPdfPath);
                                                if (File.Exists(strTempPdfPath))
                                                    File.Copy(strTempPdfPath, strPdfSourcePath, true);
                                                // Both temp files are removed whether or not the
                                                // second rendering succeeded.
                                                File.Delete(strTempHtmlPath);
                                                File.Delete(strTempPdfPath);
                                            }

                                            // The rendered PDF is always reopened with iTextSharp
                                            // and written through a PdfStamper to a second file,
                                            // StringTable.Get(7955) plus the extension. Only
                                            // messages with attachments keep that stamped copy.
                                            string destinationPdfFilePath = folderPath + StringTable.Get(5405) + StringTable.Get(7955) + StringTable.Get(7937);
                                            var pdfReader = new PdfReader(strPdfSourcePath);
                                            var pdfOutputStream = new FileStream(destinationPdfFilePath, FileMode.Create);
                                            var pdfStamper = new PdfStamper(pdfReader, pdfOutputStream);
                                            var pdfWriter = pdfStamper.Writer;
                                            // Each attachment is saved into folderPath under its
                                            // last path segment, embedded as a file attachment of
                                            // the PDF and then deleted. An attachment that fails
                                            // to save or embed is skipped.
                                            foreach (MapiAttachment oAtt in oMessageOld.Attachments)
                                            {
                                                string fileName = string.Empty;
                                                if (oAtt.LongFileName != null)
                                                    fileName = oAtt.LongFileName;
                                                else if (oAtt.DisplayName != null)
                                                    fileName = oAtt.DisplayName;
                                                else if (oAtt.FileName != null)
                                                    fileName = oAtt.FileName;
                                                try
                                                {
                                                    if (fileName != null)
                                                    {
                                                        oAtt.Save(folderPath + @"\" + AttachmentFileName(fileName));
                                                        string strAttachmentPath = folderPath + @"\" + AttachmentFileName(fileName);
                                                        // The saved file's full path is passed both as the
                                                        // file to embed and as its description.
                                                        var fs = PdfFileSpecification.FileEmbedded(pdfWriter, strAttachmentPath, strAttachmentPath, null);
                                                        pdfWriter.AddFileAttachment(strAttachmentPath, fs);
                                                        if (File.Exists(strAttachmentPath))
                                                            File.Delete(strAttachmentPath);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }

                                            // Closing the stamper writes the stamped PDF, which
                                            // must happen before the copy below.
                                            pdfStamper.Close();
                                            if (File.Exists(destinationPdfFilePath))
                                            {
                                                // With attachments, the unstamped intermediate is
                                                // deleted and the stamped copy takes the final name.
                                                // Without attachments, the stamped copy is
                                                // discarded, because the direct rendering is already
                                                // the result.
                                                if (oMessageOld.Attachments.Count > 0)
                                                {
                                                    if (File.Exists(strPdfSourcePath))
                                                        File.Delete(strPdfSourcePath);
                                                    File.Copy(destinationPdfFilePath, strFilePath);
                                                    File.Delete(destinationPdfFilePath);
                                                }
                                                else if (File.Exists(destinationPdfFilePath))
                                                    File.Delete(destinationPdfFilePath);
                                            }

                                            // The temporary HTML is removed last, after both
                                            // rendering attempts have used it.
                                            if (File.Exists(strConvertingMessage))
                                                File.Delete(strConvertingMessage);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // for printed output
                                    else if (iSavingType == 6)
                                    {
                                        // The MailPrinter branch starts from a temporary EML
                                        // instead of an MSG, then builds the same header-plus-body
                                        // HTML as the HTML branch, with the differences noted
                                        // below.
                                        string strTempFilePath = folderPath + StringTable.Get(7517) + messageIndexForResultFile.ToString() + StringTable.Get(7925);
                                        msgResult.Save(strTempFilePath, SaveOptions.DefaultEml);
                                        try
                                        {
                                            var convertingMessage = MailMessage.Load(strTempFilePath);
                                            string strConvertingMessage = folderPath + StringTable.Get(7517) + messageIndexForResultFile.ToString() + StringTable.Get(7526);
                                            convertingMessage.Save(strConvertingMessage, SaveOptions.DefaultHtml);
                                            if (File.Exists(strTempFilePath))
                                                File.Delete(strTempFilePath);
                                            var messageInBytes = File.ReadAllBytes(strConvertingMessage);
                                            var oMessageOld = MapiMessage.FromMailMessage(convertingMessage);
                                            // attachments
                                            var attach = string.Empty;
                                            foreach (MapiAttachment oAtt in oMessageOld.Attachments)
                                            {
                                                string fileName = string.Empty;
                                                string temporaryPath2;
                                                if (oAtt.LongFileName != null)
                                                    fileName = oAtt.LongFileName;
                                                else if (oAtt.DisplayName != null)
                                                    fileName = oAtt.DisplayName;
                                                else if (oAtt.FileName != null)
                                                    fileName = oAtt.FileName;
                                                // Only the last segment of the attachment's name is
                                                // kept, so C:\docs\a.pdf gives a.pdf. A name made
                                                // only of dots becomes empty, and the attachment is
                                                // then skipped.
                                                fileName = AttachmentFileName(fileName);
                                                // Attachments are saved into the directory
                                                // folderPath plus StringTable.Get(7966), created
                                                // when first needed and kept afterwards.
                                                string temporaryPath = folderPath + StringTable.Get(7966);
                                                if (!Directory.Exists(temporaryPath))
                                                {
                                                    Directory.CreateDirectory(temporaryPath);
                                                }

                                                temporaryPath2 = temporaryPath + StringTable.Get(5405) + fileName;
                                                // A name already present in that directory gets the
                                                // message number and StringTable.Get(6644) in front:
                                                // for message 7, report.pdf becomes 7, that text,
                                                // report.pdf.
                                                if (File.Exists(temporaryPath2))
                                                {
                                                    fileName = messageIndexForResultFile.ToString() + StringTable.Get(6644) + fileName;
                                                    temporaryPath2 = temporaryPath + StringTable.Get(5405) + fileName;
                                                }

                                                if (fileName.Length > 0)
                                                {
                                                    oAtt.Save(temporaryPath2);
                                                    attach += fileName;
                                                    attach += StringTable.Get(7537);
                                                }
                                            }
                                            // --------------------------------------------
                                            var fStringToAdd = string.Empty;
                                            var msgCode = string.Empty;
                                            try
                                            {
                                                // Here the encoding text is the fixed
                                                // StringTable.Get(7989) text, not the message's
                                                // BodyEncoding.
                                                msgCode = StringTable.Get(7989);
                                            }
                                            catch
                                            {
                                            }

                                            fStringToAdd = StringTable.Get(7540) + msgCode + StringTable.Get(7684);
                                            try
                                            {
                                                if (convertingMessage.Date.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7715) + convertingMessage.Date.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.From.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7757) + convertingMessage.From.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.To.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7778) + convertingMessage.To.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.CC.Count > 0)
                                                    fStringToAdd += StringTable.Get(7795) + convertingMessage.CC.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.Bcc.Count > 0)
                                                    fStringToAdd += StringTable.Get(7812) + convertingMessage.Bcc.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.Subject.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7831) + convertingMessage.Subject.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (attach.Length > 0)
                                                    fStringToAdd += StringTable.Get(7858) + attach.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            // ---------------------------------------------
                                            fStringToAdd += StringTable.Get(7891);
                                            fStringToAdd += Encoding.UTF8.GetString(messageInBytes);
                                            fStringToAdd += StringTable.Get(7896);
                                            // The built HTML replaces the message's HtmlBody, so
                                            // MailPrinter renders the header block and attachment
                                            // list together with the body. The same text is also
                                            // written to the temporary HTML file.
                                            convertingMessage.HtmlBody = fStringToAdd;
                                            File.WriteAllBytes(strConvertingMessage, Encoding.UTF8.GetBytes(fStringToAdd));
                                            string strFileName = string.Empty;
                                            string strFilePath = string.Empty;
                                            strFileName = FileNameFromSubject(convertingMessage, messageIndexForResultFile);
                                            strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(8000);
                                            if (File.Exists(strFilePath))
                                            {
                                                strFilePath = string.Empty;
                                                strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(6644) + messageIndexForResultFile.ToString() + StringTable.Get(8000);
                                            }

                                            try
                                            {
                                                using (var createFile = File.Create(strFilePath))
                                                {
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(strFilePath))
                                                File.Delete(strFilePath);
                                            else
                                                // if the file can't be created, use a simpler name
                                                strFilePath = folderPath + StringTable.Get(5405) + messageIndexForResultFile.ToString() + StringTable.Get(8000);
                                            // MailPrinter writes to the probed name with the
                                            // StringTable.Get(8000) extension, using default
                                            // formatting flags and the default PrintFormat.
                                            var printer = new MailPrinter();
                                            printer.FormattingFlags = default(MessageFormattingFlags);
                                            printer.Print(convertingMessage, strFilePath, default(PrintFormat));
                                            if (File.Exists(strConvertingMessage))
                                                File.Delete(strConvertingMessage);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // for DOC
                                    else if (iSavingType == 7)
                                    {
                                        // DOC output repeats the MailPrinter branch up to the
                                        // naming, including the attachment directory and the fixed
                                        // encoding text. It then hands the temporary HTML file to
                                        // the UseOffice converter.
                                        string strTempFilePath = folderPath + StringTable.Get(7517) + messageIndexForResultFile.ToString() + StringTable.Get(7925);
                                        msgResult.Save(strTempFilePath, SaveOptions.DefaultEml);
                                        try
                                        {
                                            var convertingMessage = MailMessage.Load(strTempFilePath);
                                            string strConvertingMessage = folderPath + StringTable.Get(7517) + messageIndexForResultFile.ToString() + StringTable.Get(7526);
                                            convertingMessage.Save(strConvertingMessage, SaveOptions.DefaultHtml);
                                            if (File.Exists(strTempFilePath))
                                                File.Delete(strTempFilePath);
                                            var messageInBytes = File.ReadAllBytes(strConvertingMessage);
                                            var oMessageOld = MapiMessage.FromMailMessage(convertingMessage);
                                            // attachments
                                            var attach = string.Empty;
                                            foreach (MapiAttachment oAtt in oMessageOld.Attachments)
                                            {
                                                string fileName = string.Empty;
                                                string temporaryPath2;
                                                if (oAtt.LongFileName != null)
                                                    fileName = oAtt.LongFileName;
                                                else if (oAtt.DisplayName != null)
                                                    fileName = oAtt.DisplayName;
                                                else if (oAtt.FileName != null)
                                                    fileName = oAtt.FileName;
                                                fileName = AttachmentFileName(fileName);
                                                string temporaryPath = folderPath + StringTable.Get(7966);
                                                if (!Directory.Exists(temporaryPath))
                                                {
                                                    Directory.CreateDirectory(temporaryPath);
                                                }

                                                temporaryPath2 = temporaryPath + StringTable.Get(5405) + fileName;
                                                if (File.Exists(temporaryPath2))
                                                {
                                                    fileName = messageIndexForResultFile.ToString() + StringTable.Get(6644) + fileName;
                                                    temporaryPath2 = temporaryPath + StringTable.Get(5405) + fileName;
                                                }

                                                if (fileName.Length > 0)
                                                {
                                                    oAtt.Save(temporaryPath2);
                                                    attach += fileName;
                                                    attach += StringTable.Get(7537);
                                                }
                                            }
                                            // --------------------------------------------
                                            var fStringToAdd = string.Empty;
                                            var msgCode = string.Empty;
                                            try
                                            {
                                                msgCode = StringTable.Get(7989);
                                            }
                                            catch
                                            {
                                            }

                                            fStringToAdd = StringTable.Get(7540) + msgCode + StringTable.Get(7684);
                                            try
                                            {
                                                if (convertingMessage.Date.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7715) + convertingMessage.Date.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.From.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7757) + convertingMessage.From.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.To.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7778) + convertingMessage.To.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.CC.Count > 0)
                                                    fStringToAdd += StringTable.Get(7795) + convertingMessage.CC.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.Bcc.Count > 0)
                                                    fStringToAdd += StringTable.Get(7812) + convertingMessage.Bcc.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.Subject.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7831) + convertingMessage.Subject.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (attach.Length > 0)
                                                    fStringToAdd += StringTable.Get(7858) + attach.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            // ---------------------------------------------
                                            fStringToAdd += StringTable.Get(7891);
                                            fStringToAdd += Encoding.UTF8.GetString(messageInBytes);
                                            fStringToAdd += StringTable.Get(7896);
                                            convertingMessage.HtmlBody = fStringToAdd;
                                            // The converter below reads this file, so the file
                                            // write, not HtmlBody, is what ends up in the
                                            // document.
                                            File.WriteAllBytes(strConvertingMessage, Encoding.UTF8.GetBytes(fStringToAdd));
                                            string strFileName = string.Empty;
                                            string strFilePath = string.Empty;
                                            strFileName = FileNameFromSubject(convertingMessage, messageIndexForResultFile);
                                            strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(8009);
                                            if (File.Exists(strFilePath))
                                            {
                                                strFilePath = string.Empty;
                                                strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(6644) + messageIndexForResultFile.ToString() + StringTable.Get(8009);
                                            }

                                            try
                                            {
                                                using (var createFile = File.Create(strFilePath))
                                                {
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(strFilePath))
                                                File.Delete(strFilePath);
                                            else
                                                // if the file can't be created, use a simpler name
                                                strFilePath = folderPath + StringTable.Get(5405) + messageIndexForResultFile.ToString() + StringTable.Get(8009);
                                            // Converts the header-plus-body HTML file to DOC at
                                            // the probed name with the StringTable.Get(8009)
                                            // extension. The temporary HTML is then deleted.
                                            oUseOfficeConverter.ConvertFile(strConvertingMessage, strFilePath, eDirection.HTML_to_DOC);
                                            if (File.Exists(strConvertingMessage))
                                                File.Delete(strConvertingMessage);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // for DOCX
                                    else if (iSavingType == 8)
                                    {
                                        // DOCX is the DOC branch with eDirection.HTML_to_DOCX and
                                        // the StringTable.Get(8018) extension; both use the
                                        // UseOffice instance created in btnConvert_Click.
                                        string strTempFilePath = folderPath + StringTable.Get(7517) + messageIndexForResultFile.ToString() + StringTable.Get(7925);
                                        msgResult.Save(strTempFilePath, SaveOptions.DefaultEml);
                                        try
                                        {
                                            var convertingMessage = MailMessage.Load(strTempFilePath);
                                            string strConvertingMessage = folderPath + StringTable.Get(7517) + messageIndexForResultFile.ToString() + StringTable.Get(7526);
                                            convertingMessage.Save(strConvertingMessage, SaveOptions.DefaultHtml);
                                            if (File.Exists(strTempFilePath))
                                                File.Delete(strTempFilePath);
                                            var messageInBytes = File.ReadAllBytes(strConvertingMessage);
                                            var oMessageOld = MapiMessage.FromMailMessage(convertingMessage);
                                            // attachments
                                            var attach = string.Empty;
                                            foreach (MapiAttachment oAtt in oMessageOld.Attachments)
                                            {
                                                string fileName = string.Empty;
                                                string temporaryPath2;
                                                if (oAtt.LongFileName != null)
                                                    fileName = oAtt.LongFileName;
                                                else if (oAtt.DisplayName != null)
                                                    fileName = oAtt.DisplayName;
                                                else if (oAtt.FileName != null)
                                                    fileName = oAtt.FileName;
                                                fileName = AttachmentFileName(fileName);
                                                string temporaryPath = folderPath + StringTable.Get(7966);
                                                if (!Directory.Exists(temporaryPath))
                                                {
                                                    Directory.CreateDirectory(temporaryPath);
                                                }

                                                temporaryPath2 = temporaryPath + StringTable.Get(5405) + fileName;
                                                if (File.Exists(temporaryPath2))
                                                {
                                                    fileName = messageIndexForResultFile.ToString() + StringTable.Get(6644) + fileName;
                                                    temporaryPath2 = temporaryPath + StringTable.Get(5405) + fileName;
                                                }

                                                if (fileName.Length > 0)
                                                {
                                                    oAtt.Save(temporaryPath2);
                                                    attach += fileName;
                                                    attach += StringTable.Get(7537);
                                                }
                                            }
                                            // --------------------------------------------
                                            var fStringToAdd = string.Empty;
                                            var msgCode = string.Empty;
                                            try
                                            {
                                                msgCode = StringTable.Get(7989);
                                            }
                                            catch
                                            {
                                            }

                                            fStringToAdd = StringTable.Get(7540) + msgCode + StringTable.Get(7684);
                                            try
                                            {
                                                if (convertingMessage.Date.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7715) + convertingMessage.Date.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.From.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7757) + convertingMessage.From.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.To.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7778) + convertingMessage.To.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.CC.Count > 0)
                                                    fStringToAdd += StringTable.Get(7795) + convertingMessage.CC.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.Bcc.Count > 0)
                                                    fStringToAdd += StringTable.Get(7812) + convertingMessage.Bcc.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (convertingMessage.Subject.ToString().Length > 0)
                                                    fStringToAdd += StringTable.Get(7831) + convertingMessage.Subject.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (attach.Length > 0)
                                                    fStringToAdd += StringTable.Get(7858) + attach.ToString() + StringTable.Get(7736);
                                            }
                                            catch
                                            {
                                            }

                                            // ---------------------------------------------
                                            fStringToAdd += StringTable.Get(7891);
                                            fStringToAdd += Encoding.UTF8.GetString(messageInBytes);
                                            fStringToAdd += StringTable.Get(7896);
                                            convertingMessage.HtmlBody = fStringToAdd;
                                            File.WriteAllBytes(strConvertingMessage, Encoding.UTF8.GetBytes(fStringToAdd));
                                            string strFileName = string.Empty;
                                            string strFilePath = string.Empty;
                                            strFileName = FileNameFromSubject(convertingMessage, messageIndexForResultFile);
                                            strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(8018);
                                            if (File.Exists(strFilePath))
                                            {
                                                strFilePath = string.Empty;
                                                strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(6644) + messageIndexForResultFile.ToString() + StringTable.Get(8018);
                                            }

                                            try
                                            {
                                                using (var createFile = File.Create(strFilePath))
                                                {
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(strFilePath))
                                                File.Delete(strFilePath);
                                            else
                                                // if the file can't be created, use a simpler name
                                                strFilePath = folderPath + StringTable.Get(5405) + messageIndexForResultFile.ToString() + StringTable.Get(8018);
                                            oUseOfficeConverter.ConvertFile(strConvertingMessage, strFilePath, eDirection.HTML_to_DOCX);
                                            if (File.Exists(strConvertingMessage))
                                                File.Delete(strConvertingMessage);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // for EML with calendar entries collected into one file
                                    else if (iSavingType == 9)
                                    {
                                        string strFileName = string.Empty;
                                        string strFilePath = string.Empty;
                                        // In a calendar folder, each item is written as its own
                                        // ICS file, named with StringTable.Get(8027), the message
                                        // number and StringTable.Get(8046). It is then appended to
                                        // one combined file in the same directory and deleted.
                                        if (blCalendarFolder)
                                        {
                                            try
                                            {
                                                strFilePath = strCalendarExportFolder + StringTable.Get(5405) + StringTable.Get(8027) + messageIndexForResultFile.ToString() + StringTable.Get(8046);
                                                string strCalendarFilePath = string.Empty;
                                                strCalendarFilePath = strCalendarExportFolder + StringTable.Get(5405) + StringTable.Get(8055) + StringTable.Get(8046);
                                                // The cast throws for an item that isn't a
                                                // MapiCalendar, and the catch skips that item. A
                                                // null result is skipped by the check below.
                                                var cs = (MapiCalendar)messageMapi.ToMapiMessageItem();
                                                if (cs != null)
                                                {
                                                    cs.Save(strFilePath, AppointmentSaveFormat.Ics);
                                                    try
                                                    {
                                                        // The single-item file is read as UTF-8 text and
                                                        // appended with File.AppendAllText, which creates
                                                        // the combined file on its first call.
                                                        var Bytes = File.ReadAllBytes(strFilePath);
                                                        string result = Encoding.UTF8.GetString(Bytes);
                                                        // The StringTable.Get(7891) separator is written
                                                        // only when the combined file already exists, so the
                                                        // first entry starts the file without it. Three
                                                        // items give item 1, separator, item 2, separator,
                                                        // item 3.
                                                        if (File.Exists(strCalendarFilePath))
                                                            File.AppendAllText(strCalendarFilePath, StringTable.Get(7891));
                                                        File.AppendAllText(strCalendarFilePath, result);
                                                        File.Delete(strFilePath);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else
                                        {
                                            // Folders that are not calendars get EML files named
                                            // as in the EML branch.
                                            strFileName = FileNameFromSubject(msgResult, messageIndexForResultFile);
                                            strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(7925);
                                            if (File.Exists(strFilePath))
                                            {
                                                strFilePath = string.Empty;
                                                strFilePath = folderPath + StringTable.Get(5405) + strFileName + StringTable.Get(6644) + messageIndexForResultFile.ToString() + StringTable.Get(7925);
                                            }

                                            try
                                            {
                                                using (var createFile = File.Create(strFilePath))
                                                {
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(strFilePath))
                                                File.Delete(strFilePath);
                                            else
                                                // if the file can't be created, use a simpler name
                                                strFilePath = folderPath + StringTable.Get(5405) + messageIndexForResultFile.ToString() + StringTable.Get(7925);
                                            msgResult.Save(strFilePath, SaveOptions.DefaultEml);
                                            // Each file's last-write time is set to the message
                                            // date, so its modification time shows when the
                                            // message was dated.
                                            File.SetLastWriteTime(strFilePath, msgResult.Date);
                                        }
                                    }

                                    // for Lotus Notes database
                                    else if (iSavingType == 10)
                                    {
                                        // Notes output works in the system temp directory. The
                                        // message is saved there as MSG, reloaded and rendered to
                                        // HTML, with StringTable.Get(8080) and the message number
                                        // in both names. Nothing is imported unless the HTML file
                                        // exists.
                                        string strTempFolder = Path.GetTempPath();
                                        string strTempFilePath = strTempFolder + StringTable.Get(8080) + messageIndexForResultFile.ToString() + StringTable.Get(7499);
                                        msgResult.Save(strTempFilePath, SaveOptions.DefaultMsgUnicode);
                                        try
                                        {
                                            var convertingMessage = MailMessage.Load(strTempFilePath);
                                            string strConvertingMessage = strTempFolder + StringTable.Get(8080) + messageIndexForResultFile.ToString() + StringTable.Get(7526);
                                            convertingMessage.Save(strConvertingMessage, SaveOptions.DefaultHtml);
                                            if (File.Exists(strConvertingMessage))
                                            {
                                                // Folders whose container class equals
                                                // StringTable.Get(18) are imported as contacts, with
                                                // their items cast to MapiContact. An exact match is
                                                // required here, unlike the StartsWith test used
                                                // when creating PST folders.
                                                if (folderInfo.ContainerClass == StringTable.Get(18))
                                                {
                                                    try
                                                    {
                                                        // The contacts database is created once per run from
                                                        // the template StringTable.Get(8087) at
                                                        // lotus_ContactsDatabaseName. Reader access is
                                                        // granted for StringTable.Get(6866).
                                                        if (ldb_ExportDatabase == null)
                                                        {
                                                            NotesDatabase oTemplateDatabase = nd_ExportSession.GetDatabase("", StringTable.Get(8087), true);
                                                            ldb_ExportDatabase = oTemplateDatabase.CreateFromTemplate("", lotus_ContactsDatabaseName, true, 0);
                                                            ldb_ExportDatabase.GrantAccess(StringTable.Get(6866), ACLLEVEL.ACLLEVEL_READER);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        // When creation fails, a message box is shown and
                                                        // the field stays null. The current contact is then
                                                        // not imported, and the next contact tries the
                                                        // creation again.
                                                        TopMostMessageBox.Show(StringTable.Get(8112), strMessageBoxCaption, MessageBoxButtons.OK);
                                                    }

                                                    try
                                                    {
                                                        if (ldb_ExportDatabase != null)
                                                        {
                                                            // Each contact becomes one document. Two fixed items
                                                            // get StringTable.Get(8255), then each contact field
                                                            // is written in its own try, so a missing part such
                                                            // as a null WorkAddress skips only that item.
                                                            var contactMapiMessage = (MapiContact)messageMapi.ToMapiMessageItem();
                                                            var oDocBase = ldb_ExportDatabase.CreateDocument();
                                                            oDocBase.ReplaceItemValue(StringTable.Get(8246), StringTable.Get(8255));
                                                            oDocBase.ReplaceItemValue(StringTable.Get(8268), StringTable.Get(8255));
                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8277), contactMapiMessage.NameInfo.DisplayName);
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8294), contactMapiMessage.NameInfo.DisplayName);
                                                                var displayName = contactMapiMessage.NameInfo.DisplayName.Trim();
                                                                var strSplitter = new char[1] { ' ' };
                                                                var displayNameParts = displayName.Split(strSplitter);
                                                                // An empty given name or surname is taken from the
                                                                // display name split on spaces. For Ann Lee Smith
                                                                // with both empty, the first name is Ann and the
                                                                // last name Lee. A null name part throws, and the
                                                                // catch skips the remaining name items.
                                                                var firstName = contactMapiMessage.NameInfo.GivenName;
                                                                if (firstName.Trim() == string.Empty && contactMapiMessage.NameInfo.DisplayName.Trim() != string.Empty)
                                                                {
                                                                    firstName = contactMapiMessage.NameInfo.DisplayName.Trim().Split(strSplitter)[0];
                                                                }

                                                                oDocBase.ReplaceItemValue(StringTable.Get(8317), firstName);
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8336), contactMapiMessage.NameInfo.MiddleName);
                                                                var lastName = contactMapiMessage.NameInfo.Surname;
                                                                if (lastName.Trim() == string.Empty && displayNameParts.Length > 1)
                                                                    lastName = displayNameParts[1].Trim();
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8363), lastName);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8380), contactMapiMessage.Telephones.MobileTelephoneNumber);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8411), contactMapiMessage.PhysicalAddresses.WorkAddress.City);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8432), contactMapiMessage.ElectronicAddresses.Email1.EmailAddress);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8455), contactMapiMessage.ProfessionalInfo.Title);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8466), contactMapiMessage.ProfessionalInfo.CompanyName);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8489), contactMapiMessage.PhysicalAddresses.WorkAddress.Country);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8516), contactMapiMessage.PhysicalAddresses.WorkAddress.PostalCode);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8535), contactMapiMessage.PhysicalAddresses.WorkAddress.StateOrProvince);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8558), contactMapiMessage.PhysicalAddresses.WorkAddress.Street);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8597), contactMapiMessage.ElectronicAddresses.BusinessFax.FaxNumber);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8558), contactMapiMessage.Telephones.BusinessTelephoneNumber);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8638), contactMapiMessage.ProfessionalInfo.DepartmentName);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8659), contactMapiMessage.PhysicalAddresses.HomeAddress.City);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8668), contactMapiMessage.PhysicalAddresses.HomeAddress.Country);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8683), contactMapiMessage.PhysicalAddresses.HomeAddress.PostalCode);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8690), contactMapiMessage.PhysicalAddresses.HomeAddress.StateOrProvince);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8701), contactMapiMessage.PhysicalAddresses.HomeAddress.Street);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8728), contactMapiMessage.ElectronicAddresses.HomeFax.FaxNumber);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8765), contactMapiMessage.Telephones.HomeTelephoneNumber);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            try
                                                            {
                                                                oDocBase.ReplaceItemValue(StringTable.Get(8788), contactMapiMessage.PersonalInfo.BusinessHomePage);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            // The document is saved and filed into a Notes
                                                            // folder named by strCurrentFolder, the PST path of
                                                            // the source folder.
                                                            oDocBase.Save(true, true, false);
                                                            oDocBase.PutInFolder(strCurrentFolder, true);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else if (folderInfo.ContainerClass == StringTable.Get(109))
                                                {
                                                    // Folders whose class equals StringTable.Get(109)
                                                    // become calendar documents in the mail database.
                                                    // The item is cast to MapiCalendar, and an item of
                                                    // another type throws into the catch, which skips
                                                    // it.
                                                    try
                                                    {
                                                        var cs = (MapiCalendar)messageMapi.ToMapiMessageItem();
                                                        var doc = ldb_MailDatabase.CreateDocument();
                                                        doc.ReplaceItemValue(StringTable.Get(8246), StringTable.Get(8803));
                                                        try
                                                        {
                                                            doc.ReplaceItemValue(StringTable.Get(8826), StringTable.Get(966));
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            // The start time is written into four items,
                                                            // StringTable.Get(8857), 312, 8884 and 8917, all in
                                                            // one try, so if StartDate fails none of them is
                                                            // set.
                                                            var startTime = cs.StartDate;
                                                            doc.ReplaceItemValue(StringTable.Get(8857), startTime);
                                                            doc.ReplaceItemValue(StringTable.Get(312), startTime);
                                                            doc.ReplaceItemValue(StringTable.Get(8884), startTime);
                                                            doc.ReplaceItemValue(StringTable.Get(8917), startTime);
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            var endTime = cs.EndDate;
                                                            doc.ReplaceItemValue(StringTable.Get(8938), endTime);
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            doc.ReplaceItemValue(StringTable.Get(367), cs.Subject);
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            doc.ReplaceItemValue(StringTable.Get(8961), cs.Location);
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            // Two items receive the fixed StringTable.Get(635)
                                                            // text.
                                                            doc.ReplaceItemValue(StringTable.Get(8978), StringTable.Get(635));
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            doc.ReplaceItemValue(StringTable.Get(9005), StringTable.Get(635));
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            doc.ReplaceItemValue(StringTable.Get(9028), cs.Body);
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        // ComputeWithForm runs before saving, so the items
                                                        // set above are evaluated with the document's form.
                                                        // The document is then saved and filed like
                                                        // contacts.
                                                        doc.ComputeWithForm(true, false);
                                                        doc.Save(true, false, false);
                                                        doc.PutInFolder(strCurrentFolder, true);
                                                        doc = null;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        // All other folders are imported as mail.
                                                        // Attachments come straight from the source PST
                                                        // through ExtractAttachments.
                                                        var mapiAttachColl = pst.ExtractAttachments(messageInfo);
                                                        var alternatives = msgResult.LinkedResources;
                                                        var fileStrlist = new ArrayList();
                                                        // Linked resources of msgResult are saved under the
                                                        // StringTable.Get(9037) temp directory, each by the
                                                        // last segment of its content-type name.
                                                        string attachmentDir = Path.GetTempPath() + StringTable.Get(9037);
                                                        if (!Directory.Exists(attachmentDir))
                                                        {
                                                            Directory.CreateDirectory(attachmentDir);
                                                        }

                                                        foreach (var al in alternatives)
                                                        {
                                                            try
                                                            {
                                                                al.Save(attachmentDir + AttachmentFileName(al.ContentType.Name));
                                                                fileStrlist.Add(attachmentDir + AttachmentFileName(al.ContentType.Name));
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        // --------------------------------------------
                                                        var doc = ldb_MailDatabase.CreateDocument();
                                                        var oStream = nd_ExportSession.CreateStream();
                                                        // The body is the MAPI message's HTML when there is
                                                        // any. Otherwise the HTML rendered earlier is read
                                                        // back as UTF-8, so messages without an HTML body
                                                        // still get one.
                                                        if (messageMapi.BodyHtml.Length == 0)
                                                        {
                                                            byte[] messageInBytes = File.ReadAllBytes(strConvertingMessage);
                                                            string result = Encoding.UTF8.GetString(messageInBytes);
                                                            oStream.WriteText(result, EOL_TYPE.EOL_NONE);
                                                        }
                                                        else
                                                        {
                                                            oStream.WriteText(messageMapi.BodyHtml, EOL_TYPE.EOL_NONE);
                                                        }

                                                        // The body goes into a MIME entity named
                                                        // StringTable.Get(9028), with StringTable.Get(9046)
                                                        // as its content type and 8-bit identity encoding.
                                                        doc.CreateMIMEEntity(StringTable.Get(9028)).SetContentFromText(oStream, StringTable.Get(9046), MIME_ENCODING.ENC_IDENTITY_8BIT);
                                                        // The document's StringTable.Get(8246) item gets
                                                        // StringTable.Get(9093) here; contacts and calendar
                                                        // entries set the same item to other texts.
                                                        doc.ReplaceItemValue(StringTable.Get(8246), StringTable.Get(9093));
                                                        try
                                                        {
                                                            doc.ReplaceItemValue(StringTable.Get(367), messageMapi.Subject);
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            doc.ReplaceItemValue(StringTable.Get(9102), messageMapi.DisplayTo);
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            doc.ReplaceItemValue(StringTable.Get(9115), messageMapi.DisplayCc);
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            doc.ReplaceItemValue(StringTable.Get(9128), messageMapi.DisplayBcc);
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            doc.ReplaceItemValue(StringTable.Get(9151), convertingMessage.From.ToString());
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        try
                                                        {
                                                            // The date comes from msgResult, while sender,
                                                            // subject and recipients come from the MAPI message
                                                            // or the reloaded copy.
                                                            doc.ReplaceItemValue(StringTable.Get(9160), msgResult.Date);
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        // Linked resources are embedded into one rich text
                                                        // item, StringTable.Get(9181), and each saved file
                                                        // is deleted right after embedding. The list is then
                                                        // cleared and reused for attachments.
                                                        var rtItem = doc.CreateRichTextItem(StringTable.Get(9181));
                                                        foreach (string file in fileStrlist)
                                                        {
                                                            try
                                                            {
                                                                rtItem.EmbedObject(EMBED_TYPE.EMBED_ATTACHMENT, "", file, StringTable.Get(9181));
                                                                File.Delete(file);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }

                                                        fileStrlist.Clear();
                                                        var attachmentEnumerator = mapiAttachColl.GetEnumerator();
                                                        while (attachmentEnumerator.MoveNext())
                                                        {
                                                            var attachment = attachmentEnumerator.Current;
                                                            try
                                                            {
                                                                // Attachments are saved under their last path
                                                                // segment and embedded into the same rich text item.
                                                                // Their files are kept until the document has been
                                                                // saved and then deleted.
                                                                var filestr = attachmentDir + AttachmentFileName(attachment.LongFileName);
                                                                attachment.Save(filestr);
                                                                fileStrlist.Add(filestr);
                                                                rtItem.EmbedObject(EMBED_TYPE.EMBED_ATTACHMENT, "", filestr, StringTable.Get(9181));
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }

                                                        doc.Save(true, true, false);
                                                        // Filed into the Notes folder named by the source
                                                        // folder's PST path, as with contacts and calendar
                                                        // entries.
                                                        doc.PutInFolder(strCurrentFolder, true);
                                                        foreach (string file in fileStrlist)
                                                        {
                                                            try
                                                            {
                                                                File.Delete(file);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }

                                                        try
                                                        {
                                                            // A temp directory named by StringTable.Get(9202) is
                                                            // removed with its contents; a failure is ignored.
                                                            string path = Path.GetTempPath() + StringTable.Get(9202);
                                                            Directory.Delete(path, true);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }

                                                // Both temporary files are removed after any of the
                                                // three imports.
                                                File.Delete(strConvertingMessage);
                                                File.Delete(strTempFilePath);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                        // The MBOX writer is disposed once the folder's messages are done, which
                        // completes its file before the subfolders are processed.
                        if (iSavingType == 4 && oMboxWriter != null)
                            oMboxWriter.Dispose();
                    }
                }

                // Subfolders are visited after this folder's own messages, depth-first. Each
                // receives this folder's paths and folderInfo_Write. An exception anywhere above
                // lands in the outer catch and skips them.
                if (folderInfo.HasSubFolders == false)
                    strProcessingFolderName = string.Empty;
                else
                {
                    strProcessingFolderName = strFolderTechnicalName;
                    // A folder named StringTable.Get(3274) clears strProcessingFolderName before
                    // descending; the recursion itself is the same in both branches.
                    if (strProcessingFolderName == StringTable.Get(3274))
                    {
                        strProcessingFolderName = string.Empty;
                        foreach (var f in folderInfo.GetSubFolders())
                        {
                            ReadFolderStructure(iSavingType, f, pst, folderInfo_Write, folderPath, strTreePath, strCurrentFolder);
                        }
                    }
                    else
                    {
                        foreach (var f in folderInfo.GetSubFolders())
                        {
                            ReadFolderStructure(iSavingType, f, pst, folderInfo_Write, folderPath, strTreePath, strCurrentFolder);
                        }
                    }
                }
            }
            catch
            {
                // Only the MBOX writer is released on failure. The exception is swallowed, and the
                // caller goes on with the next sibling folder.
                if (iSavingType == 4 && oMboxWriter != null)
                    oMboxWriter.Dispose();
            }
        }

        /// <summary>
        /// Reduces an attachment name to its last segment after any backslash, slash or colon, so
        /// C:\docs\a.pdf becomes a.pdf. Null or empty input is returned unchanged.
        /// </summary>
        private static string AttachmentFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            int separatorPosition = name.LastIndexOfAny(new char[] { '\\', '/', ':' });
            string lastPart = separatorPosition == -1 ? name : name.Substring(separatorPosition + 1);
            // A segment made only of dots and spaces, such as .. at the end of a name, gives an
            // empty string, which several callers treat as no usable name.
            if (lastPart.Trim().Trim('.').Length == 0)
                return string.Empty;
            return lastPart;
        }
    }
}
