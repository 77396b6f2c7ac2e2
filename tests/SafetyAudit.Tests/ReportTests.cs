// Reports of an audit (MainForm: AuditReport, CARReport, C1AuditReport) on a file made as New File
// makes it, with the Word and Excel stand-ins.
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Xunit;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit.Tests
{
    public class ReportTests
    {
        static readonly Type Globals = typeof(Utils).Assembly.GetType("SafetyAudit.Globals");
        static readonly string ExeDir = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);

        static void SetGlobal(string name, object value)
        {
            Globals.GetField(name).SetValue(null, value);
        }

        /// <summary>
        /// A new audit file from the template with project "Project P", site "Site S" and one audit
        /// of three fields: "Exit doors" rated Serious (a CAR rating with deadline "30"), "Exit
        /// signs" rated Minor, "Extinguishers" rated Serious. Returns the audit's tree node.
        /// </summary>
        static TreeNode NewAuditFile(bool custom1)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            SetGlobal("productCustomization", custom1 ? ProductCustomizationType.Custom1 : ProductCustomizationType.None);
            // A Custom1 file keeps the texts of its audit fields by the field's row (parameter FieldsMultiple).
            SetGlobal("FieldsMultiple", custom1);
            SetGlobal("PublicAppDocumentsDir", Path.Combine(ExeDir, "Resources"));
            Collection<LanguageType> langs;
            System.Collections.Generic.Dictionary<string, string> labels;
            Collection<string> messages;
            Utils.ReadLangFile("ENG", out langs, out labels, out messages);
            SetGlobal("AllLangs", langs);
            SetGlobal("AllFileLangs", langs);
            SetGlobal("ApplicationLabels", labels);
            string file = Path.Combine(dir, "audits.mfsa");
            File.Copy(Path.Combine(ExeDir, "Resources", "SATemplateDB.mfsa"), file);
            Assert.True(DBHandler.CreateDB(file, "ENG", new SettingsType("ENG", "ENG", "Owner", "Contract C", Utils.Enc("admin"), Utils.Enc("user"), true, null, 0)));
            SetGlobal("Settings", DBHandler.readSettings("ENG"));

            int lm;
            DBHandler.insertDeadline(1, "ENG", "30", 1, out lm, true);
            DBHandler.insertRating(1, "ENG", "Serious", "Serious finding", 1, true, 255, 0, 1, out lm, true);
            DBHandler.insertRating(2, "ENG", "Minor", "Minor finding", 1, false, 65280, 0, 2, out lm, true);
            DBHandler.insertSection(1, "ENG", "Fire safety", out lm);
            DBHandler.insertSubsection(1, 1, "ENG", "Exits", out lm);
            string[] names = { "Exit doors", "Exit signs", "Extinguishers" };
            for (int i = 0; i < 3; i++)
                DBHandler.insertSSField(new SSFieldType(1, 1, i + 1, "ENG", 0, DateTime.Today, names[i], "", "", "", 0, 0, 0, true, ""), out lm);
            int contract = DBHandler.getMaxNodeId();
            DBHandler.insertCompanyNode(new StructureNodeType(contract + 1, "ENG", "Project P", "", "", "", "", contract, StructureLevelType.Project, 0), out lm);
            DBHandler.insertCompanyNode(new StructureNodeType(contract + 2, "ENG", "Site S", "", "", "", "", contract + 1, StructureLevelType.Site, 0), out lm);
            AuditType audit = new AuditType(0, contract + 2, "ENG", 1, new DateTime(2024, 3, 1), new DateTime(2024, 3, 5), LegislationUsedType.National, "Auditee A", "", "", 0);
            Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAudit(ref audit, true));
            DBHandler.insertAuditSection(audit.Id, 1, ref lm, true);
            DBHandler.insertAuditSubsection(audit.Id, 1, 1, ref lm, true);
            int[] ratings = { 1, 2, 1 };
            for (int i = 0; i < 3; i++)
            {
                AuditFieldType field = custom1
                    ? new AuditFieldType(0, audit.Id, 1, 1, i + 1, 0, "", ratings[i], "", 0, "ENG", false, "Finding " + (i + 1), -1, "", "Responsible " + (i + 1), -1, "", (DateTime)Globals.GetField("MinDate").GetValue(null), "Recommendation " + (i + 1), "", "", 0, 0, "")
                    : new AuditFieldType(0, audit.Id, 1, 1, i + 1, 0, "", ratings[i], "", 0, "ENG", "Finding " + (i + 1), "Recommendation " + (i + 1), "", "", 0, 0, "");
                Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAuditField(ref field, true));
            }

            TreeNode node = new TreeNode(audit.AuditNum + " [" + audit.StartDate.ToShortDateString() + " - " + audit.EndDate.ToShortDateString() + "]") { Tag = new[] { audit.Id.ToString(), audit.LastModified.ToString() } };
            // The site's text is made unique: the Word reports are written to the Documents folder.
            TreeNode site = new TreeNode("Site S " + Guid.NewGuid().ToString("N").Substring(0, 6), new[] { node }) { Tag = new[] { (contract + 2).ToString(), "0" } };
            new TreeNode("Contract C").Nodes.Add(new TreeNode("Project P", new[] { site }) { Tag = new[] { (contract + 1).ToString(), "0" } });
            return node;
        }

        static MainForm Form(TreeNode audit)
        {
            MainForm form = (MainForm)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainForm));
            GC.SuppressFinalize(form);
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(MainForm).GetField("aFieldsDataGrid", flags).SetValue(form, new Collection<Collection<DataGridView>>());
            typeof(MainForm).GetField("selectedNode", flags).SetValue(form, audit);
            MainForm.configManager = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(ExeDir, "SafetyAudit.exe.config") }, ConfigurationUserLevel.None);
            return form;
        }

        static string DocumentText(string docx)
        {
            using (var document = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(docx, false))
                return string.Join(" | ", document.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>().Select(p => p.InnerText));
        }

        static string ReportName(TreeNode audit, string suffix)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), audit.Parent.Text + " - " + audit.Text.Replace('/', '.').Replace(':', ' ') + suffix);
        }

        [Fact]
        public void AuditReport_DocxHoldsTheAuditsData()
        {
            TreeNode audit = NewAuditFile(false);
            MainForm form = Form(audit);
            string docx = ReportName(audit, ".docx");

            // Every part of the report, as a .docx
            Ui.Run(() => Ui.Call(form, "AuditReport", 10, 10), f =>
            {
                foreach (var option in f.GetType().GetFields().Where(o => o.FieldType == typeof(bool)))
                    option.SetValue(f, option.Name != "pdfOutput");
                return DialogResult.OK;
            });

            string text = DocumentText(docx);
            File.Delete(docx);
            foreach (string s in new[] { "Project P", "Site S", "Fire safety", "Exits", "Exit doors", "Finding 2", "Extinguishers" })
                Assert.Contains(s, text);
        }

        [Fact]
        public void CARReport_HoldsOnlyCARRatedFields()
        {
            TreeNode audit = NewAuditFile(false);
            MainForm form = Form(audit);
            string docx = ReportName(audit, " - CAR.docx");

            Ui.Run(() => Ui.Call(form, "CARReport", 10, 10), f =>
            {
                ((CAROptionsForm)f).includeRecommendations = true;
                ((CAROptionsForm)f).pdfOutput = false;
                return DialogResult.OK;
            });

            string text = DocumentText(docx);
            File.Delete(docx);
            foreach (string s in new[] { "Exit doors", "Finding 1", "Serious", "30", "Recommendation 1", "Extinguishers", "Finding 3" })
                Assert.Contains(s, text);
            Assert.DoesNotContain("Exit signs", text);
            Assert.DoesNotContain("Finding 2", text);
        }

        [Fact]
        public void C1AuditReport_WritesTheWorkbook()
        {
            TreeNode audit = NewAuditFile(true);
            MainForm form = Form(audit);
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);

            try
            {
                Ui.Run(() => Ui.Call(form, "C1AuditReport", 10, 10), f =>
                {
                    f.Controls.Find("ReportFolderTextBox", true)[0].Text = dir;
                    f.Controls.Find("FileNameTextBox", true)[0].Text = "internal.xlsx";
                    ((C1AuditReportOptionsForm)f).recomputeCompletionDates = true;
                    return DialogResult.OK;
                });
            }
            finally
            {
                SetGlobal("productCustomization", ProductCustomizationType.None);
                SetGlobal("FieldsMultiple", false);
            }

            using (XLWorkbook book = new XLWorkbook(Path.Combine(dir, "internal.xlsx")))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                Assert.Equal("Site S", sheet.Cell(2, 2).GetText().Substring(0, 6));
                Assert.Equal(new[] { "Exit doors", "Exit signs", "Extinguishers" }, Enumerable.Range(7, 3).Select(r => sheet.Cell(r, 3).GetText()));
                Assert.Equal("Finding 2", sheet.Cell(8, 5).GetText());
                Assert.Equal(DateTime.Today.AddDays(30).ToShortDateString(), sheet.Cell(7, 10).GetText());
            }
        }
    }
}
