/*
 * Shows the finding types as an editable grid with one row per type, one name column per language,
 * and colour, factor and display-order columns, and saves each cell change to the database as soon
 * as it is made. FillGrid builds the columns and rows from DBHandler records while registerChanges
 * is off, so its own writes are not saved. CellBeginEdit keeps the old value in origCellValue, and
 * CellValueChanged checks the new value and then chooses an insert, update or delete from the
 * old/new pair and the kind of column. Each language cell's Tag carries the record's LastModified
 * value, which is sent with updates and deletes and replaced by the value that comes back; an
 * UpdatedByOtherUser result reloads the grid. Whole types are deleted through the grid's row
 * delete or a right-click menu, and Export/Import write and read the grid as semicolon-separated
 * lines, with import replaying each value through CellValueChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Text;
using static SafetyAudit.SafetyAuditTypes;
using SafetyAudit.Properties;

namespace SafetyAudit
{
    public partial class C1ProgressForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Text of the cell when editing began, or "" for an empty cell. CellValueChanged compares
        /// it with the new value to choose insert, update or delete, and writes it back to undo a
        /// rejected change. Import sets it to "" before each cell, so every imported value counts
        /// as new.
        /// </summary>
        private string origCellValue = "";
        /// <summary>
        /// Off while FillGrid writes cells and while one change is being handled, so values written
        /// by code (reverts, a new TypeId, a reload) are not saved again; FillGrid turns it on at
        /// its end.
        /// </summary>
        private bool registerChanges;
        /// <summary>
        /// langColFrom and langColTo are the first and last indexes of the language name columns.
        /// CellValueChanged uses this inclusive range to tell a name cell from a colour, factor or
        /// display-order cell; both are -1 while FillGrid builds the columns, and stay -1 if no
        /// language column is added.
        /// </summary>
        private int langColFrom = 0;
        private int langColTo = 0;
        /// <summary>
        /// Holds the tooltips of the export and import buttons, set in SetLabels.
        /// </summary>
        private ToolTip toolTip1 = new ToolTip();

        public C1ProgressForm()
        {
            InitializeComponent();
            MonoGrid.AttachUserEvents(C1ProgressDataGrid);
        }

        /// <summary>
        /// Rebuilds all columns and rows from scratch, so it is also used to reload after another
        /// user's change; it resizes the form, which SetLabels then needs for placing the buttons.
        /// </summary>
        private void FillGrid()
        {
            bool colExists = false;

            C1ProgressDataGrid.Rows.Clear();
            C1ProgressDataGrid.Columns.Clear();
            C1ProgressDataGrid.Refresh();

            langColFrom = -1;
            langColTo = -1;
            // OrderBy is stable, so the current language comes first and the others keep their
            // AllLangs order; only ENG and the legislation language get a column here, so the
            // current language is leftmost only when it is one of those two.
            foreach (LanguageType l in Globals.AllLangs.OrderBy(l => l.Code == Globals.CurrentLanguage ? 0 : 1))
            {
                if(l.Code== "ENG" || l.Code == Globals.Settings.LegislationLang)
                {
                    C1ProgressDataGrid.Columns.Add(l.Code, l.Name);
                    // langColFrom is set by the first language column only, while langColTo
                    // follows every added one, so the two span the block of language columns added
                    // before the fixed ones.
                    if (langColFrom == -1)
                        langColFrom = C1ProgressDataGrid.Columns[l.Code].Index;
                    langColTo = C1ProgressDataGrid.Columns[l.Code].Index;
                }
            }

            //add additional languages that are part of file languages
            foreach (LanguageType l in Globals.AllFileLangs)
            {
                // A file language gets a column only when its code is not in AllLangs at all; a
                // language in AllLangs other than ENG or the legislation language gets no column
                // from either loop.
                colExists = false;
                foreach (LanguageType l2 in Globals.AllLangs)
                {
                    if (l.Code == l2.Code)
                    {
                        colExists = true;
                        break;
                    }
                }
                if (!colExists)
                {
                    C1ProgressDataGrid.Columns.Add(l.Code, l.Name);
                    if (langColFrom == -1)
                        langColFrom = C1ProgressDataGrid.Columns[l.Code].Index;
                    langColTo = C1ProgressDataGrid.Columns[l.Code].Index;

                }
            }
            // The four fixed columns follow the languages; ColorId is read-only because it is
            // changed through the colour dialog in the CellClick handler.
            C1ProgressDataGrid.Columns.Add("ColorId", Utils.AppLabel("Color", "72b"));
            C1ProgressDataGrid.Columns["ColorId"].ReadOnly = true;
            C1ProgressDataGrid.Columns.Add("Factor", Utils.AppLabel("Factor", "C1-20"));
            C1ProgressDataGrid.Columns.Add("DisplayOrder", Utils.AppLabel("Disp.Order", "73"));
            C1ProgressDataGrid.Columns.Add("TypeId", "Type Id");

            // TypeId is the last column and hidden; it holds the key passed to every DBHandler
            // call for the row.
            C1ProgressDataGrid.Columns["TypeId"].Visible = false;
            // Count - 1 leaves out the hidden TypeId column.
            for (int i = 0; i < (C1ProgressDataGrid.Columns.Count - 1); i++)
            {
                C1ProgressDataGrid.Columns[i].Width = 200;
            }
            C1ProgressDataGrid.Columns["ColorId"].Width = 70;
            C1ProgressDataGrid.Columns["Factor"].Width = 70;
            C1ProgressDataGrid.Columns["DisplayOrder"].Width = 100;

            // The form width is 100 plus the visible column widths. With ENG and one legislation
            // language: 100 + 200 + 200 + 70 + 70 + 100 = 740.
            int w = 100;
            for (int i = 0; i < (C1ProgressDataGrid.Columns.Count - 1); i++)
            {
                if (C1ProgressDataGrid.Columns[i].Visible)
                    w += C1ProgressDataGrid.Columns[i].Width;
            }
            // Keeps the form at least 200 pixels narrower than the primary screen's working area.
            if (w < (Screen.PrimaryScreen.WorkingArea.Width - 200))
                Width = w;
            else
                Width = Screen.PrimaryScreen.WorkingArea.Width - 200;


            CloseButton.Left = (Width / 2) - 50;
            Height = 400;
            StartPosition = FormStartPosition.CenterParent;

            registerChanges = false;
            // Rows are formed by grouping consecutive records with the same TypeId, so this relies
            // on the records of one type arriving next to each other; otherwise a type gets
            // several rows.
            Collection<C1ProgressType> c1progressCollection = DBHandler.readAllC1Progress("");
            int ctype = -1;
            int crow = -1;
            foreach (C1ProgressType cp in c1progressCollection)
            {
                // Records in a language without a column are skipped and do not advance ctype, so
                // the next shown record of that type still starts its own row.
                if (C1ProgressDataGrid.Columns[cp.LangCode] != null)
                {
                    // A change of TypeId starts a new row; crow is the index of the row being
                    // filled.
                    if (cp.TypeId != ctype)
                    {
                        crow++;
                        C1ProgressDataGrid.Rows.Add();
                        C1ProgressDataGrid.Rows[crow].Cells["TypeId"].Value = cp.TypeId;
                    }
                    C1ProgressDataGrid.Rows[crow].Cells[cp.LangCode].Value = cp.Name;
                    // The Tag keeps LastModified as text; CellValueChanged reads it back with
                    // Convert.ToInt32 as the version sent with an update or delete of this
                    // language's record.
                    C1ProgressDataGrid.Rows[crow].Cells[cp.LangCode].Tag = cp.LastModified.ToString();
                    // The colour is written as six hex digits, with the stored value in
                    // blue-green-red order. Example: ColorId 255 gives "0000FF".
                    C1ProgressDataGrid.Rows[crow].Cells["ColorId"].Value = cp.ColorId.ToString("X").PadLeft(6, '0');

                    if (C1ProgressDataGrid.Rows[crow].Cells["ColorId"].Value != null)
                    {
                        string colcol= C1ProgressDataGrid.Rows[crow].Cells["ColorId"].Value.ToString();
                        // The last pair is red and the first is blue, so "0000FF" becomes r = 255,
                        // g = 0, b = 0, a red background.
                        int r= Convert.ToInt32((colcol.Substring(4, 2)), 16);
                        int g = Convert.ToInt32((colcol.Substring(2, 2)), 16);
                        int b = Convert.ToInt32((colcol.Substring(0, 2)), 16);

                        C1ProgressDataGrid.Rows[crow].Cells["ColorId"].Style.BackColor = Color.FromArgb(r, g,b);
                    }

                    C1ProgressDataGrid.Rows[crow].Cells["Factor"].Value = cp.Factor;
                    
                    // A display order of 0 or less is left blank; a blank cell is saved back as
                    // -1.
                    if(cp.DisplayOrder>0)
                        C1ProgressDataGrid.Rows[crow].Cells["DisplayOrder"].Value = cp.DisplayOrder;
                    ctype = cp.TypeId;
                }
            }
            
            registerChanges = true;
        }

        /// <summary>
        /// Must run after FillGrid, because it widens the columns that FillGrid created.
        /// </summary>
        private void SetFont()
        {
            Utils.SetFont(this);

            //custom headerstyle
            C1ProgressDataGrid.EnableHeadersVisualStyles = false;
            C1ProgressDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            C1ProgressDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(C1ProgressDataGrid.Font, FontStyle.Bold);

            //adapt column width based on headers
            foreach (DataGridViewColumn column in C1ProgressDataGrid.Columns)
            {
                // A column narrower than its bold header text is widened to the text width plus 10
                // pixels.
                float headerWidth = TextRenderer.MeasureText(column.HeaderText, C1ProgressDataGrid.ColumnHeadersDefaultCellStyle.Font).Width;
                if (column.Width < headerWidth)
                    column.Width = (int)headerWidth + 10;
            }
        }

        private void SetLabels()
        {
            this.Text = Utils.AppLabel("Finding Types", "C1-11");
            CloseButton.Text = Utils.AppLabel("Close", "104");
            Utils.SetText(toolTip1, ExportButton, "47", "47a");
            Utils.SetText(toolTip1, ImportButton, "48", "48a");

            // Centres the three buttons with 6 pixels between them. Example: form width 740 and
            // three 118-pixel buttons give (740 - 118 - 6 - 118 - 6 - 118) / 2 = 187.
            int space = (Width - ExportButton.Width - 6 - ImportButton.Width - 6 - CloseButton.Width) / 2;
            // A form too narrow for the buttons puts the first one 5 pixels from the left instead.
            if (space <= 0)
                space = 5;
            ExportButton.Left = space;
            Utils.PlaceRight(ImportButton, ExportButton, 6, true, false);
            Utils.PlaceRight(CloseButton, ImportButton, 6, true, false);
        }

        private void C1Progress_Load(object sender, EventArgs e)
        {
            if (DBHandler.isConnectedToDB())
            {
                FillGrid();
                // More than six columns means at least one extra file language; export writes a
                // header for exactly ENG and the legislation language, and import needs the column
                // count to match, so both are turned off.
                if (C1ProgressDataGrid.Columns.Count > 6)//Eng + lang + Color + Factor + Display.Order + TypeId 
                {
                    ExportButton.Enabled = false;
                    ImportButton.Enabled = false;
                }
                // SetLabels runs after FillGrid because it positions the buttons from the form
                // width FillGrid sets.
                SetLabels();
                SetFont();
            }
            else
            {
                // Without a database connection nothing can be shown or saved, so a message is
                // shown and the form closes.
                MessageBox.Show(Utils.AppMessage("1"), Resources.ApplicationTitle + " v" + Resources.ApplicationVersion);
                Close();
            }
        }

        /// <summary>
        /// Stores the starting value only while changes are registered, so a value set during a
        /// fill is not taken as the original.
        /// </summary>
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (registerChanges)
            {
                DataGridView dg = (DataGridView)sender;
                if (dg[e.ColumnIndex, e.RowIndex].Value == null)
                    origCellValue = "";
                else
                    origCellValue = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
            }
        }

        /// <summary>
        /// Runs after every cell value change, including those made by import and the colour
        /// dialog. In order, it checks name uniqueness, display order, colour and factor, makes
        /// sure the row has a TypeId, then saves.
        /// </summary>
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (registerChanges)
            {
                // Turned off so that reverting a cell or writing the TypeId inside this handler
                // does not call it again; every return path turns it back on.
                registerChanges = false;
                DataGridView dg = (DataGridView)sender;

                int tid = 0;
                string newCellValue = "";

                if (dg[e.ColumnIndex, e.RowIndex].EditedFormattedValue != null)
                    newCellValue = dg[e.ColumnIndex, e.RowIndex].EditedFormattedValue.ToString();

                //uniqueness check for name
                if (dg.Columns[e.ColumnIndex].Name != "DisplayOrder" && dg.Columns[e.ColumnIndex].Name != "ColorId" && dg.Columns[e.ColumnIndex].Name != "Factor" &&
                     dg[e.ColumnIndex, e.RowIndex].Value != null) { 
                    // Only name cells are checked: an exact, case-sensitive match with the same
                    // column in another row is rejected and the cell is set back to its old value.
                    for (int i = 0; i < dg.RowCount; i++)
                    {
                        if (i != e.RowIndex && dg[e.ColumnIndex, i].Value != null && dg[e.ColumnIndex, i].Value.ToString() == newCellValue)
                        {
                            MessageBox.Show(string.Format(Utils.AppMessage("C1-12"), newCellValue), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            registerChanges = true;
                            return;
                        }
                    }
                }

                //displayOrder must be an integer
                int newDisplayOrder = -1;
                // This checks the row's DisplayOrder cell whatever cell was edited, so a
                // non-integer display order stops any cell of that row from being saved. An empty
                // cell leaves newDisplayOrder at -1.
                if (dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value != null && dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value.ToString() != "" &&
                    !int.TryParse(dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value.ToString(), out newDisplayOrder))
                {
                    MessageBox.Show(Utils.AppMessage("29b"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // The DisplayOrder cell gets origCellValue, which is the starting value of the
                    // cell whose edit raised this event.
                    dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value = origCellValue;
                    registerChanges = true;
                    return;
                }

                //Color must be an integer
                int newColor = (int)0xFFFFFF;
                
                // The colour is parsed as plain hex digits without a prefix. Example: "0000FF"
                // gives 255, the same number FillGrid turned into that text. An empty cell means
                // 0xFFFFFF. A value that fails to parse shows a message, but the cell is left as
                // typed.
                if (dg.Rows[e.RowIndex].Cells["ColorId"].Value != null && dg.Rows[e.RowIndex].Cells["ColorId"].Value.ToString() != "" &&
                    !(int.TryParse(dg.Rows[e.RowIndex].Cells["ColorId"].Value.ToString(), System.Globalization.NumberStyles.HexNumber,
                    System.Globalization.CultureInfo.InvariantCulture, out newColor)))
                {
                    MessageBox.Show(Utils.AppMessage("C1-13"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    registerChanges = true;
                    return;
                }

                //Factor must be an integer
                int newFactor = 0;
                // An empty factor is saved as 0; a non-integer one shows a message and nothing is
                // saved.
                if (dg.Rows[e.RowIndex].Cells["Factor"].Value != null && dg.Rows[e.RowIndex].Cells["Factor"].Value.ToString() != "" &&
                    !int.TryParse(dg.Rows[e.RowIndex].Cells["Factor"].Value.ToString(), out newFactor))
                {
                    MessageBox.Show(Utils.AppMessage("C1-18"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    registerChanges = true;
                    return;
                }


                // A row without a TypeId gets one more than the highest id in the database, for
                // example 13 when the highest is 12. Writing the hidden cell does not re-enter
                // this handler because registerChanges is off.
                if (dg.Rows[e.RowIndex].Cells["TypeId"].Value == null || dg.Rows[e.RowIndex].Cells["TypeId"].Value.ToString() == "")
                {
                    tid = DBHandler.getMaxC1ProgressId() + 1;
                    dg.Rows[e.RowIndex].Cells["TypeId"].Value = tid;
                }
                else
                    tid = (int)dg.Rows[e.RowIndex].Cells["TypeId"].Value;

                //new entry
                if ((origCellValue == "" && newCellValue != "") && (e.ColumnIndex >= langColFrom && e.ColumnIndex <= langColTo))
                {
                    // Reached only for a language cell that was empty and now has text. On
                    // success, the langRec value becomes the cell's Tag and is the version sent
                    // later with updates and deletes of this record.
                    int langRec;
                    switch (DBHandler.insertC1Progress(tid, dg.Columns[e.ColumnIndex].Name, newCellValue, newColor, 
                                                       newFactor, newDisplayOrder, out langRec, true))
                    {
                        case RecordUpdateStateType.Successful:
                            dg[e.ColumnIndex, e.RowIndex].Tag = langRec;
                            break;
                        case RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("C1-14"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // A failed insert empties the cell again, since its original value was
                            // "".
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        default:
                            break;
                    }
                }
                //update
                else if ((origCellValue == "" && newCellValue != "") ||
                         (origCellValue != "" && newCellValue != "") ||
                         (origCellValue != "" && newCellValue == "" && (e.ColumnIndex < langColFrom || e.ColumnIndex > langColTo)))
                {
                    // A language cell sends its language code, its name and its Tag version. Any
                    // other cell sends an empty code and name, which makes it an update of colour,
                    // factor and display order for the whole type.
                    String lc = "";
                    int id = 0;
                    string fn = "";
                    bool saveIt = false;
                    if (e.ColumnIndex >= langColFrom && e.ColumnIndex <= langColTo)
                    {
                        lc = dg.Columns[e.ColumnIndex].Name;
                        id = Convert.ToInt32(dg[e.ColumnIndex, e.RowIndex].Tag);
                        fn = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
                        saveIt = true;
                    }
                    else //only register changes when we have primary lang(ENG) or additional other languages
                    {
                        // A non-name change is saved only when the row already has at least one
                        // name, so setting a colour or factor on a row without names is not
                        // stored.
                        for(int c = langColFrom; c <= langColTo; c++)
                        {
                            if (dg[c, e.RowIndex].Value != null && dg[c, e.RowIndex].Value.ToString() != "")
                                saveIt = true;
                        }
                    }
                    if (saveIt)
                    {
                        // The new version comes back in id and replaces the Tags below.
                        switch (DBHandler.updateC1Progress(new C1ProgressType(tid, lc, fn, newColor, newFactor, newDisplayOrder, id), out id))
                        {
                            case RecordUpdateStateType.Successful:
                                if (e.ColumnIndex >= langColFrom && e.ColumnIndex <= langColTo)
                                {
                                    // Only the edited language's record changed, so only its
                                    // cell's Tag is replaced.
                                    dg[e.ColumnIndex, e.RowIndex].Tag = id;
                                    break;
                                }
                                else
                                {
                                    // A row-wide update gives every language record of the type
                                    // the new LastModified.
                                    foreach (DataGridViewCell item in dg.Rows[e.RowIndex].Cells)
                                        item.Tag = id;
                                    break;
                                }
                            case RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("C1-14"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                // The edited cell gets its old value again; the colour, factor and
                                // display order sent in the update stay as shown in the row.
                                dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            case RecordUpdateStateType.UpdatedByOtherUser: //other user has been modifing this record
                                MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                //Reload the whole grid and all other rows which might have been updated by SP
                                FillGrid();
                                // FillGrid resets the form width, so the buttons are placed again.
                                SetLabels();
                                break;
                            default:
                                break;
                        }
                    }
                }
                //delete
                else if (origCellValue != "" && newCellValue == "")
                {
                    // Only clearing a language cell gets here, because clearing any other cell was
                    // handled as an update above. It deletes just that language's record, using
                    // the cell's Tag as the version.
                    if (dg.Columns[e.ColumnIndex].Name != "DisplayOrder" && dg.Columns[e.ColumnIndex].Name != "ColorId")
                    {
                        switch (DBHandler.deleteC1Progress(new C1ProgressType(tid, dg.Columns[e.ColumnIndex].Name, "", 0, 0, 0, Convert.ToInt32(dg[e.ColumnIndex, e.RowIndex].Tag))))
                        {
                            case RecordUpdateStateType.Successful:
                                // With the record gone, its cell no longer has a version.
                                dg[e.ColumnIndex, e.RowIndex].Tag = null;
                                break;
                            case RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("C1-15"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            case RecordUpdateStateType.CannotDelete:
                                // CannotDelete shows the database layer's last error message and
                                // puts the name back.
                                MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            case RecordUpdateStateType.UpdatedByOtherUser: //other user has been modifing this record
                                MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                FillGrid();
                                SetLabels();
                                break;
                            default:
                                break;
                        }
                    }
                    else if(dg.Columns[e.ColumnIndex].Name == "DisplayOrder")
                    {
                        int id = 0;
                        switch (DBHandler.updateC1Progress(new C1ProgressType(tid, "", newCellValue, newColor, newFactor, newDisplayOrder, 0), out id))
                        {
                            case RecordUpdateStateType.Successful:
                                foreach (DataGridViewCell item in dg.CurrentRow.Cells)
                                    item.Tag = id;
                                break;
                            case RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("C1-14"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            case RecordUpdateStateType.UpdatedByOtherUser: //other user has been modifing this record
                                MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                //Reload the whole grid and all other rows which might have been updated by SP
                                FillGrid();
                                SetLabels();
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Turns registering back on for every path that did not return early.
                registerChanges = true;
            }
        }

        private void C1ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Moving focus from the grid to the button ends a cell edit that is still open before
            // the form closes.
            CloseButton.Focus();
        }

        /// <summary>
        /// Returns true only for a row with a TypeId whose type is not in use, when the user
        /// confirms and the delete reports no failure, refusal or conflict. Rows without a TypeId,
        /// such as the grid's empty new row, return false.
        /// </summary>
        private bool DeleteRow(DataGridView dg, int curRow)
        {
            bool r = true;

            DataGridViewRow row = dg.Rows[curRow];
            if (row.Cells["TypeId"].Value != null)
            {
                int tid = (int)row.Cells["TypeId"].Value;
                
                // Whether the type is in use is checked before asking the user, and a type in use
                // cannot be deleted at all.
                if (DBHandler.c1ProgressIsUsed(tid))
                {
                    //not allowed to delete
                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else //ok to delete
                {
                    if (MessageBox.Show(Utils.AppMessage("C1-16"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // An empty language code and version 0 ask for every record of the type to
                        // be deleted.
                        switch (DBHandler.deleteC1Progress(new C1ProgressType(tid, "", "", 0, 0, 0, 0)))
                        {
                            case RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("C1-15"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                r = false;
                                break;
                            case RecordUpdateStateType.CannotDelete:
                                MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                r = false;
                                break;
                            case RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                r = false;
                                // Reloads after another user's change; false is still returned, so
                                // the caller keeps or removes nothing itself.
                                FillGrid();
                                SetLabels();
                                break;
                            default:
                                break;
                        }
                        if (!r)
                            return false;
                        // Any result not handled above counts as a successful delete.
                        r = true;
                    }
                    else
                        r = false;
                }
            }
            else
                r = false;
            return r;
        }

        private void DataGridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            // Cancelling keeps the row in the grid when the database delete did not happen.
            e.Cancel = !DeleteRow(dg, e.Row.Index);
        }
        
        /// <summary>
        /// Handler of the right-click Delete item. It deletes each selected row that has a TypeId,
        /// and each row gets its own checks and confirmation in DeleteRow.
        /// </summary>
        private void MenuDeleteHandler(object sender, EventArgs e)
        {
            DataGridView dg = C1ProgressDataGrid;
            // When nothing is selected, the current row is selected if it has a TypeId, so a
            // right-click on one row deletes that row.
            if (dg.SelectedRows.Count ==0 && dg.CurrentRow != null && dg.CurrentRow.Cells["TypeId"].Value != null)
                dg.CurrentRow.Selected = true;
            if (dg.SelectedRows.Count > 0)
            {
                DataGridViewSelectedRowCollection rows = dg.SelectedRows;
                for(int i = 0; i<rows.Count;i++) 
                {
                    // The grid row is removed only after DeleteRow reports that the database
                    // delete succeeded.
                    if(rows[i].Index>-1 && rows[i].Cells["TypeId"].Value!=null && DeleteRow(dg, rows[i].Index))
                        dg.Rows.Remove(dg.Rows[rows[i].Index]);
                }
            }
        }

        private void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;

            // Only a right-click on a data row opens the menu; header clicks have row index -1.
            if (e.RowIndex != -1 && e.Button == MouseButtons.Right)
            {
                //in case of right mouse click for whole row, the cell index may be -1
                int c = (e.ColumnIndex == -1 ? 0 : e.ColumnIndex);

                // The current cell is moved only when no row is selected, so an existing multi-row
                // selection is kept for the delete.
                if (dg.SelectedRows.Count == 0)
                    dg.CurrentCell = dg.Rows[e.RowIndex].Cells[c];

                // Cursor.Position is in screen coordinates, and the menu is shown at that point in
                // grid coordinates.
                Point p = dg.PointToClient(Cursor.Position);
                ContextMenuStrip menu = new ContextMenuStrip();
                menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Delete", "136"), null, MenuDeleteHandler));

                menu.Show(dg, p);
            }
        }

        /// <summary>
        /// Writes one line per saved row, with the values in column index order, so reordering
        /// columns on screen does not change the file layout.
        /// </summary>
        private void ExportButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            // An existing file is overwritten without asking.
            saveFileDialog1.OverwritePrompt = false;
            saveFileDialog1.Filter = Utils.AppLabel("csv files", "49b") + "|*.csv";
            saveFileDialog1.Title = Utils.AppLabel("Specify csv file", "49");
            if (Globals.LastExportDir != "")
                saveFileDialog1.InitialDirectory = Globals.LastExportDir;
            else
                saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            saveFileDialog1.FileName = "Progress.csv";
            // The dialog result is not checked. On cancel, FileName stays "Progress.csv", whose
            // directory part is "", so nothing is written.
            saveFileDialog1.ShowDialog();

            string folderPath = System.IO.Path.GetDirectoryName(saveFileDialog1.FileName);
            if (folderPath != "")
            {
                if (Directory.Exists(folderPath))
                {
                    Cursor.Current = Cursors.WaitCursor;
                    Globals.LastExportDir = folderPath;
                    String fileName = saveFileDialog1.FileName;


                    try
                    {
                        List<string> fileContent = new List<string>();
                        // The header starts with '#', so import skips it. Its field names assume
                        // exactly ENG and the legislation language, the only layout Load leaves
                        // export turned on for.
                        fileContent.Add("#Name;ENG;" + Globals.Settings.LegislationLang + ";Color;Factor;DisplayOrder;Id");
                        for (int ri = 0; ri < C1ProgressDataGrid.RowCount; ri++)
                        {
                            // Rows without a TypeId, such as the grid's empty new row, are not
                            // written.
                            if (C1ProgressDataGrid.Rows[ri].Cells["TypeId"].Value != null)
                            {
                                string outp = "";
                                // Every value, empty or not, is followed by ';'. A row of seven
                                // cells gives "a;b;C0C0C0;1;2;13;", which splits into eight fields
                                // with an empty last one.
                                foreach (DataGridViewCell cell in C1ProgressDataGrid.Rows[ri].Cells)
                                {
                                    if (cell.Value != null)
                                        outp += cell.Value.ToString() + ';';
                                    else
                                        outp += (";");
                                }
                                fileContent.Add(outp);
                            }
                        }

                        // Import reads with the same Encoding.Default, so names round-trip on the
                        // same system.
                        File.WriteAllLines(fileName, fileContent.ToArray(), System.Text.Encoding.Default);

                        Cursor.Current = Cursors.Default;
                        MessageBox.Show(Utils.AppMessage("137"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch
                    {
                        Cursor.Current = Cursors.Default;
                        MessageBox.Show(Utils.AppMessage("138"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Adds every data line of a file in the export layout as new rows. The cell values are set
        /// one by one, so CellValueChanged checks and saves each one as if it had been typed.
        /// </summary>
        private void ImportButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.Filter = Utils.AppLabel("CSV files", "49b") + "|*.csv";
            openFileDialog1.Title = Utils.AppLabel("Select CSV file", "49a");
            if (Globals.LastExportDir != "")
                openFileDialog1.InitialDirectory = Globals.LastExportDir;
            else
                openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            openFileDialog1.ShowDialog();

            string folderPath = "";
            string fileName = "";
            // A cancelled dialog leaves FileName empty, so nothing is imported.
            if (openFileDialog1.FileName != "")
            {
                fileName = openFileDialog1.FileName;
                folderPath = System.IO.Path.GetDirectoryName(fileName);
            }
            if (folderPath != "")
            {
                if (Directory.Exists(folderPath))
                {
                    if (File.Exists(fileName))
                    {
                        Globals.LastExportDir = folderPath;

                        try
                        {
                            string[] fileContent = File.ReadAllLines(fileName, System.Text.Encoding.Default);
                            DBHandler.readAllC1Progress("");
                            foreach (string content in fileContent)
                            {
                                // Lines starting with '#' are skipped. An empty line makes
                                // Substring throw, which the catch below turns into message 139,
                                // and the rest of the file is not read.
                                if (content.Substring(0, 1) == "#") //skip comment
                                    continue;

                                //split in array with separator ;
                                string[] row = content.Split(';');

                                // A line must have one field more than there are columns because
                                // of the trailing ';'. Seven columns need eight fields. On a
                                // mismatch, import stops, and lines before it stay saved.
                                if (row.Length != C1ProgressDataGrid.Columns.Count + 1)
                                {
                                    MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    return;
                                }

                                //add row
                                int r = -1;
                                if (r == -1)
                                {
                                    // Each data line becomes a new row. ColorId starts as FFFFFF
                                    // so that saving the first name, which comes before the colour
                                    // column, sends white.
                                    r = C1ProgressDataGrid.Rows.Add();
                                    C1ProgressDataGrid.Rows[r].Cells["ColorId"].Value = "FFFFFF";
                                }


                                // row.Length - 2 equals the column count minus one. With eight
                                // fields, indexes 0 to 5 are imported, and the TypeId field (6)
                                // and the empty last field (7) are not. So each imported row gets
                                // a new TypeId from CellValueChanged.
                                for (int i = 0; i < row.Length - 2; i++)//don't import TypeId and lastModification
                                {
                                    // Setting origCellValue to "" makes every value look new: the
                                    // first name inserts and creates the TypeId, later names
                                    // insert too, and colour, factor and display order become
                                    // updates. A name that already exists is rejected and left
                                    // empty.
                                    C1ProgressDataGrid.CurrentCell = C1ProgressDataGrid.Rows[r].Cells[i];
                                    origCellValue = "";
                                    C1ProgressDataGrid.Rows[r].Cells[i].Value = row[i];

                                    C1ProgressDataGrid.NotifyCurrentCellDirty(true);
                                    C1ProgressDataGrid.EndEdit();
                                    C1ProgressDataGrid.NotifyCurrentCellDirty(false);

                                    // The imported colour text is also shown as the background,
                                    // read in the same blue-green-red order as in FillGrid.
                                    if (C1ProgressDataGrid.Columns[i].Name == "ColorId" && row[i] != "")
                                    {
                                        string colcol = C1ProgressDataGrid.Rows[r].Cells[i].Value.ToString();
                                        int red = Convert.ToInt32((colcol.Substring(4, 2)), 16);
                                        int green = Convert.ToInt32((colcol.Substring(2, 2)), 16);
                                        int blue = Convert.ToInt32((colcol.Substring(0, 2)), 16);

                                        C1ProgressDataGrid.Rows[r].Cells[i].Style.BackColor = Color.FromArgb(red, green, blue);
                                    }
                                }

                                // Each imported row is committed before the next line starts a new
                                // row.
                                C1ProgressDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                            }
                            MessageBox.Show(Utils.AppMessage("140"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    else
                        MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// A click on the ColorId cell of a saved or partly filled row opens a colour picker,
        /// starting from the cell's current background.
        /// </summary>
        private void C1ProgressDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;

            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && e.RowIndex >= 0 && dg.Columns[e.ColumnIndex].Name == "ColorId" && !dg.Rows[e.RowIndex].IsNewRow)
            {
                ColorDialog colourDlg = new ColorDialog();

                colourDlg.AllowFullOpen = true;
                colourDlg.Color = dg.Rows[e.RowIndex].Cells["ColorId"].Style.BackColor;
                // The dialog result is not checked, so Cancel writes back the colour the dialog
                // started with.
                colourDlg.ShowDialog();
                // ToArgb of an opaque colour gives eight hex digits with alpha first, and
                // Substring(2) drops the alpha. Pure red gives "FFFF0000", then "FF0000", then
                // "0000FF" after the swap below.
                string colcol = colourDlg.Color.ToArgb().ToString("X").Substring(2).PadLeft(6, '0');
                //BGR
                dg.Rows[e.RowIndex].Cells["ColorId"].Value = colcol.Substring(4, 2) + colcol.Substring(2, 2) + colcol.Substring(0, 2);
                // Writing Value above raises CellValueChanged, which saves the new colour for the
                // row when changes are being registered.
                dg.Rows[e.RowIndex].Cells["ColorId"].Style.BackColor = colourDlg.Color;
            }
        }   
    }
}
