/*
 * Builds a Word report for the audit selected in the tree from the AuditReport.dotx template, then
 * saves it as .docx or exports it as PDF. AuditReport first saves pending audit edits and asks for
 * report options through AuditReportOptionsForm, storing each option as "T" or "F" in the app
 * settings. It then reads the audit, its fields, participants, ratings and functions through
 * DBHandler. The template's parts are filled from the back: per-subsection detail pages, then
 * three charts whose embedded workbooks get rating counts or shares, then general data tables and
 * the cover; any part whose option is off is deleted. Header and footer placeholders in every
 * remaining section are then replaced, and any exception closes the document and Word and shows
 * its message.
 */
using SafetyAudit.Properties;
using static SafetyAudit.SafetyAuditTypes;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Word;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace SafetyAudit
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// x and y are only handed on to AuditReportOptionsForm. The method returns nothing and
        /// reports failures through message boxes. It reads selectedNode as the audit node, whose
        /// parent and grandparent supply the site and project, and uses the optionReport* fields as
        /// the defaults shown in the dialog.
        /// </summary>
        private void AuditReport(int x, int y)
        {
            // Pending edits to a stored audit (currentAuditId above -1) are saved first so the
            // report reads current data. When UpdateAudit returns false, no report is built. With
            // no pending changes or no stored audit, this step is skipped.
            if (auditChangesExist && currentAuditId > -1 && !UpdateAudit())
                return;
            // CheckIncompleteFields runs before the options dialog, so it runs even when the user
            // then cancels.
            CheckIncompleteFields();
            // The dialog starts from the options chosen in the previous run, and the x and y
            // position is passed with them.
            var auditReportOptionsForm = new AuditReportOptionsForm(optionReportCoverPage, optionReportGeneralData, optionReportGraph1, optionReportGraph2, optionReportGraph3, optionReportDetails, optionReportRatings, optionReportRecommendations, optionReportComments, optionReportReferences, optionReportPDFOutput, x, y);
            // Cancel leaves every option field and setting as it was, and no Word instance has
            // been started yet.
            if (auditReportOptionsForm.ShowDialog() == DialogResult.Cancel)
                return;
            // The wait cursor is set back to Cursors.Default after the save, again at the end of
            // the PDF branch, and in the catch block.
            Cursor.Current = Cursors.WaitCursor;
            optionReportCoverPage = auditReportOptionsForm.coverPage;
            // Each option is copied from the dialog into its field and written into
            // configManager's app settings as "T" or "F". Every key is expected to exist already
            // in AppSettings.Settings, because Value is set on the entry that the indexer returns.
            configManager.AppSettings.Settings["OptionReportCoverPage"].Value = optionReportCoverPage ? "T" : "F";
            optionReportGeneralData = auditReportOptionsForm.generalData;
            configManager.AppSettings.Settings["OptionReportGeneralData"].Value = optionReportGeneralData ? "T" : "F";
            optionReportGraph1 = auditReportOptionsForm.graphSummaryResults;
            configManager.AppSettings.Settings["OptionReportGraph1"].Value = optionReportGraph1 ? "T" : "F";
            optionReportGraph2 = auditReportOptionsForm.graphResultsPerSubsection;
            configManager.AppSettings.Settings["OptionReportGraph2"].Value = optionReportGraph2 ? "T" : "F";
            optionReportGraph3 = auditReportOptionsForm.graphSummaryResultsMonitoring;
            configManager.AppSettings.Settings["OptionReportGraph3"].Value = optionReportGraph3 ? "T" : "F";
            optionReportDetails = auditReportOptionsForm.details;
            configManager.AppSettings.Settings["OptionReportDetails"].Value = optionReportDetails ? "T" : "F";
            optionReportRatings = auditReportOptionsForm.ratings;
            configManager.AppSettings.Settings["OptionReportRatings"].Value = optionReportRatings ? "T" : "F";
            optionReportRecommendations = auditReportOptionsForm.recommendations;
            configManager.AppSettings.Settings["OptionReportRecommendations"].Value = optionReportRecommendations ? "T" : "F";
            optionReportComments = auditReportOptionsForm.comments;
            configManager.AppSettings.Settings["OptionReportComments"].Value = optionReportComments ? "T" : "F";
            optionReportReferences = auditReportOptionsForm.references;
            configManager.AppSettings.Settings["OptionReportReferences"].Value = optionReportReferences ? "T" : "F";
            optionReportPDFOutput = auditReportOptionsForm.pdfOutput;
            configManager.AppSettings.Settings["OptionReportPDFOutput"].Value = optionReportPDFOutput ? "T" : "F";
            // The report goes to the user's Personal folder and is named "<site node text> -
            // <audit node text>". Each '/' becomes '.' and each ':' becomes a space, since neither
            // character is allowed in a Windows file name. Example: site "Plant/2" and audit
            // "Audit 4: May" give "Plant.2 - Audit 4  May.pdf" when PDF output is on.
            var reportPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), selectedNode.Parent.Text.Replace('/', '.').Replace(':', ' ') + " - " + selectedNode.Text.Replace('/', '.').Replace(':', ' ') + (optionReportPDFOutput ? ".pdf" : ".docx"));
            // docxPath uses the same name with a .docx extension. With PDF output off it equals
            // reportPath. With PDF output on, Word saves the document here and the PDF is exported
            // to reportPath.
            var docxPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), selectedNode.Parent.Text.Replace('/', '.').Replace(':', ' ') + " - " + selectedNode.Text.Replace('/', '.').Replace(':', ' ') + ".docx");
            // excelWasOpen keeps the result of the first ExcelIsOpen call, made before the charts,
            // and decides whether ExcelIsOpen(true) is called after them.
            var excelWasOpen = false;
            // A new Word instance is started for every report. The catch block and the PDF branch
            // quit it again. For .docx output it stays open and visible with the report.
            var word = new Microsoft.Office.Interop.Word.Application();
            Document document = null;
            // The audit row is found by the node id of the selected tree node. Its Id keys the
            // participant and field reads below, and its NodeId selects the audits compared in the
            // monitoring chart.
            var auditById = DBHandler.getAudit(Utils.GetTreeNodeId(selectedNode), Globals.CurrentLanguage);
            var auditParticipants = DBHandler.readAuditParticipants(auditById.Id, Globals.CurrentLanguage, "");
            // Ratings are sorted by DisplayOrder once. That order sets the rating rows or columns
            // in all three chart workbooks and the colour given to series i or point i, so both
            // uses rely on the same list order.
            var ratings = DBHandler.readRatings(Globals.CurrentLanguage, "").OrderBy<RatingType, int>(r => r.DisplayOrder).ToList();
            // Audit functions are read without a language argument, so a participant's function
            // can fall back to an entry in another language further down.
            var auditFunctions = DBHandler.readAllAuditFunctions("");
            // auditFields holds every field of this audit across all sections. The summary and
            // per-subsection charts count from this list, while the detail pages read fields again
            // per subsection.
            var auditFields = DBHandler.readAuditFields(auditById.Id, Globals.CurrentLanguage, "");
            try
            {
                // The code addresses the template by position: sections 1 to 6 (cover, general
                // data, three chart sections, detail page), tables 1 to 7, and inline shapes 2 to
                // 4 for the charts. The template is loaded from the application's startup folder.
                object Template = Path.Combine(System.Windows.Forms.Application.StartupPath, "AuditReport.dotx");
                var documents = word.Documents;
                object NewTemplate = Type.Missing;
                object DocumentType = Type.Missing;
                object Visible = Type.Missing;
                // Documents.Add with the template path creates a new, unsaved document based on
                // it. Type.Missing leaves the remaining arguments at Word's defaults.
                document = documents.Add(ref Template, ref NewTemplate, ref DocumentType, ref Visible);
                // Sections are sorted by SectionId. Subsections are read once, with -1 as the
                // second argument, and filtered per section with Where below. Both lists are read
                // whether or not details are on, because the per-subsection chart walks them too.
                var auditSections = DBHandler.readAuditSections(auditById.Id, Globals.CurrentLanguage, "").OrderBy(o => o.SectionId).ToList();
                var auditSubsections = DBHandler.readAuditSubsections(auditById.Id, -1, Globals.CurrentLanguage, "");
                if (optionReportDetails)
                {
                    // With no sections, the detail tables keep their template content and section
                    // 6 is never copied.
                    if (auditSections.Count > 0)
                    {
                        // Table 6 is the heading table of the first detail page. Its first column
                        // gets two fixed labels before the section is copied, so every pasted page
                        // carries them.
                        var tableIndex = 6;
                        document.Tables[tableIndex].Cell(1, 1).Range.Text = Utils.AppLabel("", "Rep6");
                        document.Tables[tableIndex].Cell(2, 1).Range.Text = Utils.AppLabel("", "Rep7");
                        // Table 7 is the findings table. All column work below is done on it
                        // before the copy is taken, so each pasted page repeats its final layout
                        // and header row.
                        ++tableIndex;
                        var totalColumnWidth = 0.0f;
                        // The widths of the template's seven columns are summed before any column
                        // is deleted. The width of every deleted column is therefore handed back
                        // to the columns that remain.
                        for (var columnIndex = 1; columnIndex < 8; ++columnIndex)
                            totalColumnWidth += (float)document.Tables[tableIndex].Columns[columnIndex].Width;
                        var ratingColumn = 0;
                        var recommendationsColumn = 0;
                        var commentsColumn = 0;
                        var referencesColumn = 0;
                        // Column 1 is removed before the optional columns are placed. Every later
                        // cell reference therefore subtracts columnShift = 1 from the template
                        // column number.
                        document.Tables[tableIndex].Columns[1].Delete();
                        // After the deletion, column 3 is where the first optional column stands.
                        // Columns 1 and 2 hold the field name and the findings and are never
                        // deleted here.
                        var nextColumn = 3;
                        // Each optional column sits at the current nextColumn. A deleted column
                        // lets the next one shift into the same index, so nextColumn only advances
                        // when a column is kept. Its index is stored
                        // (ratingColumn..referencesColumn), and 0 means the column was dropped.
                        if (optionReportRatings)
                        {
                            ratingColumn = nextColumn;
                            ++nextColumn;
                        }
                        else
                            document.Tables[tableIndex].Columns[nextColumn].Delete();
                        // The recommendations column needs both the report option and the global
                        // Recommendations setting. Each later use checks the same pair, so
                        // recommendationsColumn stays 0 when either one is off.
                        if (optionReportRecommendations && Globals.Settings.Recommendations)
                        {
                            recommendationsColumn = nextColumn;
                            ++nextColumn;
                        }
                        else
                            document.Tables[tableIndex].Columns[nextColumn].Delete();
                        if (optionReportComments)
                        {
                            commentsColumn = nextColumn;
                            ++nextColumn;
                        }
                        else
                            document.Tables[tableIndex].Columns[nextColumn].Delete();
                        if (optionReportReferences)
                        {
                            referencesColumn = nextColumn;
                            ++nextColumn;
                        }
                        else
                            document.Tables[tableIndex].Columns[nextColumn].Delete();
                        // nextColumn ends one past the last kept column. Subtracting 2 leaves the
                        // columns from index 2 on, and the rating column is then taken out of that
                        // count when it is kept.
                        var sharedColumnCount = nextColumn - 2 - (ratingColumn > 0 ? 1 : 0);
                        // The seven template columns are summed before any deletion in
                        // totalColumnWidth. That total is shared evenly among the columns still
                        // present, except column 1 and the rating column, which keep their widths.
                        // Example: totalColumnWidth = 700, column 1 = 150, rating = 50, all four
                        // options on gives nextColumn = 7 and sharedColumnCount = 4, so each
                        // shared column gets (700 - 150 - 50) / 4 = 125.
                        var width = (totalColumnWidth - document.Tables[tableIndex].Columns[1].Width - (ratingColumn > 0 ? document.Tables[tableIndex].Columns[ratingColumn].Width : 0.0f)) / sharedColumnCount;
                        // Every column from 2 up to the last kept one gets the shared width,
                        // except the rating column. With all four options off, nextColumn stays 3
                        // and sharedColumnCount is 1, so column 2 alone takes the whole remainder.
                        // The count cannot fall below 1, because column 2 is never deleted.
                        for (var columnIndex = 2; columnIndex < nextColumn; ++columnIndex)
                        {
                            if (columnIndex != ratingColumn)
                                document.Tables[tableIndex].Columns[columnIndex].Width = width;
                        }
                        // columnShift turns template column numbers 2 and 3 into their indices
                        // after column 1 was removed. The optional column indices were taken after
                        // the deletion, so they are used without it.
                        var columnShift = 1;
                        // Row 1 of the findings table is its header row. Field data starts in row
                        // 2.
                        document.Tables[tableIndex].Cell(1, 2 - columnShift).Range.Text = Utils.AppLabel("", "Rep9");
                        document.Tables[tableIndex].Cell(1, 3 - columnShift).Range.Text = Utils.AppLabel("", "Rep11");
                        // A header is written only for a kept column. A dropped column has index
                        // 0, and no cell in column 0 is ever addressed.
                        if (optionReportRatings)
                            document.Tables[tableIndex].Cell(1, ratingColumn).Range.Text = Utils.AppLabel("", "Rep10");
                        if (optionReportRecommendations && Globals.Settings.Recommendations)
                            document.Tables[tableIndex].Cell(1, recommendationsColumn).Range.Text = Utils.AppLabel("", "Rep12");
                        if (optionReportComments)
                            document.Tables[tableIndex].Cell(1, commentsColumn).Range.Text = Utils.AppLabel("", "Rep13");
                        if (optionReportReferences)
                            document.Tables[tableIndex].Cell(1, referencesColumn).Range.Text = Utils.AppLabel("", "Rep14");
                        // Section 6 is the page template for one subsection, and it is copied
                        // once. Every subsection after the first gets a page break plus a pasted
                        // copy at the end of the document. The copy adds two tables, so subsection
                        // k uses tables tableOffset + 1 (heading) and tableOffset + 2 (findings).
                        document.Sections[6].Range.Copy();
                        // tableOffset starts at 5, so the first subsection fills tables 6 and 7 of
                        // the template itself. Any value above 5 marks a later subsection, which
                        // first needs a new pasted page.
                        var tableOffset = 5;
                        // Subsections are visited by section in SectionId order and, within a
                        // section, in SubsectionId order, so pages and tables follow that order. A
                        // subsection whose SectionId matches no entry of auditSections gets no
                        // page.
                        foreach (var auditSectionType in auditSections)
                        {
                            foreach (var auditSubsectionType in auditSubsections.Where(s => s.SectionId == auditSectionType.SectionId).OrderBy<AuditSubsectionType, int>(o => o.SubsectionId))
                            {
                                if (tableOffset > 5)
                                {
                                    // The page break goes after the last word of the document. The
                                    // copy is then pasted at Content.End - 1, just before the
                                    // final paragraph mark, so each new page with its two tables
                                    // lands after all earlier ones.
                                    var lastWord = document.Words.Last;
                                    object breakType = WdBreakType.wdPageBreak;
                                    lastWord.InsertBreak(ref breakType);
                                    var documentEnd = document.Range(document.Content.End - 1);
                                    documentEnd.Paste();
                                }
                                // Section numbers up to 99 are zero-padded to two digits and
                                // followed by a colon, so 7 gives "07:" and 123 gives "123:". A
                                // SectionId of 0 or less clears both cells, so the template text
                                // copied into them does not show.
                                if (auditSectionType.SectionId > 0)
                                {
                                    document.Tables[tableOffset + 1].Cell(1, 2).Range.Text = (auditSectionType.SectionId > 99 ? auditSectionType.SectionId.ToString() : auditSectionType.SectionId.ToString().PadLeft(2, '0')) + ":";
                                    document.Tables[tableOffset + 1].Cell(1, 3).Range.Text = auditSectionType.SectionName;
                                }
                                else
                                {
                                    document.Tables[tableOffset + 1].Cell(1, 2).Range.Text = "";
                                    document.Tables[tableOffset + 1].Cell(1, 3).Range.Text = "";
                                }
                                if (auditSubsectionType.SubsectionId > 0)
                                {
                                    // The subsection number joins the padded section and
                                    // subsection IDs, so section 4 and subsection 12 give
                                    // "04.12:". A SubsectionId of 0 or less clears the row the
                                    // same way as for the section.
                                    document.Tables[tableOffset + 1].Cell(2, 2).Range.Text = (auditSubsectionType.SectionId > 99 ? auditSubsectionType.SectionId.ToString() : auditSubsectionType.SectionId.ToString().PadLeft(2, '0')) + "." + (auditSubsectionType.SubsectionId > 99 ? auditSubsectionType.SubsectionId.ToString() : auditSubsectionType.SubsectionId.ToString().PadLeft(2, '0')) + ":";
                                    document.Tables[tableOffset + 1].Cell(2, 3).Range.Text = auditSubsectionType.SubsectionName;
                                }
                                else
                                {
                                    document.Tables[tableOffset + 1].Cell(2, 2).Range.Text = "";
                                    document.Tables[tableOffset + 1].Cell(2, 3).Range.Text = "";
                                }
                                // findingsRow starts at 2 because row 1 is the header. The
                                // template's row 2 takes the first field, and each further field
                                // adds a row at the end. A subsection without fields keeps row 2
                                // as it came from the template.
                                var findingsRow = 2;
                                // Fields are read from the database per subsection and sorted by
                                // FieldId, so each page lists its fields in that order.
                                foreach (var auditFieldType in DBHandler.readAuditFields(auditById.Id, auditSubsectionType.SectionId, auditSubsectionType.SubsectionId, Globals.CurrentLanguage, "").OrderBy<AuditFieldType, int>(o => o.FieldId))
                                {
                                    if (findingsRow > 2)
                                        document.Tables[tableOffset + 2].Rows.Add();
                                    document.Tables[tableOffset + 2].Cell(findingsRow, 2 - columnShift).Range.Text = auditFieldType.FieldName;
                                    // Fields with C1Compliance set get a check mark and a space
                                    // before their findings text.
                                    document.Tables[tableOffset + 2].Cell(findingsRow, 3 - columnShift).Range.Text = (auditFieldType.C1Compliance ? "✓ " : "") + auditFieldType.Findings;
                                    if (optionReportRatings)
                                        document.Tables[tableOffset + 2].Cell(findingsRow, ratingColumn).Range.Text = auditFieldType.RatingName;
                                    if (optionReportRecommendations && Globals.Settings.Recommendations)
                                        document.Tables[tableOffset + 2].Cell(findingsRow, recommendationsColumn).Range.Text = auditFieldType.Recommendation;
                                    if (optionReportComments)
                                        document.Tables[tableOffset + 2].Cell(findingsRow, commentsColumn).Range.Text = auditFieldType.Comments;
                                    if (optionReportReferences)
                                    {
                                        // The field definition is looked up by section, subsection
                                        // and FieldId, and only the first match is used.
                                        var ssFields = DBHandler.readSSFields(auditFieldType.SectionId, auditFieldType.SubsectionId, Globals.CurrentLanguage, "FieldId=" + auditFieldType.FieldId.ToString(), false);
                                        // When no definition is found, the references cell is not
                                        // written at all, even if the field has its own References
                                        // text.
                                        if (ssFields.Count > 0)
                                        {
                                            var range = document.Tables[tableOffset + 2].Cell(findingsRow, referencesColumn).Range;
                                            // The reference starts with the name of the
                                            // legislation entry given by the definition's
                                            // C1LegislationId. readC1Legislation has to return at
                                            // least one entry, otherwise [0] throws and the report
                                            // ends in the catch block. A non-empty Citation
                                            // follows after a space, prefixed with the "C1-33"
                                            // label and a space unless it already starts with that
                                            // label. Example: name N, label L and citation "5"
                                            // give "N L 5", and citation "L 5" gives "N L 5" as
                                            // well.
                                            var legislationReference = DBHandler.readC1Legislation(Globals.CurrentLanguage, "LegislationId = " + ssFields[0].C1LegislationId.ToString())[0].Name + (ssFields[0].Citation == "" ? "" : " " + (!ssFields[0].Citation.StartsWith(Utils.AppLabel("", "C1-33")) ? Utils.AppLabel("", "C1-33") + " " : "") + ssFields[0].Citation);
                                            // The field's own References follow after ", " when
                                            // both parts are non-empty. With an empty legislation
                                            // text they stand alone, so the cell reads "N L 5, R"
                                            // or just "R".
                                            range.Text = legislationReference + (auditFieldType.References == "" ? "" : (legislationReference == "" ? "" : ", ") + auditFieldType.References);
                                        }
                                    }
                                    ++findingsRow;
                                }
                                // Each subsection uses two tables, the heading and the findings
                                // table, so the next subsection moves on to the following pair.
                                tableOffset += 2;
                            }
                        }
                        // The clipboard holds the copied detail page until the last paste. It is
                        // cleared once all subsections are done.
                        Clipboard.Clear();
                    }
                }
                // ExcelIsOpen is called only when at least one chart is requested. Its result is
                // kept for the check that follows the charts.
                if (optionReportGraph1 || optionReportGraph2 || optionReportGraph3)
                    excelWasOpen = ExcelIsOpen(false);
                // The charts are handled in the order 3, 2, 1, and their sections 5, 4 and 3 are
                // deleted when off. Working from the last section back keeps the lower Sections
                // and InlineShapes indices used next pointing at the template's items.
                if (optionReportGraph3)
                {
                    // The placeholder in section 5 is replaced with the localised chart title. In
                    // Find.Execute the first argument is the text to find, the tenth is the
                    // replacement, and the eleventh is wdReplaceAll; the others are Type.Missing
                    // and keep Word's defaults.
                    var find1 = document.Sections[5].Range.Find;
                    object Range1 = "#AUDITSUMMARYRESULTSMONITORING";
                    object label1 = Utils.AppLabel("", "Rep37");
                    object missing3 = Type.Missing;
                    object missing4 = Type.Missing;
                    object missing5 = Type.Missing;
                    object missing6 = Type.Missing;
                    object missing7 = Type.Missing;
                    object missing8 = Type.Missing;
                    object missing9 = Type.Missing;
                    object Find1 = (object)label1;
                    object Range2 = (object)WdReplace.wdReplaceAll;
                    object missing10 = Type.Missing;
                    object missing11 = Type.Missing;
                    object missing12 = Type.Missing;
                    object missing13 = Type.Missing;
                    find1.Execute(ref Range1, ref missing3, ref missing4, ref missing5, ref missing6, ref missing7, ref missing8, ref missing9, ref missing10, ref Find1, ref Range2, ref missing11, ref missing12, ref missing13, ref missing13);
                    // The monitoring chart is the fourth inline shape. ChartData.Activate opens
                    // its embedded workbook, which has to be open before the worksheet cells can
                    // be written.
                    var monitoringChart = document.InlineShapes[4].Chart;
                    monitoringChart.ChartData.Activate();
                    monitoringChart.ChartData.Workbook.Application.WindowState = -4140;
                    // Rating labels go into column A from row 2, in DisplayOrder. Outside Custom1,
                    // the rating name is added in parentheses after the description, giving
                    // "Description (Name)".
                    var ratingLabelRow = 2;
                    foreach (var rating in ratings)
                    {
                        RatingType ratingType = rating;
                        monitoringChart.ChartData.Workbook.WorkSheets[1].Cells[ratingLabelRow, 1] = ratingType.Description + (Globals.productCustomization != ProductCustomizationType.Custom1 ? " (" + ratingType.Name + ")" : "");
                        ++ratingLabelRow;
                    }
                    // Every audit stored under the same tree node as this one is read and ordered
                    // by AuditNum. Each gets one column from column B onward, so the chart
                    // compares the audits of that node side by side.
                    var audits = DBHandler.readAudits(Globals.CurrentLanguage, "NodeId = " + auditById.NodeId.ToString());
                    var auditColumn = 2;
                    foreach (var auditType in audits.OrderBy<AuditType, int>(n => n.AuditNum))
                    {
                        var ratingRow = 2;
                        var fieldsOfAudit = DBHandler.readAuditFields(auditType.Id, Globals.CurrentLanguage, "");
                        // An audit with no fields still takes its column through ++auditColumn,
                        // but that column is left empty.
                        if (fieldsOfAudit != null && fieldsOfAudit.Count > 0)
                        {
                            // Under Custom1, fields with C1Compliance set are left out of both the
                            // total and the per-rating counts. In the other customisations every
                            // field counts.
                            var eligibleFieldCount = 0;
                            foreach (var auditFieldType in fieldsOfAudit)
                            {
                                if (Globals.productCustomization != ProductCustomizationType.Custom1 || !auditFieldType.C1Compliance)
                                    ++eligibleFieldCount;
                            }
                            // Ratings run down the rows from row 2, so ratingRow starts again at 2
                            // for each audit column.
                            foreach (var rating in ratings)
                            {
                                RatingType ratingType = rating;
                                var ratingFieldCount = 0;
                                foreach (var auditFieldType in fieldsOfAudit)
                                {
                                    if (Globals.productCustomization != ProductCustomizationType.Custom1 || !auditFieldType.C1Compliance)
                                    {
                                        if (auditFieldType.RatingId == ratingType.RatingId)
                                            ++ratingFieldCount;
                                    }
                                }
                                // Each cell holds the share of eligible fields with that rating as
                                // a decimal fraction, so 3 of 12 eligible fields gives 0.25. A
                                // total of zero writes 0. The shares in one column add up to 1
                                // only when every eligible field carries one of the listed
                                // ratings.
                                monitoringChart.ChartData.Workbook.WorkSheets[1].Cells[ratingRow, auditColumn] = eligibleFieldCount > 0 ? ratingFieldCount / (decimal)eligibleFieldCount : new decimal(0);
                                ++ratingRow;
                            }
                        }
                        ++auditColumn;
                    }
                    // Data rows run from row 2 to ratings.Count + 1, one row per rating.
                    var lastRow = ratings.Count + 1;
                    // The source range spans column A plus one column per audit read, with the
                    // last letter built as 'A' + audits.Count. For example, 3 audits and 4 ratings
                    // give "<sheet>!$A1:$D5". Every audit read is counted, including those without
                    // fields, whose columns stay empty.
                    monitoringChart.SetSourceData(monitoringChart.ChartData.Workbook.WorkSheets[1].Name + "!$A1:$" + (char)(65 + audits.Count) + lastRow.ToString(), XlRowCol.xlColumns);
                    // The workbook is closed once the source data is set, and the loop below waits
                    // for the close to take effect.
                    monitoringChart.ChartData.Workbook.Close();
                    // While ChartData.Workbook can still be read, the loop sleeps 500 ms, up to 10
                    // times (about 5 seconds). The first access that throws shows the workbook is
                    // closed and ends the wait early.
                    var closeWaitTries = 0;
                    while (closeWaitTries < 10)
                    {
                        try
                        {
                            var probedWorkbook = monitoringChart.ChartData.Workbook;
                            Thread.Sleep(500);
                            ++closeWaitTries;
                        }
                        catch
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // With the monitoring chart off, section 5 is removed together with its chart
                    // and placeholder.
                    var sectionRange = document.Sections[5].Range;
                    object missing1 = Type.Missing;
                    object missing2 = Type.Missing;
                    sectionRange.Delete(ref missing1, ref missing2);
                }
                // The per-subsection chart in section 4 gets its title the same way. Its data has
                // the ratings as columns and the subsections as rows.
                if (optionReportGraph2)
                {
                    var find2 = document.Sections[4].Range.Find;
                    object Range3 = "#AUDITSUMMARYRESULTSPERAREALABEL";
                    object label2 = Utils.AppLabel("", "Rep36");
                    object missing3 = Type.Missing;
                    object missing4 = Type.Missing;
                    object missing5 = Type.Missing;
                    object missing6 = Type.Missing;
                    object missing7 = Type.Missing;
                    object missing8 = Type.Missing;
                    object missing9 = Type.Missing;
                    object Find2 = (object)label2;
                    object Range4 = (object)WdReplace.wdReplaceAll;
                    object missing10 = Type.Missing;
                    object missing11 = Type.Missing;
                    object missing12 = Type.Missing;
                    object missing13 = Type.Missing;
                    find2.Execute(ref Range3, ref missing3, ref missing4, ref missing5, ref missing6, ref missing7, ref missing8, ref missing9, ref missing10, ref Find2, ref Range4, ref missing11, ref missing12, ref missing13, ref missing13);
                    // This chart is the third inline shape. Its workbook is activated before any
                    // cell is written, as for the monitoring chart.
                    var perSubsectionChart = document.InlineShapes[3].Chart;
                    perSubsectionChart.ChartData.Activate();
                    perSubsectionChart.ChartData.Workbook.Application.WindowState = -4140;
                    // Row 1 gets one header per rating from column B onward, in DisplayOrder,
                    // labelled as in the monitoring chart. sheetColumn is then reused as the
                    // column cursor of each data row.
                    var sheetColumn = 2;
                    foreach (var rating in ratings)
                    {
                        RatingType ratingType = rating;
                        perSubsectionChart.ChartData.Workbook.WorkSheets[1].Cells[1, sheetColumn] = ratingType.Description + (Globals.productCustomization != ProductCustomizationType.Custom1 ? " (" + ratingType.Name + ")" : "");
                        ++sheetColumn;
                    }
                    // Without any audit fields, only the headers are written, and the source range
                    // and series colours are left as in the template.
                    if (auditFields != null && auditFields.Count > 0)
                    {
                        var sheetRow = 2;
                        foreach (var auditSectionType in auditSections)
                        {
                            foreach (var auditSubsectionType in auditSubsections.Where(s => s.SectionId == auditSectionType.SectionId).OrderBy<AuditSubsectionType, int>(o => o.SubsectionId))
                            {
                                sheetColumn = 2;
                                // Each subsection takes one row from row 2, in the same section
                                // and subsection order as the detail pages. An empty
                                // SubsectionName is shown as "-".
                                perSubsectionChart.ChartData.Workbook.WorkSheets[1].Cells[sheetRow, 1] = auditSubsectionType.SubsectionName != "" ? auditSubsectionType.SubsectionName : "-";
                                foreach (var rating in ratings)
                                {
                                    RatingType ratingType = rating;
                                    var eligibleFieldCount = 0;
                                    foreach (var auditFieldType in auditFields)
                                    {
                                        // eligibleFieldCount counts the subsection's eligible
                                        // fields and does not depend on the rating. A subsection
                                        // without eligible fields gets 0 in every rating column.
                                        if ((Globals.productCustomization != ProductCustomizationType.Custom1 || !auditFieldType.C1Compliance) && auditFieldType.SectionId == auditSectionType.SectionId && auditFieldType.SubsectionId == auditSubsectionType.SubsectionId)
                                            ++eligibleFieldCount;
                                    }
                                    // Example: a subsection with 8 eligible fields, 2 of them with
                                    // the current rating, gets 0.25 in that rating's column.
                                    if (eligibleFieldCount > 0)
                                    {
                                        var ratingFieldCount = 0;
                                        foreach (var auditFieldType in auditFields)
                                        {
                                            if ((Globals.productCustomization != ProductCustomizationType.Custom1 || !auditFieldType.C1Compliance) && auditFieldType.SectionId == auditSectionType.SectionId && (auditFieldType.SubsectionId == auditSubsectionType.SubsectionId && auditFieldType.RatingId == ratingType.RatingId))
                                                ++ratingFieldCount;
                                        }
                                        perSubsectionChart.ChartData.Workbook.WorkSheets[1].Cells[sheetRow, sheetColumn] = ratingFieldCount / (decimal)eligibleFieldCount;
                                    }
                                    else
                                        perSubsectionChart.ChartData.Workbook.WorkSheets[1].Cells[sheetRow, sheetColumn] = 0;
                                    ++sheetColumn;
                                }
                                ++sheetRow;
                            }
                        }
                        // lastRow is the last subsection row, so 6 subsections fill rows 2 to 7
                        // and lastRow is 7.
                        var lastRow = sheetRow - 1;
                        // sheetColumn ends at the number of ratings + 2, so the last column is 'A'
                        // plus the number of ratings. sheetRow - 1 is the last filled row.
                        perSubsectionChart.SetSourceData(perSubsectionChart.ChartData.Workbook.WorkSheets[1].Name + "!$A1:$" + (char)(65 + (sheetColumn - 2)) + lastRow.ToString(), XlRowCol.xlColumns);
                        // Series colours are set only when Globals.Version099OrLater is true.
                        // Otherwise the chart keeps the template's colours.
                        if (Globals.Version099OrLater)
                        {
                            sheetColumn = 0;
                            // Series follow the rating columns in order, so series i takes the
                            // colour of ratings[i].
                            foreach (var series in perSubsectionChart.SeriesCollection(Type.Missing))
                            {
                                // The rating's ColorId is used for both the border and the fill of
                                // its series.
                                series.Border.Color = ratings[sheetColumn].ColorId;
                                series.Interior.Color = ratings[sheetColumn].ColorId;
                                ++sheetColumn;
                            }
                        }
                    }
                    // The workbook is closed and then polled as for the monitoring chart, up to 10
                    // tries of 500 ms, until reading it throws.
                    var workbook = perSubsectionChart.ChartData.Workbook;
                    workbook.Close();
                    var closeWaitTries = 0;
                    while (closeWaitTries < 10)
                    {
                        try
                        {
                            var probedWorkbook = perSubsectionChart.ChartData.Workbook;
                            Thread.Sleep(500);
                            ++closeWaitTries;
                        }
                        catch
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // With the per-subsection chart off, section 4 is removed. Section 3 and the
                    // second inline shape keep their indices, because only later content was
                    // removed.
                    var sectionRange = document.Sections[4].Range;
                    object missing1 = Type.Missing;
                    object missing2 = Type.Missing;
                    sectionRange.Delete(ref missing1, ref missing2);
                }
                // The summary chart in section 3 shows, for each rating, how many eligible fields
                // of this audit carry that rating. It uses plain counts, not fractions.
                if (optionReportGraph1)
                {
                    var find2 = document.Sections[3].Range.Find;
                    object Range3 = "#SUMMARYAUDITRESULTSLABEL";
                    object label2 = Utils.AppLabel("", "Rep35");
                    object missing3 = Type.Missing;
                    object missing4 = Type.Missing;
                    object missing5 = Type.Missing;
                    object missing6 = Type.Missing;
                    object missing7 = Type.Missing;
                    object missing8 = Type.Missing;
                    object missing9 = Type.Missing;
                    object Find2 = (object)label2;
                    object Range4 = (object)WdReplace.wdReplaceAll;
                    object missing10 = Type.Missing;
                    object missing11 = Type.Missing;
                    object missing12 = Type.Missing;
                    object missing13 = Type.Missing;
                    // The argument layout is the same as for the other title replacements: the
                    // tenth argument carries the label and the eleventh carries wdReplaceAll.
                    find2.Execute(ref Range3, ref missing3, ref missing4, ref missing5, ref missing6, ref missing7, ref missing8, ref missing9, ref missing10, ref Find2, ref Range4, ref missing11, ref missing12, ref missing13, ref missing10);
                    // The summary chart is the second inline shape in the document.
                    var chart = document.InlineShapes[2].Chart;
                    chart.ChartData.Activate();
                    chart.ChartData.Workbook.Application.WindowState = -4140;
                    var sheetRow = 2;
                    // With no audit fields, nothing is written and the template's data range
                    // stays. The colouring below still runs over the chart's existing points.
                    if (auditFields != null && auditFields.Count > 0)
                    {
                        foreach (var rating in ratings)
                        {
                            RatingType ratingType = rating;
                            var ratingFieldCount = 0;
                            foreach (var auditFieldType in auditFields)
                            {
                                if (Globals.productCustomization != ProductCustomizationType.Custom1 || !auditFieldType.C1Compliance)
                                {
                                    if (auditFieldType.RatingId == ratingType.RatingId)
                                        ++ratingFieldCount;
                                }
                            }
                            // Column A gets the rating label in the same format as the other
                            // charts, and column B gets the count. For example, 5 eligible fields
                            // with a rating put 5 in that rating's row.
                            chart.ChartData.Workbook.WorkSheets[1].Cells[sheetRow, 1] = ratingType.Description + (Globals.productCustomization != ProductCustomizationType.Custom1 ? " (" + ratingType.Name + ")" : "");
                            chart.ChartData.Workbook.WorkSheets[1].Cells[sheetRow, 2] = ratingFieldCount;
                            ++sheetRow;
                        }
                        var lastRow = sheetRow - 1;
                        // The source range is fixed to columns A and B, from row 1 to the last
                        // rating row, so 4 ratings give "<sheet>!$A1:$B5".
                        chart.SetSourceData(chart.ChartData.Workbook.WorkSheets[1].Name + "!$A1:$B" + lastRow.ToString(), XlRowCol.xlColumns);
                    }
                    // The summary chart has a single series with one point per rating, so the
                    // colours are set on each point in ratings order.
                    if (Globals.Version099OrLater)
                    {
                        foreach (var series1 in chart.SeriesCollection(Type.Missing))
                        {
                            var pointIndex = 0;
                            // Point i of the series takes the colour of ratings[i], on both its
                            // border and its fill.
                            foreach (var point in series1.Points())
                            {
                                point.Border.Color = ratings[pointIndex].ColorId;
                                point.Interior.Color = ratings[pointIndex].ColorId;
                                ++pointIndex;
                            }
                        }
                    }
                    var workbook = chart.ChartData.Workbook;
                    workbook.Close();
                }
                else
                {
                    // With the summary chart off, section 3 is removed.
                    var sectionRange = document.Sections[3].Range;
                    object missing1 = Type.Missing;
                    object missing2 = Type.Missing;
                    sectionRange.Delete(ref missing1, ref missing2);
                }
                // ExcelIsOpen(true) is called once after the charts, and only when the first call
                // returned false and at least one chart was requested.
                if (!excelWasOpen && (optionReportGraph1 || optionReportGraph2 || optionReportGraph3))
                    excelWasOpen = ExcelIsOpen(true);
                // General data fills tables 2 to 5 in section 2: project, site, audit and
                // participants. Each table is filled after its placeholder heading has been
                // replaced.
                if (optionReportGeneralData)
                {
                    // tableIndex steps through tables 2, 3, 4 and 5 in that order.
                    var tableIndex = 2;
                    var generalDataRange = document.Sections[2].Range;
                    // The project is the grandparent of the selected audit node, and the site
                    // (siteNode) is its parent.
                    var projectNode = DBHandler.getCompanyNodeByNodeId(Utils.GetTreeNodeId(selectedNode.Parent.Parent), Globals.CurrentLanguage);
                    var find2 = generalDataRange.Find;
                    object Range3 = "#GENERALDATALABEL";
                    object label2 = Utils.AppLabel("", "Rep17");
                    object missing3 = Type.Missing;
                    object missing4 = Type.Missing;
                    object missing5 = Type.Missing;
                    object missing6 = Type.Missing;
                    object missing7 = Type.Missing;
                    object missing8 = Type.Missing;
                    object missing9 = Type.Missing;
                    object Find2 = (object)label2;
                    object Range4 = (object)WdReplace.wdReplaceAll;
                    object missing10 = Type.Missing;
                    object missing11 = Type.Missing;
                    object missing12 = Type.Missing;
                    object missing13 = Type.Missing;
                    // The #GENERALDATALABEL placeholder inside section 2 becomes the localised
                    // heading of the section.
                    find2.Execute(ref Range3, ref missing3, ref missing4, ref missing5, ref missing6, ref missing7, ref missing8, ref missing9, ref missing10, ref Find2, ref Range4, ref missing11, ref missing12, ref missing13, ref missing10);
                    var find3 = generalDataRange.Find;
                    object Range5 = "#PROJECTLABEL";
                    // The project heading joins the "Rep2" label with the project node's name as
                    // "<label>: <name>". The replacement is again passed as the tenth argument;
                    // only the variable names differ.
                    object label3 = Utils.AppLabel("", "Rep2") + ": " + projectNode.Name;
                    object Range6 = Type.Missing;
                    object Range7 = Type.Missing;
                    object Range8 = Type.Missing;
                    object Range9 = Type.Missing;
                    object Range10 = Type.Missing;
                    object Range11 = Type.Missing;
                    object Range12 = Type.Missing;
                    object missing14 = (object)label3;
                    object Range13 = (object)WdReplace.wdReplaceAll;
                    object missing15 = Type.Missing;
                    object missing16 = Type.Missing;
                    object missing17 = Type.Missing;
                    object missing18 = Type.Missing;
                    find3.Execute(ref Range5, ref Range6, ref Range7, ref Range8, ref Range9, ref Range10, ref Range11, ref Range12, ref missing15, ref missing14, ref Range13, ref missing16, ref missing16, ref missing17, ref missing18);
                    // Table 2 gets four header labels in row 1. Row 2 gets the project's country,
                    // address, contractor and subcontractors.
                    document.Tables[tableIndex].Cell(1, 1).Range.Text = Utils.AppLabel("", "Rep20");
                    document.Tables[tableIndex].Cell(1, 2).Range.Text = Utils.AppLabel("", "Rep21");
                    document.Tables[tableIndex].Cell(1, 3).Range.Text = Utils.AppLabel("", "Rep22");
                    document.Tables[tableIndex].Cell(1, 4).Range.Text = Utils.AppLabel("", "Rep23");
                    document.Tables[tableIndex].Cell(2, 1).Range.Text = projectNode.Country;
                    document.Tables[tableIndex].Cell(2, 2).Range.Text = projectNode.Address;
                    document.Tables[tableIndex].Cell(2, 3).Range.Text = projectNode.Contractor;
                    document.Tables[tableIndex].Cell(2, 4).Range.Text = projectNode.Subcontractors;
                    ++tableIndex;
                    // The site node is the parent of the selected audit node. Its heading and
                    // table 3 follow the same pattern as the project, but with two columns.
                    var siteNode = DBHandler.getCompanyNodeByNodeId(Utils.GetTreeNodeId(selectedNode.Parent), Globals.CurrentLanguage);
                    var find4 = generalDataRange.Find;
                    object Range14 = "#SITELABEL";
                    object label4 = Utils.AppLabel("", "Rep15") + ": " + siteNode.Name;
                    object Range15 = Type.Missing;
                    object Range16 = Type.Missing;
                    object Range17 = Type.Missing;
                    object Range18 = Type.Missing;
                    object Range19 = Type.Missing;
                    object Range20 = Type.Missing;
                    object Range21 = Type.Missing;
                    object missing19 = (object)label4;
                    object Range22 = (object)WdReplace.wdReplaceAll;
                    object missing20 = Type.Missing;
                    object missing21 = Type.Missing;
                    object missing22 = Type.Missing;
                    object missing23 = Type.Missing;
                    find4.Execute(ref Range14, ref Range15, ref Range16, ref Range17, ref Range18, ref Range19, ref Range20, ref Range21, ref missing20, ref missing19, ref Range22, ref missing21, ref missing21, ref missing22, ref missing23);
                    document.Tables[tableIndex].Cell(1, 1).Range.Text = Utils.AppLabel("", "Rep20");
                    document.Tables[tableIndex].Cell(1, 2).Range.Text = Utils.AppLabel("", "Rep21");
                    document.Tables[tableIndex].Cell(2, 1).Range.Text = siteNode.Country;
                    document.Tables[tableIndex].Cell(2, 2).Range.Text = siteNode.Address;
                    ++tableIndex;
                    var find5 = generalDataRange.Find;
                    object Range23 = "#AUDITLABEL";
                    object label5 = Utils.AppLabel("", "Rep18");
                    object missing24 = Type.Missing;
                    object missing25 = Type.Missing;
                    object missing26 = Type.Missing;
                    object missing27 = Type.Missing;
                    object missing28 = Type.Missing;
                    object missing29 = Type.Missing;
                    object missing30 = Type.Missing;
                    object Find5 = (object)label5;
                    object Range24 = (object)WdReplace.wdReplaceAll;
                    object missing31 = Type.Missing;
                    object missing32 = Type.Missing;
                    object missing33 = Type.Missing;
                    object missing34 = Type.Missing;
                    find5.Execute(ref Range23, ref missing24, ref missing25, ref missing26, ref missing27, ref missing28, ref missing29, ref missing30, ref missing31, ref Find5, ref Range24, ref missing32, ref missing32, ref missing33, ref missing34);
                    // Table 4 holds the audit's data in row 2 under four header labels:
                    // legislation, auditee, weather conditions and other notes.
                    document.Tables[tableIndex].Cell(1, 1).Range.Text = Utils.AppLabel("", "Rep24");
                    document.Tables[tableIndex].Cell(1, 2).Range.Text = Utils.AppLabel("", "Rep25");
                    document.Tables[tableIndex].Cell(1, 3).Range.Text = Utils.AppLabel("", "Rep26");
                    document.Tables[tableIndex].Cell(1, 4).Range.Text = Utils.AppLabel("", "Rep27");
                    // The legislation cell gets the enum name only when LegislationUsed differs
                    // from (LegislationUsedType)(-1). Otherwise the cell keeps the template's
                    // text.
                    if (auditById.LegislationUsed != (LegislationUsedType)(-1))
                        document.Tables[tableIndex].Cell(2, 1).Range.Text = auditById.LegislationUsed.ToString();
                    // Under Custom1, Auditee may hold free text followed by a list of function IDs
                    // in double brackets, such as "Crew[[3,7]]". The IDs are turned into localised
                    // function names.
                    if (Globals.productCustomization == ProductCustomizationType.Custom1)
                    {
                        var idListStart = auditById.Auditee.IndexOf("[[");
                        if (idListStart > -1)
                        {
                            var localizedAuditFunctions = DBHandler.readAuditFunctions(Globals.CurrentLanguage, "");
                            // The text before "[[" is kept. A lone "." stands for no text and is
                            // cleared.
                            var auditeeText = auditById.Auditee.Substring(0, idListStart);
                            if (auditeeText == ".")
                                auditeeText = "";
                            // After "[[", the closing "]]" is removed and the rest is split on
                            // commas. Each piece has to parse as an integer, or int.Parse throws
                            // and the report ends in the catch block.
                            var functionIdTexts = auditById.Auditee.Substring(idListStart + 2).Replace("]]", "").Split(',');
                            var idIndex = 0;
                            foreach (var functionIdText in functionIdTexts)
                            {
                                for (var functionIndex = 0; functionIndex < localizedAuditFunctions.Count; ++functionIndex)
                                {
                                    // A matching function name is appended with a leading space
                                    // when it is the first ID and text comes before it, or with ",
                                    // " for any later ID. Example: "Crew[[3,7]]" with names A and
                                    // B gives "Crew A, B", and ".[[3]]" gives "A". idIndex counts
                                    // every ID, matched or not, so an unmatched first ID still
                                    // makes the next name start with ", ".
                                    if (localizedAuditFunctions[functionIndex].FunctionId == int.Parse(functionIdText))
                                        auditeeText = auditeeText + (idIndex > 0 ? ", " : auditeeText != "" ? " " : "") + localizedAuditFunctions[functionIndex].Name;
                                }
                                ++idIndex;
                            }
                            // Without "[[", or outside Custom1, Auditee is written as it is.
                            document.Tables[tableIndex].Cell(2, 2).Range.Text = auditeeText;
                        }
                        else
                            document.Tables[tableIndex].Cell(2, 2).Range.Text = auditById.Auditee;
                    }
                    else
                        document.Tables[tableIndex].Cell(2, 2).Range.Text = auditById.Auditee;
                    document.Tables[tableIndex].Cell(2, 3).Range.Text = auditById.WeatherConditions;
                    document.Tables[tableIndex].Cell(2, 4).Range.Text = auditById.Other;
                    ++tableIndex;
                    var find6 = generalDataRange.Find;
                    object Range25 = "#PARTICIPANTSLABEL";
                    object label6 = Utils.AppLabel("", "Rep19");
                    object missing35 = Type.Missing;
                    object missing36 = Type.Missing;
                    object missing37 = Type.Missing;
                    object missing38 = Type.Missing;
                    object missing39 = Type.Missing;
                    object missing40 = Type.Missing;
                    object missing41 = Type.Missing;
                    object Find6 = (object)label6;
                    object Range26 = (object)WdReplace.wdReplaceAll;
                    object missing42 = Type.Missing;
                    object missing43 = Type.Missing;
                    object missing44 = Type.Missing;
                    object missing45 = Type.Missing;
                    // The participants heading is replaced, and table 5 gets seven header labels
                    // in row 1.
                    find6.Execute(ref Range25, ref missing35, ref missing36, ref missing37, ref missing38, ref missing39, ref missing40, ref missing41, ref missing42, ref Find6, ref Range26, ref missing43, ref missing43, ref missing44, ref missing45);
                    document.Tables[tableIndex].Cell(1, 1).Range.Text = Utils.AppLabel("", "Rep28");
                    document.Tables[tableIndex].Cell(1, 2).Range.Text = Utils.AppLabel("", "Rep29");
                    document.Tables[tableIndex].Cell(1, 3).Range.Text = Utils.AppLabel("", "Rep30");
                    document.Tables[tableIndex].Cell(1, 4).Range.Text = Utils.AppLabel("", "Rep31");
                    document.Tables[tableIndex].Cell(1, 5).Range.Text = Utils.AppLabel("", "Rep32");
                    document.Tables[tableIndex].Cell(1, 6).Range.Text = Utils.AppLabel("", "Rep33");
                    document.Tables[tableIndex].Cell(1, 7).Range.Text = Utils.AppLabel("", "Rep34");
                    // Participants fill rows from row 2 in the order readAuditParticipants returns
                    // them. As in the findings table, row 2 comes from the template and each
                    // further participant adds a row.
                    var participantRow = 2;
                    foreach (var auditParticipant in auditParticipants)
                    {
                        AuditParticipantType part = auditParticipant;
                        if (participantRow > 2)
                            document.Tables[tableIndex].Rows.Add();
                        document.Tables[tableIndex].Cell(participantRow, 1).Range.Text = part.FirstName;
                        document.Tables[tableIndex].Cell(participantRow, 2).Range.Text = part.LastName;
                        document.Tables[tableIndex].Cell(participantRow, 3).Range.Text = part.ParticipantTitle;
                        // A date equal to Globals.MinDate is shown as an empty cell. Other dates
                        // use the short date format of the current culture.
                        document.Tables[tableIndex].Cell(participantRow, 4).Range.Text = part.FromDate == Globals.MinDate ? "" : part.FromDate.ToShortDateString();
                        document.Tables[tableIndex].Cell(participantRow, 5).Range.Text = part.ToDate == Globals.MinDate ? "" : part.ToDate.ToShortDateString();
                        document.Tables[tableIndex].Cell(participantRow, 6).Range.Text = part.Company;
                        // The function name comes from the entry in the current language when
                        // there is one, otherwise from any entry with the same FunctionId. With no
                        // match at all, column 7 is not written.
                        var auditFunctionType = auditFunctions.FirstOrDefault(f => f.FunctionId == part.FunctionId && f.LangCode == Globals.CurrentLanguage) ?? auditFunctions.FirstOrDefault(f => f.FunctionId == part.FunctionId);
                        if (auditFunctionType != null)
                            document.Tables[tableIndex].Cell(participantRow, 7).Range.Text = auditFunctionType.Name;
                        ++participantRow;
                    }
                }
                else
                {
                    // With general data off, section 2 is removed.
                    var sectionRange = document.Sections[2].Range;
                    object missing46 = Type.Missing;
                    object missing47 = Type.Missing;
                    sectionRange.Delete(ref missing46, ref missing47);
                }
                // DifferentFirstPageHeaderFooter is first set to 0 for the whole document. Only
                // when the cover is kept does section 1 get -1, so section 1 is the only section
                // whose value can differ.
                document.PageSetup.DifferentFirstPageHeaderFooter = 0;
                if (optionReportCoverPage)
                {
                    document.Sections[1].PageSetup.DifferentFirstPageHeaderFooter = -1;
                    var coverRange = document.Sections[1].Range;
                    // The cover picture is replaced with the image in Globals.Settings.ImageStream
                    // only when one is set. Otherwise the template's picture stays.
                    if (Globals.Settings.ImageStream != null)
                    {
                        // Only the first inline shape of the cover is looked at. The loop stops if
                        // that shape is not a picture, and it also stops after one replacement.
                        foreach (InlineShape c in coverRange.InlineShapes)
                        {
                            if (c.Type != WdInlineShapeType.wdInlineShapePicture)
                                break;
                            // The image is passed through the clipboard and pasted at the
                            // picture's range. Then the first inline shape of the cover is capped
                            // at a height of 100 points, the old picture is deleted, and the
                            // clipboard is cleared.
                            Clipboard.SetImage(new Bitmap(Globals.Settings.ImageStream));
                            c.Range.Paste();
                            foreach (InlineShape inlineShape in coverRange.InlineShapes)
                            {
                                if (inlineShape.Height > 100f)
                                    inlineShape.Height = 100f;
                                break;
                            }
                            c.Delete();
                            Clipboard.Clear();
                            break;
                        }
                    }
                    // The #REPORTTITLE placeholder is replaced here only inside section 1. The
                    // header copies of the same placeholder are handled per section further down.
                    var find2 = coverRange.Find;
                    object Range3 = "#REPORTTITLE";
                    object label2 = Utils.AppLabel("", "Rep1");
                    object missing3 = Type.Missing;
                    object missing4 = Type.Missing;
                    object missing5 = Type.Missing;
                    object missing6 = Type.Missing;
                    object missing7 = Type.Missing;
                    object missing8 = Type.Missing;
                    object missing9 = Type.Missing;
                    object Find2 = (object)label2;
                    object Range4 = (object)WdReplace.wdReplaceAll;
                    object missing10 = Type.Missing;
                    object missing11 = Type.Missing;
                    object missing12 = Type.Missing;
                    object missing13 = Type.Missing;
                    find2.Execute(ref Range3, ref missing3, ref missing4, ref missing5, ref missing6, ref missing7, ref missing8, ref missing9, ref missing10, ref Find2, ref Range4, ref missing11, ref missing12, ref missing13, ref missing13);
                    // Table 1 on the cover holds four label and value rows: the project and site
                    // from the tree node texts, the audit number, and the dates as "start - end"
                    // in short date format.
                    document.Tables[1].Cell(1, 1).Range.Text = Utils.AppLabel("", "Rep2");
                    document.Tables[1].Cell(1, 2).Range.Text = selectedNode.Parent.Parent.Text;
                    document.Tables[1].Cell(2, 1).Range.Text = Utils.AppLabel("", "Rep15");
                    document.Tables[1].Cell(2, 2).Range.Text = selectedNode.Parent.Text;
                    document.Tables[1].Cell(3, 1).Range.Text = Utils.AppLabel("", "Rep3");
                    document.Tables[1].Cell(3, 2).Range.Text = auditById.AuditNum.ToString();
                    document.Tables[1].Cell(4, 1).Range.Text = Utils.AppLabel("", "Rep16");
                    document.Tables[1].Cell(4, 2).Range.Text = auditById.StartDate.ToShortDateString() + " - " + auditById.EndDate.ToShortDateString();
                }
                else
                {
                    // Without a cover, section 1 is removed. This is done after every step that
                    // uses fixed section or table indices, so none of them is affected.
                    var sectionRange = document.Sections[1].Range;
                    object missing46 = Type.Missing;
                    object missing47 = Type.Missing;
                    sectionRange.Delete(ref missing46, ref missing47);
                }
                // With details off, the last section, which is the detail page, is deleted from
                // one character before its start. That also removes the section break in front of
                // it.
                if (!optionReportDetails)
                {
                    var detailsRange = document.Sections[document.Sections.Count].Range;
                    object missing46 = Type.Missing;
                    object missing47 = Type.Missing;
                    document.Range(detailsRange.Start - 1, detailsRange.End).Delete(ref missing46, ref missing47);
                }
                // Every remaining section gets the same header and footer replacements, so
                // placeholders in each section's own header or footer are all filled.
                foreach (Section section in document.Sections)
                {
                    // The #REPORTTITLE placeholder in the primary header becomes the "Rep1" label,
                    // the same text as on the cover.
                    var find2 = section.Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.Find;
                    object Range3 = "#REPORTTITLE";
                    object label2 = Utils.AppLabel("", "Rep1");
                    object missing3 = Type.Missing;
                    object missing4 = Type.Missing;
                    object missing5 = Type.Missing;
                    object missing6 = Type.Missing;
                    object missing7 = Type.Missing;
                    object missing8 = Type.Missing;
                    object missing9 = Type.Missing;
                    object Find2 = (object)label2;
                    object Range4 = (object)WdReplace.wdReplaceAll;
                    object missing10 = Type.Missing;
                    object missing11 = Type.Missing;
                    object missing12 = Type.Missing;
                    object missing13 = Type.Missing;
                    find2.Execute(ref Range3, ref missing3, ref missing4, ref missing5, ref missing6, ref missing7, ref missing8, ref missing9, ref missing10, ref Find2, ref Range4, ref missing11, ref missing12, ref missing13, ref missing13);
                    // Each footer placeholder is filled in two passes. The first pass replaces it
                    // with its label, a colon, two spaces and the placeholder again, with
                    // Replacement.Font.Bold set nonzero. The second pass replaces the re-inserted
                    // placeholder with the value, with Bold set to 0. Execute gets no replacement
                    // argument here, so Word uses Find.Replacement.Text.
                    var footerRange = section.Footers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Range;
                    footerRange.Find.Text = "#FOOTERPROJECT";
                    footerRange.Find.Replacement.Font.Bold = 1;
                    footerRange.Find.Replacement.Text = Utils.AppLabel("", "Rep2") + ":  #FOOTERPROJECT";
                    var find3 = footerRange.Find;
                    object Range5 = "#FOOTERPROJECT";
                    object missing14 = Type.Missing;
                    object missing15 = Type.Missing;
                    object missing16 = Type.Missing;
                    object missing17 = Type.Missing;
                    object missing18 = Type.Missing;
                    object missing19 = Type.Missing;
                    object missing20 = Type.Missing;
                    object missing21 = Type.Missing;
                    object missing22 = Type.Missing;
                    object missing23 = Type.Missing;
                    object Find3 = (object)WdReplace.wdReplaceAll;
                    object missing24 = Type.Missing;
                    object missing25 = Type.Missing;
                    object missing26 = Type.Missing;
                    find3.Execute(ref Range5, ref missing14, ref missing15, ref missing16, ref missing17, ref missing18, ref missing19, ref missing20, ref missing21, ref missing22, ref Find3, ref missing23, ref missing25, ref missing24, ref missing26);
                    footerRange.Find.Replacement.Font.Bold = 0;
                    // The project value is the text of the audit node's grandparent, the same text
                    // that is used on the cover.
                    footerRange.Find.Replacement.Text = selectedNode.Parent.Parent.Text;
                    var find4 = footerRange.Find;
                    object Range14 = "#FOOTERPROJECT";
                    object missing28 = Type.Missing;
                    object missing29 = Type.Missing;
                    object missing30 = Type.Missing;
                    object missing31 = Type.Missing;
                    object missing32 = Type.Missing;
                    object missing33 = Type.Missing;
                    object missing34 = Type.Missing;
                    object missing35 = Type.Missing;
                    object missing36 = Type.Missing;
                    object missing37 = Type.Missing;
                    object Find4 = (object)WdReplace.wdReplaceAll;
                    object missing38 = Type.Missing;
                    object missing39 = Type.Missing;
                    object missing40 = Type.Missing;
                    find4.Execute(ref Range14, ref missing28, ref missing29, ref missing30, ref missing31, ref missing32, ref missing33, ref missing34, ref missing35, ref missing36, ref Find4, ref missing37, ref missing39, ref missing38, ref missing40);
                    // The site placeholder follows the same two-pass pattern, with the "Rep15"
                    // label and the parent node's text.
                    footerRange.Find.Text = "#FOOTERSITE";
                    footerRange.Find.Replacement.Font.Bold = 1;
                    footerRange.Find.Replacement.Text = Utils.AppLabel("", "Rep15") + ":  #FOOTERSITE";
                    var find5 = footerRange.Find;
                    object Range23 = "#FOOTERSITE";
                    object missing42 = Type.Missing;
                    object missing43 = Type.Missing;
                    object missing44 = Type.Missing;
                    object missing45 = Type.Missing;
                    object missing46 = Type.Missing;
                    object missing47 = Type.Missing;
                    object missing48 = Type.Missing;
                    object missing49 = Type.Missing;
                    object missing50 = Type.Missing;
                    object missing51 = Type.Missing;
                    object Find5 = (object)WdReplace.wdReplaceAll;
                    object missing52 = Type.Missing;
                    object missing53 = Type.Missing;
                    object missing54 = Type.Missing;
                    find5.Execute(ref Range23, ref missing42, ref missing43, ref missing44, ref missing45, ref missing46, ref missing47, ref missing48, ref missing49, ref missing50, ref Find5, ref missing51, ref missing53, ref missing52, ref missing54);
                    footerRange.Find.Replacement.Font.Bold = 0;
                    footerRange.Find.Replacement.Text = selectedNode.Parent.Text;
                    var find6 = footerRange.Find;
                    object Range32 = "#FOOTERSITE";
                    object missing56 = Type.Missing;
                    object missing57 = Type.Missing;
                    object missing58 = Type.Missing;
                    object missing59 = Type.Missing;
                    object missing60 = Type.Missing;
                    object missing61 = Type.Missing;
                    object missing62 = Type.Missing;
                    object missing63 = Type.Missing;
                    object missing64 = Type.Missing;
                    object missing65 = Type.Missing;
                    object Find6 = (object)WdReplace.wdReplaceAll;
                    object missing66 = Type.Missing;
                    object missing67 = Type.Missing;
                    object missing68 = Type.Missing;
                    find6.Execute(ref Range32, ref missing56, ref missing57, ref missing58, ref missing59, ref missing60, ref missing61, ref missing62, ref missing63, ref missing64, ref Find6, ref missing65, ref missing67, ref missing66, ref missing68);
                    // #FOOTERAUDIT is chained through six passes. Each pass except the last puts
                    // the placeholder back at the end of its replacement, so label and value pairs
                    // line up one after another. The result is "<Rep3>:  <number>          <Rep4>:
                    // <start>          <Rep5>:  <end>", with labels and values given different
                    // Bold values.
                    footerRange.Find.Text = "#FOOTERAUDIT";
                    footerRange.Find.Replacement.Font.Bold = -1;
                    footerRange.Find.Replacement.Text = Utils.AppLabel("", "Rep3") + ":  #FOOTERAUDIT";
                    var find7 = footerRange.Find;
                    object Range41 = "#FOOTERAUDIT";
                    object missing70 = Type.Missing;
                    object missing71 = Type.Missing;
                    object missing72 = Type.Missing;
                    object missing73 = Type.Missing;
                    object missing74 = Type.Missing;
                    object missing75 = Type.Missing;
                    object missing76 = Type.Missing;
                    object missing77 = Type.Missing;
                    object missing78 = Type.Missing;
                    object missing79 = Type.Missing;
                    object Find7 = (object)WdReplace.wdReplaceAll;
                    object missing80 = Type.Missing;
                    object missing81 = Type.Missing;
                    object missing82 = Type.Missing;
                    find7.Execute(ref Range41, ref missing70, ref missing71, ref missing72, ref missing73, ref missing74, ref missing75, ref missing76, ref missing77, ref missing78, ref Find7, ref missing79, ref missing81, ref missing80, ref missing82);
                    footerRange.Find.Replacement.Font.Bold = 0;
                    // Ten spaces separate the audit number from the label that follows it.
                    footerRange.Find.Replacement.Text = auditById.AuditNum.ToString() + "          #FOOTERAUDIT";
                    var find8 = footerRange.Find;
                    object Range50 = "#FOOTERAUDIT";
                    object missing84 = Type.Missing;
                    object missing85 = Type.Missing;
                    object missing86 = Type.Missing;
                    object missing87 = Type.Missing;
                    object missing88 = Type.Missing;
                    object missing89 = Type.Missing;
                    object missing90 = Type.Missing;
                    object missing91 = Type.Missing;
                    object missing92 = Type.Missing;
                    object missing93 = Type.Missing;
                    object Find8 = (object)WdReplace.wdReplaceAll;
                    object missing94 = Type.Missing;
                    object missing95 = Type.Missing;
                    object missing96 = Type.Missing;
                    find8.Execute(ref Range50, ref missing84, ref missing85, ref missing86, ref missing87, ref missing88, ref missing89, ref missing90, ref missing91, ref missing92, ref Find8, ref missing93, ref missing95, ref missing94, ref missing96);
                    footerRange.Find.Replacement.Font.Bold = -1;
                    footerRange.Find.Replacement.Text = Utils.AppLabel("", "Rep4") + ":  #FOOTERAUDIT";
                    var find9 = footerRange.Find;
                    object Range59 = "#FOOTERAUDIT";
                    object missing98 = Type.Missing;
                    object missing99 = Type.Missing;
                    object missing100 = Type.Missing;
                    object missing101 = Type.Missing;
                    object missing102 = Type.Missing;
                    object missing103 = Type.Missing;
                    object missing104 = Type.Missing;
                    object missing105 = Type.Missing;
                    object missing106 = Type.Missing;
                    object missing107 = Type.Missing;
                    object Find9 = (object)WdReplace.wdReplaceAll;
                    object missing108 = Type.Missing;
                    object missing109 = Type.Missing;
                    object missing110 = Type.Missing;
                    find9.Execute(ref Range59, ref missing98, ref missing99, ref missing100, ref missing101, ref missing102, ref missing103, ref missing104, ref missing105, ref missing106, ref Find9, ref missing107, ref missing109, ref missing108, ref missing110);
                    footerRange.Find.Replacement.Font.Bold = 0;
                    footerRange.Find.Replacement.Text = auditById.StartDate.ToShortDateString() + "          #FOOTERAUDIT";
                    var find10 = footerRange.Find;
                    object Range68 = "#FOOTERAUDIT";
                    object missing112 = Type.Missing;
                    object missing113 = Type.Missing;
                    object missing114 = Type.Missing;
                    object missing115 = Type.Missing;
                    object missing116 = Type.Missing;
                    object missing117 = Type.Missing;
                    object missing118 = Type.Missing;
                    object missing119 = Type.Missing;
                    object missing120 = Type.Missing;
                    object missing121 = Type.Missing;
                    object Find10 = (object)WdReplace.wdReplaceAll;
                    object missing122 = Type.Missing;
                    object missing123 = Type.Missing;
                    object missing124 = Type.Missing;
                    find10.Execute(ref Range68, ref missing112, ref missing113, ref missing114, ref missing115, ref missing116, ref missing117, ref missing118, ref missing119, ref missing120, ref Find10, ref missing121, ref missing123, ref missing122, ref missing124);
                    footerRange.Find.Replacement.Font.Bold = -1;
                    footerRange.Find.Replacement.Text = Utils.AppLabel("", "Rep5") + ":  #FOOTERAUDIT";
                    var find11 = footerRange.Find;
                    object Range77 = "#FOOTERAUDIT";
                    object missing126 = Type.Missing;
                    object missing127 = Type.Missing;
                    object missing128 = Type.Missing;
                    object missing129 = Type.Missing;
                    object missing130 = Type.Missing;
                    object missing131 = Type.Missing;
                    object missing132 = Type.Missing;
                    object missing133 = Type.Missing;
                    object missing134 = Type.Missing;
                    object missing135 = Type.Missing;
                    object Find11 = (object)WdReplace.wdReplaceAll;
                    object missing136 = Type.Missing;
                    object missing137 = Type.Missing;
                    object missing138 = Type.Missing;
                    find11.Execute(ref Range77, ref missing126, ref missing127, ref missing128, ref missing129, ref missing130, ref missing131, ref missing132, ref missing133, ref missing134, ref Find11, ref missing135, ref missing137, ref missing136, ref missing138);
                    footerRange.Find.Replacement.Font.Bold = 0;
                    // The last value has no placeholder after it, which ends the chain for the
                    // audit footer.
                    footerRange.Find.Replacement.Text = auditById.EndDate.ToShortDateString();
                    var find12 = footerRange.Find;
                    object Range86 = "#FOOTERAUDIT";
                    object missing140 = Type.Missing;
                    object missing141 = Type.Missing;
                    object missing142 = Type.Missing;
                    object missing143 = Type.Missing;
                    object missing144 = Type.Missing;
                    object missing145 = Type.Missing;
                    object missing146 = Type.Missing;
                    object missing147 = Type.Missing;
                    object missing148 = Type.Missing;
                    object missing149 = Type.Missing;
                    object Find12 = (object)WdReplace.wdReplaceAll;
                    object missing150 = Type.Missing;
                    object missing151 = Type.Missing;
                    object missing152 = Type.Missing;
                    find12.Execute(ref Range86, ref missing140, ref missing141, ref missing142, ref missing143, ref missing144, ref missing145, ref missing146, ref missing147, ref missing148, ref Find12, ref missing149, ref missing151, ref missing150, ref missing152);
                }
                // For PDF output, the Word file is saved under the .docx name (docxPath) and the
                // PDF is exported to reportPath. Otherwise reportPath itself is the .docx.
                document.SaveAs2(FileName: optionReportPDFOutput ? docxPath : reportPath);
                // The wait cursor ends once the file is saved, before Word is shown.
                Cursor.Current = Cursors.Default;
                // Word becomes visible with the document. For .docx output the method ends here,
                // and the user goes on working in Word.
                word.Visible = true;
                word.Activate();
                // For PDF output, the saved document is exported to reportPath and the PDF is
                // opened. Then the document is closed and Word is quit.
                if (optionReportPDFOutput)
                {
                    // An existing PDF at reportPath is deleted first. If the delete or the export
                    // throws, message "123" is shown with the path.
                    if (File.Exists(reportPath))
                    {
                        try
                        {
                            File.Delete(reportPath);
                            object FixedFormatExtClassPtr = Type.Missing;
                            // The whole document is exported for print, with document content only
                            // and no bookmarks. Word is told not to open the PDF itself (the third
                            // argument is false).
                            document.ExportAsFixedFormat(reportPath, WdExportFormat.wdExportFormatPDF, false, WdExportOptimizeFor.wdExportOptimizeForPrint, WdExportRange.wdExportAllDocument, 1, 1, WdExportItem.wdExportDocumentContent, false, true, WdExportCreateBookmarks.wdExportCreateNoBookmarks, true, true, false, ref FixedFormatExtClassPtr);
                            try
                            {
                                // The PDF is opened with the system's handler for the file type. A
                                // failure to start it is ignored, because the file has already
                                // been written.
                                Process.Start(reportPath);
                            }
                            catch
                            {
                            }
                        }
                        catch
                        {
                            MessageBox.Show(string.Format(Utils.AppMessage("123"), reportPath), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        // When no file exists at reportPath yet, only the export is attempted. A
                        // failure shows message "124" with the path.
                        try
                        {
                            object FixedFormatExtClassPtr = Type.Missing;
                            document.ExportAsFixedFormat(reportPath, WdExportFormat.wdExportFormatPDF, false, WdExportOptimizeFor.wdExportOptimizeForPrint, WdExportRange.wdExportAllDocument, 1, 1, WdExportItem.wdExportDocumentContent, false, true, WdExportCreateBookmarks.wdExportCreateNoBookmarks, true, true, false, ref FixedFormatExtClassPtr);
                            try
                            {
                                Process.Start(reportPath);
                            }
                            catch
                            {
                            }
                        }
                        catch
                        {
                            MessageBox.Show(string.Format(Utils.AppMessage("124"), reportPath), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }
                    // The document is closed with 0 as SaveChanges, because the .docx was already
                    // saved before the export. Its COM object is then released.
                    if (document != null)
                    {
                        try
                        {
                            int saveChanges = 0;
                            object missing1 = Type.Missing;
                            object missing2 = Type.Missing;
                            document.Close((object)saveChanges, missing1, missing2);
                        }
                        catch
                        {
                        }
                        if (document != null)
                        {
                            try
                            {
                                Marshal.ReleaseComObject(document);
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Word is quit first through word.Application and then through word itself,
                    // and the COM reference is released. Each step has its own empty catch, so a
                    // failure in one does not stop the next.
                    if (word != null && word.Application != null)
                    {
                        try
                        {
                            object missing1 = Type.Missing;
                            object missing2 = Type.Missing;
                            object missing3 = Type.Missing;
                            word.Application.Quit(ref missing1, ref missing2, ref missing3);
                        }
                        catch
                        {
                        }
                        if (word != null)
                        {
                            try
                            {
                                object missing1 = Type.Missing;
                                object missing2 = Type.Missing;
                                object missing3 = Type.Missing;
                                word.Quit(ref missing1, ref missing2, ref missing3);
                            }
                            catch
                            {
                            }
                            if (word != null)
                            {
                                try
                                {
                                    Marshal.ReleaseComObject(word);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    Cursor.Current = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                // On any error, the half-built document is closed without saving and Word is shut
                // down, so no hidden Word process is left. The error is then shown to the user.
                if (document != null)
                {
                    try
                    {
                        object SaveChanges = 0;
                        object missing2 = Type.Missing;
                        object missing3 = Type.Missing;
                        document.Close(ref SaveChanges, ref missing2, ref missing3);
                    }
                    catch
                    {
                    }
                    if (document != null)
                    {
                        try
                        {
                            Marshal.ReleaseComObject(document);
                        }
                        catch
                        {
                        }
                    }
                }
                if (word != null)
                {
                    try
                    {
                        object missing1 = Type.Missing;
                        object missing2 = Type.Missing;
                        object missing3 = Type.Missing;
                        // The same shutdown sequence as after the PDF export runs here, with each
                        // step guarded on its own.
                        word.Application.Quit(ref missing1, ref missing2, ref missing3);
                    }
                    catch
                    {
                    }
                    if (word != null)
                    {
                        try
                        {
                            object missing1 = Type.Missing;
                            object missing2 = Type.Missing;
                            object missing3 = Type.Missing;
                            word.Quit(ref missing1, ref missing2, ref missing3);
                        }
                        catch
                        {
                        }
                        if (word != null)
                        {
                            try
                            {
                                Marshal.ReleaseComObject(word);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                Cursor.Current = Cursors.Default;
                // The exception's own message is shown, with the application's "SafetyAudit"
                // message as the caption.
                MessageBox.Show(ex.Message, Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
