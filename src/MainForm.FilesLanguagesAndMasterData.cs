using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SafetyAudit
{
    public partial class MainForm : Form
    {
        #region Open File

        private void OpenFileButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = Utils.AppLabel("Safety Audit Files", "196") + "|*.mfsa";
            fileDialog.InitialDirectory = Globals.LastOpenDir;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                OpenFile(fileDialog.FileName);
            }
        }

        /// <summary>
        /// Opens an audit file after its password is checked; the admin password makes the user a
        /// special user. A file that is not an audit file or a wrong password leaves no file open.
        /// The steps after the password follow NewFileButton_Click.
        /// </summary>
        private void OpenFile(string fileName)
        {
            if (auditChangesExist && currentAuditId > -1)
                if (!UpdateAudit())
                    return;

            if (DBHandler.isConnectedToDB())
            {
                CloseFile();
            }

            // connectToDB returns false for an SQLite file without the audit tables; a file that
            // is no database at all throws.
            bool isAuditFile = false;
            try
            {
                isAuditFile = DBHandler.connectToDB(fileName);
            }
            catch (Exception)
            {
            }
            if (!isAuditFile)
            {
                DBHandler.disconnectFromDB();
                MessageBox.Show(String.Format(Utils.AppMessage("3"), fileName), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DBHandler.VersionIs099OrLater();

            PasswordForm frmPasswordData = new PasswordForm(false, false);
            if (frmPasswordData.ShowDialog() != DialogResult.OK)
            {
                DBHandler.disconnectFromDB();
                return;
            }
            string password = frmPasswordData.getPassword();
            Globals.IsSpecialUser = DBHandler.adminPasswordIsValid(password);
            if (!Globals.IsSpecialUser && !DBHandler.passwordIsValid(password))
            {
                DBHandler.disconnectFromDB();
                MessageBox.Show(Utils.AppMessage("2"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A file made before the interface language was inserted has no rows for it, and
            // readSettings needs them; such a file is opened in English.
            bool languageMissing = DBHandler.readLanguages(Globals.CurrentLanguage).Count == 0;
            if (languageMissing)
                Globals.CurrentLanguage = "ENG";
            Globals.Settings = DBHandler.readSettings(Globals.CurrentLanguage);
            Globals.AllFileLangs = DBHandler.readLanguages(Globals.CurrentLanguage);
            ShowLogo();
            Globals.LastOpenDir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            SaveConfigValue("LastOpenDir", Globals.LastOpenDir);

            this.Text = applicationTitle + " (" + fileName + ")";
            UpgradeDB();
            ReadParametersFile();
            ReadParameters();
            ToggleShowTreeButton.Tag = "Show";
            ToggleShowLeftPanel();
            AuditTabControl.Visible = false;

            // As for a new file, the interface language must be English or the file's legislation
            // language.
            if (languageMissing || (Globals.CurrentLanguage != "ENG" && Globals.CurrentLanguage != Globals.Settings.LegislationLang))
            {
                ChangeLanguage(false);
            }
            FillLanguageButton();
            BuildCompanyTree(true);
        }

        /// <summary>
        /// Shows the logo stored in the file's settings, or the default background without one.
        /// </summary>
        private void ShowLogo()
        {
            if (Globals.Settings.ImageStream != null)
            {
                Globals.BackgroundLogoImageStream = Globals.Settings.ImageStream;
                BackgroundLogo.Image = Image.FromStream(Globals.BackgroundLogoImageStream);
            }
            else if (File.Exists(Path.Combine(Application.StartupPath, @"Resources\Images\mfg.jpg")))
            {
                BackgroundLogo.Image = Image.FromFile(Path.Combine(Application.StartupPath, @"Resources\Images\mfg.jpg"));
                BackgroundLogo.SendToBack();
            }
        }

        /// <summary>
        /// Writes one appSettings key of the per-user configuration, read again at the next start.
        /// </summary>
        private void SaveConfigValue(string key, string value)
        {
            configManager.AppSettings.Settings[key].Value = value;
            configManager.Save(System.Configuration.ConfigurationSaveMode.Full);
        }

        #endregion

        private void SettingsButton_Click(object sender, EventArgs e)
        {
            if (!DBHandler.isConnectedToDB())
            {
                MessageBox.Show(Utils.AppMessage("1"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
                return;
            }

            // Only the admin password opens the settings.
            PasswordForm frmPasswordData = new PasswordForm(true, false);
            if (frmPasswordData.ShowDialog() != DialogResult.OK)
                return;
            if (!DBHandler.adminPasswordIsValid(frmPasswordData.getPassword()))
            {
                MessageBox.Show(Utils.AppMessage("2"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            SettingsForm settingsForm = new SettingsForm(false, DBHandler.getPassword(true), DBHandler.getPassword(false));
            if (settingsForm.ShowDialog() != DialogResult.OK)
                return;

            SafetyAuditTypes.SettingsType settings = settingsForm.GetSettings();
            int lastModified;
            SafetyAuditTypes.RecordUpdateStateType result = DBHandler.updateSettings(settings, out lastModified);
            if (result == SafetyAuditTypes.RecordUpdateStateType.Successful && settings.AdminPasswd != DBHandler.getPassword(true))
            {
                result = DBHandler.updatePassword(settings.AdminPasswd, true, ref lastModified);
            }
            if (result == SafetyAuditTypes.RecordUpdateStateType.Successful && settings.Passwd != DBHandler.getPassword(false))
            {
                result = DBHandler.updatePassword(settings.Passwd, false, ref lastModified);
            }
            if (result != SafetyAuditTypes.RecordUpdateStateType.Successful)
            {
                MessageBox.Show(result == SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser ? Utils.AppMessage("24") : DBHandler.getLastErrorMessage(),
                    Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // The legislation language and the recommendations column depend on the settings, so
            // the file's data is read again as after a language change.
            Globals.Settings = DBHandler.readSettings(Globals.CurrentLanguage);
            ChangeLanguage(false);
            ShowLogo();
        }

        #region Languages and font

        /// <summary>
        /// Reads the labels and messages of Globals.CurrentLanguage (ENG.lng when its file is
        /// missing) and relabels the window. At start (setDefault) no file is open; otherwise the
        /// open file's settings, languages, tree and audit are read again in the language.
        /// </summary>
        private void ChangeLanguage(bool setDefault)
        {
            bool fileIsOpen = !setDefault && DBHandler.isConnectedToDB();
            // A file offers English and its legislation language only.
            if (fileIsOpen && Globals.CurrentLanguage != "ENG" && Globals.CurrentLanguage != Globals.Settings.LegislationLang)
            {
                Globals.CurrentLanguage = Globals.Settings.LegislationLang;
            }

            Dictionary<string, string> messages;
            if (ReadLangFile(Globals.CurrentLanguage, out NatLangs, out NatApplicationLabels, out messages))
            {
                Globals.CurrentLanguage = "ENG";
            }
            Globals.ApplicationLabels = NatApplicationLabels;
            Globals.ApplicationMessages = messages;
            ReadLangFile("ENG", out ENGLangs, out ENGApplicationLabels, out messages);

            Globals.AllLangs = new Collection<SafetyAuditTypes.LanguageType>();
            int langSeq = 0;
            foreach (SafetyAuditTypes.LanguageType lang in NatLangs)
            {
                AddLangToMenu(lang.Code, lang.Name + "," + lang.FlagFile, Globals.AllFileLangs, ref langSeq);
            }
            SetLabels();

            if (fileIsOpen)
            {
                Globals.Settings = DBHandler.readSettings(Globals.CurrentLanguage);
                Globals.AllFileLangs = DBHandler.readLanguages(Globals.CurrentLanguage);
                // Re-selecting the previous node reloads the open audit in the new language.
                BuildCompanyTree();
            }
            FillLanguageButton();
        }

        private void SelectLanguageButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (auditChangesExist && currentAuditId > -1)
                if (!UpdateAudit())
                    return;

            Globals.CurrentLanguage = (string)e.ClickedItem.Tag;
            ChangeLanguage(false);
            SaveConfigValue("Lang", Globals.CurrentLanguage);
        }

        /// <summary>
        /// Applies Globals.CurrentFontSize to the window and to the combo boxes that carry their
        /// own font; the field grids take it when they are filled again.
        /// </summary>
        private void SetFont()
        {
            // Mono's tab control sizes its pages anew while the window is scaled to the new font, before
            // the pages' controls are scaled; the General data tab lays out its anchored controls once
            // all are scaled, so that they keep their distances to its edges.
            GeneralDataTabPage.SuspendLayout();
            Utils.SetFont(this);
            GeneralDataTabPage.ResumeLayout();
            foreach (ComboBox combo in new ComboBox[] { aSectionComboBox, aSubsectionComboBox, aFieldsComboBox, aRatingsComboBox, aC1ProgressComboBox, aC1DeadlinesComboBox })
            {
                combo.Font = new Font("Microsoft Sans Serif", Globals.CurrentFontSize, FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
            }
            foreach (ToolStripItem item in FontSizeButton.DropDownItems)
            {
                ((ToolStripMenuItem)item).Checked = item.Text == ((int)Globals.CurrentFontSize).ToString();
            }
            SaveConfigValue("FontSize", ((int)Globals.CurrentFontSize).ToString());
        }

        #endregion

        #region Master data

        private void HSEProtocolsButton_Click(object sender, EventArgs e)
        {
            // Custom1 keeps the protocol items in its legislation form, so its protocol form holds
            // sections and subsections only.
            if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                ShowMasterDataForm(new HSEProtocolsForm());
            else
                ShowMasterDataForm(new HSEProtocols2Form());
        }

        private void RatingsButton_Click(object sender, EventArgs e)
        {
            ShowMasterDataForm(new RatingsForm());
        }

        private void DeadlinesButton_Click(object sender, EventArgs e)
        {
            ShowMasterDataForm(new DeadlinesForm());
        }

        private void AuditFunctionsButton_Click(object sender, EventArgs e)
        {
            ShowMasterDataForm(new AuditFunctionsForm());
        }

        /// <summary>
        /// Saves pending audit changes, shows the form (which gives message 1 without a file) and
        /// then fills the open audit again, because its names may have changed.
        /// </summary>
        private void ShowMasterDataForm(Form form)
        {
            if (auditChangesExist && currentAuditId > -1)
                if (!UpdateAudit())
                    return;

            form.ShowDialog();
            if (AuditTabControl.Visible && currentAuditId > -1)
            {
                FillAuditParticipantsGrid();
                FillAuditData(currentAuditId, true);
            }
        }

        #endregion

        #region Company Node Context Menu Management

        /// <summary>
        /// The menu item's name is the id of the node it belongs to: the new node goes one level
        /// below it (a project under the contract, a site under a project).
        /// </summary>
        private void MenuInsertNodeHandler(object sender, EventArgs e)
        {
            SafetyAuditTypes.StructureNodeType parent = DBHandler.getCompanyNodeByNodeId(Convert.ToInt32(((ToolStripItem)sender).Name), Globals.CurrentLanguage);
            NodeForm nodeForm = new NodeForm(new SafetyAuditTypes.StructureNodeType(DBHandler.getMaxNodeId() + 1, Globals.CurrentLanguage,
                "", "", "", "", "", parent.Id, parent.Level + 1, 0));
            if (nodeForm.ShowDialog() == DialogResult.OK)
            {
                int lastModified;
                if (DBHandler.insertCompanyNode(nodeForm.GetNode(), out lastModified) != SafetyAuditTypes.RecordUpdateStateType.Successful)
                {
                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                BuildCompanyTree();
            }
        }

        private void MenuEditNodeHandler(object sender, EventArgs e)
        {
            NodeForm nodeForm = new NodeForm(DBHandler.getCompanyNodeByNodeId(Convert.ToInt32(((ToolStripItem)sender).Name), Globals.CurrentLanguage));
            if (nodeForm.ShowDialog() == DialogResult.OK)
            {
                int lastModified;
                ShowNodeUpdateResult(DBHandler.updateCompanyNode(nodeForm.GetNode(), out lastModified));
            }
        }

        private void MenuDeleteNodeHandler(object sender, EventArgs e)
        {
            SafetyAuditTypes.StructureNodeType node = DBHandler.getCompanyNodeByNodeId(Convert.ToInt32(((ToolStripItem)sender).Name), Globals.CurrentLanguage);
            // Deleting a project or site deletes everything below it, its audits included.
            if (MessageBox.Show(String.Format(Utils.AppMessage("84"), node.Name), Utils.AppMessage("SafetyAudit"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                ShowNodeUpdateResult(DBHandler.deleteCompanyNode(node));
            }
        }

        /// <summary>
        /// Gives the message of a failed node change and shows the tree as it is in the file.
        /// </summary>
        private void ShowNodeUpdateResult(SafetyAuditTypes.RecordUpdateStateType result)
        {
            if (result == SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser)
            {
                MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (result != SafetyAuditTypes.RecordUpdateStateType.Successful)
            {
                MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            BuildCompanyTree();
        }

        /// <summary>
        /// Finds the rebuilt node with the id and level of selectedNode; null when it is gone.
        /// </summary>
        private TreeNode FindPreviouslySelectedNode(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Level == selectedNode.Level && Utils.GetTreeNodeId(node) == Utils.GetTreeNodeId(selectedNode))
                    return node;
                TreeNode found = FindPreviouslySelectedNode(node.Nodes);
                if (found != null)
                    return found;
            }
            return null;
        }

        #endregion
    }
}
