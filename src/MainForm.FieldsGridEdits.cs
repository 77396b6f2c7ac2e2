/*
 * Handles edits made in the field grids of the main form and saves them to the database. There is
 * one grid per section and subsection, kept in aFieldsDataGrid. aFieldsDataGrid_CellClick routes
 * each click by column: it opens a combo or the completion-date picker over the cell, flips the
 * compliance checkbox, or starts normal editing. The combo SelectedIndexChanged handlers then
 * write the chosen id into a cell Tag or Value and the display text into the cell, and set the
 * row's RowChanged cell to "True". updateAuditField later reads those cells, falling back to a
 * combo still bound to the same row, and inserts, updates or deletes the record through DBHandler.
 * The parts are tied together by "section|subsection[|row]" Tag strings on grids, combos and the
 * picker, by currentFieldRow, which picks the row a combo writes to, by the *ComboAct flags that
 * mute combo events, and by registerAuditChanges and auditChangesExist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Linq;
using static SafetyAudit.SafetyAuditTypes;
using Microsoft.Win32;

namespace SafetyAudit
{
#pragma warning disable IDE1006 // Naming Styles
    public partial class MainForm : Form
#pragma warning restore IDE1006 // Naming Styles
    {

        #region Event handlers

        /// <summary>
        /// Runs when the content of a cell is clicked. Its only effect is to close the
        /// completion-date picker, without writing its date, when content in a column other than
        /// C1CompletionDate is clicked.
        /// </summary>
        private void aFieldsDataGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Each grid's Tag holds "sectionRow|subsectionRow", which indexes aFieldsDataGrid and
            // aAuditSubsections.
            string[] tag = ((DataGridView)sender).Tag.ToString().Split('|');
            // Convert.ToInt32 throws on a part that is not numeric, and indexing throws if the Tag
            // has fewer than two parts. Every grid wired to these handlers therefore needs a Tag
            // in the "section|subsection" form.
            int vCurrentSectionRow = Convert.ToInt32(tag[0]);
            int vCurrentSubsectionRow = Convert.ToInt32(tag[1]);

            // Clicking any column other than C1CompletionDate hides an open date picker and does
            // not keep its value.
            if (aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Columns[e.ColumnIndex].Name != "C1CompletionDate"
                && C1CompletionDateTimePicker.Visible)
            {
                C1CompletionDateTimePicker.Visible = false;
                // The tag "||" keeps three empty parts, so Split('|')[2] still works while no row
                // is being edited.
                C1CompletionDateTimePicker.Tag = "||";
                // Focus goes back to the grid so that keyboard input continues there and not in
                // the hidden picker.
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Focus();
            }
        }

        /// <summary>
        /// Routes a click by the Name of the clicked column. FieldName, Rating, C1Progress and
        /// C1Deadline pass the row and column to their display method. C1CompletionDate opens or
        /// commits the date picker. C1Compliance flips the checkbox, and any other data cell enters
        /// edit mode. Header clicks carry a row or column index of -1, so they skip this routing
        /// but still reach the picker-closing step at the end.
        /// </summary>
        private void aFieldsDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView vFieldsDataGrid = (DataGridView)sender;
            string[] tag = vFieldsDataGrid.Tag.ToString().Split('|');
            int vCurrentSectionRow = Convert.ToInt32(tag[0]);
            int vCurrentSubsectionRow = Convert.ToInt32(tag[1]);
            // Stays 0 when the placeholder branch below runs, so the check on vCurrentSubsectionId
            // that follows still passes for a new subsection.
            int vCurrentSubsectionId = 0;
            // A grid with no matching subsection entry gets a placeholder whose subsection id is
            // 0. This keeps the indexes below valid.
            if (aAuditSubsections[vCurrentSectionRow].Count > vCurrentSubsectionRow)
            {
                vCurrentSubsectionId = aAuditSubsections[vCurrentSectionRow][vCurrentSubsectionRow].SubsectionId;
            }
            else
            {
                // The placeholder's AuditId is read from the current row's AuditId cell.
                // Convert.ToInt32 turns a null cell value into 0.
                aAuditSubsections[vCurrentSectionRow].Add(new AuditSubsectionType(0, Convert.ToInt32(vFieldsDataGrid.CurrentRow.Cells["AuditId"].Value), 0, 0, "", 0));
            }
            // vCurrentSubsectionId is either a stored SubsectionId or 0, so the handling below
            // runs unless the stored id is negative.
            if (vCurrentSubsectionId >= 0)
            {
                // Header cells give -1 here and have no cell to open a combo or picker over.
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    // Columns are looked up by Name. Renaming a grid column in the designer
                    // silently moves clicks on it to the plain BeginEdit branch.
                    if (aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Columns[e.ColumnIndex].Name == "FieldName")
                    {
                        displayAFieldsCombo(vFieldsDataGrid, e.RowIndex, e.ColumnIndex);
                    }
                    else if (aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Columns[e.ColumnIndex].Name == "Rating")
                    {
                        displayARatingsCombo(vFieldsDataGrid, e.RowIndex, e.ColumnIndex);
                    }
                    else if (aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Columns[e.ColumnIndex].Name == "C1Progress")
                    {
                        displayAC1ProgressCombo(vFieldsDataGrid, e.RowIndex, e.ColumnIndex);
                    }
                    else if (aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Columns[e.ColumnIndex].Name == "C1Deadline")
                    {
                        displayAC1DeadlinesCombo(vFieldsDataGrid, e.RowIndex, e.ColumnIndex);
                    }
                    else if (aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Columns[e.ColumnIndex].Name == "C1CompletionDate")
                    {
                        // Set when this click committed and closed the picker. Without it the step
                        // below would reopen the picker on the same cell straight away.
                        bool vPickerClosed = false;
                        // The picker's Tag is read as "section|subsection|row". Its first two
                        // parts must match this grid before the row part is compared.
                        if (C1CompletionDateTimePicker.Visible
                            && C1CompletionDateTimePicker.Tag != null
                            && C1CompletionDateTimePicker.Tag.ToString().Split('|')[0] == vCurrentSectionRow.ToString()
                            && C1CompletionDateTimePicker.Tag.ToString().Split('|')[1] == vCurrentSubsectionRow.ToString())
                        {
                            // A second click on the same completion-date cell writes the picker's
                            // date into it and closes the picker.
                            if (C1CompletionDateTimePicker.Tag.ToString().Split('|')[2] == e.RowIndex.ToString())
                            {
                                C1CompletionDateTimePicker.Visible = false;
                                C1CompletionDateTimePicker.Tag = "||";
                                // The date is stored as culture-formatted short date text.
                                // updateAuditField turns it back into a DateTime with
                                // Convert.ToDateTime.
                                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[e.RowIndex].Cells[e.ColumnIndex].Value =
                                    C1CompletionDateTimePicker.Value.ToShortDateString();
                                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Focus();
                                vPickerClosed = true;
                            }
                        }
                        // The picker opens only on rows already saved, meaning rows that have an
                        // Id.
                        if (!vPickerClosed
                            && vFieldsDataGrid.CurrentRow.Cells["Id"].Value != null
                            && vFieldsDataGrid.CurrentRow.Cells["Id"].Value.ToString() != "")
                        {
                            // Reached on a first click or on a click on another row. The picker is
                            // shown for the clicked row and column of this grid.
                            ShowC1CompletionDateTimePicker(vCurrentSectionRow, vCurrentSubsectionRow, e.RowIndex, e.ColumnIndex);
                        }
                    }
                    else if (aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Columns[e.ColumnIndex].Name == "C1Compliance")
                    {
                        // The C1Compliance cell is taken from the grid found through the Tag and
                        // cast to a checkbox cell, so TrueValue and FalseValue can be compared and
                        // written.
                        DataGridViewCheckBoxCell vCell = (DataGridViewCheckBoxCell)aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[e.RowIndex].Cells["C1Compliance"];
                        // The checkbox is toggled by hand and the edit is committed at once, so a
                        // single click changes the value. The values are compared as text, as a
                        // loaded "True" and the bool true both stand for checked.
                        if (Convert.ToString(vCell.Value) == Convert.ToString(vCell.TrueValue))
                        {
                            aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[e.RowIndex].Cells["C1Compliance"].Value = vCell.FalseValue;
                            vCell.Value = vCell.FalseValue;
                        }
                        else
                        {
                            aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[e.RowIndex].Cells["C1Compliance"].Value = vCell.TrueValue;
                            vCell.Value = vCell.TrueValue;
                        }
                        aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].EndEdit();
                    }
                    else
                    {
                        // BeginEdit(false) enters edit mode without selecting the cell's existing
                        // text.
                        aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].BeginEdit(false);
                    }
                }
                // If the picker is still open when another column or a header is clicked, its date
                // is written into the row it was opened on, which is marked changed, and the
                // picker closes.
                if (C1CompletionDateTimePicker.Visible
                    && C1CompletionDateTimePicker.Tag != null
                    && (e.ColumnIndex < 0 || vFieldsDataGrid.Columns[e.ColumnIndex].Name != "C1CompletionDate"))
                {
                    // The picker Tag names the grid and row the picker was opened on, which may be
                    // a different grid from the one just clicked. For example, the tag "0|2|5"
                    // writes into row 5 of aFieldsDataGrid[0][2]. The check for e.ColumnIndex < 0
                    // comes first so that a header click never indexes Columns with -1.
                    string[] pickerTag = C1CompletionDateTimePicker.Tag.ToString().Split('|');
                    DataGridViewRow pickerRow = aFieldsDataGrid[Convert.ToInt32(pickerTag[0])][Convert.ToInt32(pickerTag[1])].Rows[Convert.ToInt32(pickerTag[2])];
                    pickerRow.Cells["C1CompletionDate"].Value = C1CompletionDateTimePicker.Value.ToShortDateString();
                    // Setting RowChanged to "True" is what lets updateAuditField save this row
                    // later. Without it the picked date would stay on screen only.
                    pickerRow.Cells["RowChanged"].Value = "True";
                    C1CompletionDateTimePicker.Visible = false;
                    // "||" resets the Tag to three empty parts, so the Split('|')[2] checks above
                    // do not fail while the picker is closed.
                    C1CompletionDateTimePicker.Tag = "||";
                    // Focus returns to the grid that was clicked, not to the grid the date was
                    // written into.
                    aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Focus();
                }
            }
        }



        /// <summary>
        /// Saves one grid row to the database, and only while registerAuditChanges is set and the
        /// row's RowChanged cell reads "True". A newFieldId above -1 inserts or updates the row. A
        /// negative newFieldId asks the user and then deletes the row.
        /// </summary>
        private void updateAuditField(int currentSectionRow, int currentSubsectionRow, int newFieldId, string newFieldName, int rowIndex)
        {
            if (registerAuditChanges)
            {
                // The RowChanged cell must hold a value here, because its ToString is called
                // without a null check. Rows that are unchanged, or were already saved and reset
                // to "False", stop here.
                if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["RowChanged"].Value.ToString() == "True")
                {
                    // A value of -1 marks an id or choice that was not found. C1Progress1 at -1
                    // means there is no earlier progress value. When newFieldId is negative, the
                    // reading block below is skipped and these defaults are what the delete path
                    // sends.
                    int vCurrentRAId = -1, vFieldId = -1, vRating = -1, vLastModified = 0, C1Progress0 = -1, C1Progress1 = -1, C1Deadline = -1;
                    string vFindings = "", vRecommendation = "", vComments = "", vReferences = "", vC1Responsible = "";
                    bool vC1Compliance = false;
                    // Globals.MinDate stands for no completion date. It stays when the cell is
                    // empty or cannot be parsed.
                    DateTime vC1CompletionDate = Globals.MinDate;

                    if (newFieldId > -1)
                    {
                        if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Id"].Value != null)
                        {
                            // A row never saved has no Id, so vCurrentRAId stays -1 and is sent as
                            // such.
                            vCurrentRAId = Convert.ToInt32(aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Id"].Value);
                        }

                        // The field id is taken from the cell Tag first, then the cell Value, and
                        // last the open fields combo. The combo is used only if it is bound to
                        // this same section and subsection grid.
                        if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldId"].Tag != null)
                        {
                            vFieldId = Convert.ToInt32(aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldId"].Tag);
                        }
                        else if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldId"].Value != null)
                        {
                            vFieldId = Convert.ToInt32(aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldId"].Value);
                        }
                        else if (aFieldsComboBox.Tag.ToString() == currentSectionRow.ToString() + "|" + currentSubsectionRow.ToString()
                            && Convert.ToInt32(aFieldsComboBox.SelectedValue) > -1)
                        {
                            // Unlike the rating, progress and deadline combos below, the fields
                            // combo is matched on section and subsection only, with no row part,
                            // and its SelectedValue must be 0 or more.
                            vFieldId = Convert.ToInt32(aFieldsComboBox.SelectedValue);
                        }

                        if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Findings"].Value != null)
                        {
                            vFindings = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Findings"].Value.ToString();
                        }


                        // The rating id lives in the cell Tag, and the cell Value holds only the
                        // display text. The ratings combo is the fallback while it is open on this
                        // row.
                        if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Rating"].Tag != null)
                        {
                            vRating = Convert.ToInt32(aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Rating"].Tag);
                        }
                        else if (aRatingsComboBox != null && aRatingsComboBox.Tag != null
                            && aRatingsComboBox.Tag.ToString() == currentSectionRow.ToString() + "|" + currentSubsectionRow.ToString() + "|" + rowIndex.ToString()
                            && aRatingsComboBox.SelectedValue != null
                            && Convert.ToInt32(aRatingsComboBox.SelectedValue) > -1)
                        {
                            // Only a rating combo whose Tag names this exact row, for example
                            // "1|0|3" for row 3 of aFieldsDataGrid[1][0], can supply the rating.
                            vRating = Convert.ToInt32(aRatingsComboBox.SelectedValue);
                        }

                        // The C1 columns are read only under the Custom1 customization. Other
                        // customizations send the defaults set above.
                        if (Globals.productCustomization == ProductCustomizationType.Custom1)
                        {
                            DataGridViewCheckBoxCell cell = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["C1Compliance"]
                                as DataGridViewCheckBoxCell;
                            if (cell.Value != null)
                            {
                                // Convert.ToBoolean accepts a bool value as well as the strings
                                // "True" and "False" that a loaded grid may hold.
                                vC1Compliance = Convert.ToBoolean(cell.Value);
                            }

                            if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["C1Progress"].Tag != null)
                            {
                                string vProgress = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["C1Progress"].Tag.ToString();
                                // The C1Progress tag is either "new" or "new|old", as built by
                                // aC1ProgressComboBox_SelectedIndexChanged. For example "3|1"
                                // gives C1Progress0 = 3 and C1Progress1 = 1. A plain "3" leaves
                                // C1Progress1 at -1, which means no progress change to record.
                                if (!vProgress.Contains("|"))
                                {
                                    C1Progress0 = Convert.ToInt32(vProgress);
                                }
                                else
                                {
                                    C1Progress0 = Convert.ToInt32(vProgress.Substring(0, vProgress.IndexOf("|")));
                                    C1Progress1 = Convert.ToInt32(vProgress.Substring(vProgress.IndexOf("|") + 1));
                                }
                            }
                            else if (aC1ProgressComboBox != null && aC1ProgressComboBox.Tag != null
                                && aC1ProgressComboBox.Tag.ToString() == currentSectionRow.ToString() + "|" + currentSubsectionRow.ToString() + "|" + rowIndex.ToString()
                                && aC1ProgressComboBox.SelectedValue != null
                                && Convert.ToInt32(aC1ProgressComboBox.SelectedValue) > -1)
                            {
                                // The combo fallback supplies only the new value. C1Progress1
                                // stays -1, so no progress history entry is written for it.
                                C1Progress0 = Convert.ToInt32(aC1ProgressComboBox.SelectedValue);
                            }

                            if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["C1Responsible"].Value != null)
                            {
                                vC1Responsible = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["C1Responsible"]
                                    .Value.ToString();
                            }


                            if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["C1Deadline"].Tag != null)
                            {
                                // As with the rating, the deadline id lives in the cell Tag, while
                                // the cell Value holds the deadline's display text.
                                C1Deadline = Convert.ToInt32(aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["C1Deadline"].Tag);
                            }
                            else if (aC1DeadlinesComboBox != null && aC1DeadlinesComboBox.Tag != null
                                && aC1DeadlinesComboBox.Tag.ToString() == currentSectionRow.ToString() + "|" + currentSubsectionRow.ToString() + "|" + rowIndex.ToString()
                                && aC1DeadlinesComboBox.SelectedValue != null
                                && Convert.ToInt32(aC1DeadlinesComboBox.SelectedValue) > -1)
                            {
                                C1Deadline = Convert.ToInt32(aC1DeadlinesComboBox.SelectedValue);
                            }

                            if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["C1CompletionDate"].Value != null)
                            {
                                // A completion date that does not parse is cleared from the cell,
                                // and the saved value stays Globals.MinDate.
                                try
                                {
                                    // Convert.ToDateTime parses text with the current culture,
                                    // matching the ToShortDateString text that the picker and
                                    // updateC1CompletionDate write.
                                    vC1CompletionDate = Convert.ToDateTime(
                                        aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["C1CompletionDate"]
                                        .Value);
                                }
                                catch (Exception)
                                {
                                    aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["C1CompletionDate"].Value = null;
                                }
                            }
                        }

                        // When the Recommendations setting is off, the cell is not read and an
                        // empty recommendation is sent.
                        if (Globals.Settings.Recommendations)
                        {
                            if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Recommendation"].Value != null)
                            {
                                vRecommendation = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Recommendation"]
                                    .Value.ToString();
                            }
                        }

                        if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Comments"].Value != null)
                        {
                            vComments = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Comments"].Value.ToString();
                        }

                        if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["References"].Value != null)
                        {
                            vReferences = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["References"].Value.ToString();
                        }

                        if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["LastModified"].Value != null)
                        {
                            // The LastModified value read from the row goes into auditField, and
                            // after a successful save the row's LastModified cell is set from
                            // auditField.LastModified.
                            vLastModified = Convert.ToInt32(aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["LastModified"].Value);
                        }
                    }

                    AuditFieldType auditField;
                    // The two AuditFieldType constructors differ in the C1 values. The Custom1
                    // form also carries compliance, progress, responsible, deadline and completion
                    // date, while the other form has none of them.
                    if (Globals.productCustomization == ProductCustomizationType.Custom1)
                    {
                        auditField = new AuditFieldType(vCurrentRAId, currentAuditId,
                                                        aAuditSubsections[currentSectionRow][currentSubsectionRow].SectionId,
                                                        aAuditSubsections[currentSectionRow][currentSubsectionRow].SubsectionId, vFieldId, 0, "",
                                                        vRating, "", 0, Globals.CurrentLanguage, vC1Compliance, vFindings,
                                                        C1Progress0, "", vC1Responsible,
                                                        C1Deadline, "", vC1CompletionDate, vRecommendation, vComments, vReferences, vLastModified, 0, "");
                    }
                    else
                    {
                        auditField = new AuditFieldType(vCurrentRAId, currentAuditId,
                                                        aAuditSubsections[currentSectionRow][currentSubsectionRow].SectionId,
                                                        aAuditSubsections[currentSectionRow][currentSubsectionRow].SubsectionId, vFieldId, 0, "",
                                                        vRating, "", 0, Globals.CurrentLanguage, vFindings,
                                                        vRecommendation, vComments, vReferences, vLastModified, 0, "");
                    }

                    if (newFieldId > -1)
                    {
                        // A row without an AuditId has never been stored, so it is inserted.
                        // Otherwise the existing record is updated.
                        if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["AuditId"].Value == null)
                        {
                            // After a successful insert, the Id and LastModified read from
                            // auditField are copied into the row. That Id is what turns the row
                            // into a saved row for the picker and delete checks.
                            if (DBHandler.insertAuditField(ref auditField, true) == RecordUpdateStateType.Successful)
                            {
                                // FieldId is written to both Value and Tag, so the next save reads
                                // this id from the Tag first.
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldId"].Value = newFieldId;
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldId"].Tag = newFieldId;
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldName"].Value = newFieldName;
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Id"].Value = auditField.Id;
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["AuditId"].Value = currentAuditId;
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["SectionId"].Value = aAuditSubsections[currentSectionRow][currentSubsectionRow].SectionId;
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["SubsectionId"].Value = aAuditSubsections[currentSectionRow][currentSubsectionRow].SubsectionId;
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["LastModified"].Value = auditField.LastModified;
                                // Resetting RowChanged to "False" makes later calls skip this row
                                // until another edit marks it again.
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["RowChanged"].Value = "False";

                                // Marking the current cell dirty and then clean makes the grid
                                // take the values written in code without leaving it in edit mode.
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].NotifyCurrentCellDirty(true);
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].NotifyCurrentCellDirty(false);

                                // For example, with 4 rows, saving the row at index 3 inserts an
                                // empty row at index 4, leaving 5 rows.
                                int vRowCount = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows.Count;

                                // Saving the last row appends a new empty row, so there is always
                                // a blank row for the next field.
                                if (rowIndex == vRowCount - 1)
                                {
                                    aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows.Insert(vRowCount);
                                }
                            }
                        }
                        else
                        {
                            // auditField carries the field id read from the row, which is the
                            // stored one while the FieldId Tag is set, and newFieldId is passed
                            // alongside it.
                            if (DBHandler.updateAuditField(ref auditField, true, newFieldId) == RecordUpdateStateType.Successful)
                            {
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldId"].Value = newFieldId;
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldId"].Tag = newFieldId;
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldName"].Value = newFieldName;
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["LastModified"].Value = auditField.LastModified;
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["RowChanged"].Value = "False";

                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].NotifyCurrentCellDirty(true);
                                aFieldsDataGrid[currentSectionRow][currentSubsectionRow].NotifyCurrentCellDirty(false);

                                // A history entry is written only when the tag held an earlier
                                // value that differs from the new one. The tag then drops back to
                                // the plain new value, so the same change is not recorded twice.
                                if (C1Progress1 != -1 && C1Progress1 != C1Progress0)
                                {
                                    DBHandler.InsertC1AuditFieldsProgressHistory(auditField.Id, C1Progress0);
                                    aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["C1Progress"].Tag = C1Progress0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Deletion happens only for a row with an Id value and only after the
                        // user answers Yes. The record is found by the row's Id and stored field id.
                        if (aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Id"].Value != null
                            && MessageBox.Show(string.Format(Utils.AppMessage("111"), aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldName"].Value.ToString()),
                            Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // The Id and field id are set on auditField here because the reading
                            // block above was skipped for a delete and left them at -1.
                            auditField.Id = Convert.ToInt32(aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["Id"].Value);
                            // The field id comes from the FieldId Tag. Convert.ToInt32 gives 0
                            // when that Tag is null.
                            auditField.FieldId = Convert.ToInt32(aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[rowIndex].Cells["FieldId"].Tag);
                            DBHandler.deleteAuditFields(auditField, true);
                            // The grid row is removed after DBHandler.deleteAuditFields returns,
                            // without checking its result.
                            aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows.RemoveAt(rowIndex);
                        }
                    }

                    // After any save or delete attempt that gets this far, the fields combo is
                    // hidden.
                    if (aFieldsComboBox.Visible)
                    {
                        aFieldsComboBox.Visible = false;
                    }
                }
            }
        }

        private void updateAuditAttachment(int currentSectionRow, int currentSubsectionRow, string newAttachmentName, int rowIndex)
        {
        }

        /// <summary>
        /// Writes the field chosen in the combo into the grid row given by currentFieldRow, marks
        /// the row changed and hides the combo. It does not save anything to the database itself.
        /// </summary>
        private void aFieldsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox vFieldsComboBox = (ComboBox)sender;

            // Only the first two parts of the combo's Tag are used to find the grid. The row comes
            // from currentFieldRow for that grid.
            string[] tag = vFieldsComboBox.Tag.ToString().Split('|');
            int vCurrentSectionRow = Convert.ToInt32(tag[0]);
            int vCurrentSubsectionRow = Convert.ToInt32(tag[1]);

            // fieldsComboAct guards against SelectedIndexChanged events raised while the combo is
            // being filled or positioned. Only user choices change the row.
            if (fieldsComboAct)
            {
                // The combo items are pairs of display text and field id.
                KeyValuePair<string, int> item = (KeyValuePair<string, int>)vFieldsComboBox.SelectedItem;

                // Only the FieldId Value is set here. The Tag keeps the stored id until a
                // successful save writes both.
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                    .Cells["FieldId"].Value = item.Value;

                if (item.Key != null)
                {
                    string s = item.Key;
                    string s1 = "";
                    // Splits the combo text at the first "[" after position 0. The part before it,
                    // minus the space just before the bracket, becomes the first line.
                    // The bracketed part goes on a second line. Text without such a "[" (a field
                    // with no legislation name) stays on one line.
                    s1 = s.IndexOf("[", 1) > 0 ? s.Substring(s.IndexOf("[", 1)) : "";
                    s = s1 != "" ? s.Substring(0, s.IndexOf("[", 1) - 1) : s;

                    // For example, "Exits [Reg 12]" gives s1 = "[Reg 12]" and s = "Exits", shown
                    // as "Exits" with "[Reg 12]" on the next line.
                    aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                        .Cells["FieldName"].Value = s + (s1 != "" ? ("\r\n" + s1) : "");
                }

                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                    .Cells["RowChanged"].Value = "True";

                // Marking the current cell dirty and then clean makes the grid take the values
                // written in code without leaving it in edit mode.
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].NotifyCurrentCellDirty(true);
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].NotifyCurrentCellDirty(false);

                // auditChangesExist is set only while changes are being registered.
                if (registerAuditChanges)
                {
                    auditChangesExist = true;
                }
            }

            // The combo is hidden after any change of selection and focus goes back to the grid.
            if (vFieldsComboBox.Visible)
            {
                vFieldsComboBox.Visible = false;
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Focus();
            }
        }

        /// <summary>
        /// Writes the chosen rating into the current field row: the id goes into the Rating Tag and
        /// the text into its Value. Under Custom1 it can also set the deadline and completion date,
        /// then marks the row changed and hides the combo.
        /// </summary>
        private void aRatingsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox vRatingsComboBox = (ComboBox)sender;

            string[] tag = vRatingsComboBox.Tag.ToString().Split('|');
            int vCurrentSectionRow = Convert.ToInt32(tag[0]);
            int vCurrentSubsectionRow = Convert.ToInt32(tag[1]);

            if (ratingsComboAct && vRatingsComboBox.SelectedItem != null)
            {
                // deadlinesComboAct is cleared while the rating writes the deadline cells and set
                // again at the end. A deadline combo event raised in between therefore leaves the
                // row alone.
                deadlinesComboAct = false;
                // As with the other combos, each item pairs the display text with the rating id.
                KeyValuePair<string, int> item = (KeyValuePair<string, int>)vRatingsComboBox.SelectedItem;
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                    .Cells["Rating"].Tag = item.Value;

                if (item.Key != null)
                {
                    aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                        .Cells["Rating"].Value = item.Key;

                    // A rating of 0 clears the deadline and completion date. Any other rating
                    // changes them only if it has an entry in ratingDeadlines.
                    if (ratingDeadlines.ContainsKey(item.Value) || item.Value == 0)
                    {
                        if (Globals.productCustomization == ProductCustomizationType.Custom1)
                        {
                            if (item.Value > 0)
                            {
                                // ratingDeadlines maps the rating id to the value passed to
                                // DBHandler.getDeadline. A null result leaves the deadline and
                                // completion date as they were.
                                DeadlineType vDeadline = DBHandler.getDeadline(Globals.CurrentLanguage, ratingDeadlines[item.Value], "");
                                if (vDeadline != null)
                                {
                                    aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                                        .Cells["C1Deadline"].Tag = vDeadline.DeadlineId;
                                    aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                                        .Cells["C1Deadline"].Value = vDeadline.Name;
                                    // The completion date is recomputed from the new deadline's
                                    // name, the same way a manual deadline choice does it.
                                    updateC1CompletionDate(vCurrentSectionRow, vCurrentSubsectionRow, vDeadline.DeadlineId, vDeadline.Name);
                                }
                            }
                            else
                            {
                                // For rating 0, the deadline Tag is set to 0 and its text is
                                // cleared, which updateAuditField then saves as deadline 0.
                                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                                        .Cells["C1Deadline"].Tag = 0;
                                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                                    .Cells["C1Deadline"].Value = "";
                                updateC1CompletionDate(vCurrentSectionRow, vCurrentSubsectionRow, 0, "");
                            }
                        }
                    }
                }

                // The row is marked changed even when item.Key is null and only the Rating Tag was
                // set.
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                    .Cells["RowChanged"].Value = "True";

                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].NotifyCurrentCellDirty(true);
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].NotifyCurrentCellDirty(false);
                deadlinesComboAct = true;
                if (registerAuditChanges)
                {
                    auditChangesExist = true;
                }
            }

            if (vRatingsComboBox.Visible)
            {
                vRatingsComboBox.Visible = false;
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Focus();
            }
        }

        /// <summary>
        /// Writes the chosen progress value into the current field row. The C1Progress Tag gets the
        /// "new|old" form that updateAuditField uses to decide whether to write a progress history
        /// entry.
        /// </summary>
        private void aC1ProgressComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox vC1ComboBox = (ComboBox)sender;

            string[] tag = vC1ComboBox.Tag.ToString().Split('|');
            int vCurrentSectionRow = Convert.ToInt32(tag[0]);
            int vCurrentSubsectionRow = Convert.ToInt32(tag[1]);

            // Only a user choice with an item selected changes the progress cell.
            if (ProgressComboAct && vC1ComboBox.SelectedItem != null)
            {
                KeyValuePair<string, int> item = (KeyValuePair<string, int>)vC1ComboBox.SelectedItem;

                // Builds the "new|old" progress tag. If the tag already holds "2|0" and the user
                // picks 4, only the leading 2 is kept, and the result is "4|2". Picking the same
                // value as the stored one leaves a single number, so no history entry follows.
                string vValue = item.Value.ToString();
                // With no Tag yet, the Tag becomes the plain new value, for example "4". The first
                // choice on a row therefore records no earlier value.
                if (aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                    .Cells["C1Progress"].Tag != null)
                {
                    vValue = aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                        .Cells["C1Progress"].Tag.ToString();
                    if (vValue.Contains("|"))
                    {
                        // Any earlier "new|old" pair is cut back to its first part, which is the
                        // value shown before this choice.
                        vValue = vValue.Substring(0, vValue.IndexOf("|"));
                    }
                    if (vValue != item.Value.ToString())
                    {
                        vValue = item.Value.ToString() + "|" + vValue;
                    }
                }

                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                    .Cells["C1Progress"].Tag = vValue;

                if (item.Key != null)
                {
                    aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                        .Cells["C1Progress"].Value = item.Key;
                }

                // The row is marked changed even when the same progress value was chosen again.
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                    .Cells["RowChanged"].Value = "True";

                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].NotifyCurrentCellDirty(true);
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].NotifyCurrentCellDirty(false);

                if (registerAuditChanges)
                {
                    auditChangesExist = true;
                }
            }

            if (vC1ComboBox.Visible)
            {
                vC1ComboBox.Visible = false;
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Focus();
            }
        }


        /// <summary>
        /// Sets the completion date of the current field row to today plus the deadline. The
        /// deadline name is read as a number of days, so "30" gives a date 30 days from now and a
        /// non-numeric name gives today. An id of 0 clears the date instead.
        /// </summary>
        private void updateC1CompletionDate(int currentSectionRow, int currentSubsectionRow, int id, string name)
        {
            // Any non-zero id, including a negative one, takes the date path.
            if (id != 0)
            {
                int vDaysCount = 0;
                if (!int.TryParse(name, out vDaysCount))
                {
                    vDaysCount = 0;
                }

                // The row is found through currentFieldRow, so this must run while currentFieldRow
                // points at the row whose deadline just changed.
                DataGridViewCell cell = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[currentFieldRow[currentSectionRow][currentSubsectionRow]]
                    .Cells["C1CompletionDate"];
                DateTime vDate = DateTime.Now;
                vDate = vDate.AddDays(vDaysCount);
                // For example, a deadline named "14" gives today plus 14 days, written as
                // culture-formatted short date text.
                cell.Value = vDate.ToShortDateString();

                return;
            }
            // The empty text later fails Convert.ToDateTime in updateAuditField. That clears the
            // cell to null and saves Globals.MinDate.
            aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Rows[currentFieldRow[currentSectionRow][currentSubsectionRow]].Cells["C1CompletionDate"].Value = "";
        }

        /// <summary>
        /// Writes the chosen deadline into the current field row, recomputes the completion date,
        /// marks the row changed and hides the combo. The id goes into the C1Deadline Tag and the
        /// text into its Value.
        /// </summary>
        private void aC1DeadlinesComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox vC1ComboBox = (ComboBox)sender;

            string[] tag = vC1ComboBox.Tag.ToString().Split('|');
            int vCurrentSectionRow = Convert.ToInt32(tag[0]);
            int vCurrentSubsectionRow = Convert.ToInt32(tag[1]);

            // Only a user choice changes the deadline. The completion date is then recomputed from
            // the deadline name.
            if (deadlinesComboAct && vC1ComboBox.SelectedItem != null)
            {
                KeyValuePair<string, int> item = (KeyValuePair<string, int>)vC1ComboBox.SelectedItem;
                // This Tag is what updateAuditField reads first as the deadline id.
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                    .Cells["C1Deadline"].Tag = item.Value;

                if (item.Key != null)
                {
                    aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                        .Cells["C1Deadline"].Value = item.Key;

                    // The item text is passed as the deadline name. For example, an item ("14", 7)
                    // sets the Tag to 7 and the completion date to today plus 14 days.
                    updateC1CompletionDate(vCurrentSectionRow, vCurrentSubsectionRow, item.Value, item.Key);
                }

                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Rows[currentFieldRow[vCurrentSectionRow][vCurrentSubsectionRow]]
                    .Cells["RowChanged"].Value = "True";

                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].NotifyCurrentCellDirty(true);
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].NotifyCurrentCellDirty(false);

                if (registerAuditChanges)
                {
                    auditChangesExist = true;
                }
            }

            // The combo is hidden after any change of selection, including ones muted by
            // deadlinesComboAct, and focus goes back to the grid.
            if (vC1ComboBox.Visible)
            {
                vC1ComboBox.Visible = false;
                aFieldsDataGrid[vCurrentSectionRow][vCurrentSubsectionRow].Focus();
            }
        }

        #endregion
    }
}
