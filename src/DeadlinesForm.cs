/*
 * Shows deadline names in a grid, one row per deadline and one column per shown language, and
 * saves each cell change to the database as it happens; it also exports and imports the grid as
 * semicolon-separated files. FillGrid builds the columns and rows and keeps each record's
 * LastModified value in the cell's Tag. DataGridView_CellBeginEdit stores the cell's old text in
 * origCellValue. DataGridView_CellValueChanged then inserts, updates or deletes the matching
 * record, puts the old text back on failure, and reloads the grid when another user changed the
 * record. The registerChanges flag is off while the grid is filled or a change is handled, so
 * values written by code are not sent again. Row deletion goes through DeleteRow inside one
 * collective transaction, and import writes each new line into the grid's new row so the same
 * change handler saves it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Text;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
    {

    public partial class DeadlinesForm : Form 
        {

        /// <summary>
        /// Text of the cell when editing began, or "" for an empty cell. It is set by
        /// DataGridView_CellBeginEdit and by the import loop. DataGridView_CellValueChanged uses it
        /// both to choose between insert, update and delete and to restore the cell when a change
        /// is refused.
        /// </summary>
        private string origCellValue = "";

        private ToolTip toolTip1 = new ToolTip();

        /// <summary>
        /// While false, DataGridView_CellBeginEdit and DataGridView_CellValueChanged do nothing.
        /// FillGrid clears it while loading rows, and the change handler clears it while it runs,
        /// so values that code writes into cells (restored text, a new DeadlineId) are not handled
        /// as user edits.
        /// </summary>
        private bool registerChanges;

        /// <summary>
        /// Index range, both ends included, of the language columns. FillGrid adds those columns
        /// first, so langColFrom is 0 whenever there is at least one; both stay -1 when there are
        /// none.
        /// </summary>
        private int langColFrom;
        private int langColTo;

        public DeadlinesForm()
            {
            InitializeComponent();
            MonoGrid.Attach(DeadlinesDataGrid, DataGridView_CellValueChanged);
            MonoGrid.AttachUserEvents(DeadlinesDataGrid);
            }

        // ----------------------------------
        //  Deadlines_Load()
        // ----------------------------------
        private void Deadlines_Load(object sender, EventArgs e)
            {
            // Without a database connection the form shows a message and closes itself instead of
            // loading.
            if (DBHandler.isConnectedToDB())
                {
                FillGrid();
                // The export header names exactly four fields (ENG, the legislation language,
                // DisplayOrder, Id), so export and import are turned off once the grid has more
                // than four columns, that is, more than two language columns.
                if (DeadlinesDataGrid.Columns.Count > 4)
                    {
                    ExportButton.Enabled = false;
                    ImportButton.Enabled = false;
                    }
                SetLabels();
                SetFont();
                }
            else
                {
                MessageBox.Show(Utils.AppMessage("1"), Properties.Resources.ApplicationTitle + " v" + Properties.Resources.ApplicationVersion);
                Close();
                }
            }

        // ------------------------------------
        //  DeadlinesForm_FormClosing()
        // ------------------------------------
        private void DeadlinesForm_FormClosing(object sender, FormClosingEventArgs e)
            {
            // Moving focus off the grid ends a cell edit that is still open, so its value passes
            // through DataGridView_CellValueChanged before the form closes.
            CloseButton.Focus();
            }

        // -----------------------------------------
        // FillGrid()
        // fill the grid with all available deadlines. 
        // In the grid there is one row for each deadline id ...
        // ... and each language is in a different col
        // ----------------------------------
        private void FillGrid()
            {
            // Clearing rows and columns lets FillGrid also serve as a full reload after another
            // user's change.
            DeadlinesDataGrid.Rows.Clear();
            DeadlinesDataGrid.Columns.Clear();
            DeadlinesDataGrid.Refresh();
            bool alreadyPresent = false;

            // Reset so that the first language column added sets langColFrom and each later one
            // moves langColTo.
            langColFrom = -1;
            langColTo = -1;
            // Sorting puts the current UI language first, and OrderBy keeps the rest in their
            // order. Of all known languages, only ENG and the legislation language get a column.
            // Example: with current language ITA and legislation language ITA, the columns are ITA
            // and then ENG.
            foreach (LanguageType lng in Globals.AllLangs.OrderBy(l => l.Code == Globals.CurrentLanguage ? 0 : 1))
                {
                if (lng.Code == "ENG" || lng.Code == Globals.Settings.LegislationLang)
                    {
                    DeadlinesDataGrid.Columns.Add(lng.Code, lng.Name);
                    if (langColFrom == -1)
                        {
                        langColFrom = DeadlinesDataGrid.Columns[lng.Code].Index;
                        }
                    langColTo = DeadlinesDataGrid.Columns[lng.Code].Index;
                    }
                }

            // File languages not already in AllLangs each get a column too, with no ENG or
            // legislation-language filter, and they extend the range that langColTo covers.
            foreach (LanguageType lng in Globals.AllFileLangs)
                {
                alreadyPresent = false;
                foreach (LanguageType l in Globals.AllLangs)
                    {
                    if (lng.Code == l.Code)
                        {
                        alreadyPresent = true;
                        break;
                        }
                    }
                if (!alreadyPresent)
                    {
                    DeadlinesDataGrid.Columns.Add(lng.Code, lng.Name);
                    if (langColFrom == -1)
                        {
                        langColFrom = DeadlinesDataGrid.Columns[lng.Code].Index;
                        }
                    langColTo = DeadlinesDataGrid.Columns[lng.Code].Index;
                    }
                }

            // DisplayOrder and the hidden DeadlineId always come after the language columns;
            // FileColumns, DeleteRow, the export and the import rely on this order.
            DeadlinesDataGrid.Columns.Add("DisplayOrder", Utils.AppLabel("Disp.Order", "73"));
            DeadlinesDataGrid.Columns.Add("DeadlineId", "Deadline Id");
            DeadlinesDataGrid.Columns["DeadlineId"].Visible = false;

            // first of all let's set the width of all the columns at a proper size
            int colsNr = DeadlinesDataGrid.Columns.Count - 1;
            // Every column except the last, the hidden DeadlineId, starts at 200 pixels wide;
            // DisplayOrder is then narrowed to 100.
            for (int i = 0; i < colsNr; i++)
                {
                DeadlinesDataGrid.Columns[i].Width = 200;
                }
            DeadlinesDataGrid.Columns["DisplayOrder"].Width = 100;

            // Example: two language columns give four columns, so the width is (4 - 1) * 200 + 100
            // = 700 pixels. If that is not below the primary screen's working width minus 200
            // (1720 for a 1920-pixel area), the cap is used instead.
            int formWidth = (DeadlinesDataGrid.ColumnCount - 1) * 200 + 100;

            if (formWidth < (Screen.PrimaryScreen.WorkingArea.Width - 200))
                {
                this.Width = formWidth;
                }
            else
                {
                this.Width = Screen.PrimaryScreen.WorkingArea.Width - 200;
                }

            // SetLabels places this button again when the form loads, after FillGrid has run.
            CloseButton.Left = (this.Width / 2) - 50;
            this.Height = 400;

            StartPosition = FormStartPosition.CenterParent;

            // Off while rows are loaded, so the cell writes below are not treated as edits.
            registerChanges = false;
            // Records come one per deadline and language. Consecutive records with the same
            // DeadlineId fill one row, so the records of a deadline must be adjacent to share a
            // row. Example: ids 3 ENG, 3 ITA, 5 ENG make two rows.
            Collection<DeadlineType> deadlines = DBHandler.readAllDeadlines("");
            int prevId = -1;
            int newRow = -1;

            foreach (DeadlineType deadl in deadlines)
                {
                // Records in a language without a column are skipped and leave prevId as it is.
                if (DeadlinesDataGrid.Columns[deadl.LangCode] != null)
                    {
                    // first let's see whether this id has already been added
                    if (deadl.DeadlineId != prevId)
                        {
                        // newRow starts at -1, so the first id goes into row 0, and each row added
                        // by Rows.Add has the index newRow.
                        newRow++;
                        DeadlinesDataGrid.Rows.Add();
                        DeadlinesDataGrid.Rows[newRow].Cells["DeadlineId"].Value = deadl.DeadlineId;
                        }
                    DeadlinesDataGrid.Rows[newRow].Cells[deadl.LangCode].Value = deadl.Name;
                    // The Tag keeps the record's LastModified value as text. It is later converted
                    // with Convert.ToInt32 and sent with update and delete calls, which can report
                    // UpdatedByOtherUser.
                    DeadlinesDataGrid.Rows[newRow].Cells[deadl.LangCode].Tag = deadl.LastModified.ToString();
                    // A display order of 0 or less leaves the cell empty, which the change handler
                    // reads back as -1.
                    if (deadl.DisplayOrder > 0)
                        {
                        DeadlinesDataGrid.Rows[newRow].Cells["DisplayOrder"].Value = deadl.DisplayOrder;
                        }
                    prevId = deadl.DeadlineId;
                    }
                }
            // User edits are registered again only once the whole grid is loaded.
            registerChanges = true;
            }

        // -------------------------------
        // SetFont()
        // -------------------------------
        private void SetFont()
            {
            Utils.SetFont(this);

            // set to false priorly to be able to set different header style
            DeadlinesDataGrid.EnableHeadersVisualStyles = false;

            DeadlinesDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            DeadlinesDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(DeadlinesDataGrid.Font, FontStyle.Bold);
            foreach (DataGridViewColumn dgvCol in DeadlinesDataGrid.Columns)
                {
                // Any column narrower than its bold header text is widened to the text width plus
                // 10. Example: a 200-pixel column under a 230-pixel header becomes 240 pixels
                // wide.
                float len = System.Windows.Forms.TextRenderer.MeasureText(dgvCol.HeaderText, DeadlinesDataGrid.ColumnHeadersDefaultCellStyle.Font).Width;
                if (dgvCol.Width <len)
                    {
                    dgvCol.Width = (int)len + 10;
                    }
                }

            }

        // -------------------------------
        // SetLabels()
        // -------------------------------
        private void SetLabels()
            {
            // The Custom1 product shows a different window title, taken from another label key.
            if (Globals.productCustomization == ProductCustomizationType.Custom1)
                {
                Text = Utils.AppLabel("Deadlines (days)", "C1-15");
                }
            else
                {
                Text = Utils.AppLabel("Deadlines", "25");
                }
            CloseButton.Text = Utils.AppLabel("Close", "104");
            Utils.SetText(toolTip1, this.ExportButton, "47", "47a");
            Utils.SetText(toolTip1, this.ImportButton, "48", "48a");

            // Centres the three buttons with 6-pixel gaps. Example: a form width of 700 and three
            // 118-pixel buttons give (700 - 354 - 12) / 2 = 167.
            int middle = (this.Width - ExportButton.Width - 6 - ImportButton.Width - 6 - CloseButton.Width) / 2;
            // A form too narrow for the buttons starts them at 5 pixels instead of at a zero or
            // negative offset.
            if (middle <= 0) middle = 5;
            ExportButton.Left = middle;
            // Import and then Close are placed to the right of Export, 6 pixels apart, which
            // replaces the Close position set in FillGrid.
            Utils.PlaceRight(ImportButton, ExportButton, 6, true, false);
            Utils.PlaceRight(CloseButton, ImportButton, 6, true, false);
            }

        // -------------------------------
        // DataGridView_CellBeginEdit
        // ---------------------------------
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
            {
            // An edit started while the flag is off leaves origCellValue as it was.
            if (registerChanges)
                {
                DataGridView dg = (DataGridView)sender;
                // An empty cell is stored as "", the same value the change handler compares
                // against.
                if (dg[e.ColumnIndex, e.RowIndex].Value == null)
                    {
                    origCellValue = "";
                    }
                else
                    {
                    origCellValue = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
                    }
                }
            }


        // -------------------------------
        // DataGridView_CellValueChanged
        // -------------------------------
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
            {
            if (registerChanges)
                {
                // Cleared first so that the cell writes below, including restored values and a new
                // DeadlineId, do not re-enter this handler; every return path sets it back to
                // true.
                registerChanges = false;
                DataGridView dg = (DataGridView)sender;
                int id = 0;
                string newValue = "";
                // A null cell counts as an empty string from here on.
                if (dg[e.ColumnIndex, e.RowIndex].Value != null)
                    {
                    newValue = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
                    }

                // first of all let's check for duplicates
                if (dg.Columns[e.ColumnIndex].Name != "DisplayOrder" && dg[e.ColumnIndex, e.RowIndex].Value != null)
                    {
                    // Names must be unique within a language column. Any other row with the same
                    // text makes the handler show an error, put origCellValue back and stop
                    // without touching the database. DisplayOrder values may repeat.
                    for (int r = 0; r < dg.RowCount; r++)
                        {
                        if (r != e.RowIndex && dg[e.ColumnIndex, r].Value != null && dg[e.ColumnIndex, r].Value.ToString() == newValue)
                            {
                            MessageBox.Show(string.Format(Utils.AppMessage("38"), newValue), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            registerChanges = true;
                            return;
                            }
                        }
                    }

                // A row without a DeadlineId has never been saved. It gets the highest id in the
                // database plus one, written into the hidden cell so that later cells of the same
                // row reuse it. Example: a highest id of 12 gives 13.
                if (dg.Rows[e.RowIndex].Cells["DeadlineId"].Value == null || dg.Rows[e.RowIndex].Cells["DeadlineId"].Value.ToString() == "")
                    {
                    // this is a new item
                    id = DBHandler.getMaxDeadlineId() + 1;
                    dg.Rows[e.RowIndex].Cells["DeadlineId"].Value = id;
                    }
                else
                    {
                    // The cast holds because both FillGrid and the branch above store an int in
                    // this cell.
                    id = (int)dg.Rows[e.RowIndex].Cells["DeadlineId"].Value;
                    }

                // -1 means no display order.
                int displayOrder = -1;
                // DisplayOrder is checked on every change in the row, not only when that column is
                // edited. An empty cell keeps -1. Text that is not an integer is refused: the
                // DisplayOrder cell is set back to origCellValue and nothing is saved.
                if (dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value != null && 
                    dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value.ToString() != "" && 
                    !int.TryParse(dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value.ToString(), out displayOrder))
                    {
                    MessageBox.Show(Utils.AppMessage("29b"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value = origCellValue; 
                    registerChanges = true;
                    return;
                    }

                // Typing a name into an empty language cell creates that language's record, with
                // the row's current display order. The tag returned by the insert goes into the
                // cell's Tag, and a failed insert restores the cell.
                if (origCellValue == "" && newValue != "" && e.ColumnIndex >= langColFrom && e.ColumnIndex <= langColTo)
                    {
                    int newTag = 0;
                    switch (DBHandler.insertDeadline(id, dg.Columns[e.ColumnIndex].Name, newValue, displayOrder, out newTag, true))
                        {
                        case RecordUpdateStateType.Successful:
                            dg[e.ColumnIndex, e.RowIndex].Tag = newTag;
                            break;
                        case RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("39"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        }
                    }
                else
                    {
                    // edit
                    if ((origCellValue == "" && newValue != "") || 
                        (origCellValue != "" && newValue != "") ||
                        (origCellValue != "" && newValue == "" && (e.ColumnIndex < langColFrom || e.ColumnIndex > langColTo)))
                        {
                        // Three cases reach this point: a name changed to another non-empty name,
                        // and a DisplayOrder value that was set, changed or cleared. Clearing a
                        // language cell goes to the delete branch further down.
                        string langCode = "";
                        int newTag = 0;
                        string name = ""; 
                        bool updateIt = false;

                        // For a language column, the update targets that language's record and
                        // sends the cell's own Tag as the version.
                        if (e.ColumnIndex >= langColFrom && e.ColumnIndex <= langColTo)
                            {
                            // if it's one of the language columns we get the content of the cell as the new name
                            langCode = dg.Columns[e.ColumnIndex].Name;
                            newTag = Convert.ToInt32(dg[e.ColumnIndex, e.RowIndex].Tag);
                            name = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
                            updateIt = true; 
                            }
                        else
                            {
                            // if it's the displayOrder we have to find one language column with non-empty value
                            for (int i = langColFrom; i <= langColTo; i++)
                                {
                                // langCode and name stay empty for a display-order change. A row
                                // whose language cells are all empty has no record, so nothing is
                                // sent.
                                if (dg[i, e.RowIndex].Value != null && dg[i, e.RowIndex].Value.ToString() != "")
                                    {
                                    updateIt = true; 
                                    }
                                }
                            }
                        if (updateIt)
                            {
                            // The Tag sent is the edited cell's own. A Tag that was never set
                            // converts to 0.
                            switch (DBHandler.updateDeadline(new DeadlineType(id, langCode, name, displayOrder, Convert.ToInt32(dg[e.ColumnIndex, e.RowIndex].Tag)), out newTag))
                                {
                                case RecordUpdateStateType.Successful:
                                    // After a display-order update (empty langCode), every cell of
                                    // the row takes the returned tag; after a name update, only
                                    // the edited cell does.
                                    foreach (DataGridViewCell cell in dg.Rows[e.RowIndex].Cells)
                                        {
                                        if (langCode == "" || cell.ColumnIndex == e.ColumnIndex)
                                            {
                                            cell.Tag = newTag;
                                            }
                                        }
                                    break;
                                case RecordUpdateStateType.Unsuccessful:
                                    MessageBox.Show(Utils.AppMessage("39"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                    break;
                                case RecordUpdateStateType.UpdatedByOtherUser:
                                    MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    // When another user changed the record, the whole grid is
                                    // reloaded from the database, which also drops this edit.
                                    FillGrid();
                                    break;
                                }
                            } 
                        }
                    else
                        {
                        // When both the old and the new text are empty, nothing is saved.
                        if (origCellValue != "" && newValue == "")
                            {
                            if (dg.Columns[e.ColumnIndex].Name != "DisplayOrder")
                                {
                                // Clearing a language cell deletes only that language's record for
                                // the deadline; the other languages in the row stay.
                                switch (DBHandler.deleteDeadline(new DeadlineType(id, dg.Columns[e.ColumnIndex].Name, "", displayOrder, Convert.ToInt32(dg[e.ColumnIndex, e.RowIndex].Tag))))
                                    {
                                    case RecordUpdateStateType.Successful:
                                        // Without a Tag the cell counts as having no record, so
                                        // typing a name into it again takes the insert path.
                                        dg[e.ColumnIndex, e.RowIndex].Tag = null;
                                        break;
                                    case RecordUpdateStateType.Unsuccessful:
                                        MessageBox.Show(Utils.AppMessage("36"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                        break;
                                    case RecordUpdateStateType.CannotDelete:
                                        // CannotDelete shows the database layer's own last error
                                        // text instead of a fixed message.
                                        MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                        break;
                                    case RecordUpdateStateType.UpdatedByOtherUser:
                                        MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        FillGrid();
                                        break;
                                    }
                                }
                            else
                                {
                                int newTag = 0;
                                switch (DBHandler.updateDeadline(new DeadlineType(id, dg.Columns[e.ColumnIndex].Name, newValue, displayOrder, Convert.ToInt32(dg[e.ColumnIndex, e.RowIndex].Tag)), out newTag))
                                    {
                                    case RecordUpdateStateType.Successful:
                                        foreach (DataGridViewCell cell in dg.CurrentRow.Cells)
                                            {
                                            cell.Tag = newTag;
                                            }
                                        break;
                                    case RecordUpdateStateType.Unsuccessful:
                                        MessageBox.Show(Utils.AppMessage("39"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                        break;
                                    case RecordUpdateStateType.UpdatedByOtherUser:
                                        MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        FillGrid();
                                        break;
                                    }
                                }
                            }
                        }
                    } 
                registerChanges = true; 
                }
            }

        // -------------------------------
        // DeleteRow()
        // returns true if the row has been deleted
        // -------------------------------
        private bool DeleteRow(DataGridView dg, int curRow)
            {
            // True only when the user confirmed the deletion and every filled language cell's
            // record was deleted and committed.
            bool ret = true;
            DataGridViewRow row = dg.Rows[curRow];
            // A row without a DeadlineId was never saved, so false is returned and the caller
            // keeps the row.
            if (row.Cells["DeadlineId"].Value != null)
                {
                int id = (int)row.Cells["DeadlineId"].Value;
                // A deadline that is still in use is refused before the user is asked, with the
                // database layer's last error message.
                if (DBHandler.deadlineIsUsed(id))
                    {
                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                    }
                if (MessageBox.Show(Utils.AppMessage("35"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                    // All language records are deleted inside one collective transaction, so a
                    // failure on any one of them rolls back those already deleted.
                    DBHandler.beginCollectiveTransaction();

                    // The column index c runs from 0 because the language columns come first in
                    // the grid. Example: two language columns give langColTo - langColFrom + 1 =
                    // 2, so c is 0 and then 1.
                    for (int c = 0; c < langColTo-langColFrom+1; c++)
                        {
                        // Empty cells, and cells cleared since, have no record, so there is nothing
                        // to delete.
                        if (row.Cells[c].Value != null && row.Cells[c].Value.ToString() != "")
                            {
                            // Each delete sends the cell's Tag as the version and 0 as the display
                            // order; a Successful result leaves ret true.
                            switch (DBHandler.deleteDeadline(new DeadlineType(id, dg.Columns[c].Name, "", 0, Convert.ToInt32(row.Cells[c].Tag))))
                                {
                                case RecordUpdateStateType.Unsuccessful:
                                    MessageBox.Show(Utils.AppMessage("36"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    ret = false;
                                    break;
                                case RecordUpdateStateType.CannotDelete:
                                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    ret = false;
                                    break;
                                case RecordUpdateStateType.UpdatedByOtherUser:
                                    MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    ret = false;
                                    FillGrid();
                                    break;
                                }
                            // The first failed delete ends the loop, rolls the transaction back
                            // and keeps the row in the grid.
                            if (!ret)
                                {
                                DBHandler.rollbackCollectiveTransaction();
                                return false;
                                }
                            }
                        }
                    DBHandler.commitCollectiveTransaction();
                    ret = true;
                    }
                else
                    {
                    // Answering No keeps the row.
                    ret = false;
                    }
                }
            else
                {
                ret = false;
                }
            return ret;
            }

        // -------------------------------
        // DataGridView_UserDeletingRow()
        // -------------------------------
        private void DataGridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
            {
            DataGridView dg = (DataGridView)sender;
            // Cancelling keeps the row in the grid when DeleteRow returns false; otherwise the
            // grid removes the row itself.
            e.Cancel = !DeleteRow(dg, e.Row.Index); 
            }

        // -------------------------------------
        // MenuDeleteHandler()
        // -------------------------------------
        private void MenuDeleteHandler(object sender, EventArgs e)
            {
            DataGridView dg = DeadlinesDataGrid;
            // When no whole row is selected, the current row is selected so the menu deletes it,
            // but only if it has been saved.
            if (dg.SelectedRows.Count == 0 && dg.CurrentRow != null && dg.CurrentRow.Cells["DeadlineId"].Value != null)
                {
                dg.CurrentRow.Selected = true;
                }

            if (dg.SelectedRows.Count > 0)
                {
                DataGridViewSelectedRowCollection selRows = dg.SelectedRows;
                for (int i = 0; i < selRows.Count; i++)
                    {
                    // Rows with index -1 or without a DeadlineId are skipped. Each other row is
                    // removed from the grid only after DeleteRow succeeds.
                    if (selRows[i].Index > -1 && selRows[i].Cells["DeadlineId"].Value != null && DeleteRow(dg, selRows[i].Index))
                        {
                        dg.Rows.Remove(dg.Rows[selRows[i].Index]);
                        }
                    }
                }
            }

        // -------------------------------
        // DataGridView_CellMouseDown()
        // -------------------------------
        private void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
            {
            DataGridView dg = (DataGridView)sender;
            // Only a right click on a data row opens the menu; e.RowIndex is -1 on the column
            // header.
            if (e.RowIndex != -1 && e.Button == MouseButtons.Right)
                {
                // A click on the row header has ColumnIndex -1, so the first column is used
                // instead.
                int col = e.ColumnIndex == -1 ? 0 : e.ColumnIndex;
                // The current cell moves only when no rows are selected, so an existing row
                // selection stays the target of Delete.
                if (dg.SelectedRows.Count == 0)
                    {
                    dg.CurrentCell = dg.Rows[e.RowIndex].Cells[col];
                    }
                // A new menu is built on each right click and shown at the mouse position, in grid
                // coordinates.
                Point curPos = dg.PointToClient(Cursor.Position);

                ContextMenuStrip cms = new ContextMenuStrip();
                cms.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Delete", "136"), null, new EventHandler(MenuDeleteHandler)));

                cms.Show(dg, curPos);
                }
            }

        // -------------------------------
        // FileColumns()
        // -------------------------------
        // The columns in the order of an exported or imported line's fields: ENG first, as the
        // header names it, then the others in column index order, whichever language the grid
        // shows first.
        private List<DataGridViewColumn> FileColumns()
            {
            // Example: the columns ITA, ENG, DisplayOrder, DeadlineId come back as ENG, ITA,
            // DisplayOrder, DeadlineId, which matches the export header when ITA is the
            // legislation language.
            return DeadlinesDataGrid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.Name == "ENG" ? 0 : 1).ToList();
            }

        // -------------------------------
        // ExportButton_Click()
        // -------------------------------
        private void ExportButton_Click(object sender, EventArgs e)
            {
            string dirName;
            SaveFileDialog saveFileDlg = new SaveFileDialog();
            // There is no prompt before overwriting; File.WriteAllLines below replaces an existing
            // file.
            saveFileDlg.OverwritePrompt = false;
            saveFileDlg.Filter = Utils.AppLabel("csv files", "49b") + "|*.csv";
            saveFileDlg.Title = Utils.AppLabel("Specify csv file", "49");
            if (Globals.LastExportDir != "")
                {
                saveFileDlg.InitialDirectory = Globals.LastExportDir;
                }
            else
                {
                saveFileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

            // The dialog result is not checked. After a cancel, FileName stays this bare default
            // name, whose directory part is "", so the test below skips the export.
            saveFileDlg.FileName = "deadlines.csv";
            saveFileDlg.ShowDialog();

            dirName = Path.GetDirectoryName(saveFileDlg.FileName);

            if (dirName != "" && Directory.Exists(dirName))
                {
                Cursor.Current = Cursors.WaitCursor;
                // The chosen folder becomes the starting folder of later export and import
                // dialogs.
                Globals.LastExportDir = dirName;
                string cvsFileName = saveFileDlg.FileName;
                try
                    {
                    List<string> lines = new List<string>();
                    // The header is a # line, which the import skips. It names the four fields
                    // that a line holds when the grid has two language columns.
                    string line = "#ENG;" + Globals.Settings.LegislationLang + ";DisplayOrder;Id"; 

                    lines.Add(line);
                    List<DataGridViewColumn> fileColumns = FileColumns();
                    for (int r = 0; r < DeadlinesDataGrid.RowCount; r++)
                        {
                        // Rows without a DeadlineId, such as the empty new row at the bottom, are
                        // not written. Each written line has one field for each grid column, the
                        // hidden DeadlineId included, in FileColumns order.
                        if (DeadlinesDataGrid.Rows[r].Cells["DeadlineId"].Value != null)
                            {
                            string tmpLine = "";
                            foreach (DataGridViewCell cell in fileColumns.Select(c => DeadlinesDataGrid.Rows[r].Cells[c.Index]))
                                {
                                // Cells are written in FileColumns order, and each line ends with a
                                // separator. For example, "Name;Nome;5;12;"
                                // splits into 5 fields.
                                tmpLine += (cell.Value == null ? "" : cell.Value.ToString()) + ";";
                                }
                            lines.Add(tmpLine);
                            }
                        }
                    // Encoding.Default is the same encoding the import reads with.
                    File.WriteAllLines(cvsFileName, lines.ToArray(), Encoding.Default);
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(Utils.AppMessage("137"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                catch
                    {
                    // Any failure while building or writing the file resets the cursor and shows a
                    // general error.
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(Utils.AppMessage("138"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }



        // -------------------------------
        // ImportButton_Click()
        // -------------------------------
        private void ImportButton_Click(object sender, EventArgs e)
            {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = Utils.AppLabel("CSV files", "49b") + "|*.csv";
            openFileDlg.Title = Utils.AppLabel("Select CSV file", "49a");
            if (Globals.LastExportDir != "")
                {
                openFileDlg.InitialDirectory = Globals.LastExportDir;
                }
            else
                {
                openFileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
            openFileDlg.ShowDialog();
            string dirName = "";
            string fileName = "";

            // The dialog result is ignored. A cancelled dialog leaves FileName empty, so dirName
            // stays "" and nothing happens.
            if (openFileDlg.FileName != "")
                {
                fileName = openFileDlg.FileName;
                dirName = Path.GetDirectoryName(fileName);
                }

            if (dirName != "" && Directory.Exists(dirName))
                {
                if (File.Exists(fileName))
                    {
                    Globals.LastExportDir = dirName;
                    try
                        {
                        // Lines are read with Encoding.Default, the encoding the export writes
                        // with.
                        string[] lines = File.ReadAllLines(fileName, Encoding.Default);
                        // The fields are read in the order the export writes them.
                        List<DataGridViewColumn> fileColumns = FileColumns();

                        // Each line's fields are saved as they are written into the grid, so an
                        // error that stops the loop keeps the lines already imported. An empty
                        // line makes Substring throw, which ends the import through the catch
                        // below.
                        foreach (string curLine in lines)
                            {
                            // lines starting with # are comments
                            if (curLine.Substring(0, 1) != "#")
                                {
                                string[] details = curLine.Split(';');
                                // Example: with four grid columns a line needs 5 split fields,
                                // such as "A;B;3;7;". A line of any other length stops the import
                                // at that point, after the earlier lines have been saved.
                                if (details.Length != DeadlinesDataGrid.Columns.Count + 1)  // + 1 because of the trailing separator
                                    {
                                    MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    return;
                                    }
                                int rowNr = DeadlinesDataGrid.Rows.Count;
                                int rr = 0;
                                bool found = false;
                                for (int r = 0; r < rowNr; r++)
                                    {
                                    // Length - 3 covers the language columns but not DisplayOrder
                                    // and Id. A line counts as already present when any one of
                                    // its names equals the same cell in any row.
                                    for (int i = 0; i < details.Length - 3; i++)
                                        {
                                        if (DeadlinesDataGrid.Rows[r].Cells[fileColumns[i].Index].Value != null && DeadlinesDataGrid.Rows[r].Cells[fileColumns[i].Index].Value.ToString() == details[i])
                                            {
                                            found = true;
                                            break;
                                            }
                                        }
                                    if (found)
                                        {
                                        break;
                                        }
                                    }

                                // A line with no matching name goes into the grid's new row. Its
                                // id field is never read, because the change handler assigns the
                                // id.
                                if (!found)
                                    {
                                    // Fields 0 to Length - 3 are written: the names and
                                    // DisplayOrder, but not the id or the empty last field.
                                    // Example: 5 fields write fields 0, 1 and 2.
                                    rr = DeadlinesDataGrid.NewRowIndex;
                                    for (int i = 0; i < details.Length - 2; i++)
                                        {
                                        // Making the target the current cell lets the dirty
                                        // notification and EndEdit below apply to it.
                                        DeadlinesDataGrid.CurrentCell = DeadlinesDataGrid.Rows[rr].Cells[fileColumns[i].Index];
                                        // Writes made by code do not raise CellBeginEdit, so the
                                        // old value is set to "" by hand. The change handler then
                                        // takes the insert path for a name and the display-order
                                        // path for DisplayOrder.
                                        origCellValue = "";
                                        // Setting Value raises CellValueChanged, which saves the
                                        // field. The names come before DisplayOrder in
                                        // FileColumns, so they are inserted with display order -1,
                                        // and the DisplayOrder field then updates the row.
                                        DeadlinesDataGrid.Rows[rr].Cells[fileColumns[i].Index].Value = details[i];
                                        // Marking the cell dirty and then ending the edit makes
                                        // the grid treat the write as a committed user edit of the
                                        // current cell.
                                        DeadlinesDataGrid.NotifyCurrentCellDirty(true);
                                        DeadlinesDataGrid.EndEdit();
                                        DeadlinesDataGrid.NotifyCurrentCellDirty(false);
                                        }
                                    DeadlinesDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                                    }
                                }
                            }
                        MessageBox.Show(Utils.AppMessage("140"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    catch (Exception)
                        {
                        // Any exception, such as one from an empty line, shows the same message as
                        // a wrong field count; lines handled before it stay saved.
                        MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                else
                    {
                    // A path whose folder exists but whose file does not is reported with the same
                    // message.
                    MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
    }
