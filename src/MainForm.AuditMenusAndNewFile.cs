/*
 * Handles the company tree's context menus, rebuilds that tree from the database, fills the
 * language drop-down and creates a new audit file, as one part of the partial MainForm. Each tree
 * node gets a menu that matches its level: contract at level 0, project at 1, site at 2 and audit
 * at 3. Copy, paste and delete act on the shared selectedNode field and the copy*Node fields, then
 * call BuildCompanyTree so the tree shows the database again. A copy must come before a paste,
 * because paste reads what copy stored. Creating a new file copies a template database, creates
 * and upgrades it, reloads the parameters and draws a fresh tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Security.Principal;

using SafetyAudit.Properties;

namespace SafetyAudit
{
    public partial class MainForm : Form
    {
        #region Audit Node Context Menu Management

        /// <summary>
        /// Deletes the audit shown by selectedNode once the user confirms. It fetches the full
        /// audit record by the node's id and passes it to deleteAudit, so the delete works on the
        /// audit as it is now stored.
        /// </summary>
        private void MenuDeleteAuditHandler(Object sender, EventArgs e)
        {
            if (selectedNode != null)
            {
                // Selects the node so the user can see which audit the question is about.
                CompanyTree.SelectedNode = selectedNode;
                DialogResult res = MessageBox.Show(String.Format(Utils.AppMessage("82"), selectedNode.Text),
                    Utils.AppMessage("SafetyAudit"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
                if (res == DialogResult.Yes)
                {
                    int recordId = Utils.GetTreeNodeId(selectedNode);
                    var updateObject = DBHandler.getAudit(recordId, Globals.CurrentLanguage);
                    switch (DBHandler.deleteAudit(updateObject, true))
                    {
                        // On success only this one node is taken out of the tree, with no full
                        // rebuild. Any other result state shows nothing and leaves the tree as it
                        // is.
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            selectedNode.Remove();
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(String.Format(Utils.AppMessage("83"), selectedNode.Text),
                                            Utils.AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                            break;
                        // Another user changed the record, so the whole tree is reloaded to show
                        // what the database now holds.
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"),
                                            Utils.AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                            BuildCompanyTree();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Remembers one node to paste later, by its level: a project at level 1, a site at level 2
        /// or an audit at level 3. The other two copy fields are cleared, so at most one of them is
        /// set at a time. A node at any other level leaves all three as they were.
        /// </summary>
        void MenuCopyNodeHandler(object o, EventArgs e)
        {
            if (selectedNode != null)
            {
                CompanyTree.SelectedNode = selectedNode;

                if (selectedNode.Level == 1)
                {
                    copyProjectNode = selectedNode;
                    copySiteNode = null;
                    copyAuditNode = null;
                }
                if (selectedNode.Level == 2)
                {
                    copyProjectNode = null;
                    copySiteNode = selectedNode;
                    copyAuditNode = null;
                    return;
                }
                if (selectedNode.Level == 3)
                {
                    copyProjectNode = null;
                    copySiteNode = null;
                    copyAuditNode = selectedNode;
                }
            }
        }

        /// <summary>
        /// Pastes the copied node under selectedNode. A project receives a copied project's
        /// structure, and a site receives either a copied site's structure or a single copied
        /// audit. The copy options the user picks are saved to the config file before the paste
        /// starts, so they are kept even if the paste then fails.
        /// </summary>
        void MenuPasteNodeHandler(object o, EventArgs e)
        {
            if (selectedNode != null)
            {
                // The dialog opens just below the node. For example, node bounds X=40, Y=100,
                // Height=16 with a screen point of (300,200) place it at (340,316).
                Point p = CompanyTree.Location;
                CopyOptionsForm copyOptionsForm =
                    new CopyOptionsForm(optionCopyFindings, optionCopyRatings, optionCopyRecommendations, optionCopyComments, optionCopyAttachments,
                                        selectedNode.Bounds.X + CompanyTree.PointToScreen(p).X,
                                        selectedNode.Bounds.Y + CompanyTree.PointToScreen(p).Y + selectedNode.Bounds.Height);
                if (copyOptionsForm.ShowDialog() == DialogResult.Cancel)
                    return;

                optionCopyFindings = copyOptionsForm.copyFindings;
                optionCopyRatings = copyOptionsForm.copyRatings;
                optionCopyRecommendations = copyOptionsForm.copyRecommendations;
                optionCopyComments = copyOptionsForm.copyComments;
                optionCopyAttachments = copyOptionsForm.copyAttachments;

                // Each option is stored as "T" or "F", and the config is saved in full mode at
                // once.
                configManager.AppSettings.Settings["OptionCopyFindings"].Value = optionCopyFindings ? "T" : "F";
                configManager.AppSettings.Settings["OptionCopyRatings"].Value = optionCopyRatings ? "T" : "F";
                configManager.AppSettings.Settings["OptionCopyRecommendations"].Value = optionCopyRecommendations ? "T" : "F";
                configManager.AppSettings.Settings["OptionCopyComments"].Value = optionCopyComments ? "T" : "F";
                configManager.AppSettings.Settings["OptionCopyAttachments"].Value = optionCopyAttachments ? "T" : "F";
                configManager.Save(System.Configuration.ConfigurationSaveMode.Full);

                TreeNode copiedTreeNode = null;
                CompanyTree.SelectedNode = selectedNode;
                // Picks the source: a project target takes the copied project, and a site target
                // prefers a copied site over a copied audit.
                if (selectedNode.Level == 1)
                {
                    copiedTreeNode = copyProjectNode;
                }
                else if (selectedNode.Level == 2)
                {
                    if (copySiteNode != null) copiedTreeNode = copySiteNode;
                    else copiedTreeNode = copyAuditNode;
                }
                // Any level other than a site pastes a whole structure. If either id lookup
                // returns -1, nothing is copied and a warning names whatever was copied.
                if (selectedNode.Level != 2)
                {
                    int copyId;
                    int nodeId;
                    if ((copyId = Utils.GetTreeNodeId(copiedTreeNode)) != -1)
                    {
                        if ((nodeId = Utils.GetTreeNodeId(selectedNode)) != -1)
                        {
                            // Recommendations are copied only when the user chose them and the
                            // global Recommendations setting is on.
                            DBHandler.copyCompanyNodeStructure(copyId, nodeId, Globals.CurrentLanguage, false, optionCopyFindings, optionCopyRatings, optionCopyComments, (optionCopyRecommendations && Globals.Settings.Recommendations), true, optionCopyAttachments);
                            BuildCompanyTree();
                            return;
                        }
                    }
                    // Takes the first copy field that is set, only to build the warning text. With
                    // nothing copied, the level and name are shown as empty strings.
                    TreeNode shownNode = copyProjectNode ?? copySiteNode ?? copyAuditNode;
                    string msgStr = shownNode == null ? "" : ((SafetyAuditTypes.StructureLevelType)shownNode.Level).ToString();
                    MessageBox.Show(String.Format(Utils.AppMessage("74"), msgStr, shownNode == null ? "" : shownNode.Text),
                        Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                else if (selectedNode.Level == 2 && copySiteNode != null)
                {
                    // A copied site pasted onto a site copies the site's structure into the target
                    // site.
                    int copyId;
                    int nodeId;
                    if ((copyId = Utils.GetTreeNodeId(copiedTreeNode)) != -1)
                    {
                        if ((nodeId = Utils.GetTreeNodeId(selectedNode)) != -1)
                        {
                            DBHandler.copyCompanyNodeStructure(copyId, nodeId, Globals.CurrentLanguage, false, optionCopyFindings, optionCopyRatings, optionCopyComments, (optionCopyRecommendations && Globals.Settings.Recommendations), true, optionCopyAttachments);
                            BuildCompanyTree();
                            return;
                        }
                    }
                    string msgStr = ((SafetyAuditTypes.StructureLevelType)copySiteNode.Level).ToString();
                    MessageBox.Show(String.Format(Utils.AppMessage("75"), copiedTreeNode.Text),
                        Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                else
                {
                    // Here the target is a site and no site was copied, so the copied audit (if
                    // any) is added to the site as a new audit through copyAudit.
                    int copyId;
                    int nodeId;
                    if ((copyId = Utils.GetTreeNodeId(copiedTreeNode)) != -1)
                    {
                        if ((nodeId = Utils.GetTreeNodeId(selectedNode)) != -1)
                        {
                            SafetyAuditTypes.RecordUpdateStateType copyStage;
                            copyStage = DBHandler.copyAudit(copyId, Globals.CurrentLanguage, nodeId, optionCopyFindings, optionCopyRatings, optionCopyComments, (optionCopyRecommendations && Globals.Settings.Recommendations), true, optionCopyAttachments, true);
                            switch (copyStage)
                            {
                                case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                    BuildCompanyTree();
                                    break;
                                case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                    MessageBox.Show(String.Format(Utils.AppMessage("76"), copiedTreeNode.Text, selectedNode.Text),
                                        Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                // RecordAlreadyExists is reported as an error of its own, apart
                                // from a general failure.
                                case SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists:
                                    MessageBox.Show(String.Format(Utils.AppMessage("77"), copiedTreeNode.Text, selectedNode.Text),
                                        Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                            }
                            return;
                        }
                    }
                    string msgStr = copyAuditNode == null ? "" : ((SafetyAuditTypes.StructureLevelType)copyAuditNode.Level).ToString();
                    // The id lookup failed here. An empty source name is shown when nothing was
                    // copied.
                    MessageBox.Show(String.Format(Utils.AppMessage("76"), copiedTreeNode == null ? "" : copiedTreeNode.Text, selectedNode.Text),
                        Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Opens the audit form to add a new audit to the selected site, but only when at least one
        /// audit function exists. With none, an information message is shown and the form stays
        /// hidden.
        /// </summary>
        private void MenuInsertAuditHandler(Object sender, EventArgs e)
        {
            if (selectedNode != null)
            {
                var auditFuncList = DBHandler.readAuditFunctions(Globals.CurrentLanguage, "");

                if (auditFuncList.Count == 0)
                {
                    MessageBox.Show(Utils.AppMessage("34a"),
                                        Utils.AppMessage("SafetyAudit"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                    return;
                }

                // The form fields are reset before the tab control is shown, and the first tab is
                // selected.
                InitializeAuditFields(true);
                AuditTabControl.Visible = true;
                AuditTabControl.SelectTab(0);
                ToggleShowTreeButton.Visible = true;
                // The tree toggle button is brought to the front so it stays above the tab control
                // that has just been shown.
                ToggleShowTreeButton.BringToFront();
            }
        }

        /// <summary>
        /// Opens the CAR report 20 pixels right of and below the node's on-screen spot. It works
        /// out that spot the same way the paste dialog does.
        /// </summary>
        private void MenuCARHandler(Object sender, EventArgs e)
        {
            Point p = CompanyTree.Location;
            CARReport(selectedNode.Bounds.X + CompanyTree.PointToScreen(p).X + 20, selectedNode.Bounds.Y + CompanyTree.PointToScreen(p).Y + 20);
        }

        private void MenuAuditReportHandler(Object sender, EventArgs e)
        {
            Point p = CompanyTree.Location;
            AuditReport(selectedNode.Bounds.X + CompanyTree.PointToScreen(p).X + 20, selectedNode.Bounds.Y + CompanyTree.PointToScreen(p).Y + 20);
        }

        private void MenuC1AuditReportHandler(Object sender, EventArgs e)
        {
            Point p = CompanyTree.Location;
            C1AuditReport(selectedNode.Bounds.X + CompanyTree.PointToScreen(p).X + 20, selectedNode.Bounds.Y + CompanyTree.PointToScreen(p).Y + 20);
        }
        #endregion

        #region Context menus

        /// <summary>
        /// Builds the contract menu with Insert Project and Edit. Each item carries the node id as
        /// its Name, and the handlers read the target from selectedNode.
        /// </summary>
        ContextMenuStrip AddContractMenu(String id)
        {
            ContextMenuStrip menu = new ContextMenuStrip();

            var Item1 = new ToolStripMenuItem(Utils.AppLabel("Insert Project", "130"),
                null,
                new EventHandler(MenuInsertNodeHandler),
                id);
            var Item2 = new ToolStripMenuItem(Utils.AppLabel("Edit", "135"),
                null,
                new EventHandler(MenuEditNodeHandler),
                id);

            menu.Items.Add(Item1);
            menu.Items.Add(Item2);
            return menu;
        }

        /// <summary>
        /// The project menu adds Delete, plus Copy and Paste labelled for sites, to the insert and
        /// edit items. Both copy and paste use the shared handlers, which decide what to do from
        /// the node's level.
        /// </summary>
        ContextMenuStrip AddProjectMenu(String id)
        {
            ContextMenuStrip menu = new ContextMenuStrip();

            var items = new ToolStripItem[] {
                new ToolStripMenuItem(Utils.AppLabel("Insert Site","131"),
                          null,
                          new EventHandler(MenuInsertNodeHandler),
                          id),

            new ToolStripMenuItem(Utils.AppLabel("Edit","135"),
                          null,
                          new EventHandler(MenuEditNodeHandler),
                          id),

            new ToolStripMenuItem(Utils.AppLabel("Delete","136"),
                          null,
                          new EventHandler(MenuDeleteNodeHandler),
                          id),
            };

            menu.Items.AddRange(items);

            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Copy Sites", "139"),
                          null,
                          new EventHandler(MenuCopyNodeHandler),
                          id));

            menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Paste Sites", "141"),
                          null,
                          new EventHandler(MenuPasteNodeHandler),
                          id));
            return menu;
        }

        /// <summary>
        /// The site menu has two paste items, and both call the same handler. That handler chooses
        /// between a site paste and an audit paste from the copy fields, not from which item was
        /// clicked.
        /// </summary>
        ContextMenuStrip AddSiteMenu(String id)
        {
            ContextMenuStrip menu = new ContextMenuStrip();

            var items = new ToolStripItem[] {

            new ToolStripMenuItem(Utils.AppLabel("Insert Audit", "132"),
                          null,
                          new EventHandler(MenuInsertAuditHandler),
                          id),
            
            new ToolStripMenuItem(Utils.AppLabel("Edit", "135"),
                          null,
                          new EventHandler(MenuEditNodeHandler),
                          id),
            
            new ToolStripMenuItem(Utils.AppLabel("Delete","136"),
                          null,
                          new EventHandler(MenuDeleteNodeHandler),
                          id),
            };

            menu.Items.AddRange(items);

            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Copy Audits", "142a"),
                          null,
                          new EventHandler(MenuCopyNodeHandler),
                          id));
            menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Paste Audits", "142"),
                          null,
                          new EventHandler(MenuPasteNodeHandler),
                          id));
            menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Paste selected Audit", "142b"),
                          null,
                          new EventHandler(MenuPasteNodeHandler),
                          id));
            return menu;
        }

        /// <summary>
        /// Audit menu. The internal audit report item is added only for the Custom1 customization.
        /// There is no paste item, so audits are only a copy source.
        /// </summary>
        ContextMenuStrip AddAuditMenu(String id)
        {
            ContextMenuStrip menu = new ContextMenuStrip();

            menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Delete Audit", "143"),
                          null,
                          new EventHandler(MenuDeleteAuditHandler),
                          id));
            menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("CAR", "145"),
                          null,
                          new EventHandler(MenuCARHandler),
                          id));
            menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Audit Report", "146"),
                          null,
                          new EventHandler(MenuAuditReportHandler),
                          id));
            if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
            {
                menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Internal Audit Report...","C1-110"),
                            null,
                            new EventHandler(MenuC1AuditReportHandler),
                            id));
            }

            menu.Items.Add(new ToolStripSeparator());

            menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Copy Audit","137"),
                          null,
                          new EventHandler(MenuCopyNodeHandler),
                          id));

            return menu;
        }

        #endregion

        /// <summary>
        /// Rebuilds the whole tree from the company structure in the database, with -1 passed as
        /// the structure filter. Items are placed in the order returned: projects go under the
        /// first root node, and each site goes under the node found from its ParentId. So a
        /// contract must come before its projects, and a project before its sites. The audits of
        /// each site are read as it is added and hung under it. With goTopNode false, the node
        /// selected before the rebuild is selected again.
        /// </summary>
        void BuildCompanyTree(bool goTopNode = false)
        {
            str.SetCompanyStructure(DBHandler.readCompanyStructure(Globals.CurrentLanguage, -1));

            Collection<SafetyAuditTypes.StructureNodeType> companyStr = str.GetCompanyStructure();
            // Clear throws away the old TreeNode objects, so the selection has to be found again
            // by its tag at the end.
            CompanyTree.Nodes.Clear();
            foreach (SafetyAuditTypes.StructureNodeType item in companyStr)
            {
                TreeNode node = new TreeNode(item.Name);
                // The tag array holds the id first, which is the position the id lookups read
                // from, followed by the descriptive fields.
                node.Tag = new string[] {
                    item.Id.ToString(),
                    item.Name,
                    item.Country,
                    item.Address,
                    item.Contractor,
                    item.Subcontractors
                };

                // Each non-empty field adds its own line. For example, a Country value of "X"
                // alone gives a tooltip of the name followed by a new line and "Country: X". When
                // every field is empty, no tooltip is set.
                String toolTipStr = "";
                if (item.Country != "") toolTipStr += Environment.NewLine + Utils.AppLabel("Country", "98") + ": " + item.Country;
                if (item.Address != "") toolTipStr += Environment.NewLine + Utils.AppLabel("Address", "99") + ": " + item.Address;
                if (item.Contractor != "") toolTipStr += Environment.NewLine + Utils.AppLabel("Contractor", "59") + ": " + item.Contractor;
                if (item.Subcontractors != "") toolTipStr += Environment.NewLine + Utils.AppLabel("Subcontractors", "60") + ": " + item.Subcontractors;

                if (toolTipStr != "") node.ToolTipText = item.Name + toolTipStr;
                String getAuditsIdStr;
                switch (item.Level)
                {
                    case SafetyAuditTypes.StructureLevelType.Contract:
                        node.ContextMenuStrip = AddContractMenu(item.Id.ToString());
                        node.ImageIndex = 0;
                        node.SelectedImageIndex = node.ImageIndex;
                        CompanyTree.Nodes.Add(node);
                        break;

                    case SafetyAuditTypes.StructureLevelType.Project:

                        node.ContextMenuStrip = AddProjectMenu(item.Id.ToString());
                        node.ImageIndex = 1;
                        node.SelectedImageIndex = node.ImageIndex;
                        CompanyTree.Nodes[0].Nodes.Add(node);
                        break;

                    case SafetyAuditTypes.StructureLevelType.Site:
                        node.ContextMenuStrip = AddSiteMenu(item.Id.ToString());
                        node.ImageIndex = 2;
                        node.SelectedImageIndex = node.ImageIndex;
                        Utils.FindTreeNode(CompanyTree.Nodes[0], item.ParentId, 2).Nodes.Add(node);

                        // The audits are filtered with a text condition. A site with id 7 gives "
                        // NodeId=7 ".
                        getAuditsIdStr = " NodeId=" + item.Id.ToString() + " ";
                        var auditData = DBHandler.readAudits(Globals.CurrentLanguage, getAuditsIdStr);

                        foreach (SafetyAuditTypes.AuditType item2 in auditData)
                        {
                            // The audit text is its number followed by the start and end dates in
                            // short date format inside brackets.
                            TreeNode node2 = new TreeNode(item2.AuditNum.ToString() + " [" + item2.StartDate.ToShortDateString() + " - " + item2.EndDate.ToShortDateString() + "]");
                            // Audit tags hold the id and the last-modified stamp, not the
                            // structure fields.
                            node2.Tag = new string[] { item2.Id.ToString(), item2.LastModified.ToString() };
                            node2.ContextMenuStrip = AddAuditMenu(item2.Id.ToString());
                            node2.ImageIndex = 4;
                            node2.SelectedImageIndex = node2.ImageIndex;
                            node.Nodes.Add(node2);
                        }
                        break;
                }
            }

            CompanyTree.ExpandAll();

            // Used after a new file is created: the view scrolls to the root, and no earlier
            // selection is restored.
            if (goTopNode)
            {
                CompanyTree.Nodes[0].EnsureVisible();
                return;
            }

            if (selectedNode != null)
                if (selectedNode.Tag != null)
                    CompanyTree.SelectedNode = FindPreviouslySelectedNode(CompanyTree.Nodes);
        }


        /// <summary>
        /// Fills the language drop-down from entries whose DisplayLang equals the current language.
        /// With a database open, only ENG and the file's legislation language are listed. With no
        /// database, every language is listed. The button shows the flag of the current language.
        /// </summary>
        void FillLanguageButton()
        {
            SelectLanguageButton.DropDownItems.Clear();
            foreach (SafetyAuditTypes.LanguageType langStr in Globals.AllLangs)
            {

                if (langStr.DisplayLang == Globals.CurrentLanguage)
                {
                    if (!DBHandler.isConnectedToDB() || langStr.Code == "ENG" || langStr.Code == Globals.Settings.LegislationLang)
                    {
                        Image img = null;

                        if (langStr.FlagFile != "")
                        {
                            // If the flag file can't be loaded, the error is ignored and the item
                            // is added with no image.
                            try
                            {
                                img = Image.FromFile(Path.Combine(Application.StartupPath, "Resources", "Lang", "Flags", langStr.FlagFile));
                            }
                            catch (Exception)
                            {
                            }
                        }
                        SelectLanguageButton.DropDownItems.Add(langStr.Name, img);
                        // The language code is kept in the new item's Tag.
                        SelectLanguageButton.DropDownItems[SelectLanguageButton.DropDownItems.Count - 1].Tag = langStr.Code;
                        if (langStr.Code == Globals.CurrentLanguage)
                        {
                            SelectLanguageButton.Image = img;
                        }
                    }
                }
            }

            // With a database open and only one item added, the legislation language is looked up
            // in AllFileLangs and added without a flag. The first match ends the method.
            if (DBHandler.isConnectedToDB() && SelectLanguageButton.DropDownItems.Count == 1)
            {
                foreach (SafetyAuditTypes.LanguageType langStr in Globals.AllFileLangs)
                {
                    if (langStr.Code == Globals.Settings.LegislationLang)
                    {
                        SelectLanguageButton.DropDownItems.Add(langStr.Name, null);
                        SelectLanguageButton.DropDownItems[SelectLanguageButton.DropDownItems.Count - 1].Tag = langStr.Code;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new audit file. Unsaved audit changes are saved first, any open database is
        /// closed, a file name is asked for, then a password and initial settings. The template
        /// database is then copied to that path and initialised. Cancelling any dialog, or a failed
        /// save of the pending audit, ends the method before the new file is made.
        /// </summary>
        private void NewFileButton_Click(object sender, EventArgs e)
        {
            if (!applicationActivated)
                return;

            // Pending changes to the open audit are saved first. If UpdateAudit returns false,
            // creating the file stops.
            if (auditChangesExist && currentAuditId > -1)
                if (!UpdateAudit())
                    return;

            if (DBHandler.isConnectedToDB())
            {
                CloseFile();
            }

            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = Utils.AppLabel("GarnoVia Safety Audit Files", "196") + "|*.mfsa";
            fileDialog.Title = Utils.AppLabel("New File (GarnoVia Safety Audit)","198");
            fileDialog.InitialDirectory = Application.ExecutablePath;
            fileDialog.ShowDialog();

            // An empty file name means the save dialog was cancelled.
            if (fileDialog.FileName != "")
            {
                PasswordForm frmPasswordData = new PasswordForm(false, false);

                if (frmPasswordData.ShowDialog() != DialogResult.OK)
                    return;

                Globals.IsSpecialUser = true;
                string password = frmPasswordData.getPassword();

                bool saveSettings = true;
                bool showNominatedControllers = false;

                {
                    // The settings dialog is opened with the password just entered. Cancelling it
                    // ends the method before any file is written.
                    SettingsForm settingsForm = new SettingsForm(true, Utils.Enc(Resources.DefaultAdminPassword), password);
                    if (settingsForm.ShowDialog() == DialogResult.OK)
                    {
                        // The settings come from the dialog. saveSettings is set to false and
                        // passed to CreateDB as it is.
                        Globals.Settings = settingsForm.GetSettings();
                        saveSettings = false;
                        showNominatedControllers = false;
                    }
                    else
                        return;
                }

                AuditTabControl.Visible = false;
                ToggleShowTreeButton.Visible = false;

                Boolean createNewDB = false;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    String dbTemplatePath = Path.Combine(Application.StartupPath, "Resources\\SATemplateDB.mfsa");
                    if (System.IO.File.Exists(dbTemplatePath))
                    {
                        try
                        {
                            // The template overwrites any file already at the chosen path, and the
                            // database is then set up on the copy. A missing template or any
                            // failure here leaves createNewDB false.
                            System.IO.File.Copy(dbTemplatePath, fileDialog.FileName, true);
                            createNewDB = DBHandler.CreateDB(fileDialog.FileName, Globals.CurrentLanguage, Globals.Settings,
                                                                saveSettings, showNominatedControllers);
                        }
                        catch (Exception)
                        {
                            createNewDB = false;
                        }
                    }

                    // Settings are read back from the database even when creation failed.
                    Globals.Settings = DBHandler.readSettings(Globals.CurrentLanguage);
                    // Only ENG and the legislation language are allowed while a database is open,
                    // so any other current language is switched.
                    if (Globals.CurrentLanguage != "ENG" && Globals.CurrentLanguage != Globals.Settings.LegislationLang)
                    {
                        ChangeLanguage(false);
                    }

                    ShowLogo();

                    if (createNewDB)
                    {
                        // A file built from the template takes the full language list as its file
                        // languages.
                        Globals.AllFileLangs = Globals.AllLangs;

                        DBHandler.clearAuditTrail(false);
                        this.Text = applicationTitle + " (" + fileDialog.FileName + ")";
                        // The database is upgraded before the parameters are read.
                        UpgradeDB();
                        ReadParametersFile();
                        ReadParameters();
                        // The toggle is set to "Show" before ToggleShowLeftPanel is called.
                        ToggleShowTreeButton.Tag = "Show";
                        ToggleShowLeftPanel();

                        AuditTabControl.Visible = false;

                        // The language is checked again, now that the parameters have been
                        // reloaded.
                        if (Globals.CurrentLanguage != "ENG" && Globals.CurrentLanguage != Globals.Settings.LegislationLang)
                        {
                            ChangeLanguage(false);
                        }

                        BuildCompanyTree(true);
                    }
                    else
                    {
                        // A failed creation rolls back the shared transaction. The error message
                        // below is then shown.
                        DBHandler.rollbackCollectiveTransaction();
                    }

                    if (!createNewDB)
                    {
                        Cursor.Current = Cursors.Default;
                        MessageBox.Show(Utils.AppMessage("89"),
                            Utils.AppMessage("SafetyAudit"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }

                catch
                {
                    // An exception during creation also disconnects from the database, so no
                    // half-made file stays open.
                    DBHandler.rollbackCollectiveTransaction();
                    DBHandler.disconnectFromDB();
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(Utils.AppMessage("89"),
                        Utils.AppMessage("SafetyAudit"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Ends the application's message loops and so closes every form.
        /// </summary>
        private void ExitButton_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Sets the text of every toolbar button, tab, label and tool tip from message keys, with
        /// one key or two per control and the ToolTip1 overloads for tool tips. The Custom1
        /// progress button and report item are set only for that customization, but the legislation
        /// and protocol buttons are always set. The activation status label is updated last.
        /// </summary>
        void SetLabels()
        {
            Utils.SetText(OpenFileButton, "1", "2");
            Utils.SetText(CloseFileButton, "3", "4");
            Utils.SetText(NewFileButton, "5", "6");

            Utils.SetText(SettingsButton, "7", "8");
            Utils.SetText(PrintButton, "9", "14");
            Utils.SetText(CARToolStripMenuItem, "11");
            Utils.SetText(AuditReportToolStripMenuItem, "12");

            Utils.SetText(AuditFunctionsButton, "21", "22");
            Utils.SetText(RatingsButton, "23", "24");
            Utils.SetText(DeadlinesButton, "25", "26");
            Utils.SetText(SelectLanguageButton, "27", "28");
            Utils.SetText(FontSizeButton, "29", "30");
            Utils.SetText(ApplicationLabelsButton, "33", "34");
            Utils.SetText(AuditTrailButton, "35", "36");
            Utils.SetText(HelpButton, "37", "38");
            Utils.SetText(AboutButton, "39", "40");
            Utils.SetText(ExitButton, "41", "42");
            Utils.SetText(ToolTip1, ToggleShowTreeButton, "", "43");

            Utils.SetText(AuditTabControl.TabPages[0], "45");
            Utils.SetText(AuditTabControl.TabPages[1], "46");

            Utils.SetText(AuditNumberLabel, "55");
            Utils.SetText(StartDateLabel, "56");
            Utils.SetText(EndDateLabel, "57");
            Utils.SetText(Legislationlabel, "58");
            Utils.SetText(AuditeeLabel, "61");
            Utils.SetText(WeatherConditionsLabel, "62");
            Utils.SetText(OtherLabel, "63");
            Utils.SetText(AuditInsertButton, "64");
            Utils.SetText(NewAuditCancelButton, "54");
            Utils.SetText(AuditParticipantsLabel, "65");
            Utils.SetText(aSectionLabel, "66");
            Utils.SetText(aSubsectionLabel, "67");
            Utils.SetText(aFieldsLabel, "68");

            Utils.SetText(ToolTip1, AddSectionButton, "89", "89");

            Utils.SetText(aFieldDescriptionLabel, "91");
            Utils.SetText(aFieldC1ComplianceLabel, "C1-17");
            Utils.SetText(aFieldFindingsLabel, "92");
            Utils.SetText(aFieldC1ProgressLabel, "C1-13");
            Utils.SetText(aFieldRatingsLabel, "93");
            Utils.SetText(aFieldC1ResponsibleLabel, "C1-14");
            Utils.SetText(aFieldC1DeadlineLabel, "C1-18");
            Utils.SetText(aFieldC1CompletionDateLabel, "C1-19");
            Utils.SetText(aFieldRecommendationLabel, "94");
            Utils.SetText(aFieldCommentsLabel, "95");
            Utils.SetText(aFieldReferencesLabel, "96");
            Utils.SetText(aAttachmentsNumLabel, "96a");
            Utils.SetText(ToolTip1, RestoreItemSizeButton, "96b", "96c");
            Utils.SetText(C1LegislationButton, "C1-22", "C1-23");
            Utils.SetText(HSEProtocolsButton, "C1-26", "C1-27");

            if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
            {
                Utils.SetText(C1ProgressButton, "C1-11", "C1-12");
                Utils.SetText(C1AuditReportToolStripMenuItem, "C1-110");
            }

            SetActivationStatusLabel();
        }

        /// <summary>
        /// Sets again only the Custom1-specific texts, and does nothing for other customizations.
        /// </summary>
        void SetLabelsCustom()
        {
            if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
            {
                Utils.SetText(C1LegislationButton, "C1-22", "C1-23");
                Utils.SetText(C1ProgressButton, "C1-11", "C1-12");
                Utils.SetText(C1AuditReportToolStripMenuItem, "C1-110");
            }
        }
    }
}
