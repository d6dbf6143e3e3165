/*
 * Hosts the editor's main window, which edits the statements of the languages in Globals.LangList
 * and writes one language into a connected gauge. The statement grid shows the master language's
 * statements beside the same-index statements of the edited language chosen by Globals.edlanguage.
 * Edits flow back into those Statement objects and set the language's modified flag, which
 * SaveLanguages uses to serialize only changed languages. The Device menu needs a search, then a
 * picked gauge, before its commands are enabled; a download writes the charset and strings at
 * fixed addresses and reads them back to verify. After the language list or selection changes,
 * UpdatePopups and UpdateGrid rebuild the menus and grids.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using SourceGrid.Cells;
using QNCommunication;

namespace LanguageEditor
{
    /// <summary>
    /// Main window: the statements of the master language beside the edited language, its
    /// charset, and the gauge the language is written into.
    /// </summary>
    partial class MainForm : Form
    {
        /// <summary>
        /// Number of charset grid columns; character i lands in row i / 16, column i % 16, so
        /// character 20 sits in row 1, column 4.
        /// </summary>
        private const int CharsetColumns = 16;
        /// <summary>
        /// Gauges found by the last search; each search replaces the whole list.
        /// </summary>
        private List<Gauge> gauges = new List<Gauge>();
        /// <summary>
        /// Null until a gauge is picked from the Gauge menu, and while null the device commands
        /// stay disabled.
        /// </summary>
        private Gauge gauge = null;

        public MainForm()
        {
            InitializeComponent();
            Globals.mainform = this;
            // Save is disabled and the admin menu hidden according to the global flags, before
            // menus and grids are filled from the loaded languages.
            saveMenuItem.Enabled = !Globals.nosave;
            adminMenu.Visible = Globals.admin;
            UpdatePopups();
            UpdateGrid();
            UpdateDeviceMenu();
        }

        /// <summary>
        /// The edited language, or null while no language is loaded.
        /// </summary>
        private Language EditedLanguage
        {
            // Globals.edlanguage is an index into LangList, so it must stay valid whenever the
            // list changes; an empty list gives null.
            get { return Globals.LangList.Count > 0 ? Globals.LangList[Globals.edlanguage] : null; }
        }

        /// <summary>
        /// One menu item per language with its status, the edited one checked.
        /// </summary>
        public void UpdatePopups()
        {
            languageMenu.DropDownItems.Clear();
            for (int i = 0; i < Globals.LangList.Count; i++)
            {
                Language lang = Globals.LangList[i];
                // The status name loses its first six characters, so StatusUnfinished shows as
                // Unfinished.
                ToolStripMenuItem item = new ToolStripMenuItem(lang.ToString() + " - " + lang.status.ToString().Substring(6));
                // The tag holds the language's list index, which languageItem_Click reads back.
                item.Tag = i;
                item.Checked = (i == Globals.edlanguage);
                item.Click += new EventHandler(languageItem_Click);
                languageMenu.DropDownItems.Add(item);
            }
            // Each status item's tag is a LanguageStatus, so only the item matching the edited
            // language is checked; with no language, none is.
            foreach (ToolStripMenuItem item in statusMenu.DropDownItems)
                item.Checked = EditedLanguage != null && EditedLanguage.status == (LanguageStatus)item.Tag;
        }

        /// <summary>
        /// One row per master statement: reference, master text, edited text, translated mark.
        /// </summary>
        public void UpdateGrid()
        {
            Language edited = EditedLanguage;
            // The master is fetched only when a language is edited; with none, the grid gets only
            // its header row.
            Language master = edited != null ? Language.GetMasterLanguage() : null;
            // The master's statement list is shared through Globals.MasterStatementList and sets
            // the row count.
            Globals.MasterStatementList = master != null ? master.StatementList : new List<Statement>();
            List<Statement> statements = Globals.MasterStatementList;
            // One header row plus one row per master statement, in four columns.
            statementGrid.Redim(statements.Count + 1, 4);
            statementGrid.Columns[0].Width = 160;
            statementGrid.Columns[1].Width = 180;
            statementGrid.Columns[2].Width = 180;
            statementGrid.Columns[3].Width = 80;
            statementGrid[0, 0] = new Cell("Reference");
            statementGrid[0, 1] = new Cell("Master");
            statementGrid[0, 2] = new Cell(edited != null ? edited.ToString() : "");
            statementGrid[0, 3] = new Cell("Translated");
            for (int i = 0; i < statements.Count; i++)
            {
                // The edited language is indexed by the master's row index, so every language must
                // hold the master's statements in the same order and at least as many; adding
                // statements and languages below keeps that.
                Statement stat = edited.StatementList[i];
                statementGrid[i + 1, 0] = new Cell(statements[i].reference);
                statementGrid[i + 1, 1] = TextCell(statements[i].native, Globals.admin);
                // Non-admins may edit this column only when the edited language is not the master
                // itself.
                statementGrid[i + 1, 2] = TextCell(stat.native, Globals.admin || edited != master);
                statementGrid[i + 1, 3] = new Cell(stat.translated ? "x" : "");
            }
            statementGrid.UpdateSize();
            // The charset grid is rebuilt too, since it also shows the edited language.
            UpdateCharsetGrid();
        }

        private Cell TextCell(string text, bool editable)
        {
            Cell cell = new Cell(text);
            // A cell without an editor stays read-only in the grid.
            if (editable)
                cell.Editor = new SourceGrid.Cells.Editors.TextBox();
            return cell;
        }

        /// <summary>
        /// Shows every character of the edited language's charset, drawn by its glyph.
        /// </summary>
        private void UpdateCharsetGrid()
        {
            List<Character> chars = EditedLanguage != null ? EditedLanguage.charset.Chars : new List<Character>();
            // Rows are rounded up: 33 characters need (33 + 15) / 16 = 3 rows, the last holding
            // one character.
            charsetGrid.Redim((chars.Count + CharsetColumns - 1) / CharsetColumns, CharsetColumns);
            foreach (SourceGrid.ColumnInfo column in charsetGrid.Columns)
                column.Width = 48;
            for (int i = 0; i < chars.Count; i++)
            {
                SymbolGridCellView cell = new SymbolGridCellView();
                // The cell gets the Character as its image and its charset index as its value.
                cell.Image = chars[i];
                cell.Value = i;
                charsetGrid[i / CharsetColumns, i % CharsetColumns] = cell;
                // The row grows to the tallest glyph bitmap in it plus 4 pixels; characters
                // without a bitmap leave the height unchanged.
                if (chars[i].bm != null && chars[i].bm.Height + 4 > charsetGrid.Rows[i / CharsetColumns].Height)
                    charsetGrid.Rows[i / CharsetColumns].Height = chars[i].bm.Height + 4;
            }
            charsetGrid.UpdateSize();
        }

        private void statementGrid_ValueChanged(object sender, SourceGrid.CellContext e)
        {
            // Column 1 edits the master, the other editable column the edited language; when both
            // are the same language, both columns write the same statements.
            Language lang = e.Column == 1 ? Language.GetMasterLanguage() : EditedLanguage;
            // Row 0 is the header, so grid row r holds statement r - 1.
            Statement stat = lang.StatementList[e.Row - 1];
            string text = (string)e.Value;
            if (TooLong(text))
            {
                // Writing the stored text back keeps the cell and the statement in agreement after
                // a refused edit.
                e.Cell.Value = stat.native;
                return;
            }
            stat.native = text;
            // Only edits in the edited column mark the statement translated and show "x" in column
            // 3; master edits leave the mark alone.
            if (e.Column == 2)
            {
                stat.translated = true;
                statementGrid[e.Row, 3].Value = "x";
            }
            // The modified flag is what makes SaveLanguages serialize this language.
            lang.modified = true;
        }

        private void languageItem_Click(object sender, EventArgs e)
        {
            Globals.edlanguage = (int)((ToolStripMenuItem)sender).Tag;
            UpdatePopups();
            UpdateGrid();
        }

        private void statusItem_Click(object sender, EventArgs e)
        {
            if (EditedLanguage == null)
                return;
            // The item's tag, set in the designer, is the new status; the change counts as a
            // modification to save.
            EditedLanguage.status = (LanguageStatus)((ToolStripMenuItem)sender).Tag;
            EditedLanguage.modified = true;
            UpdatePopups();
        }

        private void SaveLanguages()
        {
            foreach (Language lang in Globals.LangList)
            {
                // Unchanged languages are skipped; modified ones are written into Globals.folder.
                if (lang.modified)
                    Language.SerializeLanguage(lang, Globals.folder);
            }
        }

        private void saveMenuItem_Click(object sender, EventArgs e)
        {
            SaveLanguages();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Closing saves automatically unless nosave is set, the same flag that disabled the
            // Save item.
            if (!Globals.nosave)
                SaveLanguages();
        }

        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Refuses a text longer than MAXSTRINGLEN with a message.
        /// </summary>
        private bool TooLong(string text)
        {
            // The limit is inclusive: a text of exactly MAXSTRINGLEN characters passes.
            if (text.Length <= Globals.MAXSTRINGLEN)
                return false;
            MessageBox.Show("A text may have at most " + Globals.MAXSTRINGLEN + " characters.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return true;
        }

        /// <summary>
        /// Asks for a text of at most MAXSTRINGLEN characters; null when empty or too long.
        /// </summary>
        private string AskText(string prompt)
        {
            // InputBox returns an empty string when cancelled, so cancelling and empty input both
            // give null.
            string text = Interaction.InputBox(prompt, Text, "", -1, -1);
            return text.Length > 0 && !TooLong(text) ? text : null;
        }

        private void addStatementMenuItem_Click(object sender, EventArgs e)
        {
            string reference = AskText("Reference of the new statement:");
            // The second prompt appears only after a valid reference; a null from either prompt
            // ends the command.
            string text = reference != null ? AskText("Master text of the new statement:") : null;
            if (text == null)
                return;
            foreach (Language lang in Globals.LangList)
                lang.AddStatement(new Statement(reference, text));
            UpdateGrid();
        }

        private void addLanguageMenuItem_Click(object sender, EventArgs e)
        {
            string engName = Interaction.InputBox("English name of the new language:", Text, "", -1, -1);
            // An empty English name skips the second prompt and ends the command.
            string natName = engName.Length > 0 ? Interaction.InputBox("Native name of the new language:", Text, "", -1, -1) : "";
            if (natName.Length == 0)
                return;
            Language lang = new Language(engName, natName);
            // The first language has no master to copy from and starts empty; later ones get a
            // copy of every master statement with the master text.
            if (Globals.LangList.Count > 0)
            {
                foreach (Statement stat in Language.GetMasterLanguage().StatementList)
                    lang.AddStatement(new Statement(stat.reference, stat.native));
            }
            Globals.LangList.Add(lang);
            // Sorting can move the new language and shift indices, so edlanguage is looked up
            // after the sort.
            Globals.LangList.Sort();
            Globals.edlanguage = Globals.LangList.IndexOf(lang);
            UpdatePopups();
            UpdateGrid();
        }

        private void fontMenuItem_Click(object sender, EventArgs e)
        {
            if (EditedLanguage != null && fontDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Only the font is stored and the language marked modified; the charset is rebuilt
                // by Generate, not here.
                EditedLanguage.charset.AFont = fontDialog.Font;
                EditedLanguage.modified = true;
            }
        }

        private void generateMenuItem_Click(object sender, EventArgs e)
        {
            if (EditedLanguage == null)
                return;
            EditedLanguage.generateCharset();
            // The charset grid is rebuilt so the regenerated glyphs are shown.
            UpdateCharsetGrid();
        }

        private void glyphFramesMenuItem_Click(object sender, EventArgs e)
        {
            if (EditedLanguage == null)
                return;
            EditedLanguage.charset.DrawRectangles();
            // Invalidate makes the grid repaint its cells with the frames DrawRectangles drew.
            charsetGrid.Invalidate();
        }

        private void exportFontMenuItem_Click(object sender, EventArgs e)
        {
            if (fontDialog.ShowDialog(this) == DialogResult.OK)
                new Charset().CreateCyrill(fontDialog.Font);
        }

        /// <summary>
        /// Lists the found gauges, the picked one checked; device jobs need a picked gauge.
        /// </summary>
        private void UpdateDeviceMenu()
        {
            gaugeMenuItem.DropDownItems.Clear();
            foreach (Gauge g in gauges)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(g.ToString());
                // The tag holds the Gauge object, which gaugeItem_Click takes as the pick.
                item.Tag = g;
                item.Checked = (g == gauge);
                item.Click += new EventHandler(gaugeItem_Click);
                gaugeMenuItem.DropDownItems.Add(item);
            }
            gaugeMenuItem.Enabled = gauges.Count > 0;
            // These handlers use gauge without a null check; keeping them disabled until a gauge
            // is picked is what makes that hold.
            foreach (ToolStripItem item in new ToolStripItem[] { downloadMenuItem, deviceLanguageMenuItem, contrastMenuItem,
                lockDisplayMenuItem, datarateMenuItem, filterMenuItem, onlineMenuItem, flashMenuItem })
                item.Enabled = gauge != null;
        }

        private void searchMenuItem_Click(object sender, EventArgs e)
        {
            gauges = new QNCommunication.QNCommunication().getGaugeList();
            // A new search clears the pick, so the device commands are disabled until a gauge is
            // picked again.
            gauge = null;
            UpdateDeviceMenu();
            if (gauges.Count == 0)
                MessageBox.Show("No gauge found. Is an adapter connected?", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void gaugeItem_Click(object sender, EventArgs e)
        {
            gauge = (Gauge)((ToolStripMenuItem)sender).Tag;
            UpdateDeviceMenu();
        }

        private void downloadMenuItem_Click(object sender, EventArgs e)
        {
            Language lang = EditedLanguage;
            if (lang == null)
                return;
            // The charset is generated only when not valid, while generateQN runs before every
            // download.
            if (!lang.charset.valid)
                lang.generateCharset();
            lang.generateQN();
            DownloadStatusForm dsf = new DownloadStatusForm();
            dsf.Show(this);
            string result;
            // The display stays locked for the whole download; finally unlocks it and closes the
            // status form even when the download throws.
            gauge.lockDisplay(true);
            try
            {
                result = DownloadLanguage(lang, dsf);
            }
            finally
            {
                gauge.lockDisplay(false);
                dsf.Close();
            }
            // A cancel recorded by the status form wins over the result text.
            MessageBox.Show(dsf.cancelled ? "Download cancelled." : result, Text);
        }

        /// <summary>
        /// Writes the charset behind the pointer table and the string table behind the charset,
        /// points slots 9 and 6 at them, and reads everything back. Says how it ended.
        /// </summary>
        private string DownloadLanguage(Language lang, DownloadStatusForm dsf)
        {
            // The last slot InitPointerTable writes is 24, three bytes wide.
            uint charsetAddress = 27;
            // The pointer table is initialized first; the charset starts at 27, the byte after
            // slot 24's three bytes.
            gauge.InitPointerTable();
            // downloadCharset returns the address just past the charset, which becomes the string
            // table's start; 0 means failure.
            uint stringAddress = gauge.downloadCharset(charsetAddress, lang.charset, dsf);
            if (stringAddress == 0)
                return "Download failed: charset.";
            // The returned address past the last string is kept as the end that verification must
            // reach; 0 means failure.
            uint end = gauge.downloadStrings(stringAddress, lang.StatementList, dsf);
            if (end == 0)
                return "Download failed: strings.";
            // Pointers are written only after both tables are in place; if slot 9 fails, slot 6 is
            // not written.
            if (!gauge.writePointer(9, charsetAddress) || !gauge.writePointer(6, stringAddress))
                return "Download failed: pointers.";
            // Verification starts from the pointers read back, not from the local addresses, and
            // each check must end where the download ended.
            if (gauge.verifyCharset(gauge.readPointer(9), lang.charset, dsf) != stringAddress)
                return "Verify failed: charset.";
            if (gauge.verifyStrings(gauge.readPointer(6), lang.StatementList, dsf) != end)
                return "Verify failed: strings.";
            if (gauge.getNextStringtablePointer(stringAddress) != end)
                return "Verify failed: string table pointer.";
            return "Language downloaded and verified.";
        }

        /// <summary>
        /// Asks for a number up to max, decimal or 0x hexadecimal; false when cancelled or invalid.
        /// </summary>
        private bool AskNumber(string prompt, string defaultValue, uint max, out uint value)
        {
            // A cancelled prompt gives an empty answer, which fails to parse and so gives false.
            string answer = Interaction.InputBox(prompt, Text, defaultValue, -1, -1).Trim();
            try
            {
                // Only a lowercase 0x switches to base 16: "0x1F" gives 31, while "0X1F" is parsed
                // as decimal and fails.
                value = Convert.ToUInt32(answer, answer.StartsWith("0x") ? 16 : 10);
                // A number above max returns false, though value is already set.
                return value <= max;
            }
            catch (Exception)
            {
                // Malformed text or a number beyond the uint range ends here.
                value = 0;
                return false;
            }
        }

        private void Report(bool acknowledged)
        {
            if (!acknowledged)
                MessageBox.Show("The gauge did not acknowledge.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void deviceLanguageMenuItem_Click(object sender, EventArgs e)
        {
            uint value;
            // The gauge's current language is offered as the default; the 255 limit keeps the byte
            // cast exact.
            if (AskNumber("Device language:", gauge.getLanguage().ToString(), 255, out value))
                Report(gauge.setLanguage((byte)value));
        }

        private void contrastMenuItem_Click(object sender, EventArgs e)
        {
            uint value;
            if (AskNumber("Contrast:", "", 255, out value))
                Report(gauge.setContrast((byte)value));
        }

        private void lockDisplayMenuItem_Click(object sender, EventArgs e)
        {
            // CheckOnClick toggles Checked before Click is raised, so Checked already holds the
            // requested state.
            Report(gauge.lockDisplay(lockDisplayMenuItem.Checked));
        }

        private void datarateMenuItem_Click(object sender, EventArgs e)
        {
            uint value;
            if (AskNumber("Data rate:", gauge.getDatarate().ToString(), 255, out value))
                Report(gauge.SerPort.setDatarate((byte)value));
        }

        private void filterMenuItem_Click(object sender, EventArgs e)
        {
            Report(gauge.SerPort.setFilter(filterMenuItem.Checked));
        }

        private void onlineMenuItem_Click(object sender, EventArgs e)
        {
            // The port is opened when closed and left open afterwards.
            if (!gauge.SerPort.Serport.IsOpen)
                gauge.SerPort.Serport.Open();
            try
            {
                // The record's bytes are shown as hex pairs joined by dashes, such as 01-A2.
                MessageBox.Show(BitConverter.ToString(gauge.SerPort.readOnline().ToArray()), "Online record");
            }
            catch (TimeoutException)
            {
                MessageBox.Show("No online record received.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void flashMenuItem_Click(object sender, EventArgs e)
        {
            uint start, end;
            // Both addresses are limited to 0xFFFFFF, with defaults 0x0 and 0xFF; the end prompt
            // and file dialog appear only after the earlier answers are valid.
            if (AskNumber("Start address:", "0x0", 0xFFFFFF, out start) && AskNumber("End address:", "0xFF", 0xFFFFFF, out end)
                && flashSaveFileDialog.ShowDialog(this) == DialogResult.OK)
                gauge.SerPort.uploadFlashToFile(flashSaveFileDialog.FileName, gauge, start, end, ";", true);
        }
    }
}
