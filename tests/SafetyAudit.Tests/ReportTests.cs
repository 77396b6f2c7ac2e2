// Reports of an audit (MainForm: AuditReport, CARReport, C1AuditReport) on a file made as New File
// makes it, with the Word and Excel stand-ins.
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ClosedXML.Excel;
using Xunit;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit.Tests
{
    /// <summary>
    /// Each test builds a fresh database and main form and runs one report command through Ui.Run,
    /// answering its options dialog. It then reads the written document back and checks its text.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// The template database, language file and config are looked for beside the assembly that
        /// holds MainForm, not beside the test runner.
        /// </summary>
        static readonly string ExeDir = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);

        /// <summary>
        /// The main window, built by its designer part (the rest of the constructor waits for the
        /// language and font code), on a new audit file made from the template as New File makes it,
        /// with project "Project P", site "Site S…" (unique: the Word reports go to the Documents
        /// folder) and one audit of three fields: "Exit doors" rated Serious (a CAR rating with
        /// deadline "30"), "Exit signs" rated Minor, "Extinguishers" rated Serious. The company
        /// tree is built and the audit's node selected.
        /// </summary>
        static MainForm MainWindowWithAudit(bool custom1)
        {
            // Each call gets its own temp folder, so the copied database is never shared between
            // tests.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            // Globals are static, so this customization stays set for any later test until it is
            // set again; the workbook test resets it in a finally block.
            Ui.SetGlobal("productCustomization", custom1 ? ProductCustomizationType.Custom1 : ProductCustomizationType.None);
            Ui.SetGlobal("PublicAppDocumentsDir", Path.Combine(ExeDir, "Resources"));
            Collection<LanguageType> langs;
            System.Collections.Generic.Dictionary<string, string> labels;
            Collection<string> messages;
            Utils.ReadLangFile("ENG", out langs, out labels, out messages);
            Ui.SetGlobal("AllLangs", langs);
            Ui.SetGlobal("AllFileLangs", langs);
            Ui.SetGlobal("ApplicationLabels", labels);
            string file = Path.Combine(dir, "audits.mfsa");
            // CreateDB works on a copy of the template, so the template beside the program keeps
            // its content.
            File.Copy(Path.Combine(ExeDir, "Resources", "SATemplateDB.mfsa"), file);
            Assert.True(DBHandler.CreateDB(file, "ENG", new SettingsType("ENG", "ENG", "Owner", "Contract C", Utils.Enc("admin"), Utils.Enc("user"), true, null, 0)));
            // Settings are read back from the new file, so the report code sees what CreateDB
            // stored rather than the object passed to it.
            Ui.SetGlobal("Settings", DBHandler.readSettings("ENG"));

            int lm;
            // Deadline 1 is named "30". Rating 1, Serious, is the CAR rating tied to it, and
            // rating 2, Minor, is not.
            DBHandler.insertDeadline(1, "ENG", "30", 1, out lm, true);
            DBHandler.insertRating(1, "ENG", "Serious", "Serious finding", 1, true, 255, 0, 1, out lm, true);
            DBHandler.insertRating(2, "ENG", "Minor", "Minor finding", 1, false, 65280, 0, 2, out lm, true);
            DBHandler.insertSection(1, "ENG", "Fire safety", out lm);
            DBHandler.insertSubsection(1, 1, "ENG", "Exits", out lm);
            string[] names = { "Exit doors", "Exit signs", "Extinguishers" };
            for (int i = 0; i < 3; i++)
                DBHandler.insertSSField(new SSFieldType(1, 1, i + 1, "ENG", 0, DateTime.Today, names[i], "", "", "", 0, 0, 0, true, ""), out lm);
            // The contract node has the highest id the new file holds, so the project and site
            // take the next two ids and hang below it.
            int contract = DBHandler.getMaxNodeId();
            DBHandler.insertCompanyNode(new StructureNodeType(contract + 1, "ENG", "Project P", "", "", "", "", contract, StructureLevelType.Project, 0), out lm);
            // A random six-character suffix makes the site name unique, since the .docx reports
            // are named after it and written to the user's Documents folder.
            DBHandler.insertCompanyNode(new StructureNodeType(contract + 2, "ENG", "Site S " + Guid.NewGuid().ToString("N").Substring(0, 6), "", "", "", "", contract + 1, StructureLevelType.Site, 0), out lm);
            AuditType audit = new AuditType(0, contract + 2, "ENG", 1, new DateTime(2024, 3, 1), new DateTime(2024, 3, 5), LegislationUsedType.National, "Auditee A", "", "", 0);
            Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAudit(ref audit, true));
            DBHandler.insertAuditSection(audit.Id, 1, ref lm, true);
            DBHandler.insertAuditSubsection(audit.Id, 1, 1, ref lm, true);
            // Ratings of fields 1 to 3 in order: Serious, Minor, Serious. So fields 1 and 3 are
            // CAR-rated and field 2 is not.
            int[] ratings = { 1, 2, 1 };
            for (int i = 0; i < 3; i++)
            {
                // Custom1 needs the longer constructor, which adds a responsible person and a
                // completion date of MinDate that the workbook report can recompute.
                AuditFieldType field = custom1
                    ? new AuditFieldType(0, audit.Id, 1, 1, i + 1, 0, "", ratings[i], "", 0, "ENG", false, "Finding " + (i + 1), -1, "", "Responsible " + (i + 1), -1, "", Ui.Field<DateTime>(Ui.Globals, "MinDate"), "Recommendation " + (i + 1), "", "", 0, 0, "")
                    : new AuditFieldType(0, audit.Id, 1, 1, i + 1, 0, "", ratings[i], "", 0, "ENG", "Finding " + (i + 1), "Recommendation " + (i + 1), "", "", 0, 0, "");
                Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAuditField(ref field, true));
            }

            // Only the base Form constructor and InitializeComponent run, so the designer controls
            // exist but nothing else the full constructor would set.
            MainForm form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
            typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(form, null);
            Ui.Call(form, "InitializeComponent");
            // Field initializers of MainForm.cs, and the audit's (empty) field grids
            SetField(form, "str", Activator.CreateInstance(typeof(MainForm).Assembly.GetType("SafetyAudit.CompanyStructure"), true));
            SetField(form, "aFieldsDataGrid", new Collection<Collection<DataGridView>>());
            // The report code keeps its options in this static configuration, mapped to the
            // program's own config file; the CAR test reads an option back from it.
            MainForm.configManager = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(ExeDir, "SafetyAudit.exe.config") }, ConfigurationUserLevel.None);
            Ui.Call(form, "BuildCompanyTree", true);
            // The tree runs contract, project, site, audit; the fourth level down is the audit
            // node the report commands act on.
            SetField(form, "selectedNode", Ui.Field<TreeView>(form, "CompanyTree").Nodes[0].Nodes[0].Nodes[0].Nodes[0]);
            return form;
        }

        static void SetField(object target, string name, object value)
        {
            // Reflection writes private instance fields of the form that the tests cannot reach
            // otherwise.
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        static TreeNode SelectedNode(MainForm form)
        {
            return Ui.Field<TreeNode>(form, "selectedNode");
        }

        static string DocumentText(string docx)
        {
            // Paragraph texts are joined with " | " so a searched word is matched within the
            // paragraphs and not across their borders.
            using (var document = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(docx, false))
                return string.Join(" | ", document.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>().Select(p => p.InnerText));
        }

        static string ReportName(MainForm form, string suffix)
        {
            TreeNode audit = SelectedNode(form);
            // The expected report path puts the site name, " - ", the audit node's text and the
            // suffix in the Documents folder. In the node text '/' becomes '.' and ':' becomes a
            // space, so "a/b:c" becomes "a.b c".
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), audit.Parent.Text + " - " + audit.Text.Replace('/', '.').Replace(':', ' ') + suffix);
        }

        // The Print button writes the audit report of the selected audit.
        [Fact]
        public void AuditReport_DocxHoldsTheAuditsData()
        {
            MainForm form = MainWindowWithAudit(false);
            string docx = ReportName(form, ".docx");

            // Every part of the report, as a .docx
            Ui.Run(() => Ui.Call(form, "PrintButton_ButtonClick", form, EventArgs.Empty), f =>
            {
                // Every public bool option of the options dialog is set true except pdfOutput, so
                // all parts of the report go into one .docx.
                foreach (FieldInfo option in f.GetType().GetFields().Where(o => o.FieldType == typeof(bool)))
                    option.SetValue(f, option.Name != "pdfOutput");
                return DialogResult.OK;
            });

            string text = DocumentText(docx);
            File.Delete(docx);
            // The site name is read from the tree because it carries the random suffix.
            foreach (string s in new[] { "Project P", SelectedNode(form).Parent.Text, "Fire safety", "Exits", "Exit doors", "Finding 2", "Extinguishers", "Recommendation 3", "Serious finding (Serious)" })
                Assert.Contains(s, text);
        }

        // The CAR report (print menu) lists only the fields whose rating is marked CAR.
        [Fact]
        public void CARReport_HoldsOnlyCARRatedFields()
        {
            MainForm form = MainWindowWithAudit(false);
            string docx = ReportName(form, " - CAR.docx");

            // The CAR options dialog is answered with recommendations included and .docx output.
            Ui.Run(() => Ui.Call(form, "CARToolStripMenuItem_Click", form, EventArgs.Empty), f =>
            {
                ((CAROptionsForm)f).includeRecommendations = true;
                ((CAROptionsForm)f).pdfOutput = false;
                return DialogResult.OK;
            });

            string text = DocumentText(docx);
            File.Delete(docx);
            foreach (string s in new[] { "Exit doors", "Finding 1", "Serious", "30", "Recommendation 1", "Extinguishers", "Finding 3" })
                Assert.Contains(s, text);
            // Field 2 is rated Minor, which is not a CAR rating, so neither its name nor its
            // finding may appear.
            Assert.DoesNotContain("Exit signs", text);
            Assert.DoesNotContain("Finding 2", text);
            // The option chosen in the dialog is saved to the configuration as "T".
            Assert.Equal("T", MainForm.configManager.AppSettings.Settings["OptionIncludeRecommendations"].Value);
        }

        // Custom1: the audit's context menu writes the internal audit report, with completion
        // dates recomputed from the rating's deadline (30 days).
        [Fact]
        public void C1AuditReport_WritesTheWorkbook()
        {
            MainForm form = MainWindowWithAudit(true);
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);

            // The reset in finally keeps Custom1 from staying set for other tests even when the
            // report throws.
            try
            {
                // The report starts from the audit node's own context menu, found by the item's
                // text.
                Ui.Run(() => SelectedNode(form).ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Internal Audit Report...").PerformClick(), f =>
                {
                    f.Controls.Find("ReportFolderTextBox", true)[0].Text = dir;
                    f.Controls.Find("FileNameTextBox", true)[0].Text = "internal.xlsx";
                    ((C1AuditReportOptionsForm)f).recomputeCompletionDates = true;
                    return DialogResult.OK;
                });
            }
            finally
            {
                Ui.SetGlobal("productCustomization", ProductCustomizationType.None);
            }

            using (XLWorkbook book = new XLWorkbook(Path.Combine(dir, "internal.xlsx")))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                // Cell B2 holds the site name.
                Assert.Equal(SelectedNode(form).Parent.Text, sheet.Cell(2, 2).GetText());
                // Column C of rows 7 to 9 holds the field names in field order.
                Assert.Equal(new[] { "Exit doors", "Exit signs", "Extinguishers" }, Enumerable.Range(7, 3).Select(r => sheet.Cell(r, 3).GetText()));
                // Row 8 is field 2. Its finding, responsible person and recommendation are in
                // columns 5, 8 and 11.
                Assert.Equal(new[] { "Finding 2", "Responsible 2", "Recommendation 2" }, new[] { 5, 8, 11 }.Select(c => sheet.Cell(8, c).GetText()));
                // Field 1 is rated Serious with deadline "30", so with recomputing on, column J of
                // row 7 shows today plus 30 days.
                Assert.Equal(DateTime.Today.AddDays(30).ToShortDateString(), sheet.Cell(7, 10).GetText());
            }
        }
    }
}
