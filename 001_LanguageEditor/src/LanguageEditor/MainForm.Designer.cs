namespace LanguageEditor
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.saveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportFontMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.languageMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.statusMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.statusNewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusUnfinishedMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusFinishedMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.adminMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.addStatementMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addLanguageMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.charsetMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.fontMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.glyphFramesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.searchMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gaugeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceLanguageMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contrastMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lockDisplayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.datarateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.onlineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flashMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statementGrid = new SourceGrid.Grid();
            this.charsetGrid = new SourceGrid.Grid();
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.flashSaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.languageMenu,
            this.statusMenu,
            this.adminMenu,
            this.charsetMenu,
            this.deviceMenu});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(800, 24);
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveMenuItem,
            this.exportFontMenuItem,
            this.exitMenuItem});
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Text = "&File";
            // 
            // saveMenuItem
            // 
            this.saveMenuItem.Name = "saveMenuItem";
            this.saveMenuItem.Text = "&Save";
            this.saveMenuItem.Click += new System.EventHandler(this.saveMenuItem_Click);
            // 
            // exportFontMenuItem
            // 
            this.exportFontMenuItem.Name = "exportFontMenuItem";
            this.exportFontMenuItem.Text = "&Export font...";
            this.exportFontMenuItem.Click += new System.EventHandler(this.exportFontMenuItem_Click);
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Text = "E&xit";
            this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
            // 
            // languageMenu
            // 
            this.languageMenu.Name = "languageMenu";
            this.languageMenu.Text = "&Language";
            // 
            // statusMenu
            // 
            this.statusMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusNewMenuItem,
            this.statusUnfinishedMenuItem,
            this.statusFinishedMenuItem});
            this.statusMenu.Name = "statusMenu";
            this.statusMenu.Text = "&Status";
            // 
            // statusNewMenuItem
            // 
            this.statusNewMenuItem.Name = "statusNewMenuItem";
            this.statusNewMenuItem.Tag = LanguageEditor.LanguageStatus.StatusNew;
            this.statusNewMenuItem.Text = "New";
            this.statusNewMenuItem.Click += new System.EventHandler(this.statusItem_Click);
            // 
            // statusUnfinishedMenuItem
            // 
            this.statusUnfinishedMenuItem.Name = "statusUnfinishedMenuItem";
            this.statusUnfinishedMenuItem.Tag = LanguageEditor.LanguageStatus.StatusUnfinished;
            this.statusUnfinishedMenuItem.Text = "Unfinished";
            this.statusUnfinishedMenuItem.Click += new System.EventHandler(this.statusItem_Click);
            // 
            // statusFinishedMenuItem
            // 
            this.statusFinishedMenuItem.Name = "statusFinishedMenuItem";
            this.statusFinishedMenuItem.Tag = LanguageEditor.LanguageStatus.StatusFinished;
            this.statusFinishedMenuItem.Text = "Finished";
            this.statusFinishedMenuItem.Click += new System.EventHandler(this.statusItem_Click);
            // 
            // adminMenu
            // 
            this.adminMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addStatementMenuItem,
            this.addLanguageMenuItem});
            this.adminMenu.Name = "adminMenu";
            this.adminMenu.Text = "&Admin";
            // 
            // addStatementMenuItem
            // 
            this.addStatementMenuItem.Name = "addStatementMenuItem";
            this.addStatementMenuItem.Text = "Add &statement...";
            this.addStatementMenuItem.Click += new System.EventHandler(this.addStatementMenuItem_Click);
            // 
            // addLanguageMenuItem
            // 
            this.addLanguageMenuItem.Name = "addLanguageMenuItem";
            this.addLanguageMenuItem.Text = "Add &language...";
            this.addLanguageMenuItem.Click += new System.EventHandler(this.addLanguageMenuItem_Click);
            // 
            // charsetMenu
            // 
            this.charsetMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fontMenuItem,
            this.generateMenuItem,
            this.glyphFramesMenuItem});
            this.charsetMenu.Name = "charsetMenu";
            this.charsetMenu.Text = "&Charset";
            // 
            // fontMenuItem
            // 
            this.fontMenuItem.Name = "fontMenuItem";
            this.fontMenuItem.Text = "&Font...";
            this.fontMenuItem.Click += new System.EventHandler(this.fontMenuItem_Click);
            // 
            // generateMenuItem
            // 
            this.generateMenuItem.Name = "generateMenuItem";
            this.generateMenuItem.Text = "&Generate";
            this.generateMenuItem.Click += new System.EventHandler(this.generateMenuItem_Click);
            // 
            // glyphFramesMenuItem
            // 
            this.glyphFramesMenuItem.Name = "glyphFramesMenuItem";
            this.glyphFramesMenuItem.Text = "Glyph &frames";
            this.glyphFramesMenuItem.Click += new System.EventHandler(this.glyphFramesMenuItem_Click);
            // 
            // deviceMenu
            // 
            this.deviceMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.searchMenuItem,
            this.gaugeMenuItem,
            this.downloadMenuItem,
            this.deviceLanguageMenuItem,
            this.contrastMenuItem,
            this.lockDisplayMenuItem,
            this.datarateMenuItem,
            this.filterMenuItem,
            this.onlineMenuItem,
            this.flashMenuItem});
            this.deviceMenu.Name = "deviceMenu";
            this.deviceMenu.Text = "&Device";
            // 
            // searchMenuItem
            // 
            this.searchMenuItem.Name = "searchMenuItem";
            this.searchMenuItem.Text = "&Search";
            this.searchMenuItem.Click += new System.EventHandler(this.searchMenuItem_Click);
            // 
            // gaugeMenuItem
            // 
            this.gaugeMenuItem.Name = "gaugeMenuItem";
            this.gaugeMenuItem.Text = "&Gauge";
            // 
            // downloadMenuItem
            // 
            this.downloadMenuItem.Name = "downloadMenuItem";
            this.downloadMenuItem.Text = "&Download language";
            this.downloadMenuItem.Click += new System.EventHandler(this.downloadMenuItem_Click);
            // 
            // deviceLanguageMenuItem
            // 
            this.deviceLanguageMenuItem.Name = "deviceLanguageMenuItem";
            this.deviceLanguageMenuItem.Text = "Device &language...";
            this.deviceLanguageMenuItem.Click += new System.EventHandler(this.deviceLanguageMenuItem_Click);
            // 
            // contrastMenuItem
            // 
            this.contrastMenuItem.Name = "contrastMenuItem";
            this.contrastMenuItem.Text = "&Contrast...";
            this.contrastMenuItem.Click += new System.EventHandler(this.contrastMenuItem_Click);
            // 
            // lockDisplayMenuItem
            // 
            this.lockDisplayMenuItem.Name = "lockDisplayMenuItem";
            this.lockDisplayMenuItem.CheckOnClick = true;
            this.lockDisplayMenuItem.Text = "Loc&k display";
            this.lockDisplayMenuItem.Click += new System.EventHandler(this.lockDisplayMenuItem_Click);
            // 
            // datarateMenuItem
            // 
            this.datarateMenuItem.Name = "datarateMenuItem";
            this.datarateMenuItem.Text = "Data &rate...";
            this.datarateMenuItem.Click += new System.EventHandler(this.datarateMenuItem_Click);
            // 
            // filterMenuItem
            // 
            this.filterMenuItem.Name = "filterMenuItem";
            this.filterMenuItem.CheckOnClick = true;
            this.filterMenuItem.Text = "Serial-number &filter";
            this.filterMenuItem.Click += new System.EventHandler(this.filterMenuItem_Click);
            // 
            // onlineMenuItem
            // 
            this.onlineMenuItem.Name = "onlineMenuItem";
            this.onlineMenuItem.Text = "Receive &online record";
            this.onlineMenuItem.Click += new System.EventHandler(this.onlineMenuItem_Click);
            // 
            // flashMenuItem
            // 
            this.flashMenuItem.Name = "flashMenuItem";
            this.flashMenuItem.Text = "Read flash to f&ile...";
            this.flashMenuItem.Click += new System.EventHandler(this.flashMenuItem_Click);
            // 
            // statementGrid
            // 
            this.statementGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statementGrid.Name = "statementGrid";
            this.statementGrid.ValueChanged += new System.EventHandler<SourceGrid.CellContext>(this.statementGrid_ValueChanged);
            // 
            // charsetGrid
            // 
            this.charsetGrid.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.charsetGrid.Name = "charsetGrid";
            this.charsetGrid.Size = new System.Drawing.Size(800, 180);
            // 
            // flashSaveFileDialog
            // 
            this.flashSaveFileDialog.Filter = "CSV files|*.csv|All files|*.*";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.statementGrid);
            this.Controls.Add(this.charsetGrid);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainForm";
            this.Text = "Language Editor";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        internal System.Windows.Forms.MenuStrip menuStrip;
        internal System.Windows.Forms.ToolStripMenuItem fileMenu;
        internal System.Windows.Forms.ToolStripMenuItem saveMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem exportFontMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem exitMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem languageMenu;
        internal System.Windows.Forms.ToolStripMenuItem statusMenu;
        internal System.Windows.Forms.ToolStripMenuItem statusNewMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem statusUnfinishedMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem statusFinishedMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem adminMenu;
        internal System.Windows.Forms.ToolStripMenuItem addStatementMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem addLanguageMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem charsetMenu;
        internal System.Windows.Forms.ToolStripMenuItem fontMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem generateMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem glyphFramesMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem deviceMenu;
        internal System.Windows.Forms.ToolStripMenuItem searchMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem gaugeMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem downloadMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem deviceLanguageMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem contrastMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem lockDisplayMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem datarateMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem filterMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem onlineMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem flashMenuItem;
        internal SourceGrid.Grid statementGrid;
        internal SourceGrid.Grid charsetGrid;
        internal System.Windows.Forms.FontDialog fontDialog;
        internal System.Windows.Forms.SaveFileDialog flashSaveFileDialog;
    }
}
