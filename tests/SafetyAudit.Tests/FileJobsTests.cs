// Open file, settings, language switch, font size, master-data buttons and company tree nodes of
// the main window, on an audit file made behind the licence check with DBHandler.CreateDB.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SafetyAudit.Tests
{
    /// <summary>
    /// Starts the main window in a fresh temporary directory and drives it through its private
    /// handlers and fields via Ui.Call and Ui.Field. The tests then check controls, globals, the
    /// DBHandler connection and the saved config. Dialogs are answered by lambdas passed to Ui.Run
    /// or Ui.Open, which return the dialog texts. Files from Ui.MakeAuditFile are opened with
    /// either the user password or the admin password. Language and font size are globals shared by
    /// later tests, so the tests that change them restore them in finally blocks.
    /// </summary>
    public class FileJobsTests
    {

        [Fact]
        public void Start_ShowsTheLabelledWindowBehindTheActivationCheck()
        {
            var dialogs = new List<string>();
            // The list collects the startup dialogs. Only the activation prompt is expected.
            MainForm form = Ui.Start(Ui.TempDir(), dialogs);

            Assert.Single(dialogs);
            Assert.StartsWith("Application Activation", dialogs[0]);
            Assert.Equal("SafetyAudit v1.0", form.Text);
            Assert.Equal("Open", Ui.Field<ToolStripButton>(form, "OpenFileButton").Text);
            ToolStripStatusLabel status = Ui.Field<ToolStripStatusLabel>(form, "ActivationStatusLabel");
            Assert.StartsWith("Status: Not activated yet", status.Text);
            Assert.True(status.IsLink);
            Ui.Close(form);
        }

        [Fact]
        public void OpenFile_WithUserOrAdminPassword()
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);
            string file = Ui.MakeAuditFile(dir);

            // A right password gives no dialog. The tree's root shows the contract name and the
            // title ends with the file path in brackets.
            Assert.Empty(Ui.Open(form, file, "secret"));
            Assert.True(DBHandler.isConnectedToDB());
            Assert.False(Ui.Field<bool>(Ui.Globals, "IsSpecialUser"));
            Assert.Equal("Contract A", Ui.Field<TreeView>(form, "CompanyTree").Nodes[0].Text);
            Assert.EndsWith("(" + file + ")", form.Text);

            // The same file reopened with the admin password sets IsSpecialUser, and the file's
            // directory is saved as LastOpenDir.
            Assert.Empty(Ui.Open(form, file, "admin"));
            Assert.True(Ui.Field<bool>(Ui.Globals, "IsSpecialUser"));
            Assert.Equal(dir, MainForm.configManager.AppSettings.Settings["LastOpenDir"].Value);
            Ui.Close(form);
        }

        [Fact]
        public void OpenFile_WrongPasswordOrNoAuditFile_LeavesNoFileOpen()
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);
            string file = Ui.MakeAuditFile(dir);

            // A wrong password gives exactly this one message and leaves no connection.
            Assert.Equal(new[] { "Safety Audit: The password is not valid." }, Ui.Open(form, file, "guess"));
            Assert.False(DBHandler.isConnectedToDB());

            string text = Path.Combine(dir, "notes.mfsa");
            // The file has the audit extension but plain text content, so it is refused with its
            // own message and the tree stays empty.
            File.WriteAllText(text, "These are notes, not an audit file.");
            Assert.Equal(new[] { "Safety Audit: The file " + text + " is not an audit file." }, Ui.Open(form, text, "secret"));
            Assert.False(DBHandler.isConnectedToDB());
            Assert.Empty(Ui.Field<TreeView>(form, "CompanyTree").Nodes);
            Ui.Close(form);
        }

        [Fact]
        public void Settings_SurviveReopen()
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);
            string file = Ui.MakeAuditFile(dir);
            Ui.Open(form, file, "secret");

            // Settings first ask for the admin password in a PasswordForm. The SettingsForm then
            // gets a new owner and a new password, and every dialog is answered OK.
            Ui.Run(() => Ui.Call(form, "SettingsButton_Click", null, EventArgs.Empty), f =>
            {
                if (f is PasswordForm)
                    f.Controls.Find("PasswordText", true)[0].Text = "admin";
                if (f is SettingsForm)
                {
                    f.Controls.Find("OwnerTitleText", true)[0].Text = "New Owner";
                    f.Controls.Find("PasswordText", true)[0].Text = "newsecret";
                    f.Controls.Find("PasswordConfirmText", true)[0].Text = "newsecret";
                }
                return DialogResult.OK;
            });
            Ui.Call(form, "CloseFile");

            // Opening with the new password after closing shows that both changes were written to
            // the file.
            Assert.Empty(Ui.Open(form, file, "newsecret"));
            Assert.Equal("New Owner", Ui.Field<SafetyAuditTypes.SettingsType>(Ui.Globals, "Settings").OwnerTitle);
            Ui.Close(form);
        }

        [Fact]
        public void CompanyTree_InsertEditDeleteNodes()
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);
            string file = Ui.MakeAuditFile(dir);
            Ui.Open(form, file, "secret");
            TreeView tree = Ui.Field<TreeView>(form, "CompanyTree");
            // The target node's id goes in as the Name of the menu item passed as sender.
            Func<TreeNode, string> id = node => Utils.GetTreeNodeId(node).ToString();
            Action<string, TreeNode, string, string> menu = (handler, target, name, country) =>
                Ui.Run(() => Ui.Call(form, handler, new ToolStripMenuItem("", null, null, id(target)), EventArgs.Empty), f =>
                {
                    if (f is NodeForm)
                    {
                        f.Controls.Find("NameText", true)[0].Text = name;
                        f.Controls.Find("CountryText", true)[0].Text = country;
                    }
                    // Any dialog other than NodeForm, such as the delete confirmation, is answered
                    // Yes.
                    return f is NodeForm ? DialogResult.OK : DialogResult.Yes;
                });

            // Each path is read again after the previous change: a project under the root, two
            // sites under it, a rename with a country, then deletion of the first site.
            menu("MenuInsertNodeHandler", tree.Nodes[0], "Project 1", "");
            menu("MenuInsertNodeHandler", tree.Nodes[0].Nodes[0], "Site 1", "");
            menu("MenuInsertNodeHandler", tree.Nodes[0].Nodes[0], "Site 2", "");
            menu("MenuEditNodeHandler", tree.Nodes[0].Nodes[0], "Project One", "Greece");
            menu("MenuDeleteNodeHandler", tree.Nodes[0].Nodes[0].Nodes[0], "", "");

            Ui.Call(form, "CloseFile");
            Ui.Open(form, file, "secret");
            TreeNode project = tree.Nodes[0].Nodes[0];
            Assert.Equal("Project One", project.Text);
            Assert.Contains("Greece", project.ToolTipText);
            Assert.Equal(new[] { "Site 2" }, project.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Ui.Close(form);
        }

        [Fact]
        public void LanguageSwitch_IsKeptForTheNextStart()
        {
            string dir = Ui.TempDir();
            // A second language TST is listed in ENG.lng, and TST.lng copies it with entry 1
            // changed. If either replaced text is absent, Replace changes nothing and the button
            // check fails.
            string eng = File.ReadAllText(Path.Combine(dir, "Lang", "ENG.lng")).Replace("ENG=English,ENG.png", "ENG=English,ENG.png\nTST=Test,ENG.png");
            File.WriteAllText(Path.Combine(dir, "Lang", "ENG.lng"), eng);
            File.WriteAllText(Path.Combine(dir, "Lang", "TST.lng"), eng.Replace("\n1=Open\n", "\n1=Oeffnen\n"));
            MainForm form = Ui.Start(dir);
            try
            {
                ToolStripSplitButton button = Ui.Field<ToolStripSplitButton>(form, "SelectLanguageButton");
                ToolStripItem test = button.DropDownItems.Cast<ToolStripItem>().First(i => (string)i.Tag == "TST");
                Ui.Call(form, "SelectLanguageButton_DropDownItemClicked", button, new ToolStripItemClickedEventArgs(test));
                Assert.Equal("Oeffnen", Ui.Field<ToolStripButton>(form, "OpenFileButton").Text);
                Ui.Close(form);

                // Restarting on the same directory reads the language saved by the switch.
                form = Ui.Start(dir);
                Assert.Equal("TST", Ui.Field<string>(Ui.Globals, "CurrentLanguage"));
                Assert.Equal("Oeffnen", Ui.Field<ToolStripButton>(form, "OpenFileButton").Text);
            }
            finally
            {
                // English is set back and applied to whichever form is open, so later tests start
                // in English.
                Ui.SetGlobal("CurrentLanguage", "ENG");
                Ui.Call(form, "ChangeLanguage", true);
                Ui.Close(form);
            }
        }

        [Fact]
        public void FontSize_IsAppliedAndKept()
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);
            try
            {
                ToolStripSplitButton button = Ui.Field<ToolStripSplitButton>(form, "FontSizeButton");
                ToolStripItem twelve = button.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "12");
                // Choosing 12 sets the tree font, checks the menu item and saves "12" as FontSize.
                Ui.Call(form, "FontSizeButton_DropDownItemClicked", button, new ToolStripItemClickedEventArgs(twelve));

                Assert.Equal(12f, Ui.Field<TreeView>(form, "CompanyTree").Font.Size);
                Assert.True(((ToolStripMenuItem)twelve).Checked);
                Assert.Equal("12", MainForm.configManager.AppSettings.Settings["FontSize"].Value);
            }
            finally
            {
                // The global is set back to 9 for later tests.
                Ui.SetGlobal("CurrentFontSize", 9f);
                Ui.Close(form);
            }
        }

        [Fact]
        public void MasterDataButtons_OpenTheirFormsOrGiveMessage1()
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);
            string file = Ui.MakeAuditFile(dir);

            // Without a file the form itself gives message 1 and closes.
            Assert.Contains("SafetyAudit v1.0: " + Utils.AppMessage("1"),
                Ui.Run(() => Ui.Call(form, "RatingsButton_Click", null, EventArgs.Empty)));

            // Once a file is open, each handler must open its form. The answer records the form's
            // type name and cancels it.
            Ui.Open(form, file, "secret");
            var forms = new List<string>();
            foreach (string handler in new[] { "HSEProtocolsButton_Click", "RatingsButton_Click", "DeadlinesButton_Click", "AuditFunctionsButton_Click" })
            {
                Ui.Run(() => Ui.Call(form, handler, null, EventArgs.Empty), f => { forms.Add(f.GetType().Name); return DialogResult.Cancel; });
            }
            Assert.Equal(new[] { "HSEProtocols2Form", "RatingsForm", "DeadlinesForm", "AuditFunctionsForm" }, forms);
            Ui.Close(form);
        }
    }
}
