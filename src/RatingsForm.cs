/*
 * Loads the ratings from DBHandler into an editable grid and saves every cell edit straight back
 * to the database. Each row is one rating id and each language column holds that rating's
 * description in one language. Deadline, CAR flag, color, optional Factor, display order and a
 * hidden RatingId follow the language columns. DataGridView_CellValueChanged does all saving;
 * registerChanges turns it off while code fills cells, and cell Tags carry the record tags that
 * DBHandler returns. Deadlines are picked in a combo box laid over the cell, rows are deleted
 * through DeleteRow, and import writes CSV fields into cells so the change handler saves them like
 * typed input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Collections.ObjectModel;
using System.Globalization;

namespace SafetyAudit
{
    /// <summary>
    /// This form contains a datagrid which shows the ratings defined in the database and allows editing them.
    /// </summary>
    public partial class RatingsForm : Form
    {
        /// <summary>
        /// Gate for DataGridView_CellValueChanged. It is false while FillGrid or the handler itself
        /// writes cells, so those writes are not saved again; every exit of the handler sets it
        /// back to true.
        /// </summary>
        private bool registerChanges;
        /// <summary>
        /// Cell text from before the current edit, set by CellBeginEdit, displayDeadlinesCombo and
        /// import. It restores a rejected value and, compared with the new text, picks insert,
        /// update or delete.
        /// </summary>
        private string origCellValue = "";
        /// <summary>
        /// Shared by the Export and Import buttons; SetLabels attaches their texts.
        /// </summary>
        private ToolTip toolTip1 = new ToolTip();
        /// <summary>
        /// False while displayDeadlinesCombo binds and preselects the combo, so the
        /// SelectedIndexChanged events this raises write nothing and save nothing.
        /// </summary>
        private bool DeadlinesComboAct;
        /// <summary>
        /// First and last index of the language description columns, both inclusive, or -1 if there
        /// are none. FillGrid adds these columns one after another right after Name, so every index
        /// in the range is a language column.
        /// </summary>
        private int langColFrom;
        private int langColTo;

        /// <summary>
        /// Builds the designer controls and passes the grid and its value-changed handler to
        /// MonoGrid. The grid gets its columns and rows only in Ratings_Load, through FillGrid.
        /// </summary>
        public RatingsForm()
        {
            this.InitializeComponent();
            MonoGrid.Attach(RatingsDataGrid, DataGridView_CellValueChanged);
            MonoGrid.AttachUserEvents(RatingsDataGrid);
        }

        /// <summary>
        /// Rebuilds columns and rows from the database and sizes the form. It is called on Load and
        /// again whenever DBHandler reports UpdatedByOtherUser. readAllRatings returns one record
        /// per rating and language. Consecutive records with the same RatingId are merged into one
        /// row, so the records of one rating must arrive together.
        /// </summary>
        private void FillGrid()
        {
            DataGridViewColumn sensorTypesColumn;

            // Columns are rebuilt too, because the language set and the Factor column come from
            // Globals and are read again on each call.
            this.RatingsDataGrid.Rows.Clear();
            this.RatingsDataGrid.Columns.Clear();
            this.RatingsDataGrid.Refresh();

            bool colExists = false;
            // Reset so that the range is found again; it stays -1 when no language column is
            // added.
            this.langColFrom = -1;
            this.langColTo = -1;
            RatingsDataGrid.Columns.Add("Name", Utils.AppLabel("Name","71")); //don't change the name Name !!!
            // add "ENG" and Settings.LegislationLang columns first, then the file languages, then the rest
            foreach (SafetyAuditTypes.LanguageType lang in Globals.AllLangs.OrderBy(l => (l.Code == Globals.CurrentLanguage ? 0 : 1)))
            {
                // From AllLangs only ENG and the legislation language get columns. The OrderBy
                // puts the current language first, so if it is one of these two, its column comes
                // first.
                if (lang.Code == "ENG" || lang.Code == Globals.Settings.LegislationLang)
                {
                    RatingsDataGrid.Columns.Add(lang.Code, lang.Name);
                    // The first language column fixes langColFrom, and each later one moves
                    // langColTo, which keeps the range contiguous.
                    if (this.langColFrom == -1)
                    {
                        this.langColFrom = RatingsDataGrid.Columns[lang.Code].Index;
                    }
                    this.langColTo = RatingsDataGrid.Columns[lang.Code].Index;
                }
            }
            // A file language is skipped if its code is anywhere in AllLangs, even when the loop
            // above gave it no column. Only codes missing from AllLangs get extra columns.
            foreach (SafetyAuditTypes.LanguageType lang in Globals.AllFileLangs)
            {
                colExists = false;
                foreach (SafetyAuditTypes.LanguageType l in Globals.AllLangs)
                {
                    if (lang.Code == l.Code)
                    {
                        colExists = true;
                        break;
                    }
                }
                if (!colExists)
                {
                    RatingsDataGrid.Columns.Add(lang.Code, lang.Name);
                    if (this.langColFrom == -1)
                    {
                        this.langColFrom = RatingsDataGrid.Columns[lang.Code].Index;
                    }
                    this.langColTo = RatingsDataGrid.Columns[lang.Code].Index;
                }
            }
            // DeadlineName shows the deadline's name; the deadline id is kept in the cell's Tag
            // and is what gets saved.
            RatingsDataGrid.Columns.Add("DeadlineName", Utils.AppLabel("DeadlineName","72"));
            // The checkbox uses the strings "True" and "False". These match the bool.ToString()
            // text written below and the == "True" tests in the handlers.
            sensorTypesColumn = new DataGridViewCheckBoxColumn();
            sensorTypesColumn.Name = "CAR";
            sensorTypesColumn.HeaderText = Utils.AppLabel("CAR","72a");
            ((DataGridViewCheckBoxColumn)sensorTypesColumn).FalseValue = "False";
            ((DataGridViewCheckBoxColumn)sensorTypesColumn).TrueValue = "True";
            sensorTypesColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            RatingsDataGrid.Columns.Add(sensorTypesColumn);
            // Read-only so it cannot be typed into; a new color comes only from the ColorDialog
            // opened in RatingsDataGrid_CellClick.
            sensorTypesColumn = new DataGridViewTextBoxColumn();
            sensorTypesColumn.Name = "ColorId";
            sensorTypesColumn.HeaderText = Utils.AppLabel("Color", "72b");
            ((DataGridViewTextBoxColumn)sensorTypesColumn).ReadOnly = true;
            RatingsDataGrid.Columns.Add(sensorTypesColumn);
            RatingsDataGrid.Columns["ColorId"].ReadOnly = true;
            if (!Globals.Version099OrLater)
            {
                RatingsDataGrid.Columns["ColorId"].Visible = false;
            }
            if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
            {
                RatingsDataGrid.Columns.Add("Factor", Utils.AppLabel("Factor", "C1-21"));
            }
            // DisplayOrder and then RatingId are always the last two columns. Import depends on
            // this, because it stops before the last column.
            RatingsDataGrid.Columns.Add("DisplayOrder", Utils.AppLabel("Disp.Order","73"));
            RatingsDataGrid.Columns.Add("RatingId", "Rating Id");
            RatingsDataGrid.Columns["RatingId"].Visible = false;
            // set grid column widths
            for (int i = 0; i < RatingsDataGrid.Columns.Count - 1; i++)
            {
                // Every column except the last (the hidden RatingId) starts at 200 pixels, and the
                // short-valued columns are narrowed below.
                RatingsDataGrid.Columns[i].Width = 200;
            }
            RatingsDataGrid.Columns["DeadlineName"].Width = 100;
            RatingsDataGrid.Columns["CAR"].Width = 50;
            RatingsDataGrid.Columns["ColorId"].Width = 70;
            if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
            {
                RatingsDataGrid.Columns["Factor"].Width = 70;
            }
            RatingsDataGrid.Columns["DisplayOrder"].Width = 100;
            // set the width of the form
            int maxColWidth = 100;
            // Form width is 100 plus the widths of the visible columns, with the last column left
            // out. For example, Name and two language columns at 200 each plus deadline 100, CAR
            // 50, color 70 and order 100 give 100 + 600 + 320 = 1020.
            for (int i = 0; i < RatingsDataGrid.Columns.Count - 1; i++)
            {
                if (RatingsDataGrid.Columns[i].Visible)
                {
                    maxColWidth += RatingsDataGrid.Columns[i].Width;
                }
            }
            // Capped at the primary screen's working width minus 200, whatever the columns add up
            // to.
            if (maxColWidth < Screen.PrimaryScreen.WorkingArea.Width - 200)
            {
                this.Width = maxColWidth;
            }
            else
            {
                this.Width = Screen.PrimaryScreen.WorkingArea.Width - 200;
            }
            // Only a first position; SetLabels runs after FillGrid and places all three buttons
            // again.
            this.CloseButton.Left = this.Width / 2 - 50;
            // set the height
            this.Height = 400;

            this.StartPosition = FormStartPosition.CenterParent;
            // From here until the end of the method, the cell writes below are not saved back to
            // the database.
            this.registerChanges = false;
            Collection<SafetyAuditTypes.RatingType> ratingTypes = DBHandler.readAllRatings("");
            // prevId starts at -1 so that the first record opens row 0; rowIndex moves on only
            // when a new RatingId starts.
            int prevId = -1;
            int rowIndex = -1;
            foreach (SafetyAuditTypes.RatingType ratingType in ratingTypes)
            {
                // Records in a language without a column are skipped. A rating that has only such
                // records gets no row at all.
                if (this.RatingsDataGrid.Columns[ratingType.LangCode] != null)
                {
                    if (ratingType.RatingId != prevId)
                    {
                        rowIndex++;
                        RatingsDataGrid.Rows.Add();
                        RatingsDataGrid.Rows[rowIndex].Cells["RatingId"].Value = ratingType.RatingId;
                    }
                    // Name is written again for each record of the rating, so the last record's
                    // name is the one shown.
                    RatingsDataGrid.Rows[rowIndex].Cells["Name"].Value = ratingType.Name;
                    RatingsDataGrid.Rows[rowIndex].Cells[ratingType.LangCode].Value = ratingType.Description;
                    // Each language cell keeps its record's LastModified text in Tag. Updates and
                    // deletes turn it into an int with Convert.ToInt32, pass it to DBHandler, and
                    // store the tag that comes back.
                    RatingsDataGrid.Rows[rowIndex].Cells[ratingType.LangCode].Tag = ratingType.LastModified.ToString();
                    if (ratingType.DeadlineId > 0)
                    {
                        // The name is looked up in the current language. If no deadline is found,
                        // the cell and Tag stay empty, so saves from this row send deadline id -1.
                        SafetyAuditTypes.DeadlineType dl = DBHandler.getDeadline(Globals.CurrentLanguage, ratingType.DeadlineId, "");
                        if (dl != null)
                        {
                            RatingsDataGrid.Rows[rowIndex].Cells["DeadlineName"].Value = dl.Name;
                            RatingsDataGrid.Rows[rowIndex].Cells["DeadlineName"].Tag = ratingType.DeadlineId;
                        }
                    }
                    RatingsDataGrid.Rows[rowIndex].Cells["CAR"].Value = ratingType.CAR.ToString();
                    // ColorId is shown as six uppercase hex digits, and the pairs are read blue,
                    // green, red from left to right. For example, 0x0000FF gives "0000FF", so red
                    // is FF and the cell is painted red.
                    RatingsDataGrid.Rows[rowIndex].Cells["ColorId"].Value = ratingType.ColorId.ToString("X").PadLeft(6, '0');
                    if (RatingsDataGrid.Rows[rowIndex].Cells["ColorId"].Value != null)
                    {
                        string col = RatingsDataGrid.Rows[rowIndex].Cells["ColorId"].Value.ToString();
                        int redPart = Convert.ToInt32(col.Substring(4, 2), 16);
                        int greenPart = Convert.ToInt32(col.Substring(2, 2), 16);
                        int bluePart = Convert.ToInt32(col.Substring(0, 2), 16);
                        RatingsDataGrid.Rows[rowIndex].Cells["ColorId"].Style.BackColor = Color.FromArgb(redPart, greenPart, bluePart);
                    }
                    if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                    {
                        RatingsDataGrid.Rows[rowIndex].Cells["Factor"].Value = ratingType.C1Factor;
                    }
                    // A DisplayOrder of 0 or less leaves the cell empty, and an empty cell is
                    // saved as -1.
                    if (ratingType.DisplayOrder > 0)
                    {
                        RatingsDataGrid.Rows[rowIndex].Cells["DisplayOrder"].Value = ratingType.DisplayOrder;
                    }
                    prevId = ratingType.RatingId;
                }
            }
            // Edits made by the user are saved from now on.
            this.registerChanges = true;
        }

        /// <summary>
        /// Applies the application font and makes the headers bold and blue. Any column narrower
        /// than its header text is widened to the measured width plus 10. It runs after FillGrid,
        /// so it changes the widths set there.
        /// </summary>
        private void SetFont()
        {
            Utils.SetFont(this);
            RatingsDataGrid.EnableHeadersVisualStyles = false;
            RatingsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            RatingsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(RatingsDataGrid.Font, FontStyle.Bold);
            foreach (DataGridViewColumn col in RatingsDataGrid.Columns)
            {
                float tw = TextRenderer.MeasureText(col.HeaderText, RatingsDataGrid.ColumnHeadersDefaultCellStyle.Font).Width;
                if (col.Width < tw)
                {
                    col.Width = (int)tw + 10;
                }
            }
        }

        /// <summary>
        /// Sets the captions and tooltips, then centers the three buttons as a group. The left
        /// margin is (form width - button widths - 12) / 2, but at least 5. For example, width 1020
        /// and three 118-pixel buttons give (1020 - 354 - 12) / 2 = 327.
        /// </summary>
        private void SetLabels()
        {
            this.Text = Utils.AppLabel("Ratings","23");
            CloseButton.Text = Utils.AppLabel("Close","104");
            Utils.SetText(toolTip1, ExportButton, "47", "47a");
            Utils.SetText(toolTip1, ImportButton, "48", "48a");

            int freeLeftRight = (this.Width - ExportButton.Width - 6 - ImportButton.Width - 6 - CloseButton.Width) / 2;
            if (freeLeftRight <= 0)
            {
                freeLeftRight = 5;
            }
            ExportButton.Left = freeLeftRight;
            // The 6 passed here is the gap already counted twice in the margin formula above.
            Utils.PlaceRight(ImportButton, ExportButton, 6, true, false);
            Utils.PlaceRight(CloseButton, ImportButton, 6, true, false);
        }

        /////// EVENTS ///////////

        /// <summary>
        /// The event is raised before the form is displayed.
        /// </summary>
        private void Ratings_Load(object sender, EventArgs e)
        {
            // check the database connection
            if (!DBHandler.isConnectedToDB())
            {
                // Without a database connection the form shows message 1 and closes before any
                // column is built.
                MessageBox.Show(Utils.AppMessage("1"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
                this.Close();
                return;
            }
            this.FillGrid();
            // The export header lists only Name, ENG, the legislation language, Deadline, CAR,
            // Color, optional Factor, DisplayOrder and Id, which is at most 9 columns. Extra
            // file-language columns would push the grid past that layout, so both buttons are
            // disabled.
            if (RatingsDataGrid.Columns.Count > 9)
            {
                ExportButton.Enabled = false;
                ImportButton.Enabled = false;
            }
            this.SetLabels();
            this.SetFont();
        }

        /// <summary>
        /// Starts an edit. Another column of a row with an empty Name sends the user to the Name
        /// cell, so a name comes first. A deadline cell opens the combo, and the cell's text is
        /// stored in origCellValue.
        /// </summary>
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (this.registerChanges)
            {
                DataGridView dg = (DataGridView)sender;
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    if (dg.Columns[e.ColumnIndex].Name != "Name"
                        && (dg.CurrentRow.Cells["Name"].Value == null || dg.CurrentRow.Cells["Name"].Value.ToString() == ""))
                    {
                        dg.CurrentCell = dg.CurrentRow.Cells["Name"];
                    }
                    else if (dg.Columns[e.ColumnIndex].Name == "DeadlineName")
                    {
                        this.displayDeadlinesCombo(e.RowIndex, e.ColumnIndex);
                    }
                }
                // This runs after displayDeadlinesCombo, so origCellValue ends up as the cell's
                // text instead of the id that method stored.
                if (dg[e.ColumnIndex, e.RowIndex].Value == null)
                {
                    this.origCellValue = "";
                }
                else
                {
                    this.origCellValue = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
                }
            }
        }
                
        /// <summary>
        /// Saves a single cell edit. It reads the row's shared values (deadline id, CAR, color,
        /// factor, order), makes sure the row has a RatingId, then chooses insert, update or
        /// delete. The choice depends on whether origCellValue and the new text are empty and
        /// whether the column is a language column. Saving is switched off while it runs so its own
        /// cell writes do not come back in.
        /// </summary>
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (registerChanges)
            {
                this.registerChanges = false;
                int ratingId = 0;
                DataGridView dg = (DataGridView)sender;
                string cellNewValue = "";
                if (dg[e.ColumnIndex, e.RowIndex].Value != null)
                {
                    cellNewValue = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
                }
                // Name and language texts must be unique within their column. A text equal to one
                // in another row is refused, and the old text is written back.
                if (dg.Columns[e.ColumnIndex].Name != "DeadlineName"
                    && dg.Columns[e.ColumnIndex].Name != "DisplayOrder"
                    && dg.Columns[e.ColumnIndex].Name != "CAR"
                    && dg.Columns[e.ColumnIndex].Name != "ColorId"
                    && dg.Columns[e.ColumnIndex].Name != "Factor"
                    && dg[e.ColumnIndex, e.RowIndex].Value != null)
                {
                    for (int i = 0; i < dg.RowCount; i++)
                    {
                        if (i != e.RowIndex && dg[e.ColumnIndex, i].Value != null && dg[e.ColumnIndex, i].Value.ToString() == cellNewValue)
                        {
                            MessageBox.Show(string.Format(Utils.AppMessage("28"), cellNewValue), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            dg[e.ColumnIndex, e.RowIndex].Value = this.origCellValue;
                            this.registerChanges = true;
                            return;
                        }
                    }
                }
                // -1 means the row has no deadline id in Tag.
                int dlId = -1;
                if (dg.Rows[e.RowIndex].Cells["DeadlineName"].Tag != null)
                {
                    dlId = Convert.ToInt32(dg.Rows[e.RowIndex].Cells["DeadlineName"].Tag);
                }
                bool isCAR = false;
                // FillGrid creates CAR as a checkbox column, so the cast gives a checkbox cell
                // here.
                DataGridViewCheckBoxCell chk = dg.Rows[e.RowIndex].Cells["CAR"] as DataGridViewCheckBoxCell;
                if (chk.Value != null)
                {
                    isCAR = (chk.Value.ToString() == "True");
                }
                // An empty order is saved as -1, while text that is not a number stops the save
                // and restores the earlier text.
                int dispOrder = -1;
                if (dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value != null && dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value.ToString() != "")
                {
                    if (!int.TryParse(dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value.ToString(), out dispOrder))
                    {
                        MessageBox.Show(Utils.AppMessage("29b"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        dg.Rows[e.RowIndex].Cells["DisplayOrder"].Value = this.origCellValue;
                        this.registerChanges = true;
                        return;
                    }
                }
                // The color text is read as hex, the reverse of FillGrid's formatting: "0000FF"
                // parses to 255. An empty cell is saved as 0xFFFFFF.
                int colorId = 0xFFFFFF;
                if (dg.Rows[e.RowIndex].Cells["ColorId"].Value != null && dg.Rows[e.RowIndex].Cells["ColorId"].Value.ToString() != "")
                {
                    if (!int.TryParse(dg.Rows[e.RowIndex].Cells["ColorId"].Value.ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out colorId))
                    {
                        MessageBox.Show(Utils.AppMessage("29d"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        this.registerChanges = true;
                        return;
                    }
                }
                // Factor is read only for the Custom1 product customization; otherwise 0 is saved.
                int factor = 0;
                if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 &&
                    dg.Rows[e.RowIndex].Cells["Factor"].Value != null && dg.Rows[e.RowIndex].Cells["Factor"].Value.ToString() != "")
                {
                    if (!int.TryParse(dg.Rows[e.RowIndex].Cells["Factor"].Value.ToString(), out factor))
                    {
                        MessageBox.Show(Utils.AppMessage("C1-19"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        this.registerChanges = true;
                        return;
                    }
                }
                string rating = "";
                // An emptied Name is refused and the earlier name written back. This happens while
                // saving is off, and the value read below is then the restored name.
                if (dg.Columns[e.ColumnIndex].Name == "Name")
                {
                    if (dg.CurrentCell.Value == null || dg.CurrentCell.Value.ToString() == "")
                    {
                        MessageBox.Show(Utils.AppMessage("29c"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        dg.CurrentCell.Value = this.origCellValue;
                    }
                }
                if (dg.Rows[e.RowIndex].Cells["Name"].Value != null && dg.Rows[e.RowIndex].Cells["Name"].Value.ToString() != "")
                {
                    rating = dg.Rows[e.RowIndex].Cells["Name"].Value.ToString();
                }
                // A row without RatingId has never been saved; it takes the next free id, written
                // to the hidden cell while changes are suppressed. Ids of rows not saved yet (a
                // name without a description) are not free either.
                if (dg.Rows[e.RowIndex].Cells["RatingId"].Value == null || dg.Rows[e.RowIndex].Cells["RatingId"].Value.ToString() == "")
                {
                    // For example, with a database maximum of 12 and another unsaved row already
                    // holding 13, ratingId starts at 13 and the scan raises it to 14.
                    ratingId = DBHandler.getMaxRatingId() + 1;
                    foreach (DataGridViewRow row in dg.Rows)
                        if (row.Cells["RatingId"].Value != null && row.Cells["RatingId"].Value.ToString() != "" && (int)row.Cells["RatingId"].Value >= ratingId) ratingId = (int)row.Cells["RatingId"].Value + 1;
                    dg.Rows[e.RowIndex].Cells["RatingId"].Value = ratingId;
                }
                else
                {
                    // The cast needs an int in the cell. FillGrid and the code above store ints,
                    // and import never writes this column.
                    ratingId = (int)dg.Rows[e.RowIndex].Cells["RatingId"].Value;
                }
                // A language cell going from empty to text inserts a record for that language that
                // carries all the row's other values. On success the returned tag goes into the
                // cell's Tag.
                if (this.origCellValue == "" && cellNewValue != "" && e.ColumnIndex >= this.langColFrom && e.ColumnIndex <= this.langColTo)
                {
                    int newTag = 0;
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.insertRating(ratingId, dg.Columns[e.ColumnIndex].Name, rating, cellNewValue, dlId, isCAR, colorId, factor, dispOrder, out newTag, true);
                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            dg[e.ColumnIndex, e.RowIndex].Tag = newTag;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("29"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            dg[e.ColumnIndex, e.RowIndex].Value = this.origCellValue;
                            break;
                    }
                }
                else if (this.origCellValue == "" && cellNewValue != "" ||
                        (this.origCellValue != "" && cellNewValue != "") ||
                        (this.origCellValue != "" && cellNewValue == "" && (e.ColumnIndex < this.langColFrom || e.ColumnIndex > this.langColTo))) // update or delete
                {
                    string lang = "";
                    int tag = 0;
                    string descr = "";
                    bool langOK = false;
                    // A language cell updates only its own language, using its own tag. For any
                    // other column the language, description and tag stay empty or 0, and the
                    // update is sent only if some language cell in the row has text.
                    if (e.ColumnIndex >= this.langColFrom && e.ColumnIndex <= this.langColTo)
                    {
                        lang = dg.Columns[e.ColumnIndex].Name;
                        tag = Convert.ToInt32(dg[e.ColumnIndex, e.RowIndex].Tag);
                        descr = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
                        langOK = true;
                    }
                    else
                    {
                        for (int i = this.langColFrom; i <= this.langColTo; i++)
                        {
                            if (dg[i, e.RowIndex].Value != null && dg[i, e.RowIndex].Value.ToString() != "")
                            {
                                langOK = true;
                            }
                        }
                    }
                    if (langOK)
                    {
                        SafetyAuditTypes.RatingType newRatingType = new SafetyAuditTypes.RatingType(ratingId, lang, rating, descr, dlId, isCAR, colorId, factor, dispOrder, tag);
                        SafetyAuditTypes.RecordUpdateStateType res = DBHandler.updateRating(newRatingType, out tag);
                        switch (res)
                        {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                // The new tag goes to the edited language cell, or to every
                                // language cell when a shared column changed.
                                if (e.ColumnIndex >= this.langColFrom && e.ColumnIndex <= this.langColTo)
                                {
                                    dg[e.ColumnIndex, e.RowIndex].Tag = tag;
                                }
                                else
                                {
                                    for (int i = this.langColFrom; i <= this.langColTo; i++)
                                    {
                                        dg[i, e.RowIndex].Tag = tag;
                                    }
                                }
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("29"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                dg[e.ColumnIndex, e.RowIndex].Value = this.origCellValue;
                                break;
                            // Another user has changed the record, so the grid is rebuilt from the
                            // database and the edit is dropped.
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                this.FillGrid();
                                this.SetLabels();
                                break;
                        }
                    }
                }
                else if (origCellValue != "" && cellNewValue == "") // delete row
                {
                    if (dg.Columns[e.ColumnIndex].Name != "Name" && dg.Columns[e.ColumnIndex].Name != "DeadlineName" &&
                        dg.Columns[e.ColumnIndex].Name != "DisplayOrder" && dg.Columns[e.ColumnIndex].Name != "ColorId")
                    {
                        // Deletes only the description of this language, found by rating id and
                        // language and checked with that cell's tag. On success Tag is cleared, so
                        // typing text again later takes the insert path.
                        int langTag =  Convert.ToInt32(dg[e.ColumnIndex, e.RowIndex].Tag);
                        SafetyAuditTypes.RatingType newRatingType = new SafetyAuditTypes.RatingType(ratingId, dg.Columns[e.ColumnIndex].Name, "", "", 0, false, 0, 0, 0, langTag);
                        SafetyAuditTypes.RecordUpdateStateType res = DBHandler.deleteRating(newRatingType);
                        switch (res)
                        {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                dg[e.ColumnIndex, e.RowIndex].Tag = null;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("26"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                dg[e.ColumnIndex, e.RowIndex].Value = this.origCellValue;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                                // CannotDelete shows DBHandler's last error text instead of a
                                // fixed message.
                                MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                dg[e.ColumnIndex, e.RowIndex].Value = this.origCellValue;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                this.FillGrid();
                                this.SetLabels();
                                break;
                        }
                    }
                    else if (dg.Columns[e.ColumnIndex].Name == "DisplayOrder")
                    {
                        int newTag = 0;
                        // Sends an update with an empty language and tag 0, and on success gives
                        // the returned tag to every cell except DeadlineName.
                        SafetyAuditTypes.RatingType newRatingType = new SafetyAuditTypes.RatingType(ratingId, "", rating, cellNewValue, dlId, isCAR, colorId, factor, dispOrder, 0);
                        SafetyAuditTypes.RecordUpdateStateType res = DBHandler.updateRating(newRatingType, out newTag);
                        switch (res)
                        {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                foreach (DataGridViewCell cell in dg.CurrentRow.Cells)
                                {
                                    if (dg.Columns[cell.ColumnIndex].Name != "DeadlineName")
                                    {
                                        cell.Tag = newTag;
                                    }
                                }
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("29"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                dg[e.ColumnIndex, e.RowIndex].Value = this.origCellValue;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                this.FillGrid();
                                this.SetLabels();
                                break;
                        }
                    }
                }
                // Turned back on for the next edit, also after FillGrid has rebuilt the rows
                // above.
                this.registerChanges = true;
            }
        }

        private void RatingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Takes focus away from the grid, so an open cell edit ends while the form is closing.
            this.CloseButton.Focus();
        }


        /// <summary>
        /// Asks before removing one whole rating. It returns false without asking when the row has
        /// no RatingId or when ratingIsUsed reports the rating in use; in that case DBHandler's
        /// error text is shown. Otherwise, after a Yes, it asks DBHandler to delete by id with
        /// empty language and tag 0. The result is true unless that call reports Unsuccessful,
        /// CannotDelete or UpdatedByOtherUser.
        /// </summary>
        private bool DeleteRow(DataGridView dg, int curRow)
        {
            bool res = true;
            DataGridViewRow r = dg.Rows[curRow];
            if (r.Cells["RatingId"].Value != null)
            {
                int ori = (int)r.Cells["RatingId"].Value;
                if (DBHandler.ratingIsUsed(ori))
                {
                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
                DialogResult dr = MessageBox.Show(Utils.AppMessage("25"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    SafetyAuditTypes.RatingType delRatingType = new SafetyAuditTypes.RatingType(ori, "", "", "", 0, false, 0, 0, 0, 0);
                    SafetyAuditTypes.RecordUpdateStateType state = DBHandler.deleteRating(delRatingType);
                    switch (state)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("26"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            res = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            res = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            res = false;
                            // The grid has already been rebuilt here, so returning false keeps the
                            // caller from removing a row.
                            this.FillGrid();
                            this.SetLabels();
                            break;
                    }
                    if (!res)
                    {
                        return false;
                    }
                    res = true;
                }
                else
                {
                    res = false;
                }
            }
            else
            {
                res = false;
            }
            return res;
        }

        private void DataGridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            //be sure that the row can be deleted
            DataGridView dg = (DataGridView)sender;
            // When this is not cancelled, the grid itself removes the row after DeleteRow has
            // deleted it in the database.
            e.Cancel = !this.DeleteRow(dg, e.Row.Index);
        }

        /// <summary>
        /// Context-menu delete. With no rows selected, the current row is selected first, but only
        /// if it has a RatingId. Each selected row that has a RatingId goes through DeleteRow and
        /// leaves the grid only on success; unsaved rows are skipped.
        /// </summary>
        private void MenuDeleteHandler(object sender, EventArgs e)
        {
            DataGridView dg = this.RatingsDataGrid;
            if (dg.SelectedRows.Count == 0 && dg.CurrentRow != null && dg.CurrentRow.Cells["RatingId"].Value != null)
            {
                dg.CurrentRow.Selected = true;
            }
            if (dg.SelectedRows.Count > 0)
            {
                DataGridViewSelectedRowCollection rows = dg.SelectedRows;
                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i].Index > -1 && rows[i].Cells["RatingId"].Value != null)
                    {
                        bool ok = this.DeleteRow(dg, rows[i].Index);
                        if (ok)
                        {
                            // Removing a row in code does not raise UserDeletingRow, so DeleteRow
                            // does not run a second time.
                            dg.Rows.Remove(dg.Rows[rows[i].Index]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A right click on a data row opens a menu with a single Delete item. If no rows are
        /// selected, the clicked cell becomes current (column 0 when the row header was clicked),
        /// so MenuDeleteHandler acts on that row.
        /// </summary>
        private void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            if (e.RowIndex != -1 && e.Button == MouseButtons.Right)
            {
                int newColIndex = (e.ColumnIndex == -1 ? 0 : e.ColumnIndex);
                if (dg.SelectedRows.Count == 0)
                {
                    dg.CurrentCell = dg.Rows[e.RowIndex].Cells[newColIndex];
                }
                Point p = dg.PointToClient(Cursor.Position);
                ToolStripMenuItem menu_Delete = new ToolStripMenuItem(Utils.AppLabel("Delete", "136"), null, MenuDeleteHandler);
                ContextMenuStrip contextMenu = new ContextMenuStrip();
                contextMenu.Items.AddRange(new ToolStripItem[] { menu_Delete });
                contextMenu.Show(dg, p);
            }
        }

        /// <summary>
        /// Writes every row that has a RatingId to a semicolon-separated file in the system default
        /// encoding, after a header line that starts with '#'. Each cell is written in column order
        /// and followed by ';', so a data line splits into one field more than there are columns.
        /// For example "A;x;;;False;0000FF;2;5;" is a row with an empty second language and no
        /// deadline.
        /// </summary>
        private void ExportButton_Click(object sender, EventArgs e)
        {
            string origFileName;
            List<string> rows;
            SaveFileDialog sfd = new SaveFileDialog();
            string dir = "";
            // An existing file is replaced without asking.
            sfd.OverwritePrompt = false;
            sfd.Filter = Utils.AppLabel("csv files", "49b") + "|*.csv";
            sfd.Title = Utils.AppLabel("Specify csv file", "49");
            if (Globals.LastExportDir != "")
            {
                sfd.InitialDirectory = Globals.LastExportDir;
            }
            else
            {
                sfd.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            sfd.FileName = "ratings.csv";
            sfd.ShowDialog();
            // The dialog's result is ignored. If it is cancelled while FileName is still the bare
            // "ratings.csv", GetDirectoryName returns an empty string and nothing is written.
            dir = Path.GetDirectoryName(sfd.FileName);
            if (dir != "" && Directory.Exists(dir))
            {
                Cursor.Current = Cursors.WaitCursor;
                // Shared with import, so both dialogs open in the last folder used.
                Globals.LastExportDir = dir;
                origFileName = sfd.FileName; // e.g. c:\utils\test.csv
                {
                    try
                    {
                        rows = new List<string>();
                        rows.Add("#Name;ENG;" + Globals.Settings.LegislationLang
                                                                + ";Deadline;CAR;Color;" + (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? "Factor;" : "")
                                                                + "DisplayOrder;Id");
                        for (int i = 0; i < RatingsDataGrid.RowCount; i++)
                        {
                            if (RatingsDataGrid.Rows[i].Cells["RatingId"].Value != null)
                            {
                                string line = "";
                                foreach(DataGridViewCell cell in RatingsDataGrid.Rows[i].Cells)
                                {
                                    if (cell.Value != null)
                                    {
                                        line += cell.Value.ToString() + ";";
                                    }
                                    else
                                    {
                                        line += ";";
                                    }
                                }
                                rows.Add(line);
                            }
                        }
                        // Written in Encoding.Default, the same encoding that ImportButton_Click
                        // reads with.
                        File.WriteAllLines(origFileName, rows.ToArray(), System.Text.Encoding.Default);
                        Cursor.Current = Cursors.Default;
                        MessageBox.Show(Utils.AppMessage("137"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch
                    {
                        // Any failure while building or writing the file resets the cursor and
                        // shows message 138.
                        Cursor.Current = Cursors.Default;
                        MessageBox.Show(Utils.AppMessage("138"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a file in the export layout. Each line not starting with '#' goes into the row
        /// whose Name equals its first field, or into the grid's new row. Each field is written
        /// with its cell made current, so the write raises CellValueChanged and is saved like typed
        /// input. origCellValue is cleared before each write, so a non-empty language field takes
        /// the insert path.
        /// </summary>
        private void ImportButton_Click(object sender, EventArgs e)
        {
            string fileName, dir;
            string[] items;

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = Utils.AppLabel("CSV files", "49b") + "|*.csv";
            ofd.Title = Utils.AppLabel("Select CSV file", "49a");
            if (Globals.LastExportDir != "")
            {
                ofd.InitialDirectory = Globals.LastExportDir;
            }
            else
            {
                ofd.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            ofd.ShowDialog();
            fileName = "";
            dir = "";
            if (ofd.FileName != "")
            {
                fileName = ofd.FileName;
                dir = Path.GetDirectoryName(fileName);
            }
            if (dir != "" && Directory.Exists(dir))
            {
                if (File.Exists(fileName))
                {
                    Globals.LastExportDir = dir;
                    try
                    {
                        string[] rows = File.ReadAllLines(fileName, System.Text.Encoding.Default);
                        Collection<SafetyAuditTypes.DeadlineType> deadlines = DBHandler.readAllDeadlines("");
                        foreach(string line in rows)
                        {
                            // An empty line makes Substring throw, and the import then ends
                            // through the catch below with message 139.
                            if (line.Substring(0,1) != "#")
                            {
                                items = line.Split(';');
                                // A line must have exactly one field more than the grid has
                                // columns, matching export's trailing ';'. Lines already imported
                                // stay saved when a later line is refused.
                                if (items.Length != this.RatingsDataGrid.Columns.Count + 1)
                                {
                                    MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    return;
                                }
                                int rowcount = this.RatingsDataGrid.Rows.Count;
                                int rowIndex = -1;
                                for (int i = 0; i < rowcount; i++)
                                {
                                    if (RatingsDataGrid.Rows[i].Cells["Name"].Value != null && RatingsDataGrid.Rows[i].Cells["Name"].Value.ToString() == items[0])
                                    {
                                        rowIndex = i;
                                        break;
                                    }
                                }
                                if (rowIndex == -1)
                                {
                                    // No row with that name exists, so the grid's new row is used
                                    // and its color is set to "000000" first.
                                    rowIndex = RatingsDataGrid.NewRowIndex;
                                    RatingsDataGrid.Rows[rowIndex].Cells["ColorId"].Value = "000000";
                                }
                                // Stops before the last two fields, the Id column and the trailing
                                // empty field, so RatingId is never read from the file. Existing
                                // rows keep theirs, and new rows get one from CellValueChanged.
                                for (int i = 0; i < items.Length-2; i++)
                                {
                                    this.RatingsDataGrid.CurrentCell = this.RatingsDataGrid.Rows[rowIndex].Cells[i];
                                    this.origCellValue = "";
                                    // CAR gets only the value write. Every other column is also
                                    // marked dirty, has its edit ended and is then marked clean.
                                    if (this.RatingsDataGrid.Columns[i].Name == "CAR")
                                    {
                                        RatingsDataGrid.Rows[rowIndex].Cells[i].Value = items[i];
                                    }
                                    else
                                    {
                                        RatingsDataGrid.Rows[rowIndex].Cells[i].Value = items[i];
                                        RatingsDataGrid.NotifyCurrentCellDirty(true);
                                        RatingsDataGrid.EndEdit();
                                        RatingsDataGrid.NotifyCurrentCellDirty(false);
                                    }
                                    if (this.RatingsDataGrid.Columns[i].Name == "ColorId" && items[i] != "")
                                    {
                                        if (RatingsDataGrid.Rows[rowIndex].Cells[i].Value != null)
                                        {
                                            string col = RatingsDataGrid.Rows[rowIndex].Cells[i].Value.ToString();
                                            // The same blue-green-red order as FillGrid, so
                                            // imported "0000FF" is painted red.
                                            int redPart = Convert.ToInt32(col.Substring(4, 2), 16);
                                            int greenPart = Convert.ToInt32(col.Substring(2, 2), 16);
                                            int bluePart = Convert.ToInt32(col.Substring(0, 2), 16);
                                            RatingsDataGrid.Rows[rowIndex].Cells[i].Style.BackColor = Color.FromArgb(redPart, greenPart, bluePart);
                                        }
                                    }
                                    else if (RatingsDataGrid.Columns[i].Name == "DeadlineName" && items[i] != "")
                                    {
                                        // Deadlines are matched by name; an unknown name is
                                        // created as a new ENG deadline with the next free id,
                                        // which later lines then find.
                                        SafetyAuditTypes.DeadlineType dt = deadlines.FirstOrDefault(p => p.Name == items[i]);
                                        if (dt != null)
                                        {
                                            // The Tag is set after the Value write has already
                                            // been saved, so the new id is picked up by the saves
                                            // of the columns after it.
                                            RatingsDataGrid.Rows[rowIndex].Cells[i].Tag = dt.DeadlineId;
                                        }
                                        else
                                        {
                                            int newTag = 0;
                                            // The new id is one more than the database maximum;
                                            // the Tag gets this id, and the tag returned by
                                            // insertDeadline is not used.
                                            int dlId = DBHandler.getMaxDeadlineId() + 1;
                                            DBHandler.insertDeadline(dlId, "ENG", items[i], 0, out newTag, true);
                                            deadlines = DBHandler.readAllDeadlines("");
                                            RatingsDataGrid.Rows[rowIndex].Cells[i].Tag = dlId;
                                        }
                                    }
                                }
                                // Commits any edit still open before the next line is read.
                                this.RatingsDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                            }
                        }
                        MessageBox.Show(Utils.AppMessage("140"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception)
                    {
                        // Any exception, including one thrown inside a save raised by a cell
                        // write, ends the import with message 139. Rows written before it stay as
                        // they are.
                        MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    // The chosen path names a file that does not exist.
                    MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Lays the deadline combo over a deadline cell, but only for a row that already has a
        /// RatingId. Its list is an empty entry with id 0 followed by the current language's
        /// deadlines, keyed by name, so two deadlines with the same name make Dictionary.Add throw.
        /// If there are no deadlines the combo stays hidden.
        /// </summary>
        private void displayDeadlinesCombo(int rowIndex, int columnIndex)
        {
            if (rowIndex >= 0 && this.RatingsDataGrid.Rows[rowIndex].Cells["RatingId"].Value != null)
            {
                this.DeadlinesComboAct = false;
                Dictionary<string, int> deadlines = new Dictionary<string, int>();
                // A null Tag converts to 0.
                int dlId = Convert.ToInt32(this.RatingsDataGrid.Rows[rowIndex].Cells["DeadlineName"].Tag);
                this.origCellValue = dlId.ToString();
                Collection<SafetyAuditTypes.DeadlineType> dls = DBHandler.readDeadlines(Globals.CurrentLanguage, "");
                if (dls.Count > 0)
                {
                    deadlines.Add("", 0);
                    for (int i = 0; i < dls.Count; i++)
                    {
                        deadlines.Add(dls[i].Name, dls[i].DeadlineId);
                    }
                    DeadlinesComboBox.DataSource = new BindingSource(deadlines, null);
                    DeadlinesComboBox.DisplayMember = "Key";
                    DeadlinesComboBox.ValueMember = "Value";
                    // The rectangle is relative to the grid, so adding the grid's position places
                    // the combo over the cell in form coordinates.
                    Rectangle rect = this.RatingsDataGrid.GetCellDisplayRectangle(columnIndex, rowIndex, true);
                    DeadlinesComboBox.Left = this.RatingsDataGrid.Left + rect.Left;
                    DeadlinesComboBox.Top = this.RatingsDataGrid.Top + rect.Top;
                    DeadlinesComboBox.Width = rect.Width;
                    DeadlinesComboBox.Height = rect.Height;
                    if (this.RatingsDataGrid.Rows[rowIndex].Cells["DeadlineName"].Tag != null)
                    {
                        // Preselects the row's deadline by id, or the empty first entry when the
                        // cell has no Tag.
                        DeadlinesComboBox.SelectedValue = Convert.ToInt32(this.RatingsDataGrid.Rows[rowIndex].Cells["DeadlineName"].Tag);
                    }
                    else
                    {
                        DeadlinesComboBox.SelectedIndex = 0;
                    }
                    DeadlinesComboBox.Visible = true;
                    DeadlinesComboBox.BringToFront();
                    DeadlinesComboBox.Focus();
                }
                // Set back to true after every binding event, so from now on a selection made by
                // the user is applied.
                this.DeadlinesComboAct = true;
            }
        }

        /// <summary>
        /// Applies a choice made in the combo. Index 0 or -1 clears the cell and Tag and sends
        /// deadline 0; any other entry writes the name into the cell and the id into Tag. The row's
        /// other values are then read as in CellValueChanged, but invalid ones are cleared instead
        /// of stopping the save, and the rating is updated if a language cell has text. In every
        /// case the combo ends hidden and the grid gets focus back.
        /// </summary>
        private void DeadlinesComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int deadlineId = -1;
            ComboBox c = (ComboBox)sender;
            if (this.DeadlinesComboAct && c.Visible)
            {
                if (c.SelectedIndex < 1)
                {
                    // Writing Value raises CellValueChanged before Tag is set on the next line;
                    // the update below then sends the chosen id.
                    this.RatingsDataGrid.CurrentCell.Value = null;
                    this.RatingsDataGrid.CurrentCell.Tag = null;
                    deadlineId = 0;
                }
                else
                {
                    KeyValuePair<string, int> item = (KeyValuePair<string, int>)c.SelectedItem;
                    this.RatingsDataGrid.CurrentCell.Value = item.Key;
                    this.RatingsDataGrid.CurrentCell.Tag = item.Value;
                    deadlineId = item.Value;
                }
                // validate the current rating row, update the database
                bool isCAR = false;
                DataGridViewCheckBoxCell chk = this.RatingsDataGrid.CurrentRow.Cells["CAR"] as DataGridViewCheckBoxCell;
                if (chk.Value != null)
                {
                    isCAR = (chk.Value.ToString() == "True");
                }
                // An empty color is sent as 0 here.
                int colorId = 0;
                if (this.RatingsDataGrid.CurrentRow.Cells["ColorId"].Value != null && this.RatingsDataGrid.CurrentRow.Cells["ColorId"].Value.ToString() != "")
                {
                    if (!int.TryParse(this.RatingsDataGrid.CurrentRow.Cells["ColorId"].Value.ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out colorId))
                    {
                        MessageBox.Show(Utils.AppMessage("29d"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        this.RatingsDataGrid.CurrentRow.Cells["ColorId"].Value = "";
                        this.RatingsDataGrid.CurrentRow.Cells["ColorId"].Style.BackColor = Color.White;
                    }
                }
                int factor = 0;
                if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 &&
                    this.RatingsDataGrid.CurrentRow.Cells["Factor"].Value != null && this.RatingsDataGrid.CurrentRow.Cells["Factor"].Value.ToString() != "")
                {
                    if (!int.TryParse(this.RatingsDataGrid.CurrentRow.Cells["Factor"].Value.ToString(), out factor))
                    {
                        MessageBox.Show(Utils.AppMessage("C1-19"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        this.RatingsDataGrid.CurrentRow.Cells["Factor"].Value = "";
                    }
                }
                int dispOrder = -1;
                if (this.RatingsDataGrid.CurrentRow.Cells["DisplayOrder"].Value != null && this.RatingsDataGrid.CurrentRow.Cells["DisplayOrder"].Value.ToString() != "")
                {
                    if (!int.TryParse(this.RatingsDataGrid.CurrentRow.Cells["DisplayOrder"].Value.ToString(), out dispOrder))
                    {
                        MessageBox.Show(Utils.AppMessage("29b"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        this.RatingsDataGrid.CurrentRow.Cells["DisplayOrder"].Value = "";
                    }
                }
                int langTag = 0;
                bool langOK = false;
                for (int i = this.langColFrom; i <= this.langColTo; i++)
                {
                    if (this.RatingsDataGrid.CurrentRow.Cells[i].Value != null && this.RatingsDataGrid.CurrentRow.Cells[i].Value.ToString() != "")
                    {
                        langOK = true;
                    }
                }
                if (langOK && this.RatingsDataGrid.CurrentRow.Cells["RatingId"].Value != null)
                {
                    // Sent with an empty language and tag 0, and the cast requires Name to have a
                    // value, since ToString is called on it.
                    SafetyAuditTypes.RatingType newRatingType = new SafetyAuditTypes.RatingType(Convert.ToInt32(this.RatingsDataGrid.CurrentRow.Cells["RatingId"].Value),
                            "", this.RatingsDataGrid.CurrentRow.Cells["Name"].Value.ToString(), "", deadlineId, isCAR, colorId, factor, dispOrder, 0);
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.updateRating(newRatingType, out langTag);
                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            // On success every cell except DeadlineName takes the returned tag.
                            foreach (DataGridViewCell cell in this.RatingsDataGrid.CurrentRow.Cells)
                            {
                                if (this.RatingsDataGrid.Columns[cell.ColumnIndex].Name != "DeadlineName")
                                {
                                    cell.Tag = langTag;
                                }
                            }
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("34"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            this.RatingsDataGrid.CurrentCell.Value = this.origCellValue;
                            break;
                    }
                }
            }
            // Runs also when DeadlinesComboAct is false. displayDeadlinesCombo makes the combo
            // visible only after binding, so a hide here during setup is undone.
            if (c.Visible)
            {
                c.Visible = false;
                this.RatingsDataGrid.Focus();
            }
        }

        /// <summary>
        /// Repeats the name-first rule and the deadline combo from CellBeginEdit, for clicks that
        /// start no edit. A click on the read-only color cell of a row that is not the new row
        /// opens a ColorDialog.
        /// </summary>
        private void RatingsDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                if (dg.Columns[e.ColumnIndex].Name != "Name"
                    && (dg.CurrentRow.Cells["Name"].Value == null || dg.CurrentRow.Cells["Name"].Value.ToString() == ""))
                {
                    dg.CurrentCell = dg.CurrentRow.Cells["Name"];
                }
                else if (dg.Columns[e.ColumnIndex].Name == "DeadlineName")
                {
                    this.displayDeadlinesCombo(e.RowIndex, e.ColumnIndex);
                }
                if (e.RowIndex >= 0 && dg.Columns[e.ColumnIndex].Name == "ColorId")
                {
                    if (!dg.Rows[e.RowIndex].IsNewRow)
                    {
                        ColorDialog colDlg = new ColorDialog();
                        colDlg.AllowFullOpen = true;
                        Color origColor = dg.Rows[e.RowIndex].Cells["ColorId"].Style.BackColor;
                        colDlg.Color = origColor;
                        // The dialog's result is ignored. On Cancel the Color stays at the preset
                        // value, so the old color is written back.
                        colDlg.ShowDialog();
                        Color newColor = colDlg.Color;
                        // Alpha is dropped and the pairs are swapped into FillGrid's
                        // blue-green-red order. For pure red, ToArgb gives "FFFF0000", the last
                        // six digits are "FF0000", and the stored value is "0000FF".
                        string colDef = colDlg.Color.ToArgb().ToString("X").Substring(2).PadLeft(6, '0');
                        // This write raises CellValueChanged; ColorId is not a language column, so
                        // it takes the update path.
                        dg.Rows[e.RowIndex].Cells["ColorId"].Value = colDef.Substring(4, 2) + colDef.Substring(2, 2) + colDef.Substring(0, 2);
                        dg.Rows[e.RowIndex].Cells["ColorId"].Style.BackColor = newColor;
                    }
                }
            }
        }

        private void RatingsDataGrid_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Entering a deadline cell shows the combo, and entering any other cell hides it.
            if (RatingsDataGrid.Columns[e.ColumnIndex].Name == "DeadlineName")
            {
                this.displayDeadlinesCombo(e.RowIndex, e.ColumnIndex);
            }
            else
            {
                DeadlinesComboBox.Visible = false;
            }
        }

        /// <summary>
        /// Tab and Shift+Tab while the combo has focus move to the cell after or before
        /// DeadlineName: CAR, or the last language column. Focus returns to the grid, and returning
        /// true keeps the key from being handled again. Entering the new cell raises CellEnter,
        /// which hides the combo.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((keyData == Keys.Tab || keyData == (Keys.Shift | Keys.Tab)) && this.DeadlinesComboBox.Focused)
            {
                if (keyData == (Keys.Shift | Keys.Tab))
                {
                    this.RatingsDataGrid.CurrentCell = this.RatingsDataGrid.CurrentRow.Cells[this.langColTo];
                }
                else if (keyData == Keys.Tab)
                {
                    this.RatingsDataGrid.CurrentCell = this.RatingsDataGrid.CurrentRow.Cells["CAR"];
                }
                this.RatingsDataGrid.Focus();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
