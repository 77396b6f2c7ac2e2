using static SafetyAudit.SafetyAuditTypes;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;
using Excel = Microsoft.Office.Interop.Excel;

namespace SafetyAudit
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Whether Excel is running. In Word, the report's charts start Excel for their data, so
        /// AuditReport asks before the charts and, when Excel was not running then, once more after
        /// them; the answer is only kept. The Word stand-in starts no Excel, and on this platform no
        /// Excel process exists, so both checks answer false.
        /// </summary>
        private bool ExcelIsOpen(bool secondCheck)
        {
            return Process.GetProcessesByName("EXCEL").Length > 0;
        }

        /// <summary>
        /// The corrective action requests of the selected audit: its fields whose rating is marked
        /// CAR, with findings, rating, deadline and, when chosen and the file uses recommendations,
        /// the recommendation. The Word document goes beside the audit report, named like it with
        /// " - CAR" added; for PDF output the PDF is exported from it, as AuditReport does.
        /// </summary>
        private void CARReport(int x, int y)
        {
            if (auditChangesExist && currentAuditId > -1 && !UpdateAudit())
                return;
            var carOptionsForm = new CAROptionsForm(optionIncludeRecommendations, optionPDFOutput, x, y);
            if (carOptionsForm.ShowDialog() == DialogResult.Cancel)
                return;
            Cursor.Current = Cursors.WaitCursor;
            optionIncludeRecommendations = carOptionsForm.includeRecommendations;
            configManager.AppSettings.Settings["OptionIncludeRecommendations"].Value = optionIncludeRecommendations ? "T" : "F";
            optionPDFOutput = carOptionsForm.pdfOutput;
            configManager.AppSettings.Settings["OptionPDFOutput"].Value = optionPDFOutput ? "T" : "F";
            var recommendations = optionIncludeRecommendations && Globals.Settings.Recommendations;
            var name = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), selectedNode.Parent.Text.Replace('/', '.').Replace(':', ' ') + " - " + selectedNode.Text.Replace('/', '.').Replace(':', ' ') + " - " + Utils.AppLabel("CAR", "145"));
            var audit = DBHandler.getAudit(Utils.GetTreeNodeId(selectedNode), Globals.CurrentLanguage);
            var carRatings = DBHandler.readRatings(Globals.CurrentLanguage, "").Where(r => r.CAR).ToList();
            var fields = DBHandler.readAuditFields(audit.Id, Globals.CurrentLanguage, "").Where(f => carRatings.Any(r => r.RatingId == f.RatingId)).ToList();
            var word = new Word.Application();
            Word.Document document = null;
            object missing = Type.Missing;
            try
            {
                document = word.Documents.Add(ref missing, ref missing, ref missing, ref missing);
                // The heading lines end with a paragraph mark, so the table goes into the empty
                // last paragraph.
                document.Content.Text = Utils.AppLabel("CAR Report", "11") + "\r" + Utils.AppLabel("", "Rep2") + ": " + selectedNode.Parent.Parent.Text + "\r" + Utils.AppLabel("", "Rep15") + ": " + selectedNode.Parent.Text + "\r" + Utils.AppLabel("", "Rep3") + ": " + audit.AuditNum.ToString() + "\r" + Utils.AppLabel("", "Rep16") + ": " + audit.StartDate.ToShortDateString() + " - " + audit.EndDate.ToShortDateString() + "\r";
                var table = document.Tables.Add(document.Range(document.Content.End - 1), fields.Count + 1, recommendations ? 5 : 4, ref missing, ref missing);
                table.Cell(1, 1).Range.Text = Utils.AppLabel("", "Rep9");
                table.Cell(1, 2).Range.Text = Utils.AppLabel("", "Rep11");
                table.Cell(1, 3).Range.Text = Utils.AppLabel("", "Rep10");
                table.Cell(1, 4).Range.Text = Utils.AppLabel("Deadline", "25");
                if (recommendations)
                    table.Cell(1, 5).Range.Text = Utils.AppLabel("", "Rep12");
                for (var i = 0; i < fields.Count; ++i)
                {
                    // A Custom1 field keeps its own deadline; otherwise the rating's deadline applies.
                    var deadline = DBHandler.getDeadline(Globals.CurrentLanguage, carRatings.First(r => r.RatingId == fields[i].RatingId).DeadlineId);
                    table.Cell(i + 2, 1).Range.Text = fields[i].FieldName;
                    table.Cell(i + 2, 2).Range.Text = fields[i].Findings;
                    table.Cell(i + 2, 3).Range.Text = fields[i].RatingName;
                    table.Cell(i + 2, 4).Range.Text = string.IsNullOrEmpty(fields[i].C1DeadlineName) ? (deadline == null ? "" : deadline.Name) : fields[i].C1DeadlineName;
                    if (recommendations)
                        table.Cell(i + 2, 5).Range.Text = fields[i].Recommendation;
                }
                document.SaveAs2(FileName: name + ".docx");
                Cursor.Current = Cursors.Default;
                word.Visible = true;
                word.Activate();
                if (optionPDFOutput)
                {
                    // As in AuditReport: an existing PDF is replaced, and a failure shows message
                    // 123 (existing file) or 124 (new file).
                    var replace = File.Exists(name + ".pdf");
                    try
                    {
                        if (replace)
                            File.Delete(name + ".pdf");
                        document.ExportAsFixedFormat(name + ".pdf", Word.WdExportFormat.wdExportFormatPDF, false, Word.WdExportOptimizeFor.wdExportOptimizeForPrint, Word.WdExportRange.wdExportAllDocument, 1, 1, Word.WdExportItem.wdExportDocumentContent, false, true, Word.WdExportCreateBookmarks.wdExportCreateNoBookmarks, true, true, false, ref missing);
                        try
                        {
                            Process.Start(name + ".pdf");
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                        MessageBox.Show(string.Format(Utils.AppMessage(replace ? "123" : "124"), name + ".pdf"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    document.Close((object)0, missing, missing);
                    word.Quit(ref missing, ref missing, ref missing);
                }
            }
            catch (Exception ex)
            {
                // As in AuditReport: the half-built document is closed unsaved, Word quits and the
                // error is shown to the user.
                try
                {
                    object saveChanges = 0;
                    if (document != null)
                        document.Close(ref saveChanges, ref missing, ref missing);
                    word.Quit(ref missing, ref missing, ref missing);
                }
                catch
                {
                }
                Cursor.Current = Cursors.Default;
                MessageBox.Show(ex.Message, Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Custom1: the internal audit report, a workbook of the audit's fields with the columns of
        /// the audit fields grid, saved as .xlsx or PDF under the folder and name chosen in the
        /// options. Completion dates are recomputed first when chosen, and the audit's report date
        /// is stamped once the file is written.
        /// </summary>
        private void C1AuditReport(int x, int y)
        {
            if (auditChangesExist && currentAuditId > -1 && !UpdateAudit())
                return;
            var c1AuditReportOptionsForm = new C1AuditReportOptionsForm(false, false, selectedNode, x, y);
            if (c1AuditReportOptionsForm.ShowDialog() != DialogResult.OK)
                return;
            Cursor.Current = Cursors.WaitCursor;
            Globals.LastReportDir = c1AuditReportOptionsForm.ReportFolder;
            var fileName = Path.Combine(c1AuditReportOptionsForm.ReportFolder, c1AuditReportOptionsForm.ReportFileName);
            var audit = DBHandler.getAudit(Utils.GetTreeNodeId(selectedNode), Globals.CurrentLanguage);
            if (c1AuditReportOptionsForm.recomputeCompletionDates)
                DBHandler.c1RecomputeAuditFieldCompletionDates(audit.Id, true);
            var sections = DBHandler.readAuditSections(audit.Id, Globals.CurrentLanguage, "");
            var subsections = DBHandler.readAuditSubsections(audit.Id, -1, Globals.CurrentLanguage, "");
            var fields = DBHandler.readAuditFields(audit.Id, Globals.CurrentLanguage, "");
            var excel = new Excel.Application();
            Excel.Workbook workbook = null;
            try
            {
                workbook = excel.Workbooks.Add();
                Excel.Worksheet sheet = workbook.Worksheets[1];
                sheet.Cells[1, 1] = Utils.AppLabel("", "Rep2");
                sheet.Cells[1, 2] = selectedNode.Parent.Parent.Text;
                sheet.Cells[2, 1] = Utils.AppLabel("", "Rep15");
                sheet.Cells[2, 2] = selectedNode.Parent.Text;
                sheet.Cells[3, 1] = Utils.AppLabel("", "Rep3");
                sheet.Cells[3, 2] = audit.AuditNum;
                sheet.Cells[4, 1] = Utils.AppLabel("", "Rep16");
                sheet.Cells[4, 2] = audit.StartDate.ToShortDateString() + " - " + audit.EndDate.ToShortDateString();
                // The column labels are those of the audit fields grid; recommendations (label 94)
                // only when the file uses them.
                var labels = new[] { "66", "67", "91", "C1-17", "92", "C1-13", "93", "C1-14", "C1-18", "C1-19", "94", "95", "96", "C1-22" };
                var columns = Enumerable.Range(0, labels.Length).Where(c => labels[c] != "94" || Globals.Settings.Recommendations).ToList();
                for (var c = 0; c < columns.Count; ++c)
                    sheet.Cells[6, c + 1] = Utils.AppLabel("", labels[columns[c]]);
                var row = 7;
                foreach (var field in fields)
                {
                    var section = sections.FirstOrDefault(s => s.SectionId == field.SectionId);
                    var subsection = subsections.FirstOrDefault(s => s.SectionId == field.SectionId && s.SubsectionId == field.SubsectionId);
                    var values = new object[] { section == null ? "" : section.SectionName, subsection == null ? "" : subsection.SubsectionName, field.FieldName, field.C1Compliance ? "✓" : "", field.Findings, field.C1ProgressName, field.RatingName, field.C1Responsible, field.C1DeadlineName, field.C1CompletionDate == Globals.MinDate ? "" : field.C1CompletionDate.ToShortDateString(), field.Recommendation, field.Comments, field.References, field.C1LegislationName };
                    for (var c = 0; c < columns.Count; ++c)
                        sheet.Cells[row, c + 1] = values[columns[c]];
                    ++row;
                }
                if (c1AuditReportOptionsForm.pdfOutput)
                    workbook.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypePDF, fileName);
                else
                    workbook.SaveAs(fileName);
                workbook.Close(false);
                excel.Quit();
                int lastModified;
                if (DBHandler.updateC1AuditReportDate(audit, out lastModified, true) == RecordUpdateStateType.Successful && audit.Id == currentAuditId)
                    currentAuditLastModified = lastModified;
                Cursor.Current = Cursors.Default;
                try
                {
                    Process.Start(fileName);
                }
                catch
                {
                }
            }
            catch (Exception)
            {
                // The report could not be written: message 124, as for a Word report.
                try
                {
                    excel.Quit();
                }
                catch
                {
                }
                Cursor.Current = Cursors.Default;
                MessageBox.Show(string.Format(Utils.AppMessage("124"), fileName), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
