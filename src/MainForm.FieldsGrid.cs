/*
 * Builds the audit field grid for one section and subsection of the form and shows pop-up combo
 * boxes over its cells for choosing a field, rating, progress value or deadline. FillAFieldsGrid
 * sets up one grid in the jagged aFieldsDataGrid array. It builds the columns according to the
 * product customization and the recommendations setting, loads the rows from DBHandler and makes
 * the grid tall enough to show every row. Each grid stores "sectionInd|subsectionInd" in its Tag,
 * and every display method splits that Tag to find the subsection ids in aAuditSubsections and the
 * host panel in auditPanel. Each display method fills a shared combo box from a label-to-id
 * dictionary, places it over the clicked cell and selects the cell's current id while its activity
 * flag is false. It sets that flag to true only after the box is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit {
    public partial class MainForm : Form {

        /// <summary>
        /// Rebuilds every column and row of the grid at [sectionInd][subsectionInd] on each call,
        /// so nothing from an earlier fill survives. When subsectionId is -1 or lower, the grid
        /// gets its columns but no rows. enabled only decides whether the user may add or delete
        /// rows. The grid is sized from the second panel of the subsection,
        /// auditPanel[sectionInd][subsectionInd][1].
        /// </summary>
        private void FillAFieldsGrid(int auditId, int sectionId, int subsectionId, int sectionInd, int subsectionInd, bool enabled) {
            aFieldsDataGrid[sectionInd][subsectionInd].Location = new Point(0, 0);
            // Two pixels narrower and five pixels shorter than the host panel. The height is set
            // again at the end of the method from the row heights.
            aFieldsDataGrid[sectionInd][subsectionInd].Size = new Size(auditPanel[sectionInd][subsectionInd][1].Size.Width - 2, auditPanel[sectionInd][subsectionInd][1].Size.Height - 5);
            aFieldsDataGrid[sectionInd][subsectionInd].Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            aFieldsDataGrid[sectionInd][subsectionInd].ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            aFieldsDataGrid[sectionInd][subsectionInd].AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            aFieldsDataGrid[sectionInd][subsectionInd].RowHeadersWidth = 25;
            aFieldsDataGrid[sectionInd][subsectionInd].TabIndex = 0;
            aFieldsDataGrid[sectionInd][subsectionInd].StandardTab = false;
            aFieldsDataGrid[sectionInd][subsectionInd].BackgroundColor = Globals.ABackColor;
            aFieldsDataGrid[sectionInd][subsectionInd].BorderStyle = BorderStyle.None;
            // The display methods split this Tag on '|' to get back the section and subsection
            // indexes. The Tag must keep exactly this "section|subsection" form, for example
            // "2|0".
            aFieldsDataGrid[sectionInd][subsectionInd].Tag = sectionInd + "|" + subsectionInd;
            aFieldsDataGrid[sectionInd][subsectionInd].AllowUserToAddRows = enabled;
            aFieldsDataGrid[sectionInd][subsectionInd].AllowUserToDeleteRows = enabled;
            // Rows are cleared before columns, so the grid is empty before the new column set is
            // added.
            aFieldsDataGrid[sectionInd][subsectionInd].Rows.Clear();
            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Clear();
            aFieldsDataGrid[sectionInd][subsectionInd].Refresh();
            aFieldsDataGrid[sectionInd][subsectionInd].EnableHeadersVisualStyles = false;
            aFieldsDataGrid[sectionInd][subsectionInd].ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            // The header font is made bold from the grid font and is then rebuilt at
            // Globals.CurrentFontSize, keeping the bold style.
            aFieldsDataGrid[sectionInd][subsectionInd].ColumnHeadersDefaultCellStyle.Font = new Font(aFieldsDataGrid[sectionInd][subsectionInd].Font, FontStyle.Bold);
            aFieldsDataGrid[sectionInd][subsectionInd].ColumnHeadersDefaultCellStyle.Font = new Font(aFieldsDataGrid[sectionInd][subsectionInd].ColumnHeadersDefaultCellStyle.Font.FontFamily,
                                                                                                              Globals.CurrentFontSize, aFieldsDataGrid[sectionInd][subsectionInd].ColumnHeadersDefaultCellStyle.Font.Style);
            // The body font is taken from the resized header font with a regular style, so header
            // and body text share the same family and size.
            aFieldsDataGrid[sectionInd][subsectionInd].Font = new Font(aFieldsDataGrid[sectionInd][subsectionInd].ColumnHeadersDefaultCellStyle.Font, FontStyle.Regular);
            aFieldsDataGrid[sectionInd][subsectionInd].CellClick += new DataGridViewCellEventHandler(aFieldsDataGrid_CellClick);
            aFieldsDataGrid[sectionInd][subsectionInd].CellContentClick += new DataGridViewCellEventHandler(aFieldsDataGrid_CellContentClick);
            aFieldsDataGrid[sectionInd][subsectionInd].CellValueChanged += new DataGridViewCellEventHandler(aFieldsDataGrid_CellValueChanged);
            // MonoGrid receives the same value-changed handler as the CellValueChanged event, plus
            // its own user-event wiring.
            MonoGrid.Attach(aFieldsDataGrid[sectionInd][subsectionInd], aFieldsDataGrid_CellValueChanged);
            MonoGrid.AttachUserEvents(aFieldsDataGrid[sectionInd][subsectionInd]);
            aFieldsDataGrid[sectionInd][subsectionInd].CellMouseDown += new DataGridViewCellMouseEventHandler(aFieldsDataGrid_CellMouseDown);
            // A click on a row header goes to the same handler as a mouse-down on a cell, so both
            // gestures are handled the same way.
            aFieldsDataGrid[sectionInd][subsectionInd].RowHeaderMouseClick += new DataGridViewCellMouseEventHandler(aFieldsDataGrid_CellMouseDown);
            aFieldsDataGrid[sectionInd][subsectionInd].CellContentClick += new DataGridViewCellEventHandler(aFieldsDataGrid_CellContentClick);
            aFieldsDataGrid[sectionInd][subsectionInd].RowLeave += new DataGridViewCellEventHandler(aFieldsDataGrid_RowLeave);
            aFieldsDataGrid[sectionInd][subsectionInd].RowEnter += new DataGridViewCellEventHandler(aFieldsDataGrid_RowEnter);
            aFieldsDataGrid[sectionInd][subsectionInd].CellBeginEdit += new DataGridViewCellCancelEventHandler(aFieldsDataGrid_CellBeginEdit);
            aFieldsDataGrid[sectionInd][subsectionInd].UserDeletingRow += new DataGridViewRowCancelEventHandler(aFieldsDataGrid_UserDeletingRow);
            aFieldsDataGrid[sectionInd][subsectionInd].CellDoubleClick += new DataGridViewCellEventHandler(aFieldsDataGrid_CellDoubleClick);
            // Row additions and removals are routed to the handlers named for aAuditDataGrid, not
            // to handlers of their own.
            aFieldsDataGrid[sectionInd][subsectionInd].RowsAdded += new DataGridViewRowsAddedEventHandler(aAuditDataGrid_RowsAdded);
            aFieldsDataGrid[sectionInd][subsectionInd].RowsRemoved += new DataGridViewRowsRemovedEventHandler(aAuditDataGrid_RowsRemoved);
            aFieldsDataGrid[sectionInd][subsectionInd].Resize += new EventHandler(aFieldsDataGrid_Resize);
            aFieldsDataGrid[sectionInd][subsectionInd].ColumnWidthChanged += new DataGridViewColumnEventHandler(aFieldsDataGrid_ColumnWidthChanged);
            aFieldsDataGrid[sectionInd][subsectionInd].Scroll += new ScrollEventHandler(aFieldsDataGrid_Scroll);
            aFieldsDataGrid[sectionInd][subsectionInd].RowHeightChanged += new DataGridViewRowEventHandler(aFieldsDataGrid_RowHeightChanged);
            // gridStyle is the grid's own DefaultCellStyle object, not a copy. Setting wrap and
            // top-left alignment here changes the grid default, and the same object is then given
            // to the FieldName column.
            DataGridViewCellStyle gridStyle = aFieldsDataGrid[sectionInd][subsectionInd].DefaultCellStyle;
            gridStyle.WrapMode = DataGridViewTriState.True;
            gridStyle.Alignment = DataGridViewContentAlignment.TopLeft;
            // FieldName is read-only and frozen, so the field text stays on the left while the
            // other columns scroll horizontally. Choosing a different field goes through
            // displayAFieldsCombo.
            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("FieldName", Utils.AppLabel("Field", "91"));
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["FieldName"].ReadOnly = true;
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["FieldName"].DefaultCellStyle = gridStyle;
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["FieldName"].Frozen = true;
            // Column headers are hidden, although their style and labels are still set.
            aFieldsDataGrid[sectionInd][subsectionInd].ColumnHeadersVisible = false;
            // Column order depends on the customization. With Custom1 it is FieldName,
            // C1Compliance, Findings, C1Progress, Rating, C1Responsible, C1Deadline,
            // C1CompletionDate, then the shared tail. Otherwise it is FieldName, Findings, Rating,
            // then the tail. The tail is Recommendation (only when enabled), Comments, References,
            // Attachments and the hidden key columns.
            if (Globals.productCustomization == ProductCustomizationType.Custom1) {
                DataGridViewCheckBoxColumn audit_c1compliance_col = new DataGridViewCheckBoxColumn();
                audit_c1compliance_col.Name = "C1Compliance";
                audit_c1compliance_col.HeaderText = Utils.AppLabel("Compliance", "C1-17");
                // The check box values are strings so that they match the text the row loop writes
                // with C1Compliance.ToString().
                audit_c1compliance_col.FalseValue = "False";
                audit_c1compliance_col.TrueValue = "True";
                audit_c1compliance_col.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add(audit_c1compliance_col);
                aFieldsDataGrid[sectionInd][subsectionInd].Columns["C1Compliance"].Width = auditC1ComplianceWidth;
            }
            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("Findings", Utils.AppLabel("Findings", "92"));
            if (Globals.productCustomization == ProductCustomizationType.Custom1) {
                // C1Progress is read-only in the grid; displayAC1ProgressCombo places a combo box
                // over this cell instead.
                aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("C1Progress", Utils.AppLabel("Progress", "C1-13"));
                aFieldsDataGrid[sectionInd][subsectionInd].Columns["C1Progress"].ReadOnly = true;
                aFieldsDataGrid[sectionInd][subsectionInd].Columns["C1Progress"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
                aFieldsDataGrid[sectionInd][subsectionInd].Columns["C1Progress"].Width = auditC1ProgressWidth;
            }
            // Rating is read-only; the cell shows the rating name, and displayARatingsCombo works
            // from the rating id stored in the cell Tag.
            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("Rating", Utils.AppLabel("Rating", "93"));
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["Rating"].ReadOnly = true;
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["Rating"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
            if (Globals.productCustomization == ProductCustomizationType.Custom1) {
                aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("C1Responsible", Utils.AppLabel("Rating", "C1-14"));
                aFieldsDataGrid[sectionInd][subsectionInd].Columns["C1Responsible"].Width = auditC1ResponsibleWidth;
                // C1Deadline is read-only and is edited through displayAC1DeadlinesCombo, which
                // reads the deadline id from the cell Tag.
                aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("C1Deadline", Utils.AppLabel("Finding Type", "C1-18"));
                aFieldsDataGrid[sectionInd][subsectionInd].Columns["C1Deadline"].ReadOnly = true;
                aFieldsDataGrid[sectionInd][subsectionInd].Columns["C1Deadline"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
                aFieldsDataGrid[sectionInd][subsectionInd].Columns["C1Deadline"].Width = auditC1DeadlineWidth;
                aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("C1CompletionDate", Utils.AppLabel("Completion Date", "C1-19"));
                aFieldsDataGrid[sectionInd][subsectionInd].Columns["C1CompletionDate"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
                aFieldsDataGrid[sectionInd][subsectionInd].Columns["C1CompletionDate"].Width = auditC1CompletionDateWidth;
            }
            // The Recommendation column exists only when the setting is on. Every later access by
            // that name is guarded by the same setting, because Columns["Recommendation"] would be
            // null otherwise.
            if (Globals.Settings.Recommendations) {
                aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("Recommendation", Utils.AppLabel("Recommendation", "94"));
            }
            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("Comments", Utils.AppLabel("Comments", "95"));
            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("References", Utils.AppLabel("References", "96"));
            // Attachments holds a count computed per row from DBHandler, so the user cannot type
            // into it.
            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("Attachments", Utils.AppLabel("Attachments", "96a"));
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["Attachments"].ReadOnly = true;
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["Attachments"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;

            // The hidden columns carry the record keys and state for each row. They are read back
            // by name, for example FieldId in displayAFieldsCombo.
            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("Id", "Id");
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["Id"].Visible = false;

            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("AuditId", "AuditId");
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["AuditId"].Visible = false;

            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("SectionId", "SectionId");
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["SectionId"].Visible = false;

            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("SubsectionId", "SubsectionId");
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["SubsectionId"].Visible = false;

            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("FieldId", "FieldId");
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["FieldId"].Visible = false;

            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("LastModified", "LastModified");
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["LastModified"].Visible = false;

            aFieldsDataGrid[sectionInd][subsectionInd].Columns.Add("RowChanged", "RowChanged");
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["RowChanged"].Visible = false;

            // Widths come from form-level fields. They are applied after all columns exist,
            // because the Recommendation width is set only when that column was added.
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["FieldName"].Width = auditFieldDescriptionWidth;
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["Findings"].Width = auditFindingsWidth;
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["Rating"].Width = auditRatingWidth;
            if (Globals.Settings.Recommendations) {
                aFieldsDataGrid[sectionInd][subsectionInd].Columns["Recommendation"].Width = auditRecommendationWidth;
            }
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["Comments"].Width = auditCommentsWidth;
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["References"].Width = auditReferencesWidth;
            aFieldsDataGrid[sectionInd][subsectionInd].Columns["Attachments"].Width = auditAttachmentsNumWidth;

            if (subsectionId > -1) {
                // The fields of this audit subsection are loaded with an empty extra filter and
                // sorted by FieldId, so the row order follows field ids and not the order the rows
                // come back from the database.
                List<AuditFieldType> auditFieldList = DBHandler.readAuditFields(auditId, sectionId, subsectionId, Globals.CurrentLanguage, "").OrderBy(o => o.FieldId).ToList();
                aFieldsDataGrid[sectionInd][subsectionInd].Rows.Clear();
                // Because the rows were just cleared, i counts up with each Rows.Add and always
                // points at the row just added.
                int i = -1;
                foreach (AuditFieldType aField in auditFieldList) {
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows.Add();
                    i++;
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["Id"].Value = aField.Id;
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["AuditId"].Value = aField.AuditId;
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["SectionId"].Value = aField.SectionId;
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["SubsectionId"].Value = aField.SubsectionId;
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["FieldId"].Value = aField.FieldId;

                    // FieldId is kept both as the cell value and as the cell Tag.
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["FieldId"].Tag = aField.FieldId;
                    // The legislation name goes on a second line in brackets. For example, a field
                    // "Exits" under "Fire Code" shows "Exits" and then "[Fire Code]". An empty
                    // legislation name shows as "[]".
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["FieldName"].Value = aField.FieldName + "\r\n[" + aField.C1LegislationName + "]";
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["Findings"].Value = aField.Findings;
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["Rating"].Value = aField.RatingName;

                    // The Rating cell shows RatingName, while its Tag keeps RatingId for
                    // displayARatingsCombo to preselect.
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["Rating"].Tag = aField.RatingId;
                    if (Globals.productCustomization == ProductCustomizationType.Custom1) {
                        aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["C1Compliance"].Value = aField.C1Compliance.ToString();
                        aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["C1Progress"].Value = aField.C1ProgressName;
                        // The progress Tag holds the id. displayAC1ProgressCombo also accepts a
                        // Tag of the form "id|..." and reads only the part before the first '|'.
                        aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["C1Progress"].Tag = aField.C1ProgressId;
                        // A null responsible value becomes an empty string so that the cell holds
                        // text.
                        aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["C1Responsible"].Value = aField.C1Responsible != null ? aField.C1Responsible.ToString() : "";
                        aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["C1Deadline"].Value = aField.C1DeadlineName;
                        aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["C1Deadline"].Tag = aField.C1DeadlineId;
                        // Globals.MinDate marks "no completion date", and in that case the cell is
                        // left empty instead of showing that date.
                        if (aField.C1CompletionDate != Globals.MinDate) {
                            aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["C1CompletionDate"].Value = aField.C1CompletionDate.ToShortDateString();
                        }
                    }
                    if (Globals.Settings.Recommendations) {
                        aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["Recommendation"].Value = aField.Recommendation;
                    }
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["Comments"].Value = aField.Comments;
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["References"].Value = aField.References;
                    // The attachment count is a separate DBHandler query for each field row, keyed
                    // by the audit, section, subsection and field ids and by the row Id.
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["Attachments"].Value = DBHandler.countAuditFieldAttachments(aField.AuditId, aField.SectionId, aField.SubsectionId,
                                                                                  aField.FieldId, aField.Id, Globals.CurrentLanguage);
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["LastModified"].Value = aField.LastModified;
                    // Freshly loaded rows start as unchanged, stored as the string "False" and not
                    // as a bool.
                    aFieldsDataGrid[sectionInd][subsectionInd].Rows[i].Cells["RowChanged"].Value = "False";
                }
            }
            int propTotalW = 25;
            for (int cInd = 0; cInd < aFieldsDataGrid[sectionInd][subsectionInd].ColumnCount; cInd++) {
                if (aFieldsDataGrid[sectionInd][subsectionInd].Columns[cInd].Visible) {
                    propTotalW += aFieldsDataGrid[sectionInd][subsectionInd].Columns[cInd].Width;
                }
            }
            // The width follows the host panel again, two pixels narrower.
            aFieldsDataGrid[sectionInd][subsectionInd].Width = auditPanel[sectionInd][subsectionInd][1].Width - 2;
            // Row heights are recalculated from row 0 to the end, so wrapped text in the new rows
            // is measured before the heights are added up.
            aFieldsDataGrid[sectionInd][subsectionInd].UpdateRowHeightInfo(0, true);
            int aHeaderH = 0;
            // RowCount includes the empty new-row line when user row adding is allowed. For
            // example, three rows of 22 px plus a 22 px new row and a 20 px header height give 88
            // + 20 + 2 = 110.
            for (int rInd = 0; rInd < aFieldsDataGrid[sectionInd][subsectionInd].RowCount; rInd++) {
                aHeaderH += aFieldsDataGrid[sectionInd][subsectionInd].Rows[rInd].Height;
            }
            // The grid is made tall enough for all its rows, so the host panel and not the grid
            // does any vertical scrolling.
            aFieldsDataGrid[sectionInd][subsectionInd].Height = aHeaderH + aFieldsDataGrid[sectionInd][subsectionInd].ColumnHeadersHeight + 2;
        }
        /// <summary>
        /// Opens the field chooser over a FieldName cell. It acts only for a real subsection (id 0
        /// or higher), a data row and the FieldName column. It lists the enabled fields of the
        /// subsection whose legislation is also enabled. Unless Globals.FieldsMultiple is set, it
        /// also drops the fields already used in this audit subsection.
        /// </summary>
        private void displayAFieldsCombo(DataGridView dg, int rowIndex, int columnIndex) {
            string[] dgLocSplitted = dg.Tag.ToString().Split('|');
            int sectionInd = Convert.ToInt32(dgLocSplitted[0]);
            int subsectionInd = Convert.ToInt32(dgLocSplitted[1]);
            int subsectionId = aAuditSubsections[sectionInd][subsectionInd].SubsectionId;
            int sectionId = aAuditSubsections[sectionInd][subsectionInd].SectionId;
            if (subsectionId >= 0 && rowIndex >= 0 && dg.Columns[columnIndex].Name == "FieldName") {
                // Records which row the chooser is editing; the field box's Tag carries only the
                // section and subsection indexes, not the row.
                currentFieldRow[sectionInd][subsectionInd] = rowIndex;
                Dictionary<string, int> aFieldsList = new Dictionary<string, int>();
                // The flag stays false while the list is built and the selection is set in code,
                // and it is set to true only at the end.
                fieldsComboAct = false;
                int fieldId = Convert.ToInt32(dg.Rows[rowIndex].Cells["FieldId"].Value);
                string extWhere = "";
                // When the row already has a field other than -1, that id is left out of the
                // "already used" subquery, so the row's own field stays selectable in its own
                // chooser.
                if (fieldId != -1) {
                    extWhere = " AND FieldId <> " + fieldId.ToString();
                }
                // A null or empty FieldEnabled counts as enabled, as does 1; the same rule applies
                // to LegEnabled for the legislation.
                string extWhere1 = " (IFNULL(FieldEnabled, '') = '' OR FieldEnabled = 1) ";
                extWhere1 += " AND C1LegislationId IN (SELECT LegislationId FROM C1Legislation WHERE IFNULL(LegEnabled, '') = '' OR LegEnabled = 1) ";
                // The used-field lookup reads C1AuditFields under Custom1 and AuditFields
                // otherwise. It is limited to the current audit, section and subsection.
                if (!Globals.FieldsMultiple)
                    extWhere1 += " AND FieldId NOT IN    (SELECT FieldId       FROM " + ((Globals.productCustomization == ProductCustomizationType.Custom1) ? " C1AuditFields " : " AuditFields ") +
                                                         "     WHERE AuditId=" + currentAuditId.ToString() + "       AND SectionId=" + sectionId.ToString() +
                                                         "       AND SubsectionId=" + subsectionId.ToString() + extWhere + ")";
                string prefix = (sectionId > 99 ? sectionId.ToString() : sectionId.ToString().PadLeft(2, '0')) + "." +
                                    (subsectionId > 99 ? subsectionId.ToString() : subsectionId.ToString().PadLeft(2, '0')) + ".";
                Collection<SSFieldType> ssFieldsList = DBHandler.readSSFields(sectionId, subsectionId, Globals.CurrentLanguage, extWhere1, true);
                if (ssFieldsList.Count > 0) {
                    for (int valInd = 0; valInd < ssFieldsList.Count; valInd++) {
                        // Fields with an empty description are skipped. The label is the
                        // description, followed by " [legislation]" when a legislation name
                        // exists.
                        if (ssFieldsList[valInd].Description != "") {
                            string tmpValue = ssFieldsList[valInd].Description + (ssFieldsList[valInd].C1LegislationName != "" ? " [" + ssFieldsList[valInd].C1LegislationName + "]" : "");
                            // Dictionary keys must be unique, so repeated labels get trailing
                            // spaces. For example, a second "Exits [Fire Code]" becomes "Exits
                            // [Fire Code] ", which looks the same but maps to its own FieldId.
                            while (aFieldsList.ContainsKey(tmpValue)) {
                                tmpValue += " ";
                            }
                            aFieldsList.Add(tmpValue, ssFieldsList[valInd].FieldId);
                        }
                    }

                    // Mono fills the box from its DataSource only when the box is already on a
                    // panel, so it is placed (with its Tag) before the DataSource is set.
                    aFieldsComboBox.Tag = sectionInd + "|" + subsectionInd;
                    auditPanel[sectionInd][subsectionInd][1].Controls.Add(aFieldsComboBox);
                    // Binding a dictionary yields key/value pairs, so Key is shown and Value, the
                    // FieldId, becomes SelectedValue.
                    aFieldsComboBox.DataSource = new BindingSource(aFieldsList, null);
                    aFieldsComboBox.DisplayMember = "Key";
                    aFieldsComboBox.ValueMember = "Value";
                    // The cell rectangle is relative to the grid, so the grid's Left and Top are
                    // added to place the box exactly over the cell.
                    Rectangle display_rectangle = dg.GetCellDisplayRectangle(columnIndex, rowIndex, true);
                    aFieldsComboBox.Left = dg.Left + display_rectangle.Left;
                    aFieldsComboBox.Top = dg.Top + display_rectangle.Top;
                    aFieldsComboBox.Width = display_rectangle.Width;
                    aFieldsComboBox.Height = display_rectangle.Height;

                    // The saved flag is already false at this point, so setting SelectedValue here
                    // happens with the flag off.
                    bool savedFieldsComboAct = fieldsComboAct;
                    fieldsComboAct = false;
                    // A row whose FieldId cell is empty gives 0 through Convert.ToInt32.
                    aFieldsComboBox.SelectedValue = Convert.ToInt32(dg.Rows[rowIndex].Cells["FieldId"].Value);
                    fieldsComboAct = savedFieldsComboAct;
                    aFieldsComboBox.Tag = sectionInd + "|" + subsectionInd;
                    auditPanel[sectionInd][subsectionInd][1].Controls.Add(aFieldsComboBox);

                    // Unlike the other choosers, the field box is shown and focused without
                    // dropping its list open.
                    aFieldsComboBox.Visible = true;
                    aFieldsComboBox.BringToFront();
                    aFieldsComboBox.Focus();
                    fieldsComboAct = true;
                }

            }
        }
        /// <summary>
        /// Opens the rating chooser over a Rating cell of a real subsection. The list starts with
        /// an empty entry mapped to 0. Labels are rating descriptions under Custom1 and names
        /// otherwise, but the entry filter always tests Name.
        /// </summary>
        private void displayARatingsCombo(DataGridView dg, int rowIndex, int columnIndex) {
            string[] dgLocSplitted = dg.Tag.ToString().Split('|');
            int sectionInd = Convert.ToInt32(dgLocSplitted[0]);
            int subsectionInd = Convert.ToInt32(dgLocSplitted[1]);
            int subsectionId = aAuditSubsections[sectionInd][subsectionInd].SubsectionId;
            int sectionId = aAuditSubsections[sectionInd][subsectionInd].SectionId;
            if (subsectionId >= 0 && rowIndex >= 0 && dg.Columns[columnIndex].Name == "Rating") {
                currentFieldRow[sectionInd][subsectionInd] = rowIndex;
                Dictionary<string, int> aRatingsList = new Dictionary<string, int>();
                ratingsComboAct = false;
                // ratingDeadlines is form-wide and is rebuilt on each open. It maps each rating id
                // to its deadline id, including ratings left out of the list because their name is
                // empty.
                ratingDeadlines.Clear();
                // The empty entry with value 0 comes first, so 0 is the "no rating" choice.
                aRatingsList.Add("", 0);
                Collection<RatingType> ratingsList = DBHandler.readRatings(Globals.CurrentLanguage, "");
                if (ratingsList.Count > 0) {
                    for (int valInd = 0; valInd < ratingsList.Count; valInd++) {
                        if (ratingsList[valInd].Name != "") {
                            if (Globals.productCustomization == ProductCustomizationType.Custom1) {
                                aRatingsList.Add(ratingsList[valInd].Description, ratingsList[valInd].RatingId);
                            } else {
                                aRatingsList.Add(ratingsList[valInd].Name, ratingsList[valInd].RatingId);
                            }
                        }
                        ratingDeadlines.Add(ratingsList[valInd].RatingId, ratingsList[valInd].DeadlineId);
                    }

                    // Mono fills the box from its DataSource only when the box is already on a
                    // panel, so it is placed (with its Tag) before the DataSource is set.
                    aRatingsComboBox.Tag = sectionInd + "|" + subsectionInd;
                    auditPanel[sectionInd][subsectionInd][1].Controls.Add(aRatingsComboBox);
                    aRatingsComboBox.DataSource = new BindingSource(aRatingsList, null);
                    aRatingsComboBox.DisplayMember = "Key";
                    aRatingsComboBox.ValueMember = "Value";
                    Rectangle display_rectangle = dg.GetCellDisplayRectangle(columnIndex, rowIndex, true);
                    aRatingsComboBox.Left = dg.Left + display_rectangle.Left;
                    aRatingsComboBox.Top = dg.Top + display_rectangle.Top;
                    aRatingsComboBox.Width = display_rectangle.Width;
                    aRatingsComboBox.Height = display_rectangle.Height;

                    bool savedRatingsComboAct = ratingsComboAct;
                    ratingsComboAct = false;
                    // The current rating id comes from the cell Tag; a null Tag converts to 0 and
                    // selects the empty entry.
                    aRatingsComboBox.SelectedValue = Convert.ToInt32(dg.Rows[rowIndex].Cells["Rating"].Tag);
                    ratingsComboAct = savedRatingsComboAct;
                    // The Tag now also carries the row, for example "2|0|5" for row 5 of section
                    // 2, subsection 0.
                    aRatingsComboBox.Tag = sectionInd + "|" + subsectionInd + "|" + rowIndex;
                    auditPanel[sectionInd][subsectionInd][1].Controls.Add(aRatingsComboBox);

                    aRatingsComboBox.Visible = true;
                    aRatingsComboBox.BringToFront();
                    // The list is dropped open right away, so one click on the cell shows the
                    // choices.
                    aRatingsComboBox.DroppedDown = true;
                    aRatingsComboBox.Focus();
                    ratingsComboAct = true;
                }

            }
        }


        /// <summary>
        /// Works as a toggle. If the progress box is already visible, the call only hides it and
        /// returns, so a second click on a progress cell closes the chooser. Otherwise it lists the
        /// progress types, with an empty entry mapped to 0 first.
        /// </summary>
        private void displayAC1ProgressCombo(DataGridView dg, int rowIndex, int columnIndex) {
            if (aC1ProgressComboBox.Visible) {
                aC1ProgressComboBox.Visible = false;
                return;
            }
            string[] dgLocSplitted = dg.Tag.ToString().Split('|');
            int sectionInd = Convert.ToInt32(dgLocSplitted[0]);
            int subsectionInd = Convert.ToInt32(dgLocSplitted[1]);
            int subsectionId = aAuditSubsections[sectionInd][subsectionInd].SubsectionId;
            int sectionId = aAuditSubsections[sectionInd][subsectionInd].SectionId;
            if (subsectionId >= 0 && rowIndex >= 0 && dg.Columns[columnIndex].Name == "C1Progress") {
                currentFieldRow[sectionInd][subsectionInd] = rowIndex;
                Dictionary<string, int> aProgressList = new Dictionary<string, int>();
                ProgressComboAct = false;
                aProgressList.Add("", 0);
                Collection<C1ProgressType> ProgressList = DBHandler.readC1Progress(Globals.CurrentLanguage, "");
                if (ProgressList.Count > 0) {
                    for (int valInd = 0; valInd < ProgressList.Count; valInd++) {
                        if (ProgressList[valInd].Name != "") {
                            // Entries with an empty name are skipped; each value is the progress
                            // TypeId.
                            aProgressList.Add(ProgressList[valInd].Name, ProgressList[valInd].TypeId);
                        }
                    }

                    // Mono fills the box from its DataSource only when the box is already on a
                    // panel, so it is placed (with its Tag) before the DataSource is set.
                    aC1ProgressComboBox.Tag = sectionInd + "|" + subsectionInd;
                    auditPanel[sectionInd][subsectionInd][1].Controls.Add(aC1ProgressComboBox);
                    aC1ProgressComboBox.DataSource = new BindingSource(aProgressList, null);
                    aC1ProgressComboBox.DisplayMember = "Key";
                    aC1ProgressComboBox.ValueMember = "Value";
                    Rectangle display_rectangle = dg.GetCellDisplayRectangle(columnIndex, rowIndex, true);
                    aC1ProgressComboBox.Left = dg.Left + display_rectangle.Left;
                    aC1ProgressComboBox.Top = dg.Top + display_rectangle.Top;
                    aC1ProgressComboBox.Width = display_rectangle.Width;
                    aC1ProgressComboBox.Height = display_rectangle.Height;

                    bool savedProgressComboAct = ProgressComboAct;
                    ProgressComboAct = false;
                    // A null Tag counts as "0". A Tag such as "3|7" is cut at the first '|', so
                    // the preselected id is 3; a plain "3" is used as it is.
                    string progressVal = dg.Rows[rowIndex].Cells["C1Progress"].Tag != null ? dg.Rows[rowIndex].Cells["C1Progress"].Tag.ToString() : "0";
                    aC1ProgressComboBox.SelectedValue = Convert.ToInt32(progressVal.Contains("|") ? progressVal.Substring(0, progressVal.IndexOf("|")) : progressVal);
                    ProgressComboAct = savedProgressComboAct;
                    // As with the rating box, the Tag holds "section|subsection|row".
                    aC1ProgressComboBox.Tag = sectionInd + "|" + subsectionInd + "|" + rowIndex;
                    auditPanel[sectionInd][subsectionInd][1].Controls.Add(aC1ProgressComboBox);

                    aC1ProgressComboBox.Visible = true;
                    aC1ProgressComboBox.BringToFront();
                    aC1ProgressComboBox.DroppedDown = true;
                    aC1ProgressComboBox.Focus();
                    ProgressComboAct = true;
                }

            }
        }
        /// <summary>
        /// Opens the deadline chooser over a C1Deadline cell of a real subsection. The list holds
        /// an empty entry mapped to 0, then every deadline with a non-empty name mapped to its
        /// DeadlineId. Unlike the progress chooser, a second click does not hide an open box.
        /// </summary>
        private void displayAC1DeadlinesCombo(DataGridView dg, int rowIndex, int columnIndex) {
            string[] dgLocSplitted = dg.Tag.ToString().Split('|');
            int sectionInd = Convert.ToInt32(dgLocSplitted[0]);
            int subsectionInd = Convert.ToInt32(dgLocSplitted[1]);
            int subsectionId = aAuditSubsections[sectionInd][subsectionInd].SubsectionId;
            int sectionId = aAuditSubsections[sectionInd][subsectionInd].SectionId;
            if (subsectionId >= 0 && rowIndex >= 0 && dg.Columns[columnIndex].Name == "C1Deadline") {
                currentFieldRow[sectionInd][subsectionInd] = rowIndex;
                Dictionary<string, int> aDeadlinesList = new Dictionary<string, int>();
                deadlinesComboAct = false;
                aDeadlinesList.Add("", 0);
                Collection<DeadlineType> deadlinesList = DBHandler.readDeadlines(Globals.CurrentLanguage, "");
                if (deadlinesList.Count > 0) {
                    for (int valInd = 0; valInd < deadlinesList.Count; valInd++) {
                        if (deadlinesList[valInd].Name != "") {
                            aDeadlinesList.Add(deadlinesList[valInd].Name, deadlinesList[valInd].DeadlineId);
                        }
                    }

                    // Mono fills the box from its DataSource only when the box is already on a
                    // panel, so it is placed (with its Tag) before the DataSource is set.
                    aC1DeadlinesComboBox.Tag = sectionInd + "|" + subsectionInd;
                    auditPanel[sectionInd][subsectionInd][1].Controls.Add(aC1DeadlinesComboBox);
                    aC1DeadlinesComboBox.DataSource = new BindingSource(aDeadlinesList, null);
                    aC1DeadlinesComboBox.DisplayMember = "Key";
                    aC1DeadlinesComboBox.ValueMember = "Value";
                    Rectangle display_rectangle = dg.GetCellDisplayRectangle(columnIndex, rowIndex, true);
                    aC1DeadlinesComboBox.Left = dg.Left + display_rectangle.Left;
                    aC1DeadlinesComboBox.Top = dg.Top + display_rectangle.Top;
                    aC1DeadlinesComboBox.Width = display_rectangle.Width;
                    aC1DeadlinesComboBox.Height = display_rectangle.Height;

                    bool savedDeadlinesComboAct = deadlinesComboAct;
                    deadlinesComboAct = false;
                    // The deadline id comes from the cell Tag that the row loop filled from
                    // C1DeadlineId; a null Tag converts to 0, the empty entry.
                    aC1DeadlinesComboBox.SelectedValue = Convert.ToInt32(dg.Rows[rowIndex].Cells["C1Deadline"].Tag);
                    deadlinesComboAct = savedDeadlinesComboAct;
                    aC1DeadlinesComboBox.Tag = sectionInd + "|" + subsectionInd + "|" + rowIndex;
                    auditPanel[sectionInd][subsectionInd][1].Controls.Add(aC1DeadlinesComboBox);

                    aC1DeadlinesComboBox.Visible = true;
                    aC1DeadlinesComboBox.BringToFront();
                    aC1DeadlinesComboBox.DroppedDown = true;
                    aC1DeadlinesComboBox.Focus();
                    // The flag is set to true only after the box is positioned, preselected, shown
                    // and focused.
                    deadlinesComboAct = true;
                }

            }
        }
    }
}
