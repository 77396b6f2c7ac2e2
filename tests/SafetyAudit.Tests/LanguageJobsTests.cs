// Labels editor (insert a language, edit a label), opening a file that lacks the chosen language,
// audit trail, help and about of the main window, started and given a file by Ui's helpers.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SafetyAudit.Tests
{
    public class LanguageJobsTests
    {

        /// <summary>
        /// Reads a string property of the program's resources class by reflection, because those
        /// properties are non-public and static. A name with no matching property makes GetProperty
        /// return null, and the call then throws.
        /// </summary>
        static string Resource(string name)
        {
            return (string)typeof(Utils).Assembly.GetType("SafetyAudit.Properties.Resources")
                .GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Inserting a language through the labels editor adds its code to the main window's
        /// language split button, after ENG, and writes its labels file under Lang in the test
        /// directory.
        /// </summary>
        [Fact]
        public void InsertedLanguage_AppearsInTheLanguageButton()
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);

            Ui.Run(() => Ui.Call(form, "ApplicationLabelsButton_Click", null, EventArgs.Empty), f =>
            {
                // The labels editor stays open while a nested Run fills in the language dialog.
                Ui.Run(() => Ui.Call(f, "InsertLanguageButton_Click", null, EventArgs.Empty), d =>
                {
                    // The editor itself can also reach this callback. It is answered with None so
                    // that only the insert dialog gets OK.
                    if (d == f)
                        return DialogResult.None;
                    LanguageInsertForm insert = (LanguageInsertForm)d;
                    insert.LanguageInsertNameText.Text = "Testish";
                    insert.LanguageInsertAbbreviationText.Text = "TST";
                    // ENG.png is the flag file that the ENG language already uses.
                    insert.LanguageInsertFlagFileText.Text = "ENG.png";
                    return DialogResult.OK;
                });
                return DialogResult.OK;
            });

            ToolStripSplitButton button = Ui.Field<ToolStripSplitButton>(form, "SelectLanguageButton");
            // Each drop-down item's Tag holds a language code, so this checks both the set of
            // codes and their order.
            Assert.Equal(new[] { "ENG", "TST" }, button.DropDownItems.Cast<ToolStripItem>().Select(i => (string)i.Tag));
            Assert.True(File.Exists(Path.Combine(dir, "Lang", "TST.lng")));
            Ui.Close(form);
        }

        // With a file open, each in a new editor: a language inserted while another inserted one
        // is shown is listed and shown, and deleted leaves the file and the flags in step with the
        // list; one whose labels file cannot be copied is refused with message 124 and leaves no
        // row; one whose flag is missing gives the error, and the editor stays on the language it
        // showed.
        [Fact]
        public void Languages_InsertedAndDeletedWithAFileOpen()
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);
            Ui.Open(form, Ui.MakeAuditFile(dir), "secret");
            // Collects the texts returned by every Ui.Run, so that the messages of all three
            // editors can be checked after they have closed.
            var shown = new System.Collections.Generic.List<string>();
            // Clicks Insert in editor f and fills the dialog with language[0] as the code,
            // language[1] as the flag file and language[2] as the labels file to copy. Any other
            // dialog, such as a message box, is answered Yes.
            Func<Form, string[], System.Collections.Generic.List<string>> insert = (f, language) =>
                Ui.Run(() => Ui.Call(f, "InsertLanguageButton_Click", null, EventArgs.Empty), d =>
                {
                    if (d == f)
                        return DialogResult.None;
                    if (!(d is LanguageInsertForm dialog))
                        return DialogResult.Yes;
                    dialog.LanguageInsertNameText.Text = "Test " + language[0];
                    dialog.LanguageInsertAbbreviationText.Text = language[0];
                    dialog.LanguageInsertFlagFileText.Text = language[1];
                    dialog.LanguageInsertLabelsText.Text = language[2];
                    return DialogResult.OK;
                });
            foreach (string[] language in new[] { new[] { "TST", "ENG.png", "" }, new[] { "CPY", "ENG.png", Path.Combine(dir, "none.lng") }, new[] { "FLG", "none.png", "" } })
            {
                // Kept outside the callback so the editor can be disposed after Run returns.
                Form editor = null;
                Ui.Run(() => Ui.Call(form, "ApplicationLabelsButton_Click", null, EventArgs.Empty), f =>
                {
                    editor = f;
                    shown.AddRange(insert(f, language));
                    if (language[0] == "TST")
                    {
                        // A second insert while TST is shown makes UUU the editor's current
                        // language, which the next assert checks.
                        shown.AddRange(insert(f, new[] { "UUU", "ENG.png", "" }));
                        Assert.Equal("UUU", Ui.Field<string>(f, "currLang"));
                        shown.AddRange(Ui.Run(() => Ui.Call(f, "DeleteLanguageButton_Click", null, EventArgs.Empty), d => d == f ? DialogResult.None : DialogResult.Yes));
                        // After the delete, the language combo box and the flag file list must
                        // hold the same number of entries.
                        Assert.Equal(Ui.Field<ComboBox>(f, "LanguageSelectionComboBox").Items.Count, Ui.Field<System.Collections.ObjectModel.Collection<string>>(f, "cbFlagFiles").Count);
                    }
                    // This runs for all three cases: after UUU is deleted, and after the refused
                    // CPY insert and the FLG insert with the flag error.
                    Assert.Equal("ENG", Ui.Field<string>(f, "currLang"));
                    return DialogResult.OK;
                });
                // Disposed here: Mono's finalizer of an editor left to it lays out the closed
                // main window, and the runner hangs at exit.
                editor.Dispose();
            }

            // Message 12 is formatted with the language name and message 124 with the labels file
            // name. The flag error only has to mention none.png.
            Assert.Contains(shown, t => t.Contains(string.Format(Utils.AppMessage("12"), "Test UUU")));
            Assert.Contains(shown, t => t.Contains(string.Format(Utils.AppMessage("124"), "CPY.lng")));
            Assert.Contains(shown, t => t.Contains("none.png"));
            // Distinct collapses repeated codes before the compare. FLG is stored despite its flag
            // error, CPY left no row and UUU was deleted.
            Assert.Equal(new[] { "ENG", "FLG", "TST" }, DBHandler.readLanguages().Select(l => l.Code).Distinct().OrderBy(c => c));
            // The English language cannot be deleted even outside the editor.
            Assert.Equal(SafetyAuditTypes.RecordUpdateStateType.CannotDelete, DBHandler.deleteLanguage("ENG"));
            Ui.Close(form);
        }

        [Fact]
        public void EditedLabel_ShowsAfterTheEditorCloses()
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);

            Ui.Run(() => Ui.Call(form, "ApplicationLabelsButton_Click", null, EventArgs.Empty), f =>
            {
                // Finds the label "Open" and types over its text.
                f.Controls.Find("SearchText", true)[0].Text = "Open";
                // The edit below relies on the search making the matching label cell the grid's
                // current cell.
                Ui.Call(f, "FindNextButton_Click", null, EventArgs.Empty);
                DataGridView grid = Ui.Field<DataGridView>(f, "LabelsDataGrid");
                grid.BeginEdit(true);
                grid.EditingControl.Text = "Open file";
                grid.EndEdit();
                return DialogResult.OK;
            });

            Assert.Equal("Open file", Ui.Field<ToolStripButton>(form, "OpenFileButton").Text);
            // The leading newline makes the match hit a whole line for label key 1, not a key that
            // merely ends in 1.
            Assert.Contains("\n1=Open file", File.ReadAllText(Path.Combine(dir, "Lang", "ENG.lng")));
            Ui.Close(form);
        }

        [Fact]
        public void OpenFile_WithoutTheChosenLanguage_OpensInEnglish()
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);
            // The file is made with English only, before a language is inserted and chosen.
            string file = Ui.MakeAuditFile(dir);
            // Adds a TST entry right after the ENG entry in the language list inside ENG.lng.
            string eng = File.ReadAllText(Path.Combine(dir, "Lang", "ENG.lng")).Replace("ENG=English,ENG.png", "ENG=English,ENG.png\nTST=Test,ENG.png");
            File.WriteAllText(Path.Combine(dir, "Lang", "ENG.lng"), eng);
            // TST.lng differs only in label 1, so the Open button's text shows which language's
            // labels are loaded.
            File.WriteAllText(Path.Combine(dir, "Lang", "TST.lng"), eng.Replace("\n1=Open\n", "\n1=Oeffnen\n"));
            Ui.Call(form, "ChangeLanguage", false);
            ToolStripSplitButton button = Ui.Field<ToolStripSplitButton>(form, "SelectLanguageButton");
            // The click picks the second drop-down item, which after ChangeLanguage is expected to
            // be TST.
            Ui.Call(form, "SelectLanguageButton_DropDownItemClicked", button, new ToolStripItemClickedEventArgs(button.DropDownItems[1]));
            Assert.Equal("Oeffnen", Ui.Field<ToolStripButton>(form, "OpenFileButton").Text);

            // An empty list means no dialog was shown. The file holds English only, so the
            // language falls back to ENG and label 1 returns to Open.
            Assert.Empty(Ui.Open(form, file, "secret"));
            Assert.Equal("ENG", Ui.Field<string>(Ui.Globals, "CurrentLanguage"));
            Assert.Equal("Open", Ui.Field<ToolStripButton>(form, "OpenFileButton").Text);
            Assert.Equal("Contract A", Ui.Field<TreeView>(form, "CompanyTree").Nodes[0].Text);
            Ui.Close(form);
        }

        [Fact]
        public void AuditTrail_ListsTheLatestActionFirst_OrGivesMessage1()
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);
            // Before any file is open, the trail button shows message 1 with the title and version
            // as prefix.
            Assert.Contains("SafetyAudit v1.0: " + Utils.AppMessage("1"),
                Ui.Run(() => Ui.Call(form, "AuditTrailButton_Click", null, EventArgs.Empty)));

            string file = Ui.MakeAuditFile(dir);
            Ui.Open(form, file, "secret");
            // The trail keeps whole seconds: the new action comes a second after the file's own.
            Thread.Sleep(1100);
            TreeNode contract = Ui.Field<TreeView>(form, "CompanyTree").Nodes[0];
            // The sender's Name, the fourth constructor argument, carries the contract node's id.
            // The insert handler reads the parent node from it, and the node dialog gets the new
            // name.
            Ui.Run(() => Ui.Call(form, "MenuInsertNodeHandler", new ToolStripMenuItem("", null, null, Utils.GetTreeNodeId(contract).ToString()), EventArgs.Empty), f =>
            {
                f.Controls.Find("NameText", true)[0].Text = "Project 1";
                return DialogResult.OK;
            });

            string latest = null;
            Ui.Run(() => Ui.Call(form, "AuditTrailButton_Click", null, EventArgs.Empty), f =>
            {
                // Row 0, column 1 of the trail grid holds the action text of the newest entry.
                // Cancel closes the dialog.
                latest = (string)Ui.Field<DataGridView>(f, "AuditTrailDataGrid").Rows[0].Cells[1].Value;
                return DialogResult.Cancel;
            });
            Assert.Equal("Insert Company node: Project 1", latest);
            Ui.Close(form);
        }

        [Fact]
        public void HelpFile_IsAPdfNextToTheProgramNamingIt()
        {
            // The help PDF is looked up in the directory of the running executable.
            string help = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "SafetyAudithelp.pdf");
            string text = File.ReadAllText(help);
            Assert.StartsWith("%PDF-", text);
            // The title appears in the file as a PDF literal string in parentheses, so the file
            // can be read as plain text.
            Assert.Contains("(" + Resource("ApplicationTitle") + " - Help)", text);
        }

        [Fact]
        public void About_ShowsTitleVersionAndMaker()
        {
            MainForm form = Ui.Start(Ui.TempDir());
            // With no answer callback, Ui.Run still returns the text of each dialog shown.
            var dialogs = Ui.Run(() => Ui.Call(form, "AboutButton_Click", null, EventArgs.Empty));

            Assert.Single(dialogs);
            Assert.StartsWith("About: ", dialogs[0]);
            foreach (string text in new[] { Resource("ApplicationTitle"), "v" + Resource("ApplicationVersion"), Resource("ApplicationManufacturer") })
                Assert.Contains(" " + text, dialogs[0]);
            Ui.Close(form);
        }
    }
}
