// Master data: the protocol, rating, deadline and audit function forms on a file made as
// New File makes it, driven through their grids as a user types into them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit.Tests
{
    public class MasterDataTests
    {
        static readonly string ExeDir = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);

        /// <summary>A new audit file (English only) and the texts of ENG.lng.</summary>
        static string NewFile(bool custom1 = false)
        {
            Ui.SetGlobal("productCustomization", custom1 ? ProductCustomizationType.Custom1 : ProductCustomizationType.None);
            Ui.SetGlobal("PublicAppDocumentsDir", Path.Combine(ExeDir, "Resources"));
            Collection<LanguageType> langs;
            Dictionary<string, string> labels;
            Collection<string> messages;
            Utils.ReadLangFile("ENG", out langs, out labels, out messages);
            Ui.SetGlobal("AllLangs", langs);
            Ui.SetGlobal("AllFileLangs", langs);
            Ui.SetGlobal("ApplicationLabels", labels);
            Ui.SetGlobal("ApplicationMessages", messages.ToDictionary(m => m.Substring(0, m.IndexOf('=')), m => m.Substring(m.IndexOf('=') + 1)));
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "audits.mfsa");
            File.Copy(Path.Combine(ExeDir, "Resources", "SATemplateDB.mfsa"), file);
            Assert.True(DBHandler.CreateDB(file, "ENG", new SettingsType("ENG", "ENG", "Owner", "Contract", Utils.Enc("admin"), Utils.Enc("user"), true, null, 0)));
            Ui.SetGlobal("Settings", DBHandler.readSettings("ENG"));
            return dir;
        }

        /// <summary>An audit on a site of the file's contract; returns its id.</summary>
        static int NewAudit()
        {
            int lm, contract = DBHandler.getMaxNodeId();
            DBHandler.insertCompanyNode(new StructureNodeType(contract + 1, "ENG", "Project", "", "", "", "", contract, StructureLevelType.Project, 0), out lm);
            DBHandler.insertCompanyNode(new StructureNodeType(contract + 2, "ENG", "Site", "", "", "", "", contract + 1, StructureLevelType.Site, 0), out lm);
            AuditType audit = new AuditType(0, contract + 2, "ENG", 1, DateTime.Today, DateTime.Today, LegislationUsedType.National, "", "", "", 0);
            Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAudit(ref audit, true));
            return audit.Id;
        }

        static T Open<T>() where T : Form, new()
        {
            T form = new T();
            form.Show();
            Application.DoEvents();
            return form;
        }

        static DataGridView Grid(Form form, string name)
        {
            return Ui.Field<DataGridView>(form, name);
        }

        /// <summary>Types text into a cell and leaves it, as the user does.</summary>
        static List<string> Type(DataGridView grid, int row, string column, string text)
        {
            return Ui.Run(() =>
            {
                grid.CurrentCell = grid.Rows[row].Cells[column];
                grid.BeginEdit(true);
                grid.EditingControl.Text = text;
                grid.EndEdit();
            });
        }

        /// <summary>Clicks a check box cell and leaves it.</summary>
        static void Tick(DataGridView grid, int row, string column)
        {
            grid.CurrentCell = grid.Rows[row].Cells[column];
            typeof(DataGridViewCell).GetMethod("OnContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid.CurrentCell, new object[] { new DataGridViewCellEventArgs(grid.CurrentCell.ColumnIndex, row) });
            grid.EndEdit();
        }

        /// <summary>Makes the row current (entering it from the new row), as a click on it does.</summary>
        static void Enter(DataGridView grid, int row)
        {
            grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[1];
            grid.CurrentCell = grid.Rows[row].Cells[1];
        }

        /// <summary>Runs a context menu handler of the form on the grid's row.</summary>
        static List<string> MenuDelete(Form form, DataGridView grid, int row, string handler)
        {
            grid.ClearSelection();
            grid.CurrentCell = grid.Rows[row].Cells[1];
            return Ui.Run(() => Ui.Call(form, handler, null, EventArgs.Empty), f => DialogResult.Yes);
        }

        /// <summary>Answers the save or open dialog with the given file.</summary>
        static Func<Form, DialogResult> FileDialog(string file)
        {
            return f =>
            {
                if (f.GetType().Name == "MessageBoxForm")
                    return DialogResult.Yes;
                List<Control> controls = Ui.AllControls(f).ToList();
                controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = file;
                controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                return DialogResult.OK;
            };
        }

        static Collection<SSFieldType> Fields()
        {
            return DBHandler.readAllSSFields(-1, -1, "");
        }

        // A section, subsection and field are typed in, the section renamed, then the field
        // and the section (with its subsection) deleted.
        [Fact]
        public void Protocols_CreateChangeDelete()
        {
            NewFile();
            HSEProtocols2Form form = Open<HSEProtocols2Form>();
            DataGridView sections = Grid(form, "SectionsDataGrid"), subsections = Grid(form, "SubsectionsDataGrid"), fields = Grid(form, "FieldsDataGrid");

            Type(sections, 0, "ENG", "Fire safety");
            Enter(sections, 0);
            Type(subsections, 0, "ENG", "Exits");
            Enter(subsections, 0);
            Type(fields, 0, "ENGDescription", "Exit doors open outwards");
            Type(fields, 0, "ENGLegislation", "Law 1");
            Type(fields, 1, "ENGDescription", "Exit signs lit");
            Type(sections, 0, "ENG", "Fire");

            Assert.Equal("Fire", DBHandler.readAllSections("").Single().Name);
            Assert.Equal("Exits", DBHandler.readAllSubsections(1, "").Single().Name);
            Assert.Equal(new[] { "1.1.1 Exit doors open outwards Law 1", "1.1.2 Exit signs lit " },
                Fields().Select(f => f.SectionId + "." + f.SubsectionId + "." + f.FieldId + " " + f.Description + " " + f.Legislation));

            Assert.Single(MenuDelete(form, fields, 0, "MenuDeleteFieldHandler"));
            Assert.Equal("Exit signs lit", Fields().Single().Description);
            MenuDelete(form, sections, 0, "MenuDeleteSectionHandler");
            Assert.Empty(DBHandler.readAllSections(""));
            Assert.Empty(DBHandler.readAllSubsections(-1, ""));
            Assert.Empty(Fields());
            Assert.Equal(1, sections.Rows.Count);
            form.Close();
        }

        // A section that an audit uses is refused with the code's message.
        [Fact]
        public void Protocols_SectionInUseIsRefused()
        {
            NewFile();
            int lm;
            DBHandler.insertSection(1, "ENG", "Fire safety", out lm);
            Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAuditSection(NewAudit(), 1, ref lm, true));
            HSEProtocols2Form form = Open<HSEProtocols2Form>();

            List<string> dialogs = MenuDelete(form, Grid(form, "SectionsDataGrid"), 0, "MenuDeleteSectionHandler");

            Assert.Equal(Utils.AppMessage("SafetyAudit") + ": " + Utils.AppMessage("42"), dialogs.Single());
            Assert.Equal("Fire safety", DBHandler.readAllSections("").Single().Name);
            form.Close();
        }

        // The export of two sections (the second one in the last record) reads back: the
        // renamed section gets its name again and the deleted one comes back with its subsection
        // and field.
        [Fact]
        public void Protocols_ExportImportRoundTrip()
        {
            string dir = NewFile();
            int lm;
            DBHandler.insertSection(1, "ENG", "Fire safety", out lm);
            DBHandler.insertSection(2, "ENG", "First aid", out lm);
            DBHandler.insertSubsection(1, 1, "ENG", "Exits", out lm);
            DBHandler.insertSubsection(2, 1, "ENG", "Kits", out lm);
            DBHandler.insertSSField(new SSFieldType(1, 1, 1, "ENG", 0, DateTime.Today, "Exit doors", "Law 1", "Art. 2", "Dir 3", 0, 0, 0, true, ""), out lm);
            DBHandler.insertSSField(new SSFieldType(2, 1, 1, "ENG", 0, DateTime.Today, "Kit complete", "", "", "", 0, 0, 0, true, ""), out lm);
            HSEProtocols2Form form = Open<HSEProtocols2Form>();
            string file = Path.Combine(dir, "protocols.csv");

            Ui.Run(() => Ui.Call(form, "ExportButton_Click", null, EventArgs.Empty), FileDialog(file));
            SectionType fire = DBHandler.readAllSections("").First();
            DBHandler.updateSection(new SectionType(1, "ENG", 0, fire.VersionDate, "Renamed", fire.LastModified), out lm, true);
            MenuDelete(form, Grid(form, "SectionsDataGrid"), 1, "MenuDeleteSectionHandler");
            Assert.Single(Fields());
            List<string> dialogs = Ui.Run(() => Ui.Call(form, "ImportButton_Click", null, EventArgs.Empty), FileDialog(file));

            Assert.Contains(Utils.AppMessage("140"), dialogs.Last());
            Assert.Equal(new[] { "1 Fire safety", "2 First aid" }, DBHandler.readAllSections("").Select(s => s.SectionId + " " + s.Name));
            Assert.Equal(new[] { "1.1 Exits", "2.1 Kits" }, DBHandler.readAllSubsections(-1, "").Select(s => s.SectionId + "." + s.SubsectionId + " " + s.Name));
            Assert.Equal(new[] { "1.1.1 Exit doors Law 1 Art. 2 Dir 3", "2.1.1 Kit complete   " },
                Fields().Select(f => f.SectionId + "." + f.SubsectionId + "." + f.FieldId + " " + f.Description + " " + f.Legislation + " " + f.Citation + " " + f.EULegislation));
            Assert.Equal(3, Grid(form, "SectionsDataGrid").Rows.Count);
            form.Close();
        }

        // Custom1: sections and subsections are kept in HSEProtocolsForm; a subsection that
        // still has fields is refused.
        [Fact]
        public void ProtocolsCustom1_CreateAndRefuseSubsectionWithFields()
        {
            NewFile(true);
            HSEProtocolsForm form = Open<HSEProtocolsForm>();
            DataGridView sections = Grid(form, "SectionsDataGrid"), subsections = Grid(form, "SubsectionsDataGrid");

            Type(sections, 0, "ENG", "Fire safety");
            Enter(sections, 0);
            Type(subsections, 0, "ENG", "Exits");
            int lm;
            DBHandler.insertSSField(new SSFieldType(1, 1, 31, "ENG", 0, DateTime.Today, "Exit doors", "", "", "", 0, 0, 0, true, ""), out lm);
            List<string> dialogs = MenuDelete(form, subsections, 0, "MenuDeleteSubsectionHandler");

            Assert.Equal("Fire safety", DBHandler.readAllSections("").Single().Name);
            Assert.Equal("Exits", DBHandler.readAllSubsections(1, "").Single().Name);
            Assert.Equal(Utils.AppMessage("SafetyAudit") + ": " + Utils.AppMessage("C1-36"), dialogs.Single());
            form.Close();
        }

        // A rating typed in with its CAR flag ticked is stored with it and shown ticked again.
        [Fact]
        public void Rating_WithCARFlag()
        {
            NewFile();
            RatingsForm form = Open<RatingsForm>();
            DataGridView grid = Grid(form, "RatingsDataGrid");

            Type(grid, 0, "Name", "Serious");
            Type(grid, 0, "ENG", "Serious finding");
            Tick(grid, 0, "CAR");
            Type(grid, 1, "Name", "Minor");
            Type(grid, 1, "ENG", "Minor finding");
            form.Close();

            Assert.Equal(new[] { "Serious Serious finding True", "Minor Minor finding False" },
                DBHandler.readAllRatings("").Select(r => r.Name + " " + r.Description + " " + r.CAR));
            form = Open<RatingsForm>();
            Assert.Equal(new[] { "True", "False" }, Grid(form, "RatingsDataGrid").Rows.Cast<DataGridViewRow>().Take(2).Select(r => r.Cells["CAR"].Value.ToString()));
            form.Close();
        }

        // Names typed into two new rows before either gets a description: each rating keeps
        // its own id and description.
        [Fact]
        public void Ratings_TwoNamesBeforeTheirDescriptions()
        {
            NewFile();
            RatingsForm form = Open<RatingsForm>();
            DataGridView grid = Grid(form, "RatingsDataGrid");

            Type(grid, 0, "Name", "Serious");
            Type(grid, 1, "Name", "Minor");
            Type(grid, 0, "ENG", "Serious finding");
            Type(grid, 1, "ENG", "Minor finding");
            form.Close();

            Assert.Equal(new[] { "1 Serious Serious finding", "2 Minor Minor finding" },
                DBHandler.readAllRatings("").OrderBy(r => r.RatingId).Select(r => r.RatingId + " " + r.Name + " " + r.Description));
        }

        // Imports: two rating lines naming the same new deadline create it once; deadline lines
        // with new names and the same display order are all imported.
        [Fact]
        public void Imports_NewDeadlineNamedTwiceAndDeadlineSharingAnOrder()
        {
            string dir = NewFile();
            string ratings = Path.Combine(dir, "ratings.csv"), deadlines = Path.Combine(dir, "deadlines.csv");
            File.WriteAllLines(ratings, new[] { "#Name;ENG;Deadline;CAR;Color;Order;Id;",
                "Serious;Serious finding;30 days;True;0000FF;1;;", "Major;Major finding;30 days;True;00FFFF;2;;" });
            RatingsForm form = Open<RatingsForm>();
            Ui.Run(() => Ui.Call(form, "ImportButton_Click", null, EventArgs.Empty), FileDialog(ratings));
            form.Close();
            Assert.Equal(new[] { "30 days" }, DBHandler.readAllDeadlines("").Select(d => d.Name));

            File.WriteAllLines(deadlines, new[] { "#ENG;Order;Id;", "60 days;1;7;", "90 days;1;8;" });
            DeadlinesForm deadlinesForm = Open<DeadlinesForm>();
            Ui.Run(() => Ui.Call(deadlinesForm, "ImportButton_Click", null, EventArgs.Empty), FileDialog(deadlines));
            deadlinesForm.Close();
            Assert.Equal(new[] { "30 days", "60 days", "90 days" }, DBHandler.readAllDeadlines("").Select(d => d.Name).OrderBy(n => n));
        }

        // Deadlines are typed in; a duplicate name and the deletion of a deadline that a
        // rating uses are refused with the code's messages.
        [Fact]
        public void Deadline_CreateDuplicateAndInUse()
        {
            NewFile();
            DeadlinesForm form = Open<DeadlinesForm>();
            DataGridView grid = Grid(form, "DeadlinesDataGrid");

            Type(grid, 0, "ENG", "30 days");
            Type(grid, 0, "DisplayOrder", "1");
            Type(grid, 1, "ENG", "60 days");
            List<string> duplicate = Type(grid, 1, "ENG", "30 days");
            int lm;
            DBHandler.insertRating(1, "ENG", "Serious", "Serious finding", 1, true, 255, 0, 1, out lm, true);
            List<string> inUse = MenuDelete(form, grid, 0, "MenuDeleteHandler");

            Assert.Contains(string.Format(Utils.AppMessage("38"), "30 days"), duplicate.Single());
            Assert.Contains(Utils.AppMessage("37"), inUse.Single());
            Assert.Equal(new[] { "2 60 days 0", "1 30 days 1" }, DBHandler.readAllDeadlines("").Select(d => d.DeadlineId + " " + d.Name + " " + d.DisplayOrder));

            // Del on a selected row deletes it, as the grid's UserDeletingRow handler does.
            grid.ClearSelection();
            grid.Rows[1].Selected = true;
            Ui.Run(() => Ui.Call(grid, "OnKeyDown", new KeyEventArgs(Keys.Delete)), f => DialogResult.Yes);
            Assert.Equal(new[] { "30 days" }, DBHandler.readAllDeadlines("").Select(d => d.Name));
            form.Close();
        }

        // A rename after a display order change keeps the row's stamp, so it and the delete go
        // through without message 24; an order "x" gives 29b and leaves the stored order.
        [Fact]
        public void Deadline_RenameAndDeleteAfterOrderChange()
        {
            NewFile();
            DeadlinesForm form = Open<DeadlinesForm>();
            DataGridView grid = Grid(form, "DeadlinesDataGrid");

            Type(grid, 0, "ENG", "1 week");
            Thread.Sleep(1100); // stamps are whole seconds
            Type(grid, 0, "DisplayOrder", "1");
            Assert.Empty(Type(grid, 0, "ENG", "7 days"));
            Assert.Contains(Utils.AppMessage("29b"), Type(grid, 0, "DisplayOrder", "x").Single());
            Assert.Equal("7 days 1", DBHandler.readAllDeadlines("").Select(d => d.Name + " " + d.DisplayOrder).Single());

            Assert.Single(MenuDelete(form, grid, 0, "MenuDeleteHandler"));
            Assert.Empty(DBHandler.readAllDeadlines(""));
            form.Close();
        }

        // With the legislation language GRE current, and so its column first, an imported line
        // and an exported one put ENG first, as the header names it; a row whose GRE name was
        // cleared is deleted after its one confirmation.
        [Fact]
        public void Deadlines_FileColumnsENGFirst_AndRowDeletedAfterANameWasCleared()
        {
            string dir = NewFile();
            SettingsType settings = DBHandler.readSettings("ENG");
            settings.LegislationLang = "GRE";
            Ui.SetGlobal("Settings", settings);
            Ui.SetGlobal("AllLangs", new Collection<LanguageType> { new LanguageType("ENG", "ENG", "English", 1, "ENG.png", 0), new LanguageType("GRE", "ENG", "Greek", 2, "ENG.png", 0) });
            Ui.SetGlobal("CurrentLanguage", "GRE");
            string imported = Path.Combine(dir, "imported.csv"), exported = Path.Combine(dir, "exported.csv");
            File.WriteAllLines(imported, new[] { "#ENG;GRE;DisplayOrder;Id", "30 days;30 imeres;1;5;" });
            DeadlinesForm form = Open<DeadlinesForm>();
            DataGridView grid = Grid(form, "DeadlinesDataGrid");
            Ui.Run(() => Ui.Call(form, "ImportButton_Click", null, EventArgs.Empty), FileDialog(imported));
            string[] stored = DBHandler.readAllDeadlines("").Select(d => d.LangCode + " " + d.Name).OrderBy(n => n).ToArray();
            Ui.Run(() => Ui.Call(form, "ExportButton_Click", null, EventArgs.Empty), FileDialog(exported));
            Type(grid, 0, "GRE", "");
            List<string> deleting = MenuDelete(form, grid, 0, "MenuDeleteHandler");
            form.Close();
            Ui.SetGlobal("CurrentLanguage", "ENG");

            Assert.Equal(new[] { "ENG 30 days", "GRE 30 imeres" }, stored);
            Assert.StartsWith("30 days;30 imeres;1;", File.ReadAllLines(exported)[1]);
            Assert.Contains(Utils.AppMessage("35"), deleting.Single());
            Assert.Empty(DBHandler.readAllDeadlines(""));
        }

        // A description edit after a display order change, and the delete, give no message 24; an
        // order "x" gives 29b and leaves the stored order.
        [Fact]
        public void Rating_EditAndDeleteAfterOrderChange()
        {
            NewFile();
            RatingsForm form = Open<RatingsForm>();
            DataGridView grid = Grid(form, "RatingsDataGrid");

            Type(grid, 0, "Name", "Poor");
            Type(grid, 0, "ENG", "Poor finding");
            Thread.Sleep(1100);
            Type(grid, 0, "DisplayOrder", "2");
            Assert.Empty(Type(grid, 0, "ENG", "Poor result"));
            Assert.Contains(Utils.AppMessage("29b"), Type(grid, 0, "DisplayOrder", "x").Single());
            Assert.Equal("Poor Poor result 2", DBHandler.readAllRatings("").Select(r => r.Name + " " + r.Description + " " + r.DisplayOrder).Single());

            Assert.Single(MenuDelete(form, grid, 0, "MenuDeleteHandler"));
            Assert.Empty(DBHandler.readAllRatings(""));
            form.Close();
        }

        // An audit function typed in as auditor; once a participant has it, it cannot be
        // deleted.
        [Fact]
        public void AuditFunction_CreateAndInUse()
        {
            NewFile();
            AuditFunctionsForm form = Open<AuditFunctionsForm>();
            DataGridView grid = Grid(form, "AuditFunctionsDataGrid");

            Type(grid, 0, "ENG", "Lead auditor");
            Tick(grid, 0, "Auditor");
            Type(grid, 1, "ENG", "Site manager");
            Assert.Equal(new[] { "1 Lead auditor True", "2 Site manager False" },
                DBHandler.readAllAuditFunctions("").Select(f => f.FunctionId + " " + f.Name + " " + f.Auditor));

            AuditParticipantType participant = new AuditParticipantType(0, NewAudit(), "ENG", DateTime.Today, DateTime.Today, 1, "Anna", "Auditor", "", "", 0);
            Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAuditParticipant(ref participant, true));
            List<string> dialogs = MenuDelete(form, grid, 0, "MenuDeleteHandler");

            Assert.Contains(Utils.AppMessage("32"), dialogs.Single());
            Assert.Equal(2, DBHandler.readAllAuditFunctions("").Count);
            form.Close();
        }

        // A function whose first record is in a language the form shows no column for (a
        // former legislation language) still gets its own row.
        [Fact]
        public void AuditFunctions_FirstRecordInALanguageWithoutColumn_KeepsTheRows()
        {
            NewFile();
            int lm;
            DBHandler.insertAuditFunction(1, "ENG", "Lead auditor", true, 1, out lm, true);
            DBHandler.insertAuditFunction(2, "DEU", "Bauleiter", false, 0, out lm, true);
            DBHandler.insertAuditFunction(2, "ENG", "Site manager", false, 0, out lm, true);
            AuditFunctionsForm form = Open<AuditFunctionsForm>();
            DataGridView grid = Grid(form, "AuditFunctionsDataGrid");
            Assert.Equal(new object[] { "Lead auditor", "Site manager" },
                grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["ENG"].Value));
            form.Close();
        }
    }
}
