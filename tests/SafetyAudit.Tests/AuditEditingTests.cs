// Audits, their general data and their questionnaire, tried from the handlers
// of the main window on an audit file made with DBHandler.CreateDB.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit.Tests
{
    public class AuditEditingTests
    {
        int siteId, auditId;
        string file;
        bool auditWithField;

        /// <summary>
        /// The main window with its folders in a new folder (Ui.Start), then the audit file made
        /// there and opened with its password.
        /// </summary>
        MainForm Open()
        {
            string dir = Ui.TempDir();
            string exeDir = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
            Ui.SetGlobal("productCustomization", ProductCustomizationType.None);
            MainForm form = Ui.Start(dir);

            // The file: a site, an audit function, and the sections Fire safety (subsections Exits,
            // Extinguishers, the field Exit signs) and Electrical.
            file = Path.Combine(dir, "test.mfsa");
            File.Copy(Path.Combine(exeDir, "Resources", "SATemplateDB.mfsa"), file);
            Assert.True(DBHandler.CreateDB(file, "ENG", new SettingsType("ENG", "ENG", "Owner", "Contract", Utils.Enc("admin"), Utils.Enc("user"), true, null, 0)));
            int lm;
            int contractId = DBHandler.getMaxNodeId();
            DBHandler.insertCompanyNode(new StructureNodeType(contractId + 1, "ENG", "Project", "", "", "", "", contractId, StructureLevelType.Project, 0), out lm);
            siteId = contractId + 2;
            DBHandler.insertCompanyNode(new StructureNodeType(siteId, "ENG", "Site", "", "", "", "", contractId + 1, StructureLevelType.Site, 0), out lm);
            DBHandler.insertAuditFunction(1, "ENG", "Auditor", true, 1, out lm, true);
            DBHandler.insertSection(1, "ENG", "Fire safety", out lm);
            DBHandler.insertSection(2, "ENG", "Electrical", out lm);
            DBHandler.insertSubsection(1, 1, "ENG", "Exits", out lm);
            DBHandler.insertSubsection(1, 2, "ENG", "Extinguishers", out lm);
            DBHandler.insertSSField(new SSFieldType(1, 1, 1, "ENG", 0, DateTime.Today, "Exit signs", "", "", "", 0, 0, 0, true, ""), out lm);
            if (auditWithField)
            {
                var audit = new AuditType(0, siteId, "ENG", 1, DateTime.Today, DateTime.Today, LegislationUsedType.National, "", "", "", 0);
                DBHandler.insertAudit(ref audit, true);
                auditId = audit.Id;
                DBHandler.insertAuditSection(auditId, 1, ref lm, true);
                DBHandler.insertAuditSubsection(auditId, 1, 1, ref lm, true);
                var field = new AuditFieldType(0, auditId, 1, 1, 1, 0, "", 0, "", 0, "ENG", "Blocked", "", "", "", 0, 0, "");
                DBHandler.insertAuditField(ref field, true);
            }
            DBHandler.disconnectFromDB();

            Ui.Open(form, file, "user");
            return form;
        }

        // Closes the window as the user does (the question whether to exit is answered Yes).
        static void Close(MainForm form)
        {
            Ui.Run(() => form.Close(), f => DialogResult.Yes);
        }

        static TreeNode Node(MainForm form, int level)
        {
            TreeNode node = Ui.Field<TreeView>(form, "CompanyTree").Nodes[0];
            while (node.Level < level)
                node = node.Nodes[0];
            return node;
        }

        // "Insert Audit" on a site, fill in the general data, Insert: the audit is stored and
        // its new node is selected and shown.
        [Fact]
        public void InsertAudit_StoresItAndSelectsItsNode()
        {
            MainForm form = Open();
            TreeView tree = Ui.Field<TreeView>(form, "CompanyTree");
            tree.SelectedNode = Node(form, 2);
            Ui.Call(form, "MenuInsertAuditHandler", null, EventArgs.Empty);
            Ui.Field<TextBox>(form, "AuditeeTextBox").Text = "Site manager";
            Ui.Field<ComboBox>(form, "LegislationComboBox").SelectedItem = LegislationUsedType.European;
            Ui.Field<Button>(form, "AuditInsertButton").PerformClick();

            AuditType stored = DBHandler.getAudit(Utils.GetTreeNodeId(tree.SelectedNode), "ENG");
            Assert.Equal(3, tree.SelectedNode.Level);
            Assert.Equal(siteId, stored.NodeId);
            Assert.Equal(1, stored.AuditNum);
            Assert.Equal("Site manager", stored.Auditee);
            Assert.Equal(LegislationUsedType.European, stored.LegislationUsed);
            Assert.Equal("1", Ui.Field<Label>(form, "AuditNumberText").Text);
            Assert.False(Ui.Field<Button>(form, "AuditInsertButton").Visible);
            Close(form);
        }

        // The Insert and Cancel buttons of a new audit lie whole below the participants grid,
        // in the window as it starts and after the toolbar's Font Size.
        [Fact]
        public void NewAudit_ButtonsBelowParticipantsGrid()
        {
            MainForm form = Open();
            ToolStripSplitButton fontSize = Ui.Field<ToolStripSplitButton>(form, "FontSizeButton");
            try
            {
                foreach (string size in new[] { "9", "12" })
                {
                    Ui.Call(form, "FontSizeButton_DropDownItemClicked", fontSize, new ToolStripItemClickedEventArgs(fontSize.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == size)));
                    Ui.Field<TreeView>(form, "CompanyTree").SelectedNode = Node(form, 2);
                    Ui.Call(form, "MenuInsertAuditHandler", null, EventArgs.Empty);
                    Application.DoEvents();
                    // The grid's panel and the buttons lie on the General data tab: their bounds share its coordinates.
                    Panel panel = Ui.Field<Panel>(form, "AuditParticipantsPanel");
                    foreach (Button button in new[] { Ui.Field<Button>(form, "AuditInsertButton"), Ui.Field<Button>(form, "NewAuditCancelButton") })
                    {
                        Assert.Same(panel.Parent, button.Parent);
                        Assert.False(button.Bounds.IntersectsWith(panel.Bounds), size + ": " + button.Bounds + " " + panel.Bounds);
                        Assert.True(button.Bottom <= panel.Parent.ClientSize.Height, size + ": " + button.Bounds + " " + panel.Parent.ClientSize);
                    }
                }
            }
            finally
            {
                Ui.SetGlobal("CurrentFontSize", 9f);
                Close(form);
            }
        }

        // A change of the general data is saved when the user leaves the audit, and is there
        // when the file is opened again.
        [Fact]
        public void GeneralData_SavedOnLeavingTheAudit_SurvivesReopen()
        {
            auditWithField = true;
            MainForm form = Open();
            TreeView tree = Ui.Field<TreeView>(form, "CompanyTree");
            tree.SelectedNode = Node(form, 3);
            Ui.Field<TextBox>(form, "WeatherConditionsTextBox").Text = "Rain";
            tree.SelectedNode = Node(form, 2);

            Ui.Call(form, "CloseFile");
            Ui.Open(form, file, "user");
            tree.SelectedNode = Node(form, 3);
            Assert.Equal("Rain", Ui.Field<TextBox>(form, "WeatherConditionsTextBox").Text);
            Close(form);
        }

        // A section and a subsection are picked for the audit's blank rows, then deleted
        // through their boxes' Delete menu.
        [Fact]
        public void SectionAndSubsection_AddedByPicker_DeletedByMenu()
        {
            MainForm form = Open();
            Ui.Field<TreeView>(form, "CompanyTree").SelectedNode = Node(form, 2);
            Ui.Call(form, "MenuInsertAuditHandler", null, EventArgs.Empty);
            Ui.Call(form, "AuditInsertButton_Click", null, EventArgs.Empty);
            int id = Ui.Field<int>(typeof(MainForm), "currentAuditId");

            ComboBox sections = Ui.Field<ComboBox>(form, "aSectionComboBox");
            Ui.Call(form, "aSectionTextBox_Click", Ui.Field<Collection<TextBox>>(form, "aSectionTextBox")[0], EventArgs.Empty);
            Assert.Equal(new[] { "Electrical", "Fire safety" }, sections.Items.Cast<KeyValuePair<string, int>>().Select(i => i.Key));
            sections.SelectedIndex = 1;
            Ui.Call(form, "aSectionComboBox_SelectedIndexChanged", sections, EventArgs.Empty);
            Assert.Equal("Fire safety", Ui.Field<Collection<TextBox>>(form, "aSectionTextBox")[0].Text);

            ComboBox subsections = Ui.Field<ComboBox>(form, "aSubsectionComboBox");
            Ui.Call(form, "aSubsectionTextBox_Click", Ui.Field<Collection<Collection<TextBox>>>(form, "aSubsectionTextBox")[0][0], EventArgs.Empty);
            subsections.SelectedIndex = subsections.FindStringExact("Exits");
            Ui.Call(form, "aSubsectionComboBox_SelectedIndexChanged", subsections, EventArgs.Empty);
            Assert.Equal("Exits", DBHandler.readAuditSubsections(id, 1, "ENG").Single().SubsectionName);
            Assert.Equal("Exits", Ui.Field<Collection<Collection<TextBox>>>(form, "aSubsectionTextBox")[0][0].Text);

            var dialogs = Ui.Run(() => Ui.Call(form, "MenuDeleteASubsectionHandler", new ToolStripMenuItem("", null, null, "0|0"), EventArgs.Empty), f => DialogResult.Yes);
            Assert.Equal(new[] { "Safety Audit: Delete the selected subsection with its fields?" }, dialogs);
            Assert.Empty(DBHandler.readAuditSubsections(id, 1, "ENG"));
            Ui.Run(() => Ui.Call(form, "MenuDeleteASectionHandler", new ToolStripMenuItem("", null, null, "0"), EventArgs.Empty), f => DialogResult.Yes);
            Assert.Empty(DBHandler.readAuditSections(id, "ENG"));
            Assert.Equal("", Ui.Field<Collection<TextBox>>(form, "aSectionTextBox")[0].Text);
            Close(form);
        }

        // "Delete" on a stored field row asks, removes the field from the audit and drops the row.
        [Fact]
        public void FieldRow_DeletedAfterConfirmation()
        {
            auditWithField = true;
            MainForm form = Open();
            Ui.Field<TreeView>(form, "CompanyTree").SelectedNode = Node(form, 3);
            DataGridView grid = Ui.Field<Collection<Collection<DataGridView>>>(form, "aFieldsDataGrid")[0][0];
            Assert.Equal("Blocked", grid.Rows[0].Cells["Findings"].Value);
            grid.CurrentCell = grid.Rows[0].Cells["Findings"];

            var dialogs = Ui.Run(() => Ui.Call(form, "MenuDeleteAFieldHandler", new ToolStripMenuItem("", null, null, "0|0"), EventArgs.Empty), f => DialogResult.Yes);
            Assert.StartsWith("Safety Audit: Remove the field \"Exit signs", dialogs.Single());
            Assert.Empty(DBHandler.readAuditFields(auditId, 1, 1, "ENG"));
            Assert.Equal(1, grid.Rows.Count);
            Close(form);
        }
    }
}
