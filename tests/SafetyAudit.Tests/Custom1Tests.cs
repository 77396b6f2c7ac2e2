// Custom1 jobs (progress types, progress history, legislation import), tried behind the licence
// check: Globals.productCustomization is set to Custom1 directly, and the audit file is made from
// the template with DBHandler.CreateDB, as the new-file job does.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Xunit;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit.Tests
{
    public class Custom1Tests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public Custom1Tests()
        {
            Directory.CreateDirectory(dir);
            Ui.SetGlobal("productCustomization", ProductCustomizationType.Custom1);
            var langs = new Collection<LanguageType> { new LanguageType("ENG", "ENG", "English", 1, "", 0) };
            Ui.SetGlobal("AllLangs", langs);
            Ui.SetGlobal("AllFileLangs", langs);
            var settings = new SettingsType("ENG", "ENG", "Owner", "Contract", Utils.Enc("admin"), "", false, null, 0);
            Ui.SetGlobal("Settings", settings);
            string file = Path.Combine(dir, "c1.mfsa");
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(Custom1Tests).Assembly.Location), "Resources", "SATemplateDB.mfsa"), file);
            Assert.True(DBHandler.CreateDB(file, "ENG", settings));
        }

        public void Dispose()
        {
            DBHandler.disconnectFromDB();
            Ui.SetGlobal("productCustomization", ProductCustomizationType.None);
        }

        // Answers the open-file dialog with the given file, then every message box with Yes/OK.
        static DialogResult Pick(Form f, string file)
        {
            ComboBox name = Ui.AllControls(f).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
            if (name == null)
                return f.GetType().Name == "MessageBoxForm" ? DialogResult.Yes : DialogResult.Cancel;
            name.Text = file;
            Ui.AllControls(f).OfType<Button>().First(b => b.Text == "Open").PerformClick();
            return DialogResult.OK;
        }

        // A name typed into the new row inserts a progress type; the row's Delete removes it.
        [Fact]
        public void ProgressType_InsertedFromNewRowAndDeleted()
        {
            using (C1ProgressForm form = new C1ProgressForm())
            {
                form.Show();
                DataGridView grid = (DataGridView)form.Controls["C1ProgressDataGrid"];
                grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells["ENG"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "Open";
                grid.EndEdit();
                Assert.Equal("Open", DBHandler.readAllC1Progress("").Single().Name);

                grid.CurrentCell = grid.Rows[0].Cells["ENG"];
                var dialogs = Ui.Run(() => Ui.Call(form, "MenuDeleteHandler", form, EventArgs.Empty), f => DialogResult.Yes);
                Assert.Single(dialogs);
                Assert.Empty(DBHandler.readAllC1Progress(""));
            }
        }

        // A progress picked for a field of the questionnaire is saved, with a history row, when
        // the user leaves the row; the row's "Progress Change History" then lists it.
        [Fact]
        public void ProgressHistory_ListedAfterProgressChange()
        {
            int lm;
            DBHandler.insertC1Progress(1, "ENG", "Open", 0xFFFFFF, 0, 1, out lm, true);
            DBHandler.insertC1Progress(2, "ENG", "Closed", 0xFFFFFF, 0, 2, out lm, true);
            DBHandler.insertCompanyNode(new StructureNodeType(2, "ENG", "Project", "", "", "", "", 1, StructureLevelType.Project, 0), out lm);
            DBHandler.insertCompanyNode(new StructureNodeType(3, "ENG", "Site", "", "", "", "", 2, StructureLevelType.Site, 0), out lm);
            DBHandler.insertSection(1, "ENG", "Machines", out lm);
            DBHandler.insertSubsection(1, 1, "ENG", "Guards", out lm);
            DBHandler.insertSSField(new SSFieldType(1, 1, 1, "ENG", 0, DateTime.Now, "Guards on moving parts", "", "Art. 4", "", 0, 0, 0, true, "", ""), out lm, true);
            AuditType audit = new AuditType(0, 3, "ENG", 1, DateTime.Today, DateTime.Today, LegislationUsedType.National, "", "", "", 0);
            DBHandler.insertAudit(ref audit, true);
            DBHandler.insertAuditSection(audit.Id, 1, ref lm, true);
            DBHandler.insertAuditSubsection(audit.Id, 1, 1, ref lm, true);
            DateTime none = Ui.Field<DateTime>(Ui.Globals, "MinDate");
            AuditFieldType field = new AuditFieldType(0, audit.Id, 1, 1, 1, 0, "", -1, "", 0, "ENG", false, "Guard missing", 1, "",
                                                      "", -1, "", none, "", "", "", 0, 0, "");
            DBHandler.insertAuditField(ref field, true);
            DBHandler.disconnectFromDB();

            // The main window as Ui.Start starts it, with the file opened by its password.
            MainForm form = Ui.Start(Ui.TempDir());
            Ui.Open(form, Path.Combine(dir, "c1.mfsa"), "admin");
            TreeNode node = Ui.Field<TreeView>(form, "CompanyTree").Nodes[0];
            while (node.Level < 3)
                node = node.Nodes[0];
            Ui.Field<TreeView>(form, "CompanyTree").SelectedNode = node;

            DataGridView grid = Ui.Field<Collection<Collection<DataGridView>>>(form, "aFieldsDataGrid")[0][0];
            // The questionnaire tab; a click on the progress cell opens its picker.
            Ui.Field<TabControl>(form, "AuditTabControl").SelectedIndex = 1;
            Ui.Call(form, "displayAC1ProgressCombo", grid, 0, grid.Columns["C1Progress"].Index);
            Ui.Field<ComboBox>(form, "aC1ProgressComboBox").SelectedValue = 2;
            Ui.Call(form, "aFieldsDataGrid_RowLeave", grid, new DataGridViewCellEventArgs(0, 0));

            grid.CurrentCell = grid.Rows[0].Cells["C1Progress"];
            string listed = null;
            Ui.Run(() => Ui.Call(form, "MenuC1ProgressHistoryHandler", new ToolStripMenuItem("", null, null, "0|0"), EventArgs.Empty), f =>
            {
                DataGridView history = (DataGridView)f.Controls.Find("ProgressHistoryDataGrid", true)[0];
                listed = string.Join(",", history.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["Progress"].Value));
                return DialogResult.Cancel;
            });
            Assert.Equal("Closed", listed);
            Assert.Equal(2, DBHandler.readAuditFields(audit.Id, "ENG").Single().C1ProgressId);
            Ui.Run(() => form.Close(), f => DialogResult.Yes);
        }

        // The .xlsm import (through the Excel stand-in) adds each merged white heading of
        // column B as a legislation, with its column A number as system id.
        [Fact]
        public void LegislationImport_FromXlsm()
        {
            string file = Path.Combine(dir, "Legislation_ENG.xlsm");
            using (XLWorkbook book = new XLWorkbook())
            {
                IXLWorksheet sheet = book.AddWorksheet("Legislation");
                sheet.Cell(1, 1).SetValue(100);
                sheet.Cell(1, 2).SetValue("Safety at Work Act");
                sheet.Range(1, 2, 1, 3).Merge();
                sheet.Cell(2, 1).SetValue(1);
                sheet.Cell(2, 2).SetValue("Art. 1 Duties of the employer");
                book.SaveAs(file);
            }

            using (C1LegislationForm form = new C1LegislationForm())
            {
                form.Show();
                var dialogs = Ui.Run(() => Ui.Call(form, "ImportButton_Click", form, EventArgs.Empty), f => Pick(f, file));
                Assert.Equal(2, dialogs.Count);
            }
            C1LegislationType act = DBHandler.readAllC1Legislation("").Single(l => l.Name == "Safety at Work Act");
            Assert.Equal(100, act.SystemId);
        }

        // An import that meets a row it cannot take (in Legislation.txt a field of a legislation
        // it does not hold, in the sheet a column A "x") gives message 139 and keeps none of the
        // rows before it.
        [Fact]
        public void LegislationImport_BadRow_ImportsNothing()
        {
            string zipFile = Path.Combine(dir, "Legislation.zip"), sheetFile = Path.Combine(dir, "Legislation_ENG.xlsm");
            LegislationZip(zipFile, "\t", 9);
            using (XLWorkbook book = new XLWorkbook())
            {
                IXLWorksheet sheet = book.AddWorksheet("Legislation");
                sheet.Cell(1, 1).SetValue(100);
                sheet.Cell(1, 2).SetValue("Safety at Work Act");
                sheet.Range(1, 2, 1, 3).Merge();
                sheet.Cell(2, 1).SetValue("x");
                sheet.Cell(2, 2).SetValue("Art. 1 Duties of the employer");
                book.SaveAs(sheetFile);
            }

            using (C1LegislationForm form = new C1LegislationForm())
            {
                form.Show();
                foreach (string file in new[] { zipFile, sheetFile })
                {
                    var dialogs = Ui.Run(() => Ui.Call(form, "ImportButton_Click", form, EventArgs.Empty), f => Pick(f, file));
                    Assert.Contains(Utils.AppMessage("139"), dialogs.Last());
                    Assert.DoesNotContain(DBHandler.readAllC1Legislation(""), l => l.Name == "Machinery Directive" || l.Name == "Safety at Work Act");
                }
            }
        }

        // Activate in the menu of either grid's new row changes nothing.
        [Fact]
        public void ActivateMenu_OnTheNewRow_ChangesNothing()
        {
            using (C1LegislationForm form = new C1LegislationForm())
            {
                form.Show();
                foreach (string grid in new[] { "LegislationDataGrid", "FieldsDataGrid" })
                {
                    DataGridView dg = Ui.Field<DataGridView>(form, grid);
                    int rows = dg.Rows.Count;
                    dg.CurrentCell = dg.Rows[dg.NewRowIndex].Cells[dg.Columns.Cast<DataGridViewColumn>().First(c => c.Visible).Index];
                    dg.ClearSelection();
                    Ui.Call(form, grid == "FieldsDataGrid" ? "MenuActivateFieldHandler" : "MenuActivateLegislationHandler", form, EventArgs.Empty);
                    Assert.Equal(rows, dg.Rows.Count);
                }
            }
        }

        // A .zip holding Legislation.txt with the Machinery Directive (id 1) and the field Guards
        // on moving parts of legislation fieldLegislation, in the section and subsection columns
        // given.
        static void LegislationZip(string file, string sectionAndSubsection, int fieldLegislation = 1)
        {
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            using (StreamWriter text = new StreamWriter(zip.CreateEntry("Legislation.txt").Open()))
            {
                text.WriteLine("#Id\tENGName\tENGDocument\tENGName\tENGDocument\tSysId");
                text.WriteLine("1\tMachinery Directive\t\t\t\t0");
                text.WriteLine("#LegislationId\tField Nr\tENGField\tENGCitation\tENGField\tENGCitation\tSection\tSubsection\tSysId");
                text.WriteLine(fieldLegislation + "\t\tGuards on moving parts\tArt. 4\t\t\t" + sectionAndSubsection + "\t0");
            }
        }

        // The .zip import adds the legislation of Legislation.txt and its fields.
        [Fact]
        public void LegislationImport_FromZip()
        {
            string file = Path.Combine(dir, "Legislation.zip");
            LegislationZip(file, "\t");

            using (C1LegislationForm form = new C1LegislationForm())
            {
                form.Show();
                Ui.Run(() => Ui.Call(form, "ImportButton_Click", form, EventArgs.Empty), f => Pick(f, file));
            }
            C1LegislationType directive = DBHandler.readAllC1Legislation("").Single(l => l.Name == "Machinery Directive");
            Assert.NotEqual(0, directive.LegislationId);
            Assert.Equal("Guards on moving parts", DBHandler.readC1AllSSFields(directive.LegislationId, "").Single().Description);
        }

        // The export writes each field with its own section and subsection, the last one too,
        // so that a re-import keeps them.
        [Fact]
        public void LegislationExport_KeepsTheLastFieldsSection()
        {
            string file = Path.Combine(dir, "In.zip"), export = Path.Combine(dir, "Legislation.zip");
            LegislationZip(file, "3\t4");

            using (C1LegislationForm form = new C1LegislationForm())
            {
                form.Show();
                Ui.Run(() => Ui.Call(form, "ImportButton_Click", form, EventArgs.Empty), f => Pick(f, file));
                Ui.Run(() => Ui.Call(form, "ExportButton_Click", form, EventArgs.Empty), f =>
                {
                    ComboBox name = Ui.AllControls(f).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    if (name == null)
                        return DialogResult.OK;
                    name.Text = export;
                    Ui.AllControls(f).OfType<Button>().First(b => b.Text == "Save").PerformClick();
                    return DialogResult.OK;
                });
            }
            using (ZipArchive zip = ZipFile.OpenRead(export))
            using (StreamReader text = new StreamReader(zip.GetEntry("Legislation.txt").Open()))
            {
                string field = text.ReadToEnd().Split('\n').Single(l => l.Contains("Guards on moving parts"));
                Assert.Contains("\t03\t04\t", field);
            }
        }
    }
}
