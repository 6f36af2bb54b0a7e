namespace NorreRen
{
    partial class frmMainControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblPstPath = new System.Windows.Forms.Label();
            this.txtPstPath = new System.Windows.Forms.TextBox();
            this.btnOpen = new System.Windows.Forms.Button();
            this.tvFolders = new System.Windows.Forms.TreeView();
            this.lblOutputType = new System.Windows.Forms.Label();
            this.cmbOutputType = new System.Windows.Forms.ComboBox();
            this.lblOutputFolder = new System.Windows.Forms.Label();
            this.txtOutputFolder = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.chkSaveFolderStructure = new System.Windows.Forms.CheckBox();
            this.chkReindexPst = new System.Windows.Forms.CheckBox();
            this.numPstSize = new System.Windows.Forms.NumericUpDown();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnConvert = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numPstSize)).BeginInit();
            this.SuspendLayout();
            //
            // lblPstPath
            //
            this.lblPstPath.AutoSize = true;
            this.lblPstPath.Location = new System.Drawing.Point(12, 15);
            this.lblPstPath.Name = "lblPstPath";
            this.lblPstPath.Text = "PST file:";
            //
            // txtPstPath
            //
            this.txtPstPath.Location = new System.Drawing.Point(110, 12);
            this.txtPstPath.Name = "txtPstPath";
            this.txtPstPath.ReadOnly = true;
            this.txtPstPath.Size = new System.Drawing.Size(410, 20);
            this.txtPstPath.TabIndex = 0;
            //
            // btnOpen
            //
            this.btnOpen.Location = new System.Drawing.Point(530, 10);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(82, 24);
            this.btnOpen.TabIndex = 1;
            this.btnOpen.Text = "Open...";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            //
            // tvFolders
            //
            this.tvFolders.CheckBoxes = true;
            this.tvFolders.Location = new System.Drawing.Point(12, 42);
            this.tvFolders.Name = "tvFolders";
            this.tvFolders.PathSeparator = "\\";
            this.tvFolders.Size = new System.Drawing.Size(600, 250);
            this.tvFolders.TabIndex = 2;
            //
            // lblOutputType
            //
            this.lblOutputType.AutoSize = true;
            this.lblOutputType.Location = new System.Drawing.Point(12, 305);
            this.lblOutputType.Name = "lblOutputType";
            this.lblOutputType.Text = "Save as:";
            //
            // cmbOutputType
            //
            this.cmbOutputType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOutputType.Items.AddRange(new object[] {
            "PST",
            "MSG",
            "EML",
            "HTML",
            "EMLX",
            "MBOX",
            "PDF with attachments",
            "Printed (XPS)",
            "MHTML",
            "DOC",
            "DOCX",
            "EML, calendars as ICS",
            "Lotus Notes database"});
            this.cmbOutputType.Location = new System.Drawing.Point(110, 302);
            this.cmbOutputType.Name = "cmbOutputType";
            this.cmbOutputType.Size = new System.Drawing.Size(200, 21);
            this.cmbOutputType.TabIndex = 3;
            //
            // lblOutputFolder
            //
            this.lblOutputFolder.AutoSize = true;
            this.lblOutputFolder.Location = new System.Drawing.Point(12, 335);
            this.lblOutputFolder.Name = "lblOutputFolder";
            this.lblOutputFolder.Text = "Output folder:";
            //
            // txtOutputFolder
            //
            this.txtOutputFolder.Location = new System.Drawing.Point(110, 332);
            this.txtOutputFolder.Name = "txtOutputFolder";
            this.txtOutputFolder.Size = new System.Drawing.Size(410, 20);
            this.txtOutputFolder.TabIndex = 4;
            //
            // btnBrowse
            //
            this.btnBrowse.Location = new System.Drawing.Point(530, 330);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(82, 24);
            this.btnBrowse.TabIndex = 5;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            //
            // chkSaveFolderStructure
            //
            this.chkSaveFolderStructure.AutoSize = true;
            this.chkSaveFolderStructure.Location = new System.Drawing.Point(12, 364);
            this.chkSaveFolderStructure.Name = "chkSaveFolderStructure";
            this.chkSaveFolderStructure.TabIndex = 6;
            this.chkSaveFolderStructure.Text = "Keep the folder structure";
            //
            // chkReindexPst
            //
            this.chkReindexPst.AutoSize = true;
            this.chkReindexPst.Location = new System.Drawing.Point(250, 364);
            this.chkReindexPst.Name = "chkReindexPst";
            this.chkReindexPst.TabIndex = 7;
            this.chkReindexPst.Text = "Split the PST at (MB):";
            //
            // numPstSize
            //
            this.numPstSize.Location = new System.Drawing.Point(430, 362);
            this.numPstSize.Maximum = new decimal(new int[] { 50000, 0, 0, 0 });
            this.numPstSize.Name = "numPstSize";
            this.numPstSize.Size = new System.Drawing.Size(90, 20);
            this.numPstSize.TabIndex = 8;
            this.numPstSize.Value = new decimal(new int[] { 2000, 0, 0, 0 });
            //
            // progressBar
            //
            this.progressBar.Location = new System.Drawing.Point(12, 394);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(600, 20);
            //
            // lblStatus
            //
            this.lblStatus.Location = new System.Drawing.Point(12, 425);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(500, 20);
            //
            // btnConvert
            //
            this.btnConvert.Location = new System.Drawing.Point(530, 422);
            this.btnConvert.Name = "btnConvert";
            this.btnConvert.Size = new System.Drawing.Size(82, 24);
            this.btnConvert.TabIndex = 9;
            this.btnConvert.Text = "Convert";
            this.btnConvert.Click += new System.EventHandler(this.btnConvert_Click);
            //
            // frmMainControl
            //
            this.ClientSize = new System.Drawing.Size(624, 458);
            this.Controls.Add(this.lblPstPath);
            this.Controls.Add(this.txtPstPath);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.tvFolders);
            this.Controls.Add(this.lblOutputType);
            this.Controls.Add(this.cmbOutputType);
            this.Controls.Add(this.lblOutputFolder);
            this.Controls.Add(this.txtOutputFolder);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.chkSaveFolderStructure);
            this.Controls.Add(this.chkReindexPst);
            this.Controls.Add(this.numPstSize);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnConvert);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmMainControl";
            this.Text = "NorreRen";
            ((System.ComponentModel.ISupportInitialize)(this.numPstSize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblPstPath;
        private System.Windows.Forms.TextBox txtPstPath;
        private System.Windows.Forms.Button btnOpen;
        internal System.Windows.Forms.TreeView tvFolders;
        private System.Windows.Forms.Label lblOutputType;
        internal System.Windows.Forms.ComboBox cmbOutputType;
        private System.Windows.Forms.Label lblOutputFolder;
        internal System.Windows.Forms.TextBox txtOutputFolder;
        private System.Windows.Forms.Button btnBrowse;
        internal System.Windows.Forms.CheckBox chkSaveFolderStructure;
        internal System.Windows.Forms.CheckBox chkReindexPst;
        internal System.Windows.Forms.NumericUpDown numPstSize;
        private System.Windows.Forms.ProgressBar progressBar;
        internal System.Windows.Forms.Label lblStatus;
        internal System.Windows.Forms.Button btnConvert;
    }
}
