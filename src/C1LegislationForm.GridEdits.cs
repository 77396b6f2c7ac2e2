/*
 * Turns cell edits in the legislation grid and its dependent fields grid into database inserts,
 * updates and deletes through DBHandler, and offers row-level delete and enable/disable helpers
 * for the same records. Each edit handler first clears the shared registerChanges flag, so the
 * cell, Tag and id writes it makes to the grid do not re-enter the handlers, and sets the flag
 * back before it returns. A rejected or failed edit puts origCellValue back into the cell, so the
 * code treats that field as the value the cell held before the edit. Ids returned by DBHandler are
 * kept in cell Tags and id columns, and later edits read them back to choose between inserting,
 * changing or deleting a record. When DBHandler reports a change by another user, the grids are
 * reloaded through FillGrids or FillFieldsGrid.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SQLite;
using static SafetyAudit.Globals;
using static SafetyAudit.Utils;

namespace SafetyAudit
{
    public partial class C1LegislationForm : Form
    {
        #region -- Grids --

        #region LegislationDataGrid

        //---------------------------------------------------------------------
        // Legislation Grid
        // Name, Document
        // 
        private void LegislationDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Does its work only while registerChanges is set. It resolves the row's legislation
            // id, the language prefix, the name and the document path, then does one of four
            // things: rejects a duplicate name, inserts a first name, deletes a blanked name or
            // saves a changed name. Edits in a Document column pass through the id and value
            // lookups but match none of the database branches, which all require the edited column
            // to be the prefixed Name column.
            if (registerChanges)
            {
                // Cleared before any grid write below, because setting a cell Value raises
                // CellValueChanged again; with the flag off, that nested call does nothing.
                registerChanges = false;

                DataGridView grid = (DataGridView)sender;

                int legislationId = 0;
                int systemId = 0;

                // cellValue is the text being committed, or "" when the cell is null or empty, so
                // "" stands for a blanked cell in every test below.
                string cellValue = "";
                if (grid[e.ColumnIndex, e.RowIndex].EditedFormattedValue != null
                    && grid[e.ColumnIndex, e.RowIndex].EditedFormattedValue.ToString() != "")
                {
                    cellValue = grid[e.ColumnIndex, e.RowIndex].EditedFormattedValue.ToString();
                }

                // If no LegislationId - set a new one
                if (grid.Rows[e.RowIndex].Cells["LegislationId"].Value == null
                    || grid.Rows[e.RowIndex].Cells["LegislationId"].Value.ToString() == "")
                {
                    // A row without an id gets the current maximum plus one, so a maximum of 41
                    // gives 42. The id is written into the row only when the edited cell holds
                    // text, so blanking a cell on an unsaved row leaves LegislationId empty,
                    // though the computed id is still passed to the branches below.
                    legislationId = DBHandler.getMaxC1LegislationId() + 1;

                    if (grid[e.ColumnIndex, e.RowIndex].EditedFormattedValue != null
                        && grid[e.ColumnIndex, e.RowIndex].EditedFormattedValue.ToString() != "")
                    {
                        grid.Rows[e.RowIndex].Cells["LegislationId"].Value = legislationId;
                    }
                }
                else
                {
                    legislationId = Convert.ToInt32(grid.Rows[e.RowIndex].Cells["LegislationId"].Value);
                }

                // The id is only read when the cell holds a value; otherwise systemId stays 0.
                if (grid.Rows[e.RowIndex].Cells["SystemId"].Value != null
                    && grid.Rows[e.RowIndex].Cells["SystemId"].Value.ToString() != "")
                {
                    // SystemId 0 is what a row receives after a successful insert or rename below,
                    // and DeleteLegislationRow only deletes rows whose SystemId reads "0".
                    systemId = Convert.ToInt32(grid.Rows[e.RowIndex].Cells["SystemId"].Value);
                }

                // Name and Document cells
                string name = "";
                string path = "";

                string prefix = "";
                // The prefix is the column name with "Name" or "Document" removed, so a column
                // "ENGName" gives "ENG". IndexOf must be greater than 0, so a column named just
                // "Name" or "Document", or any other column, leaves the prefix "". Replace removes
                // every occurrence of the word, not only a trailing one.
                if (grid.Columns[e.ColumnIndex].Name.IndexOf("Name") > 0)
                {
                    prefix = grid.Columns[e.ColumnIndex].Name.Replace("Name", "");
                }
                else if (grid.Columns[e.ColumnIndex].Name.IndexOf("Document") > 0)
                {
                    prefix = grid.Columns[e.ColumnIndex].Name.Replace("Document", "");
                }

                // The name is taken from EditedFormattedValue, the text being committed, while the
                // document path below comes from the Document cell's stored Value.
                if (grid.Rows[e.RowIndex].Cells[prefix + "Name"].EditedFormattedValue != null
                    && grid.Rows[e.RowIndex].Cells[prefix + "Name"].EditedFormattedValue.ToString() != "")
                {
                    name = grid.Rows[e.RowIndex].Cells[prefix + "Name"].EditedFormattedValue.ToString();
                }

                if (grid.Rows[e.RowIndex].Cells[prefix + "Document"].Value != null
                    && grid.Rows[e.RowIndex].Cells[prefix + "Document"].Value.ToString() != "")
                {
                    path = grid.Rows[e.RowIndex].Cells[prefix + "Document"].Value.ToString();
                }

                // 1. Validate that no name was duplicated on a different row in dataGrid.
                if (grid.Columns[e.ColumnIndex].Name == prefix + "Name"
                    && cellValue != "" && grid[e.ColumnIndex, e.RowIndex].Value != null)
                {
                    // Scans every row except the edited one, comparing the stored Value in the
                    // same column with the new text. The comparison is exact and case-sensitive,
                    // so "Act" and "act" do not count as duplicates. On a match, the old text is
                    // put back and the flag is restored before the early return, and nothing
                    // reaches the database.
                    for (int i = 0; i < grid.RowCount; i++)
                    {
                        if (i != e.RowIndex
                            && grid[e.ColumnIndex, i].Value != null
                            && grid[e.ColumnIndex, i].Value.ToString() == cellValue)
                        {
                            MessageBox.Show(String.Format(AppMessage("C1-30"), cellValue),
                                            AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            grid[e.ColumnIndex, e.RowIndex].Value = origCellValue;

                            registerChanges = true;

                            return;
                        }
                    }
                }

                // 2. New row
                if (origCellValue == "" && cellValue != "" && grid.Columns[e.ColumnIndex].Name == prefix + "Name")
                {
                    int legislationNameId = 0;
                    int legislationDocumentId = 0;

                    var res = DBHandler.insertC1Legislation(
                                legislationId,
                                prefix,
                                name,
                                path,
                                systemId,
                                out legislationDocumentId,
                                out legislationNameId,
                                true);

                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            // The name id in the Name cell's Tag is what the blank branch later
                            // requires and passes to the delete. The document id in the Document
                            // cell's Tag is the source id that copyLegislationDocument reads when
                            // the name changes.
                            grid[e.ColumnIndex, e.RowIndex].Tag = legislationNameId;
                            grid.Rows[e.RowIndex].Cells[prefix + "Document"].Tag = legislationDocumentId;
                            grid.Rows[e.RowIndex].Cells["SystemId"].Value = 0;
                            grid.Rows[e.RowIndex].Cells["SystemId"].Tag = true;
                            break;
                        // On failure the text is reverted. Other results fall to default and leave
                        // the cell as typed.
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(AppMessage("C1-21"), AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                            grid[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        default:
                            break;
                    }
                }
                else if (grid.Columns[e.ColumnIndex].Name == prefix + "Name") // Name cell
                {
                    //   a. Existing row, blanked
                    if (origCellValue != "" && cellValue == ""
                        && grid.Rows[e.RowIndex].Cells[prefix + "Name"].Tag != null)
                    {
                        // name is "" here because the cell was blanked, so the record is
                        // identified by the legislation id, the prefix and the name id read from
                        // the Tag. The remaining members are zero, MinDate or empty.
                        var res = DBHandler.deleteC1Legislation(
                                    new SafetyAuditTypes.C1LegislationType(
                                            0,
                                            legislationId,
                                            prefix,
                                            0,
                                            MinDate,
                                            name,
                                            Convert.ToInt32(grid.Rows[e.RowIndex].Cells[prefix + "Name"].Tag),
                                            0,
                                            false,
                                            "",
                                            null
                                            ),
                                    true);

                        switch (res)
                        {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                // Clearing the Tag means a later blank of this cell attempts no
                                // second delete, and the document path for this prefix is removed
                                // from the row. These writes start no handler work because
                                // registerChanges is still false.
                                grid.Rows[e.RowIndex].Cells[prefix + "Name"].Tag = null;
                                grid.Rows[e.RowIndex].Cells[prefix + "Document"].Value = null;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(AppMessage("C1-22"), AppMessage("SafetyAudit"),
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                                grid[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            // CannotDelete shows the DBHandler's last error text rather than a
                            // fixed message, then reverts the name.
                            case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                                MessageBox.Show(DBHandler.getLastErrorMessage(), AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                grid[e.ColumnIndex, e.RowIndex].Value = origCellValue;

                                break;
                            // Instead of reverting the cell, both grids and the labels are
                            // reloaded from the database, so the user's edit is replaced by the
                            // stored data.
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(AppMessage("24"), AppMessage("SafetyAudit"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                FillGrids();
                                SetLabels();
                                break;
                            default:
                                break;
                        }
                    }
                    // b. Changed name
                    else if (name != "")
                    {
                        int legislationDocumentId = 0;
                        int legislationNameId = 0;

                        var res = DBHandler.insertC1Legislation(
                                    legislationId,
                                    prefix,
                                    name,
                                    path,
                                    systemId,
                                    out legislationDocumentId,
                                    out legislationNameId,
                                    true);

                        switch (res)
                        {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                // The document under the old document id, read from the Document
                                // cell's Tag, is copied to the new document id. A null Tag becomes
                                // 0, since Convert.ToInt32(null) returns 0. The copy must run
                                // before the Tags are overwritten below; in the other order it
                                // would read the new id as its source.
                                DBHandler.copyLegislationDocument(
                                    Convert.ToInt32(grid.Rows[e.RowIndex].Cells[prefix + "Document"].Tag),
                                    legislationDocumentId,
                                    path,
                                    true);
                                // After a successful rename both Tags point at the records just
                                // returned, so the next rename or blank acts on them.
                                grid.Rows[e.RowIndex].Cells[prefix + "Name"].Tag = legislationNameId;
                                grid.Rows[e.RowIndex].Cells[prefix + "Document"].Tag = legislationDocumentId;
                                // A rename sets SystemId to 0 even if the row held another value
                                // before, which makes the row deletable through
                                // DeleteLegislationRow.
                                grid.Rows[e.RowIndex].Cells["SystemId"].Value = 0;
                                grid.Rows[e.RowIndex].Cells["SystemId"].Tag = true;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(AppMessage("C1-21"), 
                                                AppMessage("SafetyAudit"),
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                                grid[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(AppMessage("24"), AppMessage("SafetyAudit"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                FillGrids();
                                SetLabels();
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Re-enabled after every branch, including the failures that wrote origCellValue
                // back, so the next user edit is handled.
                registerChanges = true;
            }
        }

        //---------------------------------------------------------------------
        // LegislationDataGrid Row Enter
        // 
        private void LegislationDataGrid_DataGrid_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Runs when a legislation row becomes current. It empties the fields grid and, for a
            // row with a LegislationId, refills it with that legislation's fields. The new-row
            // placeholder and a row not yet saved, with an empty id, leave the fields grid empty.
            if (registerChanges)
            {
                FieldsDataGrid.Rows.Clear();
                // Cleared while FillFieldsGrid runs, so any FieldsDataGrid events raised during
                // the fill are ignored by the handlers below.
                registerChanges = false;

                if (LegislationDataGrid.Rows[e.RowIndex] != null
                    && !LegislationDataGrid.Rows[e.RowIndex].IsNewRow
                    && LegislationDataGrid.Rows[e.RowIndex].Cells["LegislationId"].Value != null
                    && LegislationDataGrid.Rows[e.RowIndex].Cells["LegislationId"].Value.ToString() != "")
                {
                    // The else branch does not touch ReadOnly. FieldsDataGrid_RowEnter sets the
                    // grid read-only when the current legislation row has no id.
                    FieldsDataGrid.ReadOnly = false;

                    FillFieldsGrid(Convert.ToInt32(LegislationDataGrid.Rows[e.RowIndex].Cells["LegislationId"].Value));

                    registerChanges = true;
                }
                else
                {
                    FieldsDataGrid.Rows.Clear();

                    registerChanges = true;
                }
            }
        }

        #endregion

        #region Fields DataGrid

        /// <summary>
        /// Keeps the fields grid read-only while the current legislation row has no LegislationId,
        /// so field rows cannot be edited before their legislation has an id. It reads
        /// LegislationDataGrid.CurrentRow, which must not be null when a field row is entered.
        /// </summary>
        private void FieldsDataGrid_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (registerChanges)
            {
                registerChanges = false;

                if (LegislationDataGrid.CurrentRow.Cells["LegislationId"].Value != null
                        && LegislationDataGrid.CurrentRow.Cells["LegislationId"].Value.ToString() != "")
                {
                    FieldsDataGrid.ReadOnly = false;
                }
                else
                {
                    FieldsDataGrid.ReadOnly = true;
                }

                registerChanges = true;
            }
        }

        //----------------------------------------------------------
        // FieldsDataGrid cell value changed event
        // 
        private void FieldsDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Follows the same pattern as the legislation handler, for field rows. It resolves the
            // section, subsection, legislation and field ids, takes the language prefix from the
            // edited column, then rejects a duplicate description, inserts a first description,
            // sends a section or subsection change, deletes a blanked description or saves a
            // changed one. Citation edits reach only the final branch, and only when the row
            // already has a description for that prefix.
            if (registerChanges)
            {
                registerChanges = false;

                DataGridView grid = (DataGridView)sender;

                int sectionId = 0;
                int subsectionId = 0;
                int legislationId = 0;
                int fieldId = 0;
                int systemId = 0;

                string cellValue = "";

                if (grid[e.ColumnIndex, e.RowIndex].EditedFormattedValue != null
                    && grid[e.ColumnIndex, e.RowIndex].EditedFormattedValue.ToString() != "")
                {
                    cellValue = grid[e.ColumnIndex, e.RowIndex].EditedFormattedValue.ToString();
                }


                // A row without a FieldId is new. Its section and subsection come from the grid's
                // current row, its legislation id from the current legislation row, and its field
                // id is the current maximum plus one, so a maximum of 7 gives 8. These ids are
                // stored in the row only when the edited cell holds text.
                if (grid.Rows[e.RowIndex].Cells["FieldId"].Value == null
                    || grid.Rows[e.RowIndex].Cells["FieldId"].Value.ToString() == "")
                {
                    if (grid.Rows[e.RowIndex].Cells["SectionId"].Value == null
                        || grid.Rows[e.RowIndex].Cells["SectionId"].Value.ToString() == "")
                    {
                        sectionId = 0;
                    }
                    else
                    {
                        sectionId = Convert.ToInt32(grid.CurrentRow.Cells["SectionId"].Value.ToString());
                    }

                    if (grid.Rows[e.RowIndex].Cells["SubsectionId"].Value == null
                        || grid.Rows[e.RowIndex].Cells["SubsectionId"].Value.ToString() == "")
                    {
                        subsectionId = 0;
                    }
                    else
                    {
                        subsectionId = Convert.ToInt32(grid.CurrentRow.Cells["SubsectionId"].Value.ToString());
                    }

                    // The fields grid is editable only when the current legislation row has an id,
                    // so this conversion expects a non-null LegislationId there.
                    legislationId = Convert.ToInt32(LegislationDataGrid.CurrentRow.Cells["LegislationId"].Value.ToString());

                    if (grid.Rows[e.RowIndex].Cells["SystemId"].Value != null
                        && grid.Rows[e.RowIndex].Cells["SystemId"].Value.ToString() != "")
                    {
                        // systemId is read from the current legislation row once the field row's
                        // own SystemId cell is found non-empty. It stays 0 when that cell is
                        // empty.
                        systemId = Convert.ToInt32(LegislationDataGrid.CurrentRow.Cells["SystemId"].Value.ToString());
                    }

                    fieldId = DBHandler.getC1MaxFieldId() + 1;

                    if (grid[e.ColumnIndex, e.RowIndex].EditedFormattedValue != null
                        && grid[e.ColumnIndex, e.RowIndex].EditedFormattedValue.ToString() != "")
                    {

                        grid.Rows[e.RowIndex].Cells["SectionId"].Value = sectionId;
                        grid.Rows[e.RowIndex].Cells["SubsectionId"].Value = subsectionId;
                        grid.Rows[e.RowIndex].Cells["LegislationId"].Value = legislationId;
                        grid.Rows[e.RowIndex].Cells["FieldId"].Value = fieldId;
                    }
                }
                else
                {

                    // For a row that already has a FieldId, the SectionId and SubsectionId cells
                    // are expected to be non-null, since ToString is called on them directly.
                    // Empty strings leave the ids at 0.
                    if (grid.Rows[e.RowIndex].Cells["SectionId"].Value.ToString() != "")
                    {
                        sectionId = Convert.ToInt32(grid.Rows[e.RowIndex].Cells["SectionId"].Value);
                    }
                    if (grid.Rows[e.RowIndex].Cells["SubsectionId"].Value.ToString() != "")
                    {
                        subsectionId = Convert.ToInt32(grid.Rows[e.RowIndex].Cells["SubsectionId"].Value);
                    }

                    legislationId = Convert.ToInt32(grid.Rows[e.RowIndex].Cells["LegislationId"].Value);
                    fieldId = Convert.ToInt32(grid.Rows[e.RowIndex].Cells["FieldId"].Value);
                }



                string description = "";
                string path = "";
                // examples and date_modifided are never filled in this method and reach the
                // database as empty strings; path holds the Citation text.
                string date_modifided = "";
                string examples = "";
                string prefix = "";


                // The prefix is the column name with its field word removed, so "ENGDescription"
                // and "ENGCitation" both give "ENG". The match is case-sensitive, so
                // "SubsectionName" does not contain "SectionName". Columns such as SectionId match
                // none of the words and leave the prefix "", which in turn leaves description and
                // path empty.
                if (grid.Columns[e.ColumnIndex].Name.IndexOf("Description") > 0)
                {
                    prefix = grid.Columns[e.ColumnIndex].Name.Replace("Description", "");
                }
                else if (grid.Columns[e.ColumnIndex].Name.IndexOf("Citation") > 0)
                {
                    prefix = grid.Columns[e.ColumnIndex].Name.Replace("Citation", "");
                }
                else if (grid.Columns[e.ColumnIndex].Name.IndexOf("SectionName") > 0)
                {
                    prefix = grid.Columns[e.ColumnIndex].Name.Replace("SectionName", "");
                }
                else if (grid.Columns[e.ColumnIndex].Name.IndexOf("SubsectionName") > 0)
                {
                    prefix = grid.Columns[e.ColumnIndex].Name.Replace("SubsectionName", "");
                }

                // The non-empty prefix guard keeps unprefixed columns such as SectionId from
                // looking up a bare "Description" or "Citation" cell.
                if (prefix != "" && grid.Rows[e.RowIndex].Cells[prefix + "Description"].EditedFormattedValue != null
                    && grid.Rows[e.RowIndex].Cells[prefix + "Description"].EditedFormattedValue.ToString() != "")
                {
                    description = grid.Rows[e.RowIndex].Cells[prefix + "Description"].EditedFormattedValue.ToString();
                }

                if (prefix != "" && grid.Rows[e.RowIndex].Cells[prefix + "Citation"].Value != null
                    && grid.Rows[e.RowIndex].Cells[prefix + "Citation"].Value.ToString() != "")
                {
                    path = grid.Rows[e.RowIndex].Cells[prefix + "Citation"].Value.ToString();
                }

                // Positive values override the ids found above.
                if (grid.Rows[e.RowIndex].Cells["SectionId"].Value != null
                    && Convert.ToInt32(grid.Rows[e.RowIndex].Cells["SectionId"].Value) > 0)
                {
                    // Values of 0 or less keep the id found above. A positive cell value replaces
                    // it for new and existing rows alike.
                    sectionId = Convert.ToInt32(grid.Rows[e.RowIndex].Cells["SectionId"].Value);
                }

                if (grid.Rows[e.RowIndex].Cells["SubsectionId"].Value != null
                    && Convert.ToInt32(grid.Rows[e.RowIndex].Cells["SubsectionId"].Value) > 0)
                {
                    subsectionId = Convert.ToInt32(grid.Rows[e.RowIndex].Cells["SubsectionId"].Value);
                }


                // 1. Validate that no description was duplicated on a different row in dataGrid.
                if (grid.Columns[e.ColumnIndex].Name == prefix + "Description" && cellValue != "")
                {
                    // Applies the same duplicate rule as for legislation names, to descriptions in
                    // the edited column across all other rows, with an exact, case-sensitive
                    // comparison of stored values.
                    for (int i = 0; i < grid.RowCount; i++)
                    {

                        if (i != e.RowIndex && grid[e.ColumnIndex, i].Value != null
                            && grid[e.ColumnIndex, i].Value.ToString() == cellValue)
                        {
                            MessageBox.Show(string.Format(AppMessage("53"), cellValue),
                                            AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            grid[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            registerChanges = true;

                            return;
                        }
                    }
                }

                // 2.1 New row
                if (origCellValue == "" && cellValue != "" && grid.Columns[e.ColumnIndex].Name == prefix + "Description")
                {
                    int fieldNameId = 0;

                    // Insert Field
                    var res = DBHandler.insertSSField(
                        new SafetyAuditTypes.SSFieldType(
                            sectionId,
                            subsectionId,
                            fieldId,
                            prefix,
                            0,
                            MinDate,
                            description,
                            examples,
                            path,
                            date_modifided,
                            Convert.ToInt32(grid[e.ColumnIndex, e.RowIndex].Tag),
                            legislationId,
                            systemId,
                            true,
                            "",
                            ""),
                        out fieldNameId,
                        true);

                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            // The returned id goes into the Description cell's Tag, which the
                            // blank and modify branches below read back.
                            grid[e.ColumnIndex, e.RowIndex].Tag = fieldNameId;
                            // As for a new legislation row: a user-created, enabled field.
                            grid.Rows[e.RowIndex].Cells["SystemId"].Value = 0;
                            grid.Rows[e.RowIndex].Cells["SystemId"].Tag = true;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(AppMessage("54"), AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                            grid[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        default:
                            break;
                    }
                }
                else if (grid.Columns[e.ColumnIndex].Name == "SectionId" || grid.Columns[e.ColumnIndex].Name == "SubsectionId")
                {
                    // 2.2 Update Section/Subsection
                    int origSectionSubsectionFieldId = 0;

                    var res = DBHandler.updateC1SSFieldSection(
                        new SafetyAuditTypes.SSFieldType(
                            sectionId,
                            subsectionId,
                            fieldId,
                            prefix,
                            0,
                            MinDate,
                            description,
                            examples,
                            path,
                            date_modifided,
                            0,
                            legislationId,
                            0,
                            true,
                            "",
                            ""),
                        out origSectionSubsectionFieldId,
                        true);

                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(AppMessage("54"), AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                            grid[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(AppMessage("24"), AppMessage("SafetyAudit"),
                                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            FillGrids();
                            SetLabels();
                            break;
                        default:
                            break;
                    }

                }
                else if (
                    // a. Existing row, blanked
                    origCellValue != "" && cellValue == "" && grid.Columns[e.ColumnIndex].Name == prefix + "Description"
                    && grid.Rows[e.RowIndex].Cells[prefix + "Description"].Tag != null)
                {
                    // Cannot deleted existing ENG records
                    if (prefix == "ENG")
                    {
                        // The restore writes the cell directly without any database call, and it
                        // starts no handler work while the flag is off.
                        grid.Rows[e.RowIndex].Cells[prefix + "Description"].Value = origCellValue;
                    }
                    else
                    {
                        // Other prefixes are deleted by field, section and subsection ids plus the
                        // name id from the Description Tag. The text members are empty and the
                        // legislation and system ids are 0.
                        var res = DBHandler.deleteSSField(
                                new SafetyAuditTypes.SSFieldType(
                                        sectionId,
                                        subsectionId,
                                        fieldId,
                                        prefix,
                                        0,
                                        MinDate,
                                        "",
                                        "",
                                        "",
                                        "",
                                        Convert.ToInt32(grid.Rows[e.RowIndex].Cells[prefix + "Description"].Tag),
                                        0,
                                        0,
                                        false,
                                        "",
                                        ""),
                                true);

                        switch (res)
                        {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                // Success clears the Tag and this prefix's Citation value, so a
                                // later blank of the same cell attempts no second delete.
                                grid.Rows[e.RowIndex].Cells[prefix + "Description"].Tag = null;
                                grid.Rows[e.RowIndex].Cells[prefix + "Citation"].Value = null;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(AppMessage("51"), AppMessage("SafetyAudit"),
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                                grid[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                                MessageBox.Show(DBHandler.getLastErrorMessage(), AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                grid[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(AppMessage("24"), AppMessage("SafetyAudit"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                FillGrids();
                                SetLabels();
                                break;
                            default:
                                break;
                        }
                    }
                }
                else if (description != "")
                {
                    // b. Modify row
                    int fieldNameId = 0;

                    var res = DBHandler.insertSSField(
                        new SafetyAuditTypes.SSFieldType(
                            sectionId,
                            subsectionId,
                            fieldId,
                            prefix,
                            0,
                            MinDate,
                            description,
                            examples,
                            path,
                            date_modifided,
                            Convert.ToInt32(grid.Rows[e.RowIndex].Cells[prefix + "Description"].Tag),
                            legislationId,
                            systemId,
                            true,
                            "",
                            ""),
                        out fieldNameId,
                        true);

                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            grid.Rows[e.RowIndex].Cells[prefix + "Description"].Tag = fieldNameId;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(AppMessage("54"), AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                            grid[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(AppMessage("24"), AppMessage("SafetyAudit"),
                                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            FillGrids();
                            SetLabels();
                            break;
                        default:
                            break;
                    }
                }

                // Restored after every branch. The duplicate check is the only earlier return, and
                // it restores the flag itself.
                registerChanges = true;

            }
        }

        #endregion

        #region -- Delete & Activate --

        /// <summary>
        /// Deletes the legislation in row curRow and returns true only if all of these hold: the
        /// row has a LegislationId, its SystemId reads "0", DBHandler reports the legislation
        /// unused, the user confirms or delConfirmed is already 1, and the delete reports none of
        /// Unsuccessful, CannotDelete or UpdatedByOtherUser. Rows with any other SystemId return
        /// false without a message.
        /// </summary>
        private bool DeleteLegislationRow(DataGridView dg, int curRow)
        {
            bool result = true;

            DataGridViewRow row = dg.Rows[curRow];

            if (row.Cells["LegislationId"].Value != null
                && row.Cells["SystemId"].Value != null
                && row.Cells["SystemId"].Value.ToString() == "0")
            {
                int legislationId = Convert.ToInt32(row.Cells["LegislationId"].Value);

                // A legislation that is still in use stops here, before the confirmation prompt,
                // so the user is not asked about a delete that cannot go ahead.
                if (DBHandler.c1LegislationIsUsed(legislationId))
                {
                    MessageBox.Show(DBHandler.getLastErrorMessage(),
                                    AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // Once delConfirmed is 1 the question is skipped. It is set to 1 after the first
                // Yes and this method never resets it, so while it stays 1 later calls delete
                // without asking.
                if (delConfirmed == 1
                    || MessageBox.Show(AppMessage("C1-23"),
                                       AppMessage("SafetyAudit"),
                                       MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {

                    delConfirmed = 1;

                    // Only the legislation id is set in this record. The prefix and name are empty
                    // and the name id is 0, unlike the blank-cell delete, which passes a prefix
                    // and a name id.
                    var res = DBHandler.deleteC1Legislation(
                            new SafetyAuditTypes.C1LegislationType(
                                    0,
                                    legislationId,
                                    "",
                                    0,
                                    MinDate,
                                    "",
                                    0,
                                    0,
                                    false,
                                    "",
                                    null
                                ),
                            true);

                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(AppMessage("C1-24"), AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                            result = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), AppMessage("SafetyAudit"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                            result = false;
                           break;
                            // After a change by another user, the grids are reloaded and the
                            // attachment buttons are reset so that only the Attach button is
                            // visible.
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(AppMessage("24"), AppMessage("SafetyAudit"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            result = false;

                            FillGrids();

							aAttachedFileOpenButton.Visible = false;
							aAttachedFileAttachButton.Visible = true;
                            aAttachedFileSaveButton.Visible = false;
                            aAttachedFileRemoveButton.Visible = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            break;
                        default:
                            break;
                    }

                    // Any failure returns false. Successful and unlisted results fall through to
                    // true.
                    if (!result) return false;

                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Runs the same checks for a field row, without a SystemId test: it needs a FieldId in
        /// dg's row curRow, a field that is not in use, and confirmation, which it shares with the
        /// legislation delete through delConfirmed. The ids themselves are read from
        /// FieldsDataGrid.CurrentRow, not from dg.Rows[curRow], and Convert.ToInt32 turns a null
        /// cell into 0.
        /// </summary>
        private bool DeleteFieldRow(DataGridView dg, int curRow)
        {
            bool result = true;

            if (dg.Rows[curRow].Cells["FieldId"].Value != null)
            {
                int sectionId = Convert.ToInt32(FieldsDataGrid.CurrentRow.Cells["SectionId"].Value);
                int subsectionId = Convert.ToInt32(FieldsDataGrid.CurrentRow.Cells["SubsectionId"].Value);
                int legislationId = Convert.ToInt32(FieldsDataGrid.CurrentRow.Cells["LegislationId"].Value);
                int fieldId = Convert.ToInt32(FieldsDataGrid.CurrentRow.Cells["FieldId"].Value);

                if (DBHandler.c1SSFieldIsUsed(fieldId))
                {
                    MessageBox.Show(DBHandler.getLastErrorMessage(),
                                    AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                if (delConfirmed == 1
                    || MessageBox.Show(AppMessage("50"),
                                       AppMessage("SafetyAudit"),
                                       MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {

                    delConfirmed = 1;

                    // The delete record carries only the section, subsection and field ids, with
                    // an empty prefix and a name id of 0.
                    var res = DBHandler.deleteSSField(
                            new SafetyAuditTypes.SSFieldType(
                                sectionId,
                                subsectionId,
                                fieldId,
                                "",
                                0,
                                MinDate,
                                "",
                                "",
                                "",
                                "",
                                0,
                                0,
                                0,
                                false,
                                "",
                                ""),
                            true);

                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(AppMessage("51"), AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                            result = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), AppMessage("SafetyAudit"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                            result = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(AppMessage("24"), AppMessage("SafetyAudit"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            result = false;
                            // Only the fields grid is reloaded, for the legislation id read from
                            // the current field row.
                            FillFieldsGrid(legislationId);
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            break;
                        default:
                            break;
                    }

                    if (!result) return false;

                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Enables or disables the legislation in row curRow by passing activate as the enabled
        /// flag to updateC1LegislationEnabled. Unlike deletion, it needs only a LegislationId, with
        /// no SystemId, usage or confirmation check. It returns false on Unsuccessful, CannotDelete
        /// or UpdatedByOtherUser, false when the row has no id, and true otherwise.
        /// </summary>
        private bool ActivateLegislationRow(DataGridView dg, int curRow, bool activate)
        {
            bool result = true;

            DataGridViewRow row = dg.Rows[curRow];

            if (row.Cells["LegislationId"].Value != null)
            {
                int legislationId = Convert.ToInt32(row.Cells["LegislationId"].Value);

                int resId = 0;

                var res = DBHandler.updateC1LegislationEnabled(
                        new SafetyAuditTypes.C1LegislationType(
                                0,
                                legislationId,
                                "",
                                0,
                                MinDate,
                                "",
                                0,
                                0,
                                activate,
                                "",
                                null
                            ),
                        out resId,
                        true);

                switch (res)
                {
                    case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                        // The error message follows the direction of the change: "C1-32" when
                        // enabling and "C1-31" when disabling.
                        MessageBox.Show(AppMessage((activate) ? "C1-32" : "C1-31"), AppMessage("SafetyAudit"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                        result = false;
                        break;
                    case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                        MessageBox.Show(DBHandler.getLastErrorMessage(), AppMessage("SafetyAudit"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                        result = false;
                        break;
                    case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                        MessageBox.Show(AppMessage("24"), AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        result = false;

                        // Does the same reload and attachment-button reset as a delete that runs
                        // into a change by another user.
                        FillGrids();

						aAttachedFileOpenButton.Visible = false;
						aAttachedFileAttachButton.Visible = true;
                        aAttachedFileSaveButton.Visible = false;
                        aAttachedFileRemoveButton.Visible = false;

                        break;
                    case SafetyAuditTypes.RecordUpdateStateType.Successful:
                        break;
                    default:
                        break;
                }

                if (!result) return false;

                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        #endregion       

        #endregion -- Grids --
    }
}
