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
        static readonly Type Globals = typeof(Utils).Assembly.GetType("SafetyAudit.Globals");
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        static void Set(string name, object value)
        {
            Globals.GetField(name).SetValue(null, value);
        }

        public Custom1Tests()
        {
            Directory.CreateDirectory(dir);
            Set("productCustomization", ProductCustomizationType.Custom1);
            var langs = new Collection<LanguageType> { new LanguageType("ENG", "ENG", "English", 1, "", 0) };
            Set("AllLangs", langs);
            Set("AllFileLangs", langs);
            var settings = new SettingsType("ENG", "ENG", "Owner", "Contract", Utils.Enc("admin"), "", false, null, 0);
            Set("Settings", settings);
            string file = Path.Combine(dir, "c1.mfsa");
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(Custom1Tests).Assembly.Location), "Resources", "SATemplateDB.mfsa"), file);
            Assert.True(DBHandler.CreateDB(file, "ENG", settings));
        }

        public void Dispose()
        {
            DBHandler.disconnectFromDB();
            Set("productCustomization", ProductCustomizationType.None);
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

        // J27: a name typed into the new row inserts a progress type; the row's Delete removes it.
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

        // J21: a field's progress change, saved as MainForm.updateAuditField saves it, is listed by
        // the history form.
        [Fact]
        public void ProgressHistory_ListedAfterProgressChange()
        {
            int lastModified;
            DBHandler.insertC1Progress(1, "ENG", "Open", 0xFFFFFF, 0, 1, out lastModified, true);
            DBHandler.insertC1Progress(2, "ENG", "Closed", 0xFFFFFF, 0, 2, out lastModified, true);
            int fieldNameId;
            DBHandler.insertSSField(new SSFieldType(0, 0, 1, "ENG", 0, DateTime.Now, "Guards on moving parts", "", "Art. 4", "", 0, 1, 0, true, "", ""),
                                    out fieldNameId, true);
            DateTime none = (DateTime)Globals.GetField("MinDate").GetValue(null);
            AuditType audit = new AuditType(0, 1, "ENG", 1, none, none, LegislationUsedType.National, "", "", "", 0);
            Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAudit(ref audit, true));
            AuditFieldType field = new AuditFieldType(0, audit.Id, 0, 0, 1, 0, "", -1, "", 0, "ENG", false, "", 1, "",
                                                      "", -1, "", none, "", "", "", 0, 0, "");
            Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAuditField(ref field, true));

            // MainForm.5.cs: update the row, then record the new progress when it differs from the old.
            field.C1ProgressId = 2;
            Assert.Equal(RecordUpdateStateType.Successful, DBHandler.updateAuditField(ref field, true, 1));
            DBHandler.InsertC1AuditFieldsProgressHistory(field.Id, 2);

            using (C1ProgressHistoryForm form = new C1ProgressHistoryForm(field.Id))
            {
                form.Show();
                DataGridView grid = (DataGridView)form.Controls["ProgressHistoryDataGrid"];
                Assert.Equal("Closed", grid.Rows.Cast<DataGridViewRow>().Single(r => !r.IsNewRow).Cells["Progress"].Value);
            }
        }

        // J28: the .xlsm import (through the Excel stand-in) adds each merged white heading of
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

        // J28: the .zip import adds the legislation of Legislation.txt and its fields.
        [Fact]
        public void LegislationImport_FromZip()
        {
            string file = Path.Combine(dir, "Legislation.zip");
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            using (StreamWriter text = new StreamWriter(zip.CreateEntry("Legislation.txt").Open()))
            {
                text.WriteLine("#Id\tENGName\tENGDocument\tENGName\tENGDocument\tSysId");
                text.WriteLine("1\tMachinery Directive\t\t\t\t0");
                text.WriteLine("#LegislationId\tField Nr\tENGField\tENGCitation\tENGField\tENGCitation\tSection\tSubsection\tSysId");
                text.WriteLine("1\t\tGuards on moving parts\tArt. 4\t\t\t\t\t0");
            }

            using (C1LegislationForm form = new C1LegislationForm())
            {
                form.Show();
                Ui.Run(() => Ui.Call(form, "ImportButton_Click", form, EventArgs.Empty), f => Pick(f, file));
            }
            C1LegislationType directive = DBHandler.readAllC1Legislation("").Single(l => l.Name == "Machinery Directive");
            Assert.NotEqual(0, directive.LegislationId);
            Assert.Equal("Guards on moving parts", DBHandler.readC1AllSSFields(directive.LegislationId, "").Single().Description);
        }
    }
}
