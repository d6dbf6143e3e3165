/*
 * Drives the language jobs L1 to L6 through the editor's window, and checks the model rules under
 * them: sorting, the XML round trip and charset indices. Each test runs Program.Main through
 * Ui.Run on its own copy of the example folder, with English as master and Russian. Most tests act
 * on the statement grid, whose row r shows statement r − 1. Its columns are the reference, the
 * master text, the edited language's text and an x for translated. Dialog answers are passed as
 * trailing arguments to Ui.Run and are used in the order the dialogs appear.
 */
using System.Collections.Generic;
using System.IO;
using LanguageEditor;
using SourceGrid.Cells;
using Xunit;

namespace LanguageEditor.Tests
{
    /// <summary>
    /// Jobs L1-L6 through Program and MainForm, and the rules they rest on.
    /// </summary>
    public class LanguageJobsTests
    {
        /// <summary>
        /// Edits a cell as a user would: the test fails if the cell cannot enter edit mode. Once
        /// editing ends, the editor validates the text and may refuse it.
        /// </summary>
        private static void Edit(MainForm form, int row, int column, string text)
        {
            Assert.True(form.statementGrid.BeginEdit(row, column));
            form.statementGrid[row, column].Editor.Control.Text = text;
            form.statementGrid.EndEdit(true);
        }

        [Fact]
        public void L1_LoadsFolderMasterFirstAndShowsMasterStatements()
        {
            string folder = Ui.ExampleFolder();
            // The folder that does not exist must not replace the one that loaded; the window
            // title still names the first folder.
            Ui.Run(new[] { folder, "/no/such/folder" }, form =>
            {
                Assert.Contains(folder, form.Text);
                Assert.Equal(2, form.languageMenu.DropDownItems.Count);
                // Menu text is the English name, the native name in brackets, and the status. The
                // master is listed first and checked, since edlanguage starts at 0.
                Assert.Equal("English (English) - Finished", form.languageMenu.DropDownItems[0].Text);
                Assert.True(((System.Windows.Forms.ToolStripMenuItem)form.languageMenu.DropDownItems[0]).Checked);
                Assert.Equal("Russian (Русский) - Unfinished", form.languageMenu.DropDownItems[1].Text);
                // The master's own list is used as the master statement list, not a copy of it.
                Assert.Same(Language.GetMasterLanguage().StatementList, Globals.MasterStatementList);
                // One header row plus the four statements.
                Assert.Equal(5, form.statementGrid.RowsCount);
                Assert.Equal("BATTERY_LOW", form.statementGrid[2, 0].Value);
                Assert.Equal("Battery low", form.statementGrid[2, 1].Value);
                // The master edits itself here, and every master statement counts as translated.
                Assert.Equal("x", form.statementGrid[2, 3].Value);
            });
        }

        [Fact]
        public void NoLanguageGivesAnEmptyWindow()
        {
            Ui.Run(new[] { "/no/such/folder" }, form =>
            {
                Assert.Empty(form.languageMenu.DropDownItems);
                // Only the header row remains when nothing loads.
                Assert.Equal(1, form.statementGrid.RowsCount);
            });
        }

        [Fact]
        public void L2_ChoosingALanguageShowsItsTexts()
        {
            Ui.Run(new[] { Ui.ExampleFolder() }, form =>
            {
                form.languageMenu.DropDownItems[1].PerformClick();
                Assert.Equal(1, Globals.edlanguage);
                Assert.Equal("Измерение", form.statementGrid[1, 2].Value);
                // Russian's third statement is still untranslated, so its mark is empty.
                Assert.Equal("", form.statementGrid[3, 3].Value);
                Assert.True(((System.Windows.Forms.ToolStripMenuItem)form.languageMenu.DropDownItems[1]).Checked);
            });
        }

        [Fact]
        public void L3_EditKeepsUpToMaxLengthAndRefusesLonger()
        {
            Ui.Run(new[] { Ui.ExampleFolder() }, form =>
            {
                form.languageMenu.DropDownItems[1].PerformClick();
                Language russian = Globals.LangList[1];
                // 19 characters are accepted. The edit sets the text, the translated flag and the
                // language's modified flag, and the grid shows the x.
                Edit(form, 3, 2, "Калибровка 12345678");
                Assert.Equal("Калибровка 12345678", russian.StatementList[2].native);
                Assert.True(russian.StatementList[2].translated);
                Assert.True(russian.modified);
                Assert.Equal("x", form.statementGrid[3, 3].Value);

                // One more character, 20 in all, is refused with a single message and the old text
                // is put back in both the model and the grid.
                Edit(form, 3, 2, "Калибровка 123456789");
                Assert.Single(Ui.Messages);
                Assert.Equal("Калибровка 12345678", russian.StatementList[2].native);
                Assert.Equal("Калибровка 12345678", form.statementGrid[3, 2].Value);
                // Without -admin the master column has no editor at all.
                Assert.Null(form.statementGrid[3, 1].Editor);
            });
        }

        [Fact]
        public void MasterColumnIsEditableOnlyWithAdmin()
        {
            Ui.Run(new[] { "-admin", Ui.ExampleFolder() }, form =>
            {
                // With -admin the master column's cells take edits and mark the master as
                // modified.
                Edit(form, 1, 1, "Measuring");
                Assert.Equal("Measuring", Globals.LangList[0].StatementList[0].native);
                Assert.True(Globals.LangList[0].modified);
            });
        }

        [Fact]
        public void L4_StatusOfTheEditedLanguageIsSetFromTheMenu()
        {
            Ui.Run(new[] { Ui.ExampleFolder() }, form =>
            {
                form.languageMenu.DropDownItems[1].PerformClick();
                form.statusFinishedMenuItem.PerformClick();
                Assert.Equal(LanguageStatus.StatusFinished, Globals.LangList[1].status);
                Assert.True(form.statusFinishedMenuItem.Checked);
                // The status also shows in the language's menu text.
                Assert.Equal("Russian (Русский) - Finished", form.languageMenu.DropDownItems[1].Text);
            });
        }

        [Fact]
        public void L5_SaveWritesModifiedLanguagesIntoTheirFolder()
        {
            string folder = Ui.ExampleFolder();
            Ui.Run(new[] { folder }, form =>
            {
                form.languageMenu.DropDownItems[1].PerformClick();
                Edit(form, 3, 2, "Калибровка");
                // Save writes only the modified languages and clears their flag. The file is named
                // after the English name, as the read of Russian.xml shows.
                form.saveMenuItem.PerformClick();
                Assert.False(Globals.LangList[1].modified);
            });
            Language saved = Language.DeserializeLanguage(Path.Combine(folder, "Russian.xml"));
            Assert.Equal("Калибровка", saved.StatementList[2].native);
            Assert.True(saved.StatementList[2].translated);
        }

        [Fact]
        public void NosaveWritesNothing()
        {
            string folder = Ui.ExampleFolder();
            Dictionary<string, string> before = new Dictionary<string, string>();
            foreach (string file in Directory.GetFiles(folder))
                before[file] = File.ReadAllText(file);
            // -nosave disables Save. The edit below must then leave the folder unchanged in file
            // names and contents, even though the master is editable.
            Ui.Run(new[] { "-nosave", "-admin", folder }, form =>
            {
                Assert.False(form.saveMenuItem.Enabled);
                Edit(form, 1, 2, "Changed");
            });
            Assert.Equal(before.Keys, Directory.GetFiles(folder));
            foreach (string file in before.Keys)
                Assert.Equal(before[file], File.ReadAllText(file));
        }

        [Fact]
        public void L6_AdminAddsAStatementToEveryLanguageAndALanguageWithTheMastersStatements()
        {
            string folder = Ui.ExampleFolder();
            Ui.Run(new[] { "-admin", folder }, form =>
            {
                // The answers HOLD and Hold give the reference and the master text. The statement
                // is appended as the fifth statement of every language, with the master text in
                // each.
                form.addStatementMenuItem.PerformClick();
                foreach (Language lang in Globals.LangList)
                    Assert.Equal("Hold", lang.StatementList[4].native);
                Assert.Equal("HOLD", form.statementGrid[5, 0].Value);

                // German and Deutsch name the new language. It becomes the edited language and
                // gets copies of all five master statements, each still marked untranslated.
                form.addLanguageMenuItem.PerformClick();
                Language german = Globals.LangList[Globals.edlanguage];
                Assert.Equal("German (Deutsch)", german.ToString());
                Assert.Equal(5, german.StatementList.Count);
                Assert.Equal("Battery low", german.StatementList[1].native);
                Assert.False(german.StatementList[1].translated);
                Assert.Equal(3, form.languageMenu.DropDownItems.Count);
            }, "HOLD", "Hold", "German", "Deutsch");
            // Without -nosave the new language is saved at once as German.xml.
            Assert.True(File.Exists(Path.Combine(folder, "German.xml")));
        }

        [Fact]
        public void AddingNeedsAdminAndRefusesTooLongTexts()
        {
            // The admin menu is hidden without -admin.
            Ui.Run(new[] { Ui.ExampleFolder() }, form => Assert.False(form.adminMenu.Visible));
            Ui.Run(new[] { "-admin", Ui.ExampleFolder() }, form =>
            {
                form.addStatementMenuItem.PerformClick();
                // A reference this long is refused with one message, and no language gains a
                // statement.
                Assert.Single(Ui.Messages);
                Assert.Equal(4, Globals.LangList[0].StatementList.Count);
            }, "A_REFERENCE_TOO_LONG");
        }

        [Fact]
        public void MasterSortsFirstThenByEnglishName()
        {
            Language zulu = new Language("Zulu", "isiZulu");
            zulu.isMaster = true;
            List<Language> list = new List<Language> { new Language("German", "Deutsch"), zulu, new Language("Arabic", "العربية") };
            list.Sort();
            // The master sorts first whatever its name; the rest sort by English name.
            Assert.Equal(new[] { "Zulu", "Arabic", "German" }, list.ConvertAll(l => l.englishName));
        }

        [Fact]
        public void XmlRoundTripKeepsStatementsIndicesAndCharsetValidity()
        {
            Language lang = new Language("Test", "Test");
            lang.AddStatement(new Statement("A", "abc"));
            lang.AddStatement(new Statement("B", "cab"));
            // Characters get indices from 1 in order of first use: a = 1, b = 2, c = 3, so "cab"
            // is 3, 1, 2.
            lang.generateCharset();
            string folder = Ui.ExampleFolder();
            // Written as Test.xml, after the English name.
            Language.SerializeLanguage(lang, folder);
            Language loaded = Language.DeserializeLanguage(Path.Combine(folder, "Test.xml"));
            Assert.True(loaded.charset.valid);
            Assert.Equal(lang.charset.Chars.Count, loaded.charset.Chars.Count);
            Assert.Equal(new List<byte> { 3, 1, 2 }, loaded.StatementList[1].Indices);
            Assert.Equal("cab", loaded.StatementList[1].native);
            // A freshly loaded language is not modified, and its charset is valid without being
            // generated again.
            Assert.False(loaded.modified);
        }
    }
}
