// Audits, their general data and their questionnaire (J13, J15, J17, J18), tried from the handlers
// of the main window on an audit file made with DBHandler.CreateDB.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit.Tests
{
    public class AuditEditingTests
    {
        static readonly Type Globals = typeof(Utils).Assembly.GetType("SafetyAudit.Globals");
        int siteId;

        /// <summary>
        /// A new audit file with a site, an audit function, and the sections Fire safety (subsections
        /// Exits, Extinguishers, the field Exit signs) and Electrical.
        /// </summary>
        string MakeFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "test.mfsa");
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "Resources", "SATemplateDB.mfsa"), file);
            Globals.GetField("productCustomization").SetValue(null, ProductCustomizationType.None);
            Globals.GetField("CurrentLanguage").SetValue(null, "ENG");
            var langs = (Collection<LanguageType>)Globals.GetField("AllLangs").GetValue(null);
            langs.Clear();
            langs.Add(new LanguageType("ENG", "ENG", "English", 1, "ENG.png", 0));
            Assert.True(DBHandler.CreateDB(file, "ENG", new SettingsType("ENG", "ENG", "Owner", "Contract", "admin", "user", true, null, 0)));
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
            return file;
        }

        /// <summary>
        /// The main window on the open file: its designer controls, the combo boxes the constructor
        /// makes and MainForm_Load, then the company tree as opening a file builds it. The rest of
        /// the constructor copies files next to the executable, which under the runner is the runner.
        /// </summary>
        static MainForm Open(string file)
        {
            string dir = Path.GetDirectoryName(file);
            foreach (string name in new[] { "ActivationFile", "OldActivationFile", "DeactivationFile" })
                Globals.GetField(name).SetValue(null, Path.Combine(dir, name));
            Globals.GetField("AppDocumentsDir").SetValue(null, dir);
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "SafetyAudit.exe.config"), Path.Combine(dir, "SafetyAudit.exe.config"));
            MainForm.configManager = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(dir, "SafetyAudit.exe.config") }, ConfigurationUserLevel.None);

            var form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
            typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(form, null);
            Ui.Call(form, "InitializeComponent");
            foreach (string name in new[] { "aSectionComboBox", "aSubsectionComboBox", "aFieldsComboBox", "aRatingsComboBox" })
                Set(form, name, new ComboBox());
            Set(form, "AddSubsectionButton", new Collection<Button>());
            Set(form, "ratingDeadlines", new Dictionary<int, int>());
            Set(form, "str", Activator.CreateInstance(typeof(Utils).Assembly.GetType("SafetyAudit.CompanyStructure")));
            Ui.Run(() => Ui.Call(form, "MainForm_Load", form, EventArgs.Empty));

            Globals.GetField("Settings").SetValue(null, DBHandler.readSettings("ENG"));
            Globals.GetField("AllFileLangs").SetValue(null, DBHandler.readLanguages("ENG"));
            Ui.Call(form, "BuildCompanyTree", false);
            Assert.NotEqual(IntPtr.Zero, Ui.Field<TreeView>(form, "CompanyTree").Handle);
            return form;
        }

        static void Set(object target, string name, object value)
        {
            typeof(MainForm).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
        }

        static TreeNode Node(MainForm form, int level)
        {
            TreeNode node = Ui.Field<TreeView>(form, "CompanyTree").Nodes[0];
            while (node.Level < level)
                node = node.Nodes[0];
            return node;
        }

        int InsertAudit()
        {
            var audit = new AuditType(0, siteId, "ENG", 1, DateTime.Today, DateTime.Today, LegislationUsedType.National, "", "", "", 0);
            Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAudit(ref audit, true));
            return audit.Id;
        }

        static MainForm OpenAudit(string file)
        {
            MainForm form = Open(file);
            Ui.Field<TreeView>(form, "CompanyTree").SelectedNode = Node(form, 3);
            return form;
        }

        // J13: "Insert Audit" on a site, fill in the general data, Insert: the audit is stored and
        // its new node is selected and shown.
        [Fact]
        public void InsertAudit_StoresItAndSelectsItsNode()
        {
            MainForm form = Open(MakeFile());
            TreeView tree = Ui.Field<TreeView>(form, "CompanyTree");
            tree.SelectedNode = Node(form, 2);
            Ui.Call(form, "MenuInsertAuditHandler", null, EventArgs.Empty);
            Ui.Field<TextBox>(form, "AuditeeTextBox").Text = "Site manager";
            Ui.Field<ComboBox>(form, "LegislationComboBox").SelectedItem = LegislationUsedType.European;
            Ui.Call(form, "AuditInsertButton_Click", null, EventArgs.Empty);

            AuditType stored = DBHandler.readAudits("ENG", " NodeId=" + siteId + " ").Single();
            stored = DBHandler.getAudit(stored.Id, "ENG");
            Assert.Equal(1, stored.AuditNum);
            Assert.Equal("Site manager", stored.Auditee);
            Assert.Equal(LegislationUsedType.European, stored.LegislationUsed);
            Assert.Equal(3, tree.SelectedNode.Level);
            Assert.Equal(stored.Id, Utils.GetTreeNodeId(tree.SelectedNode));
            Assert.Equal(stored.Id, Ui.Field<int>(typeof(MainForm), "currentAuditId"));
            Assert.False(Ui.Field<Button>(form, "AuditInsertButton").Visible);
        }

        // J15: a change of the general data is saved when the user leaves the audit, and is there
        // when the file is opened again.
        [Fact]
        public void GeneralData_SavedOnLeavingTheAudit_SurvivesReopen()
        {
            string file = MakeFile();
            int auditId = InsertAudit();
            MainForm form = OpenAudit(file);
            Assert.Equal("1", Ui.Field<Label>(form, "AuditNumberText").Text);
            Ui.Field<TextBox>(form, "WeatherConditionsTextBox").Text = "Rain";
            Ui.Field<TreeView>(form, "CompanyTree").SelectedNode = Node(form, 2);

            DBHandler.disconnectFromDB();
            Assert.True(DBHandler.connectToDB(file));
            Assert.Equal("Rain", DBHandler.getAudit(auditId, "ENG").WeatherConditions);
        }

        // J17: a section and a subsection are picked for the audit's blank rows, then deleted
        // through their boxes' Delete menu.
        [Fact]
        public void SectionAndSubsection_AddedByPicker_DeletedByMenu()
        {
            string file = MakeFile();
            int auditId = InsertAudit();
            MainForm form = OpenAudit(file);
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
            Assert.Equal("Exits", DBHandler.readAuditSubsections(auditId, 1, "ENG").Single().SubsectionName);
            Assert.Equal("Exits", Ui.Field<Collection<Collection<TextBox>>>(form, "aSubsectionTextBox")[0][0].Text);

            var dialogs = Ui.Run(() => Ui.Call(form, "MenuDeleteASubsectionHandler", new ToolStripMenuItem("", null, null, "0|0"), EventArgs.Empty), f => DialogResult.Yes);
            Assert.Single(dialogs);
            Assert.Empty(DBHandler.readAuditSubsections(auditId, 1, "ENG"));
            Ui.Run(() => Ui.Call(form, "MenuDeleteASectionHandler", new ToolStripMenuItem("", null, null, "0"), EventArgs.Empty), f => DialogResult.Yes);
            Assert.Empty(DBHandler.readAuditSections(auditId, "ENG"));
        }

        // J18: "Delete" on a stored field row asks, removes the field from the audit and drops the row.
        [Fact]
        public void FieldRow_DeletedAfterConfirmation()
        {
            string file = MakeFile();
            int auditId = InsertAudit();
            int lm = 0;
            DBHandler.insertAuditSection(auditId, 1, ref lm, true);
            DBHandler.insertAuditSubsection(auditId, 1, 1, ref lm, true);
            var field = new AuditFieldType(0, auditId, 1, 1, 1, 0, "", 0, "", 0, "ENG", "Blocked", "", "", "", 0, 0, "");
            Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAuditField(ref field, true));
            MainForm form = OpenAudit(file);
            DataGridView grid = Ui.Field<Collection<Collection<DataGridView>>>(form, "aFieldsDataGrid")[0][0];
            Assert.Equal("Blocked", grid.Rows[0].Cells["Findings"].Value);
            grid.CurrentCell = grid.Rows[0].Cells["Findings"];

            var dialogs = Ui.Run(() => Ui.Call(form, "MenuDeleteAFieldHandler", new ToolStripMenuItem("", null, null, "0|0"), EventArgs.Empty), f => DialogResult.Yes);
            Assert.Single(dialogs);
            Assert.Empty(DBHandler.readAuditFields(auditId, 1, 1, "ENG"));
            Assert.Equal(1, grid.Rows.Count);
        }
    }
}
