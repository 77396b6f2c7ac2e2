/*
 * Lets the user maintain audit functions in a grid: one row per function, one column per shown
 * language holding that function's name, an Auditor checkbox, an approval hierarchy cell and a
 * hidden FunctionId. Loading checks the database connection, and FillGrid then rebuilds the
 * columns and rows. Each later cell edit starts in DataGridView_CellBeginEdit, which saves the old
 * value and tag, and ends in DataGridView_CellValueChanged, which turns the change into an insert,
 * update or delete through DBHandler and puts the old value back if that fails. The approval
 * hierarchy is picked in a combo box placed over the cell, and rows are removed with the Delete
 * key or a context menu. Export and import move the grid to and from a semicolon-separated file,
 * and imported rows go through the same value-changed handler; the registerChanges flag keeps cell
 * writes made by code from reaching the database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SafetyAudit
{
    public partial class AuditFunctionsForm : Form
    {
        /// <summary>
        /// While false, DataGridView_CellValueChanged and DataGridView_CellBeginEdit do nothing. It
        /// starts false, is switched on only at the end of FillGrid, and is switched off again
        /// while the value-changed handler runs, so cell writes made by code do not cause further
        /// database calls.
        /// </summary>
        private bool registerChanges=false;
        /// <summary>
        /// Text of the edited cell before the edit, or "" if it was empty. It chooses between
        /// insert, update and delete, and it is written back into the cell when a database call
        /// fails. Import resets it to "" for each cell so that imported values are treated as new.
        /// </summary>
        private string origCellValue = "";
        /// <summary>
        /// Tag of the edited cell before the edit, or "" if it had none; it is written back into
        /// the hierarchy cell when an Auditor or hierarchy update fails.
        /// </summary>
        private string origTag = "";
        /// <summary>
        /// Cleared while displayHierarchyCombo rebinds the combo and sets its starting selection,
        /// so that the SelectedIndexChanged events raised by those steps write nothing to the
        /// database.
        /// </summary>
        private bool hierarchyComboAct = false;
        ToolTip toolTip1 = new ToolTip();
        /// <summary>
        /// Indexes of the first and last language columns, set by FillGrid and used by
        /// ProcessCmdKey to move out of the combo box with Tab. They stay -1 if no language column
        /// was added.
        /// </summary>
        int langColFrom = -1;
        int langColTo = -1;

        /// <summary>
        /// The designer wiring has to exist before the grid and the value-changed handler are
        /// passed to MonoGrid.
        /// </summary>
        public AuditFunctionsForm()
        {
            InitializeComponent();
            MonoGrid.Attach(AuditFunctionsDataGrid, DataGridView_CellValueChanged);
            MonoGrid.AttachUserEvents(AuditFunctionsDataGrid);
        }

        /// <summary>
        /// Clears and rebuilds the whole grid from the database. It is called on load and again
        /// when a save reports UpdatedByOtherUser, so any edit that was not saved is lost. The
        /// column order is: language columns, Auditor, ApprovalHierarchy, and FunctionId last.
        /// ProcessCmdKey, the import field mapping and the width loop all depend on this order.
        /// </summary>
        private void FillGrid()
        {
            // Set up columns for languages, auditor and approval hierarchy
            //     Set column header for selected language first 
            AuditFunctionsDataGrid.Rows.Clear();
            // Rows are cleared before columns, because the row cells belong to the columns being
            // removed.
            AuditFunctionsDataGrid.Columns.Clear();
            AuditFunctionsDataGrid.Refresh();
            bool found = false;
            langColFrom = -1;
            langColTo = -1;
            // OrderBy is a stable sort, so the current language comes first and the rest keep
            // their order. For example, if the current language is the legislation language, its
            // column comes before ENG.
            foreach (SafetyAuditTypes.LanguageType lng in Globals.AllLangs.OrderBy(l => l.Code == Globals.CurrentLanguage ? 0:1))
            {
                // From the known languages, only ENG and the legislation language get a column;
                // the rest are left out.
                if (lng.Code=="ENG" || lng.Code==Globals.Settings.LegislationLang)
                {
                    AuditFunctionsDataGrid.Columns.Add(lng.Code, lng.Name);
                    // The first language column added sets langColFrom, and each added column
                    // moves langColTo, so the two end up spanning all language columns.
                    if (langColFrom == -1)
                    {
                        langColFrom = AuditFunctionsDataGrid.Columns[lng.Code].Index;
                    }
                    langColTo = AuditFunctionsDataGrid.Columns[lng.Code].Index;
                }
            }
            // Languages found in files but missing from AllLangs get columns after the known ones.
            // The inner loop is a plain search by language code.
            foreach (SafetyAuditTypes.LanguageType lng in Globals.AllFileLangs)
            {
                found = false;
                foreach (SafetyAuditTypes.LanguageType l in Globals.AllLangs)
                {
                    if (lng.Code == l.Code)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    AuditFunctionsDataGrid.Columns.Add(lng.Code, lng.Name);
                    if (langColFrom == -1)
                    {
                        langColFrom = AuditFunctionsDataGrid.Columns[lng.Code].Index;
                    }
                    langColTo = AuditFunctionsDataGrid.Columns[lng.Code].Index;
                }
            }
            DataGridViewCheckBoxColumn chkCol = new DataGridViewCheckBoxColumn();
            chkCol.Name = "Auditor";
            chkCol.HeaderText = Utils.AppLabel("Auditor", "69a");
            // String true and false values match f.Auditor.ToString(), and the comparisons with
            // "True" used elsewhere when the checkbox is read.
            chkCol.FalseValue = "False";
            chkCol.TrueValue = "True";
            chkCol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            AuditFunctionsDataGrid.Columns.Add(chkCol);
            AuditFunctionsDataGrid.Columns.Add("ApprovalHierarchy", Utils.AppLabel("Appr.Hierarchy", "70"));
            // Holds the database id of the function. A null or empty value marks a row that has
            // not been saved yet.
            AuditFunctionsDataGrid.Columns.Add("FunctionId", "Function Id");
            AuditFunctionsDataGrid.Columns["FunctionId"].Visible = false;

            // All columns except the last, the hidden FunctionId, get a width of 200.
            for (int i = 0; i < AuditFunctionsDataGrid.Columns.Count - 1; i++)
            {
                AuditFunctionsDataGrid.Columns[i].Width = 200;
            }
            // Sizes the form to fit the columns. Five columns (two languages, Auditor, hierarchy,
            // Id) give (5 − 1) × 200 + 100 = 900. The result is capped at the working-area width
            // minus 200, so a working area 1024 wide gives 824.
            int columnWidth = (AuditFunctionsDataGrid.ColumnCount - 1) * 200 + 100;
            if (columnWidth < Screen.PrimaryScreen.WorkingArea.Width - 200)
            {
                Width = columnWidth;
            }
            else
            {
                Width = Screen.PrimaryScreen.WorkingArea.Width - 200;
            }
            // This position is temporary; SetLabels lays the buttons out again right after
            // FillGrid on load and after each reload.
            CloseButton.Left = Width / 2 - 50;
            Height = 400;
            StartPosition = FormStartPosition.CenterScreen;

            // Rows.Add and the cell writes below raise CellValueChanged. With the flag off they
            // change the grid only.
            registerChanges = false;
            // The database gives one record per function and language. Records with the same
            // FunctionId must come one after another to land in the same row; otherwise the
            // function gets a new row each time its id comes up again.
            Collection<SafetyAuditTypes.AuditFunctionType> all = DBHandler.readAllAuditFunctions("");
            int prevId = -1;
            int row = -1;
            foreach (var f in all)
            {
                // Records in a language without a column are skipped completely. They do not even
                // update prevId.
                if (AuditFunctionsDataGrid.Columns[f.LangCode] != null)
                {
                    if (f.FunctionId != prevId)
                    {
                        row += 1;
                        AuditFunctionsDataGrid.Rows.Add();
                        AuditFunctionsDataGrid.Rows[row].Cells["FunctionId"].Value = f.FunctionId;
                    }
                    // The tag keeps the record's LastModified value as text. The update and delete
                    // paths in DataGridView_CellValueChanged turn it back into an int and send it
                    // to DBHandler.
                    AuditFunctionsDataGrid.Rows[row].Cells[f.LangCode].Tag = f.LastModified.ToString();
                    AuditFunctionsDataGrid.Rows[row].Cells[f.LangCode].Value = f.Name;
                    // Every language record of a function sets the Auditor cell again, so the last
                    // record read decides its value.
                    AuditFunctionsDataGrid.Rows[row].Cells["Auditor"].Value = f.Auditor.ToString();
                    // Levels 1 to 3 are shown as digits, and 9 is shown as the localized auditor
                    // label. The tag always holds the number. Any other value, including 0, leaves
                    // the cell and its tag empty.
                    if (f.ApprovalHierarchy > 0)
                    {
                        if (f.ApprovalHierarchy <= 3)
                        {
                            AuditFunctionsDataGrid.Rows[row].Cells["ApprovalHierarchy"].Tag = f.ApprovalHierarchy;
                            AuditFunctionsDataGrid.Rows[row].Cells["ApprovalHierarchy"].Value = f.ApprovalHierarchy.ToString();
                        }
                        else if (f.ApprovalHierarchy == 9)
                        {
                            AuditFunctionsDataGrid.Rows[row].Cells["ApprovalHierarchy"].Tag = f.ApprovalHierarchy;
                            AuditFunctionsDataGrid.Rows[row].Cells["ApprovalHierarchy"].Value = Utils.AppLabel("Auditor", "70a");
                        }
                    }
                    prevId = f.FunctionId;
                }
            }
            // From here on, user edits are saved to the database.
            registerChanges = true;
        }

        /// <summary>
        /// Headers are shown bold and blue. Must run after FillGrid, because it widens only the
        /// columns that exist then.
        /// </summary>
        private void SetFont()
        {
            // Set machine font
            Utils.SetFont(this);
            AuditFunctionsDataGrid.EnableHeadersVisualStyles = false;
            AuditFunctionsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            AuditFunctionsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(AuditFunctionsDataGrid.Font, FontStyle.Bold);
            foreach (DataGridViewColumn c in AuditFunctionsDataGrid.Columns)
            {
                // Widens a column whose bold header text is wider than the column, plus 10 pixels
                // of padding. A 200-wide column with a header measured at 230 becomes 240.
                int width = TextRenderer.MeasureText(c.HeaderText, AuditFunctionsDataGrid.ColumnHeadersDefaultCellStyle.Font).Width;
                if (c.Width < width)
                {
                    c.Width = width + 10;
                }
            }
        }

        /// <summary>
        /// Sets localized texts and centres the Export, Import and Close buttons along the form's
        /// width.
        /// </summary>
        private void SetLabels()
        {
            Text = Utils.AppLabel("Audit Functions", "21");
            CloseButton.Text = Utils.AppLabel("Close", "104");
            Utils.SetText(toolTip1, ExportButton, "47", "47a");
            Utils.SetText(toolTip1, ImportButton, "48", "48a");
            // Half of the width left after the three buttons and the two 6-pixel gaps. For Width
            // 900 and buttons 118 wide, (900 − 354 − 12) / 2 = 267. A form too narrow for the
            // buttons falls back to 5.
            int maxCenterWidth = (Width - ExportButton.Width - 6 - ImportButton.Width - 6 - CloseButton.Width) / 2;
            if (maxCenterWidth <= 0)
            {
                maxCenterWidth = 5;
            }
            ExportButton.Left = maxCenterWidth;
            // Import is placed right of Export, and Close right of Import, each with a 6-pixel
            // gap, so moving Export moves the whole row.
            Utils.PlaceRight(ImportButton, ExportButton, 6, true, false);
            Utils.PlaceRight(CloseButton, ImportButton, 6, true, false);
        }

        private void AuditFunctions_Load(object sender, EventArgs e)
        {
            // Without a database connection the form shows a message and closes before any column
            // is built.
            if (DBHandler.isConnectedToDB())
            {
                FillGrid();
                // Five columns mean exactly two language columns. A sixth means another language,
                // but the CSV header written by ExportButton_Click names only ENG and the
                // legislation language, so import and export are turned off.
                if (AuditFunctionsDataGrid.Columns.Count > 5)
                {
                    ExportButton.Enabled = false;
                    ImportButton.Enabled = false;
                }
                SetLabels();
                // SetFont comes after SetLabels and FillGrid, because it measures the headers of
                // the columns that now exist.
                SetFont();
            }
            else
            {
                MessageBox.Show(
                    Utils.AppMessage("1"),
                    Properties.Resources.ApplicationTitle + " v" + Properties.Resources.ApplicationVersion);
                Close();
            }
        }


        /// <summary>
        /// Saves the cell's old value and tag before the user changes it, for
        /// DataGridView_CellValueChanged to compare against and to restore on failure.
        /// </summary>
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (registerChanges)
            {
                DataGridView g = (DataGridView)sender;
                // Editing the hierarchy cell opens the combo box over it instead of typing. Row
                // and column indexes below 0 belong to headers.
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && g.Columns[e.ColumnIndex].Name == "ApprovalHierarchy")
                {
                    displayHierarchyCombo(e.RowIndex, e.ColumnIndex);
                }
                // origTag is reset first, so an empty cell leaves both saved values as "", even if
                // it has a tag.
                origTag = "";
                if (g[e.ColumnIndex, e.RowIndex].Value == null)
                {
                    origCellValue = "";
                }
                else
                {
                    if (g[e.ColumnIndex, e.RowIndex].Tag != null)
                    {
                        origTag = g[e.ColumnIndex, e.RowIndex].Tag.ToString();
                    }
                    origCellValue = g[e.ColumnIndex, e.RowIndex].Value.ToString();
                }
            }
        }

        /// <summary>
        /// Runs after each committed cell change, whether the user typed it or code wrote it.
        /// Language columns lead to a per-language insert, update or delete. The Auditor and
        /// hierarchy columns lead to a function-wide update. The flag is turned off for the whole
        /// run, because restoring values and reloading write to cells and raise this event again.
        /// </summary>
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (registerChanges)
            {
                registerChanges = false;
                var g = (DataGridView)sender;
                int functionId = 0;

                // Specified audit function name in any language (must be unique - no double values allowed!)
                string name = "";

                // Determine Auditor
                bool Auditor = false;
                // The checkbox value is a string, because of the TrueValue and FalseValue set in
                // FillGrid; null counts as not an auditor.
                if (g.Rows[e.RowIndex].Cells["Auditor"] is DataGridViewCheckBoxCell auditorCell)
                {
                    if (auditorCell.Value != null)
                    {
                        Auditor = (auditorCell.Value.ToString() == "True");
                    }
                }
                // Any column that is neither Auditor nor ApprovalHierarchy is a language column.
                // The hidden FunctionId is never edited by the user.
                if (g.Columns[e.ColumnIndex].Name != "Auditor" && g.Columns[e.ColumnIndex].Name != "ApprovalHierarchy")
                {
                    if (g[e.ColumnIndex, e.RowIndex].Value != null)
                    {
                        if (g[e.ColumnIndex, e.RowIndex].Value != null)
                        {
                            name = g[e.ColumnIndex, e.RowIndex].Value.ToString();
                        }
                        // Looks for the same text in the same language column of every other row.
                        // The comparison is exact and case-sensitive, so "Welder" and "welder"
                        // count as different names. On a match the old text is put back, and the
                        // flag is turned on again before the early return.
                        for (int i = 0; i < g.RowCount; i++)
                        {
                            if (i != e.RowIndex && g[e.ColumnIndex, i].Value != null && g[e.ColumnIndex, i].Value.ToString() == name)
                            {
                                MessageBox.Show(
                                    string.Format(
                                        Utils.AppMessage("33"),
                                        name),
                                    Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                g[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                registerChanges = true;
                                return; // Name must be unique!
                            }
                        }
                    }
                    // get FunctionId for rows with unset function id
                    if (g.Rows[e.RowIndex].Cells["FunctionId"].Value == null ||
                        g.Rows[e.RowIndex].Cells["FunctionId"].Value.ToString() == "")
                    {
                        // A row not saved yet gets the database's highest id plus one; if the
                        // highest is 41, the row gets 42. The id is stored in the hidden cell, so
                        // later language cells of the same row reuse it instead of creating
                        // another function.
                        functionId = DBHandler.getMaxAuditFunctionId() + 1;
                        g.Rows[e.RowIndex].Cells["FunctionId"].Value = functionId;
                    }
                    else
                    {
                        // Ids in the hidden cell are ints, as written by FillGrid and by the line
                        // above.
                        functionId = (int)g.Rows[e.RowIndex].Cells["FunctionId"].Value;
                    }

                    // Determine approval hierarchy
                    short ApprovalHierarchy = 0;
                    if (g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Tag != null)
                    {
                        // The hierarchy tag may hold an int (from FillGrid or the combo) or a
                        // string (from import); Convert.ToInt16 accepts both.
                        ApprovalHierarchy = Convert.ToInt16(g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Tag);
                    }

                    int libId = 0;
                    // An empty cell that gets text is inserted. A filled cell that keeps text and
                    // has a tag is updated. A filled cell that is cleared and has a tag is
                    // deleted. Any other combination, such as a cell that was empty and still is,
                    // makes no database call.
                    if (origCellValue == "" && name != "")
                    {
                        switch (DBHandler.insertAuditFunction(functionId, g.Columns[e.ColumnIndex].Name, name, Auditor, ApprovalHierarchy, out libId, true))
                        {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                // The id returned by the insert becomes the cell's tag, so a later
                                // update or delete of this language sends it back.
                                g[e.ColumnIndex, e.RowIndex].Tag = libId;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("34"),
                                    Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                g[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                        }
                    }
                    else if (origCellValue != "" && name != "" && g[e.ColumnIndex, e.RowIndex].Tag != null)
                    {
                        switch (DBHandler.updateAuditFunction(
                                    new SafetyAuditTypes.AuditFunctionType(
                                            functionId, 
                                            g.Columns[e.ColumnIndex].Name,
                                            name,
                                            Auditor,
                                            ApprovalHierarchy,
                                            Convert.ToInt32(g[e.ColumnIndex, e.RowIndex].Tag)),
                                    out int updateId
                                )
                               )
                        {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                // The new value from the update replaces the tag, so the next save
                                // of this cell sends the current one.
                                g[e.ColumnIndex, e.RowIndex].Tag = updateId;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("34"),
                                    Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                g[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(Utils.AppMessage("24"),
                                    Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                                // Another user changed the record, so the grid is reloaded from
                                // the database. The user's edit is dropped, and the labels and
                                // buttons are set again.
                                FillGrid();
                                SetLabels();
                                break;
                        }
                    }
                    else if (origCellValue != "" && name == "" && g[e.ColumnIndex, e.RowIndex].Tag != null)
                    {
                        // Deletes only this language's name. Only the id, the language and the
                        // cell's tag are filled in; the name is empty and the hierarchy is 0.
                        switch (DBHandler.deleteAuditFunction(
                                    new SafetyAuditTypes.AuditFunctionType(
                                            functionId,
                                            g.Columns[e.ColumnIndex].Name,
                                            name,
                                            Auditor,
                                            0,
                                            Convert.ToInt32(g[e.ColumnIndex, e.RowIndex].Tag)
                                        )
                                    )
                               )
                        {

                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                // With no tag, the cell no longer counts as saved, so text typed
                                // there later is inserted again.
                                g[e.ColumnIndex, e.RowIndex].Tag = null;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("31"),
                                    Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                g[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                                // The database refused the delete; its own error text is shown and
                                // the name is put back.
                                MessageBox.Show(DBHandler.getLastErrorMessage(),
                                    Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                g[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(Utils.AppMessage("24"),
                                    Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                                FillGrid();
                                SetLabels();
                                break;
                        }
                    }
                }
                else
                {
                    // Auditor or hierarchy column: both values belong to the whole function and
                    // are saved with one update.
                    int updateId = 0;
                    short approvalHierarchy = 0;
                    // Only 1, 2, 3 and 9 are kept. A tag such as "5", or one that is missing or
                    // not a number, becomes 0 and the cell is cleared.
                    if (g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Tag != null &&
                        short.TryParse(g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Tag.ToString(), out approvalHierarchy))
                    {
                        if (approvalHierarchy != 1 && approvalHierarchy != 2 && approvalHierarchy != 3 && approvalHierarchy != 9)
                        {
                            approvalHierarchy = 0;
                            g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Tag = approvalHierarchy;
                            g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Value = null;
                        }
                    }
                    else
                    {
                        g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Tag = approvalHierarchy;
                        g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Value = null;
                    }
                    // This check runs only when the Auditor checkbox itself changed. For example,
                    // unticking Auditor on a row at level 9 clears the level, and ticking it on a
                    // row at level 2 clears that level too.
                    if (g.Columns[e.ColumnIndex].Name=="Auditor")
                    {
                        // If Auditor is selected, approval hierarchy has to be 0 or 9
                        // If Auditor is unselected, approval hierarchy has to be 0,1,2 or 3
                        if ((Auditor==false && approvalHierarchy == 9) ||
                            (Auditor==true && (approvalHierarchy == 1 || approvalHierarchy == 2 || approvalHierarchy == 3)))
                        {
                            approvalHierarchy = 0;
                            g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Tag = approvalHierarchy;
                            g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Value = null;
                        }
                    }

                    // Rows not saved yet have no id. For them the change stays in the grid only.
                    if (g.Rows[e.RowIndex].Cells["FunctionId"].Value != null)
                    {
                        functionId = Convert.ToInt32(g.Rows[e.RowIndex].Cells["FunctionId"].Value);
                        switch (DBHandler.updateAuditFunctionAuditorApprovalHierarchy(
                                      functionId,
                                      Auditor,
                                      approvalHierarchy,
                                      ref updateId))
                        {
                            // Every cell except Auditor and ApprovalHierarchy, which means every
                            // language cell and the hidden id cell, takes the returned value as
                            // its tag, so later per-language updates send the current value.
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                foreach (DataGridViewCell c in g.Rows[e.RowIndex].Cells)
                                {
                                    if (g.Columns[c.ColumnIndex].Name != "Auditor" && 
                                        g.Columns[c.ColumnIndex].Name != "ApprovalHierarchy")
                                    {
                                        c.Tag = updateId;
                                    }
                                }
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(
                                    Utils.AppMessage("34"),
                                    Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                // Puts the hierarchy cell back to the value and tag saved by
                                // DataGridView_CellBeginEdit.
                                g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Tag = origTag;
                                g.Rows[e.RowIndex].Cells["ApprovalHierarchy"].Value = origCellValue;
                                break;
                        }

                        // If approval hierarchy>0 set this value for the existing auditor to 0
                        if (approvalHierarchy>0)
                        {
                            // Each level from 1 to 3, and 9, is held by at most one function. If
                            // another row has the level just given out, that row is set to 0 in
                            // the database and cleared in the grid. For example, giving row B
                            // level 2 clears level 2 on row A.
                            for (int i=0;i<g.RowCount;i++)
                            {
                                if (i!=e.RowIndex && g.Rows[i].Cells["ApprovalHierarchy"].Tag!=null &&
                                    Convert.ToInt16(g.Rows[i].Cells["ApprovalHierarchy"].Tag)==approvalHierarchy)
                                {
                                    functionId = Convert.ToInt32(g.Rows[i].Cells["FunctionId"].Value);
                                    bool auditor = false;
                                    if (g.Rows[i].Cells["Auditor"] is DataGridViewCheckBoxCell chkCell)
                                    {
                                        if (chkCell.Value != null)
                                        {
                                            auditor = (chkCell.Value.ToString() == "True");
                                        }
                                    }
                                    // The other row's auditor flag is read and sent unchanged, so
                                    // only its hierarchy changes.
                                    switch (DBHandler.updateAuditFunctionAuditorApprovalHierarchy(
                                                  functionId,
                                                  auditor,
                                                  0,
                                                  ref updateId))
                                    {
                                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                            g.Rows[i].Cells["ApprovalHierarchy"].Tag = null;
                                            g.Rows[i].Cells["ApprovalHierarchy"].Value = null;
                                            foreach (DataGridViewCell c in g.Rows[i].Cells)
                                            {
                                                if (g.Columns[c.ColumnIndex].Name != "Auditor" &&
                                                    g.Columns[c.ColumnIndex].Name != "ApprovalHierarchy")
                                                {
                                                    c.Tag = updateId;
                                                }
                                            }
                                            break;
                                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                            MessageBox.Show(
                                                Utils.AppMessage("34"),
                                                Utils.AppMessage("SafetyAudit"),
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                                            break;
                                    };
                                }
                            }
                        }
                    }
                }
                // The flag is turned on again on every path except the duplicate-name return,
                // which turns it on itself.
                registerChanges = true;
            }
        }

        private void AuditFunctionsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Moving focus off the grid ends a cell edit that is still open, so its value reaches
            // DataGridView_CellValueChanged before the form closes.
            CloseButton.Focus();
        }

        /// <summary>
        /// Deletes a whole function after checking that it is not in use and that the user
        /// confirms. Returns true only when the delete succeeded and the transaction was committed.
        /// Rows without a FunctionId return false, so rows that were never saved cannot be removed
        /// this way.
        /// </summary>
        private bool DeleteRow(DataGridView dg, int curRow)
        {
            bool success = true;
            DataGridViewRow r = dg.Rows[curRow];
            if (r.Cells["FunctionId"].Value != null)
            {
                int id = (int)r.Cells["FunctionId"].Value;
                // A function still in use is refused with the database's own message, before the
                // user is asked.
                if (DBHandler.auditFunctionIsUsed(id))
                {
                    MessageBox.Show(DBHandler.getLastErrorMessage(),
                        Utils.AppMessage("SafetyAudit"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    if (MessageBox.Show(
                                Utils.AppMessage("30"),
                        Utils.AppMessage("SafetyAudit"),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Only the id is filled in; language, name, hierarchy and the stamp value
                        // are empty or 0. This differs from the per-language delete in
                        // DataGridView_CellValueChanged.
                        switch (DBHandler.deleteAuditFunction(
                                    new SafetyAuditTypes.AuditFunctionType(
                                                    id,
                                                    "",
                                                    "",
                                                    false,
                                                    0,
                                                    0)
                                    )
                                )
                        {
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("31"),
                                    Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                success = false;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                                MessageBox.Show(DBHandler.getLastErrorMessage(),
                                    Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                success = false;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(Utils.AppMessage("24"),
                                    Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                                success = false;
                                // After a conflict the grid is reloaded. The false result still
                                // cancels the removal of the row, which now belongs to the
                                // reloaded grid.
                                FillGrid();
                                SetLabels();
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                break;
                        }
                        // A failure rolls back DBHandler's collective transaction, and success
                        // commits it. A "No" from the user reaches neither.
                        if (!success)
                        {
                            DBHandler.rollbackCollectiveTransaction();
                            return false;
                        }
                        else
                        {
                            DBHandler.commitCollectiveTransaction();
                            success = true;
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }
            }

            else
            {
                success = false;
            }
            // The combo box may have been over the deleted row, so it is hidden.
            ApprovalHierarchyComboBox.Visible = false;
            return success;
        }

        private void DataGridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            var g = (DataGridView)sender;
            // Cancelling the event keeps the row in the grid when the delete was refused, declined
            // or failed.
            e.Cancel = !DeleteRow(g, e.Row.Index);
        }
        /// <summary>
        /// Context-menu delete: works on the selected rows, or on the current row if nothing is
        /// selected and that row has been saved.
        /// </summary>
        private void MenuDeleteHandler(object sender, EventArgs e)
        {
            // Delete row from table (if it is not used)
            DataGridView g = AuditFunctionsDataGrid;
            if (g.SelectedRows.Count == 0 && g.CurrentRow != null && g.CurrentRow.Cells["FunctionId"].Value != null)
            {
                g.CurrentRow.Selected = true;
            }
            if (g.SelectedRows.Count > 0)
            {
                DataGridViewSelectedRowCollection rows = g.SelectedRows;
                // Rows.Remove called from code does not raise UserDeletingRow, so DeleteRow runs
                // only once for each row removed here.
                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i].Index > -1 &&
                        rows[i].Cells["FunctionId"].Value != null && DeleteRow(g, rows[i].Index))
                    {
                        g.Rows.Remove(g.Rows[rows[i].Index]);
                    }
                }
            }
        }

        // Handling mouse down (to display menu) 
        private void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            var g = (DataGridView)sender;
            // Only right-clicks on data rows open the menu. A click on the row header has column
            // index -1 and is treated as column 0.
            if (e.RowIndex != -1 && e.Button == MouseButtons.Right)
            {
                int columnIndex = e.ColumnIndex == -1 ? 0 : e.ColumnIndex;
                if (g.SelectedRows.Count == 0)
                {
                    // With nothing selected, the clicked cell becomes the current cell, so
                    // MenuDeleteHandler's fallback works on the clicked row.
                    g.CurrentCell = g.Rows[e.RowIndex].Cells[columnIndex];
                }
                Point p = g.PointToClient(Cursor.Position);

                // A new menu is built on each right-click and shown at the cursor, in grid
                // coordinates.
                var m = new ContextMenuStrip
                {
                    Items = {
                                new ToolStripMenuItem(
                                        Utils.AppLabel("Delete", "136"),
                                        null, 
                                        new EventHandler(MenuDeleteHandler))
                            }
                };
                m.Show(g, p);// Show the context menu
            }
        }

        // Export list of audit functions
        private void ExportButton_Click(object sender, EventArgs e)
        {
            // Overwrite warnings are turned off, so an existing file of the chosen name is
            // replaced without asking.
            SaveFileDialog d = new SaveFileDialog();
            d.OverwritePrompt = false;
            d.Filter = Utils.AppLabel("csv files", "49b") + "|*.csv";
            d.Title = Utils.AppLabel("Specify csv file", "49");
            // The folder used last is shared with ImportButton_Click. The user's documents folder
            // is used when none has been remembered.
            if (Globals.LastExportDir != "")
            {
                d.InitialDirectory = Globals.LastExportDir;
            }
            else
            {
                d.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            d.FileName = "auditfunctions.csv";
            // The dialog result is not checked. On Cancel the file name stays
            // "auditfunctions.csv", whose directory part is "", so the test below skips the
            // export.
            d.ShowDialog();
            string dir = Path.GetDirectoryName(d.FileName);
            if (dir != "" && Directory.Exists(dir))
            {
                Cursor.Current = Cursors.WaitCursor;
                Globals.LastExportDir = dir;
                string path = d.FileName;
                try
                {
                    List<string> Lines = new List<string>();
                    // The header starts with "#", so ImportButton_Click skips it when the file is
                    // read back.
                    Lines.Add("#ENG;" + Globals.Settings.LegislationLang + ";Auditor;Appr.Hierarchy;Id");
                    for (int r = 0; r < AuditFunctionsDataGrid.RowCount; r++)
                    {
                        // The grid's new row and unsaved rows have no id and are not written.
                        if (AuditFunctionsDataGrid.Rows[r].Cells["FunctionId"].Value != null)
                        {
                            string record = "";
                            // Every cell, including the hidden id, is followed by ";". The line
                            // therefore ends with ";", so splitting it gives one field more than
                            // the grid has columns. With five columns, "A;B;True;2;17;" splits
                            // into 6 fields.
                            foreach (DataGridViewCell c in AuditFunctionsDataGrid.Rows[r].Cells)
                            {
                                if (c.Value != null)
                                {
                                    // The hierarchy is written as its number from the tag, not the
                                    // shown text, so level 9 goes out as "9" instead of the
                                    // localized label.
                                    if (AuditFunctionsDataGrid.Columns[c.ColumnIndex].Name != "ApprovalHierarchy")
                                    {
                                        record += c.Value.ToString() + ";";
                                    }
                                    else
                                    {
                                        if (c.Tag != null)
                                        {
                                            record += c.Tag.ToString() + ";";
                                        }
                                        else
                                        {
                                            record += ";"; // No assignment found
                                        }
                                    }
                                }
                                else
                                {
                                    record += ";"; // No value found
                                }

                            }
                            Lines.Add(record);
                        }
                    }
                    // Written with Encoding.Default, the same encoding ImportButton_Click reads
                    // with.
                    File.WriteAllLines(path, Lines.ToArray(), Encoding.Default);
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(
                            Utils.AppMessage("137"),
                            Utils.AppMessage("SafetyAudit"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                }
                catch
                {
                    // Any failure while building or writing the file shows one general error
                    // message.
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(
                            Utils.AppMessage("138"),
                            Utils.AppMessage("SafetyAudit"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Imports functions from a semicolon-separated file in the layout ExportButton_Click
        /// writes. Each line whose names are not in the grid yet is written into the grid's new
        /// row, one cell at a time, and DataGridView_CellValueChanged saves each cell to the
        /// database.
        /// </summary>
        private void ImportButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog d = new OpenFileDialog();
            d.Filter = Utils.AppLabel("CSV files", "49b") + "|*.csv";
            d.Title = Utils.AppLabel("Select CSV file", "49a");
            if (Globals.LastExportDir != "")
            {
                d.InitialDirectory = Globals.LastExportDir;
            }
            else
            {
                d.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            d.ShowDialog();
            string dir = "";
            string path = "";
            // A cancelled dialog leaves FileName empty, so dir stays "" and nothing is imported.
            if (d.FileName != "")
            {
                path = d.FileName;
                dir = Path.GetDirectoryName(path);
            }
            if (dir != "" && Directory.Exists(dir))
            {
                if (File.Exists(path))
                {
                    Globals.LastExportDir = dir;
                    try
                    {
                        string[] lines = File.ReadAllLines(path, Encoding.Default);
                        foreach (string l in lines)
                        {
                            // Lines starting with "#", such as the export header, are skipped.
                            if (l.Substring(0, 1) != "#")
                            {
                                string[] fields = l.Split(';');
                                // Each line must have one field more than the grid has columns,
                                // because of the trailing ";" from export. The first line of
                                // another length stops the import; functions from earlier lines
                                // are already saved.
                                if (fields.Length != AuditFunctionsDataGrid.Columns.Count + 1)
                                {
                                    MessageBox.Show(
                                        Utils.AppMessage("139"),
                                        Utils.AppMessage("SafetyAudit"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                                    return;
                                }
                                int rowCount = AuditFunctionsDataGrid.Rows.Count;
                                int row = 0;
                                bool match = false;
                                // A line counts as known if any of its first Columns.Count − 1
                                // fields, Auditor excepted, equals the non-empty text of the same
                                // column in any grid row. A known line is skipped, and the
                                // existing function is left as it is.
                                for (int i = 0; i < rowCount; i++)
                                {
                                    for (int col = 0; col < fields.Length-2; col++)
                                    {
                                        if (AuditFunctionsDataGrid.Columns[col].Name!="Auditor"
                                            && AuditFunctionsDataGrid.Rows[i].Cells[col].Value != null
                                            && AuditFunctionsDataGrid.Rows[i].Cells[col].Value.ToString() != ""
                                            && AuditFunctionsDataGrid.Rows[i].Cells[col].Value.ToString() == fields[col])
                                        {
                                            match = true;
                                            break;
                                        }
                                    }
                                    if (match)
                                    {
                                        break;
                                    }
                                }
                                if (!match)
                                {
                                    // Unknown lines go into the grid's new row. Columns are filled
                                    // left to right, so the language names are saved first and
                                    // create the FunctionId that the Auditor and hierarchy writes
                                    // then use.
                                    row = AuditFunctionsDataGrid.NewRowIndex;
                                    // fields.Length − 2 equals Columns.Count − 1, so every column
                                    // except the hidden FunctionId is filled. The id in the file
                                    // is ignored.
                                    for (int col = 0; col < fields.Length-2; col++)
                                    {
                                        // The cell is made current, and origCellValue is cleared,
                                        // so that DataGridView_CellValueChanged handles each value
                                        // as a fresh insert on this row.
                                        AuditFunctionsDataGrid.CurrentCell = AuditFunctionsDataGrid.Rows[row].Cells[col];
                                        origCellValue = "";
                                        if (AuditFunctionsDataGrid.Columns[col].Name != "ApprovalHierarchy")
                                        {
                                            if (fields[col] != "")
                                            {
                                                AuditFunctionsDataGrid.Rows[row].Cells[col].Value = fields[col];
                                            }
                                            else
                                            {
                                                // An empty field leaves the cell empty, and with
                                                // origCellValue "" no database call is made.
                                                AuditFunctionsDataGrid.Rows[row].Cells[col].Value = null;
                                            }
                                        }
                                        else
                                        {
                                            // The hierarchy number from the file goes into the
                                            // tag, as FillGrid stores it. "9" is shown as the
                                            // localized auditor label, and any other field is
                                            // shown as it stands.
                                            AuditFunctionsDataGrid.Rows[row].Cells[col].Tag = fields[col];
                                            if (fields[col] == "9")
                                            {
                                                AuditFunctionsDataGrid.Rows[row].Cells["ApprovalHierarchy"].Value = Utils.AppLabel("Auditor", "70a");
                                            }
                                            else
                                            {
                                                AuditFunctionsDataGrid.Rows[row].Cells["ApprovalHierarchy"].Value = fields[col];
                                            }
                                        }
                                        // Marking the cell dirty and ending the edit makes the
                                        // grid treat the new row as entered, as if the user had
                                        // typed it.
                                        AuditFunctionsDataGrid.NotifyCurrentCellDirty(true);
                                        AuditFunctionsDataGrid.EndEdit();
                                        AuditFunctionsDataGrid.NotifyCurrentCellDirty(false);
                                    }
                                    AuditFunctionsDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                                }
                            }
                        }
                        // Reported when all lines have been read, whether or not any were new.
                        MessageBox.Show(
                                 Utils.AppMessage("140"),
                                Utils.AppMessage("SIR"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                    }
                    catch (Exception)
                    {
                        // An exception on any line, for example while reading the file, stops the
                        // import with the same message as a malformed line.
                        MessageBox.Show(
                                Utils.AppMessage("139"),
                                Utils.AppMessage("SafetyAudit"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                    }
                }
                else
                {
                    MessageBox.Show(
                            Utils.AppMessage("139"),
                            Utils.AppMessage("SIR"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Shows the hierarchy combo box over the given cell of a saved row. The choices are empty,
        /// 1, 2 and 3 for a non-auditor, or empty and the auditor label for an auditor. Rows
        /// without a FunctionId get no combo box.
        /// </summary>
        private void displayHierarchyCombo(int rowIndex, int columnIndex)
        {
            if (rowIndex >= 0 && AuditFunctionsDataGrid.Rows[rowIndex].Cells["FunctionId"].Value != null)
            {
                bool auditor = false;
                if (AuditFunctionsDataGrid.Rows[rowIndex].Cells["Auditor"] is DataGridViewCheckBoxCell chkCell)
                {
                    if (chkCell.Value != null)
                    {
                        auditor = (chkCell.Value.ToString() == "True");
                    }
                }
                // Setting the data source and the selection below raises SelectedIndexChanged;
                // with the flag cleared, that handler does not save those events.
                hierarchyComboAct = false;
                // Create items for approval hierarchy combo box
                Dictionary<string, int> hierarchy = new Dictionary<string, int> {
                        { "", 0 }
                       };
                if (!auditor)
                {
                    hierarchy.Add("1", 1);
                    hierarchy.Add("2", 2);
                    hierarchy.Add("3", 3);
                }
                else
                {
                    hierarchy.Add(Utils.AppLabel("Auditor", "70a"), 9);
                }
                ApprovalHierarchyComboBox.DataSource = new BindingSource(hierarchy, null);
                ApprovalHierarchyComboBox.DisplayMember = "Key";
                ApprovalHierarchyComboBox.ValueMember = "Value";

                int ApprovalHierarchy = 0;
                if (AuditFunctionsDataGrid.Rows[rowIndex].Cells["ApprovalHierarchy"].Tag != null &&
                    int.TryParse(AuditFunctionsDataGrid.Rows[rowIndex].Cells["ApprovalHierarchy"].Tag.ToString(), out ApprovalHierarchy))
                {
                    // For a non-auditor, the list position equals the level, since "" is at 0 and
                    // "1" to "3" follow; a tag of 2 selects "2". Level 9 selects the last entry,
                    // which is the auditor label in an auditor's two-item list.
                    if (ApprovalHierarchy >= 1 && ApprovalHierarchy <=3)
                    {
                        ApprovalHierarchyComboBox.SelectedIndex = ApprovalHierarchy;
                    }
                    else if (ApprovalHierarchy == 9)
                    {
                        ApprovalHierarchyComboBox.SelectedIndex = ApprovalHierarchyComboBox.Items.Count-1;
                    }
                    else
                    {
                        ApprovalHierarchyComboBox.SelectedIndex = 0;
                    }
                }
                else
                {
                    ApprovalHierarchyComboBox.SelectedIndex = 0;
                }
                // The cell rectangle is relative to the grid, and the combo box shares the form
                // with the grid, so the grid's position is added. BringToFront keeps the combo box
                // above the grid.
                Rectangle rect = AuditFunctionsDataGrid.GetCellDisplayRectangle(columnIndex, rowIndex, true);
                ApprovalHierarchyComboBox.Left = AuditFunctionsDataGrid.Left + rect.Left;
                ApprovalHierarchyComboBox.Top = AuditFunctionsDataGrid.Top + rect.Top;
                ApprovalHierarchyComboBox.Width = rect.Width;
                ApprovalHierarchyComboBox.Height = rect.Height;
                ApprovalHierarchyComboBox.Visible = true;
                ApprovalHierarchyComboBox.BringToFront();
                ApprovalHierarchyComboBox.Focus();
                hierarchyComboAct = true;
            }
        }

        /// <summary>
        /// Saves the level picked in the combo box to the current hierarchy cell and to the
        /// database, then hides the combo box. Saving happens only after displayHierarchyCombo has
        /// armed it and while the combo box is visible.
        /// </summary>
        private void ApprovalHierarchyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var c = (ComboBox)sender;
            if (hierarchyComboAct && c.Visible)
            {
                int ApprovalHierarchy = -1;
                // The empty first entry, or no selection at all, clears the cell and saves level
                // 0.
                if (c.SelectedIndex < 1)
                {
                    AuditFunctionsDataGrid.CurrentCell.Tag = null;
                    AuditFunctionsDataGrid.CurrentCell.Value = null;
                    ApprovalHierarchy = 0;
                }
                else
                {
                    // Items are the dictionary's key and value pairs: the key is the text shown in
                    // the cell, and the value is the number kept in the tag.
                    KeyValuePair<string, int> z = (KeyValuePair<string, int>)c.SelectedItem;
                    AuditFunctionsDataGrid.CurrentCell.Tag = z.Value;
                    AuditFunctionsDataGrid.CurrentCell.Value = z.Key;
                    ApprovalHierarchy = z.Value;
                }

                int updateId = 0;
                if (AuditFunctionsDataGrid.CurrentRow.Cells["FunctionId"].Value != null)
                {
                    int functionId = Convert.ToInt32(AuditFunctionsDataGrid.CurrentRow.Cells["FunctionId"].Value);
                    bool auditor = false;
                    if (AuditFunctionsDataGrid.CurrentRow.Cells["Auditor"] is DataGridViewCheckBoxCell chkCell)
                    {
                        if (chkCell.Value != null)
                        {
                            auditor = (chkCell.Value.ToString() == "True");
                        }
                    }
                    var result = DBHandler.updateAuditFunctionAuditorApprovalHierarchy(
                                      functionId,
                                      auditor,
                                      ApprovalHierarchy,
                                      ref updateId);
                    switch (result)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            // Here every cell except the hierarchy cell, the Auditor cell
                            // included, takes the returned value as its tag.
                            foreach (DataGridViewCell cl in AuditFunctionsDataGrid.CurrentRow.Cells)
                            {
                                if (AuditFunctionsDataGrid.Columns[cl.ColumnIndex].Name != "ApprovalHierarchy") 
                                {
                                    cl.Tag = updateId;
                                }
                            }
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("34"),
                                Utils.AppMessage("SafetyAudit"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            // Only the cell's text is put back to the value saved at edit start;
                            // the tag set above stays.
                            AuditFunctionsDataGrid.CurrentCell.Value = origCellValue;
                            break;
                    }

                    // If approval hierarchy>0 set this value for the existing auditor to 0
                    if (ApprovalHierarchy > 0)
                    {
                        // The same rule as in DataGridView_CellValueChanged: any other row holding
                        // the chosen level is set to 0 in the database and cleared in the grid.
                        for (int i = 0; i < AuditFunctionsDataGrid.RowCount; i++)
                        {
                            if (i != AuditFunctionsDataGrid.CurrentRow.Index && 
                                  AuditFunctionsDataGrid.Rows[i].Cells["ApprovalHierarchy"].Tag != null &&
                                  Convert.ToInt16(AuditFunctionsDataGrid.Rows[i].Cells["ApprovalHierarchy"].Tag) == ApprovalHierarchy)
                            {
                                functionId = Convert.ToInt32(AuditFunctionsDataGrid.Rows[i].Cells["FunctionId"].Value);
                                bool a = false;
                                if (AuditFunctionsDataGrid.Rows[i].Cells["Auditor"] is DataGridViewCheckBoxCell chkCell2)
                                {
                                    if (chkCell2.Value != null)
                                    {
                                        a = (chkCell2.Value.ToString() == "True");
                                    }
                                }
                                result = DBHandler.updateAuditFunctionAuditorApprovalHierarchy(
                                              functionId,
                                              a,
                                              0,
                                              ref updateId);
                                switch (result)
                                {
                                    case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                        AuditFunctionsDataGrid.Rows[i].Cells["ApprovalHierarchy"].Tag = null;
                                        AuditFunctionsDataGrid.Rows[i].Cells["ApprovalHierarchy"].Value = null;
                                        foreach (DataGridViewCell cl in AuditFunctionsDataGrid.Rows[i].Cells)
                                        {
                                            if (AuditFunctionsDataGrid.Columns[cl.ColumnIndex].Name != "ApprovalHierarchy")
                                            {
                                                cl.Tag = updateId;
                                            }
                                        }
                                        break;
                                    case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                        MessageBox.Show(Utils.AppMessage("34"),
                                            Utils.AppMessage("SafetyAudit"),
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            // Hiding the combo box and returning focus to the grid ends the pick.
            if (c.Visible)
            {
                c.Visible = false;
                AuditFunctionsDataGrid.Focus();
            }
        }

        /// <summary>
        /// Clicking the hierarchy cell when it is already current raises no CellEnter, so the click
        /// opens the combo box as well.
        /// </summary>
        private void AuditFunctionsDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            var g = (DataGridView)sender;
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && g.Columns[e.ColumnIndex].Name == "ApprovalHierarchy")
            {
                displayHierarchyCombo(e.RowIndex, e.ColumnIndex);
            }
        }

        /// <summary>
        /// While the combo box has focus, Tab and Shift+Tab would otherwise move focus to the
        /// form's other controls. Shift+Tab goes to the last language column of the same row, and
        /// Tab goes to the first language column of the next row. Returning true marks the key as
        /// handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((keyData == Keys.Tab || keyData == (Keys.Shift | Keys.Tab)) && ApprovalHierarchyComboBox.Focused)
            {
                if (keyData == (Keys.Shift | Keys.Tab))
                {
                    AuditFunctionsDataGrid.CurrentCell = AuditFunctionsDataGrid.CurrentRow.Cells[langColTo];
                }
                else if (keyData == Keys.Tab)
                {
                    // The current row's first language cell is selected first; the next line then
                    // moves to the same column one row down.
                    AuditFunctionsDataGrid.CurrentCell = AuditFunctionsDataGrid.CurrentRow.Cells[langColFrom];
                    AuditFunctionsDataGrid.CurrentCell = AuditFunctionsDataGrid.Rows[AuditFunctionsDataGrid.CurrentRow.Index + 1].Cells[langColFrom];
                }
                AuditFunctionsDataGrid.Focus();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Entering the hierarchy column by mouse or keyboard opens the combo box, and entering any
        /// other column hides it. For the new row the combo box stays hidden, because
        /// displayHierarchyCombo needs a FunctionId.
        /// </summary>
        private void AuditFunctionsDataGrid_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (AuditFunctionsDataGrid.Columns[e.ColumnIndex].Name == "ApprovalHierarchy")
            {
                displayHierarchyCombo(e.RowIndex, e.ColumnIndex);
            }
            else
            {
                ApprovalHierarchyComboBox.Visible = false;
            }
        }
    }
}
