/*
 * Lets a user maintain a three-level catalogue of sections, subsections and fields, each holding
 * one text per language, by editing three stacked grids that write each change straight to the
 * database through DBHandler. Load fills the sections grid, entering a section row loads that
 * section's subsections, and entering a subsection row asks for its fields. Cell edits follow one
 * protocol: the begin-edit handlers store the old text in origCellValue, and the value-changed
 * handlers compare it with the new text to choose insert, update or delete. The registerChanges
 * flag is switched off while code writes cells itself, so those writes are not taken for user
 * edits. Row deletes come from a context menu or the Delete key and share one confirmation flag,
 * while export and import move the catalogue as semicolon-separated text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using static SafetyAudit.Utils;

namespace SafetyAudit
{
    public partial class HSEProtocolsForm : Form
    {
        /// <summary>
        /// Guard checked by the cell-edit and row-enter handlers: while it is false they do
        /// nothing. Code that fills or changes cells itself sets it false first and true
        /// afterwards, so its own writes do not start a second round of database calls.
        /// </summary>
        private bool registerChanges = false;
        /// <summary>
        /// Text the cell held when editing began, with null stored as an empty string. The
        /// value-changed handlers compare it with the new text: empty to text means insert, text to
        /// other text means a new version, text to empty means delete. All three grids share it, so
        /// it only belongs to the cell whose edit began last.
        /// </summary>
        private string origCellValue = "";
        private int langColFrom = 0, langColTo = 0;
        /// <summary>
        /// Keeps its value across calls: the first row of a multi-row delete asks the question and
        /// stores 1, and the following rows skip the question. It returns to 0 after a menu delete
        /// finishes and whenever any row's selection changes.
        /// </summary>
        private short delConfirmed = 0;   //0: not yet asked for confirmation; 1: confirmed; 2: not confirmed

        /// <summary>
        /// One tooltip shared by the export and import buttons; SetLabels gives them their texts
        /// through it.
        /// </summary>
        private ToolTip toolTip1 = new ToolTip();

        public HSEProtocolsForm()
        {
            // Must run before the calls below, because the three grids they register are created
            // inside InitializeComponent and are null until then.
            InitializeComponent();
            MonoGrid.Attach(SectionsDataGrid, SectionsDataGrid_CellValueChanged);
            MonoGrid.Attach(SubsectionsDataGrid, SubsectionsDataGrid_CellValueChanged);
            MonoGrid.Attach(FieldsDataGrid, FieldsDataGrid_CellValueChanged);
            MonoGrid.AttachUserEvents(SectionsDataGrid);
            MonoGrid.AttachUserEvents(SubsectionsDataGrid);
            MonoGrid.AttachUserEvents(FieldsDataGrid);
        }
        //================================================================================================
        private void FillGrids()
        {
            registerChanges = false;  //no need to register first initialization of columns by program

            // Rows are cleared before columns, and all three grids are emptied, because FillGrids
            // also runs again after an import and after a conflict with another user; old rows or
            // language columns would otherwise stay.
            SectionsDataGrid.Rows.Clear();
            SectionsDataGrid.Columns.Clear();
            SectionsDataGrid.Refresh();
            SubsectionsDataGrid.Rows.Clear();
            SubsectionsDataGrid.Columns.Clear();
            SubsectionsDataGrid.Refresh();
            FieldsDataGrid.Rows.Clear();
            FieldsDataGrid.Columns.Clear();
            FieldsDataGrid.Refresh();

            bool found = false;

            //Sections grid
            //columns
            SectionsDataGrid.Columns.Add("SectionNr", Utils.AppLabel("Section Nr", "74"));
            // The number is derived from SectionId, so it is shown but never typed; a new row gets
            // its number in SectionsDataGrid_CellValueChanged once a name is entered.
            SectionsDataGrid.Columns["SectionNr"].ReadOnly = true;

            //first current lang col, then English
            //filter on AllLangs NOT AllFileLangs to get current language first
            foreach (SafetyAuditTypes.LanguageType lng in from l in Globals.AllLangs orderby (l.Code == Globals.CurrentLanguage ? 0 : 1) select l)
            {
                //AllLangs contains only the languages from Settings
                if (lng.Code == "ENG" || lng.Code == Globals.Settings.LegislationLang)
                {
                    // Columns follow the order of the query above: its sort key is 0 for the
                    // current language and 1 for all others, and LINQ OrderBy keeps equal keys in
                    // their original order. Only ENG and the legislation language pass the test.
                    // Example: AllLangs ENG, L1, L2 with current and legislation language L1 gives
                    // the columns L1 then ENG, and no column for L2.
                    SectionsDataGrid.Columns.Add(lng.Code, lng.Name);
                }
            }

            //add the languages from the file that were not yet possible because of the current languages settings
            foreach (SafetyAuditTypes.LanguageType l in Globals.AllFileLangs)
            {
                // A file language gets its own column only when no AllLangs entry has the same
                // code; a language that is in AllLangs but was filtered out above therefore gets
                // no column at all.
                found = false;
                foreach (SafetyAuditTypes.LanguageType ll in Globals.AllLangs)
                {
                    if (l.Code == ll.Code)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)   //the language is not in the Settings, add it also here 
                {
                    SectionsDataGrid.Columns.Add(l.Code, l.Name);
                }
            }

            // Hidden key column, added after the language columns so the width loop below, which
            // starts at index 1, reaches every language column.
            SectionsDataGrid.Columns.Add("SectionId", "Section Id");
            SectionsDataGrid.Columns["SectionId"].Visible = false;

            SectionsDataGrid.Columns["SectionNr"].Width = 80;
            // Index 0 is SectionNr; each later column, the hidden SectionId included, is set to
            // 500 pixels.
            for (int col = 1; col < SectionsDataGrid.Columns.Count; col++)
            {
                SectionsDataGrid.Columns[col].Width = 500;
            }
            SectionsDataGrid.Height = 200;

            //Subsections grid
            //columns
            SubsectionsDataGrid.Columns.Add("SubsectionNr", Utils.AppLabel("Subsection Nr", "75"));
            SubsectionsDataGrid.Columns["SubsectionNr"].ReadOnly = true;

            //first current lang col, then English
            //filter on AllLangs NOT AllFileLangs to get current language first
            foreach (SafetyAuditTypes.LanguageType lng in from l in Globals.AllLangs
                                                          orderby (l.Code == Globals.CurrentLanguage ? 0 : 1)
                                                          select l)
            {
                //AllLangs contains only the languages from Settings
                if (lng.Code == "ENG" || lng.Code == Globals.Settings.LegislationLang)
                {
                    SubsectionsDataGrid.Columns.Add(lng.Code, lng.Name);
                }
            }

            //add the languages from the file that were not yet possible because of the current languages settings
            foreach (SafetyAuditTypes.LanguageType l in Globals.AllFileLangs)
            {
                found = false;
                foreach (SafetyAuditTypes.LanguageType ll in Globals.AllLangs)
                {
                    if (l.Code == ll.Code)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)   //the language is not in the Settings, add it also here 
                {
                    SubsectionsDataGrid.Columns.Add(l.Code, l.Name);
                }
            }

            // Subsection rows carry both keys because subsection ids are numbered within one
            // section, as the call getMaxSubsectionId(sectionId) in the subsections handler shows.
            SubsectionsDataGrid.Columns.Add("SectionId", "Section Id");
            SubsectionsDataGrid.Columns["SectionId"].Visible = false;
            SubsectionsDataGrid.Columns.Add("SubsectionId", "Subsection Id");
            SubsectionsDataGrid.Columns["SubsectionId"].Visible = false;

            SubsectionsDataGrid.Columns["SubsectionNr"].Width = 80;
            for (int col = 1; col < SubsectionsDataGrid.Columns.Count - 1; col++)
            {
                SubsectionsDataGrid.Columns[col].Width = 500;
            }
            SubsectionsDataGrid.Height = 150;

            // Moves the subsections label 20 pixels below the sections grid, whose height was just
            // set to 200, and the subsections grid 3 pixels below its label; SetFont stacks all
            // controls again later.
            SubsectionsLabel.Top = SectionsDataGrid.Top + SectionsDataGrid.Height + 20;
            SubsectionsDataGrid.Top = SubsectionsLabel.Top + SubsectionsLabel.Height + 3;

            //fields
            int width = (FieldsDataGrid.ColumnCount - 1) * 300 + 100;  //the first 1.5 * 200, the rest (Count - 2) * 300 --> (Count - 1) * 300 + 0.5 * 200 + border extra
            if (width < System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - 100)
            {
                this.Width = width;
            }
            else
            {
                this.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - 100;
            }
            this.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - 100;
            CloseButton.Left = this.Width / 2 - 50;

            // Leaves 100 pixels below the subsections grid; HSEProtocols_Load later gives the
            // fields grid whatever room remains above a 90-pixel strip for the buttons.
            this.Height = SubsectionsDataGrid.Top + SubsectionsDataGrid.Height + 100;
            // The form is placed near the top-left corner of the screen, 10 pixels down and 50
            // pixels in.
            this.Top = 10;
            this.Left = 50;

            //rows
            Collection<SafetyAuditTypes.SectionType> allSections = DBHandler.readAllSections("");
            // oldId starts at -1 so the first record always opens a row as long as ids are not
            // negative; curRow is the index of the row being filled and becomes 0 with the first
            // Rows.Add.
            int oldId = -1; ;
            int curRow = -1;
            
            // Cleared once more just before filling, so the grid holds exactly the sections read
            // above.
            SectionsDataGrid.Rows.Clear();
            foreach (SafetyAuditTypes.SectionType rule in allSections)
            {
                // The column indexer by name returns null for an unknown name, so records in a
                // language without a column are skipped instead of failing on the cell lookups
                // below.
                if (SectionsDataGrid.Columns[rule.LangCode] != null)  //otherwise this.Tag will cause an error
                {
                    // Records are grouped by SectionId only while they arrive one after another:
                    // each change of id adds a row, and more records with the same id add their
                    // language to that row. Example: records (5, ENG), (5, L1), (7, ENG) give row
                    // 0 numbered 05 with two names and row 1 numbered 07 with one; a later record
                    // with id 5 would open a third row.
                    if (rule.SectionId != oldId)
                    {
                        curRow++;
                        SectionsDataGrid.Rows.Add();

                        SectionsDataGrid.Rows[curRow].Cells["SectionId"].Value = rule.SectionId;
                        // Ids below 10 are padded to two digits and larger ones are shown as they
                        // are: 7 becomes 07, 42 stays 42 and 150 stays 150.
                        SectionsDataGrid.Rows[curRow].Cells["SectionNr"].Value = rule.SectionId > 99 ? rule.SectionId.ToString() : rule.SectionId.ToString().PadLeft(2, '0');
                    }
                    SectionsDataGrid.Rows[curRow].Cells[rule.LangCode].Value = rule.Name;
                    // A non-null Tag marks the cell as backed by a database record; the
                    // value-changed handler only updates or deletes cells whose Tag is set.
                    SectionsDataGrid.Rows[curRow].Cells[rule.LangCode].Tag = rule.LastModified.ToString();
                    oldId = rule.SectionId;
                }
            }

            // Edits are registered again only after every row is in place, so the Rows.Add calls
            // and cell writes above never reached the value-changed handler.
            registerChanges = true;

            SectionsDataGrid.Focus();
        }
        //==============================================================================================
        private void SetFont()
        {
            // Utils.SetFont runs first, so the grid fonts read below to build the bold header
            // fonts, and the header sizes measured from them, are the ones it leaves in place.
            Utils.SetFont(this);

            // Header visual styles must be off for the header colour set in
            // ColumnHeadersDefaultCellStyle to be drawn instead of the system theme.
            SectionsDataGrid.EnableHeadersVisualStyles = false;
            SectionsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            SectionsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(SectionsDataGrid.Font, FontStyle.Bold);

            SubsectionsDataGrid.EnableHeadersVisualStyles = false;
            SubsectionsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            SubsectionsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(SubsectionsDataGrid.Font, FontStyle.Bold);

            FieldsDataGrid.EnableHeadersVisualStyles = false;
            FieldsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            FieldsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(SubsectionsDataGrid.Font, FontStyle.Bold);

            // Widens any column whose bold header text is wider than the column, to the measured
            // width plus 10 pixels. Example: a header measuring 120 pixels in the 80-pixel number
            // column makes it 130; a 500-pixel language column is left as it is.
            foreach (DataGridViewColumn c in SectionsDataGrid.Columns)
            {
                Size headerSize = TextRenderer.MeasureText(c.HeaderText, SectionsDataGrid.ColumnHeadersDefaultCellStyle.Font);
                float headerWidth = headerSize.Width;
                if (c.Width < headerWidth)
                {
                    c.Width = (int)headerWidth + 10;
                }
            }

            // Same widening for the subsections headers, measured in that grid's own header font.
            foreach (DataGridViewColumn c in SubsectionsDataGrid.Columns)
            {
                Size headerSize = TextRenderer.MeasureText(c.HeaderText, SubsectionsDataGrid.ColumnHeadersDefaultCellStyle.Font);
                float headerWidth = headerSize.Width;
                if (c.Width < headerWidth)
                {
                    c.Width = (int)headerWidth + 10;
                }
            }

            // Same widening for the fields grid; after FillGrids it has no columns, so the loop
            // then does nothing.
            foreach (DataGridViewColumn c in FieldsDataGrid.Columns)
            {
                Size headerSize = TextRenderer.MeasureText(c.HeaderText, FieldsDataGrid.ColumnHeadersDefaultCellStyle.Font);
                float headerWidth = headerSize.Width;
                if (c.Width < headerWidth)
                {
                    c.Width = (int)headerWidth + 10;
                }
            }

            // Restacks the controls from top to bottom, each call placing one control under the
            // one placed before it: each grid right under its label and each following label 20
            // pixels under the grid above. Changing the order would place a control against one
            // that has not yet been moved.
            Utils.PlaceUnder(SectionsDataGrid, SectionsLabel, 0, false, false);
            Utils.PlaceUnder(SubsectionsLabel, SectionsDataGrid, 20, false, false);
            Utils.PlaceUnder(SubsectionsDataGrid, SubsectionsLabel, 0, false, false);
            Utils.PlaceUnder(FieldsLabel, SubsectionsDataGrid, 20, false, false);
            Utils.PlaceUnder(FieldsDataGrid, FieldsLabel, 0, false, false);
        }
        //==============================================================================================
        private void SetLabels()
        {
            Text = Utils.AppLabel("Sections", "C1-27");
            CloseButton.Text = Utils.AppLabel("Close", "104");

            Utils.SetText(SectionsLabel, "85");
            Utils.SetText(SubsectionsLabel, "86");
            Utils.SetText(FieldsLabel, "87");

            // Each button takes its caption and its tooltip from a pair of label keys, both
            // through the shared toolTip1.
            Utils.SetText(toolTip1, ExportButton, "47", "47a");
            Utils.SetText(toolTip1, ImportButton, "48", "48a");

            // Centres the three buttons: the form width minus the three button widths and two
            // 6-pixel gaps, halved, is the left margin. Example: a form 1820 wide with buttons 157
            // wide gives (1820 - 471 - 12) / 2 = 668, so Export starts at 668, Import at 831 and
            // Close at 994, with PlaceRight leaving the 6-pixel gaps. A form narrower than the
            // buttons gives zero or less, and 5 is used instead.
            int fill = (this.Width - ExportButton.Width - 6 - ImportButton.Width - 6 - CloseButton.Width) / (2);
            if (fill <= 0)
                fill = 5;
            ExportButton.Left = fill;
            Utils.PlaceRight(ImportButton, ExportButton, 6, true, false);
            Utils.PlaceRight(CloseButton, ImportButton, 6, true, false);
        }
        //==============================================================================================
        private void HSEProtocols_Load(object sender, EventArgs e)
        {
            // Without a database connection nothing can be shown, so the form shows message 1 with
            // the application title and version and closes itself.
            if (DBHandler.isConnectedToDB())
            {
                FillGrids();
                // The export and import formats carry exactly two language columns, ENG and the
                // legislation language. Sections normally have SectionNr, two languages and
                // SectionId, 4 columns, and subsections have 5; a third language column, such as
                // one added for a file language outside the settings, disables both buttons.
                if (SectionsDataGrid.Columns.Count > 4 || SubsectionsDataGrid.Columns.Count > 5 || FieldsDataGrid.Columns.Count > 11 )
                { 
                    ExportButton.Enabled = false;
                    ImportButton.Enabled = false;
                }
                // SetLabels runs after FillGrids because it centres the buttons on the form width
                // FillGrids has set.
                SetLabels();
                SetFont();
                // Example: a form 500 high with the fields grid starting at 300 leaves 110 pixels,
                // so the grid becomes 110 high; a grid starting less than 90 pixels above the
                // bottom keeps its height.
                if (this.Height - FieldsDataGrid.Top - 90 > 0)   //there must remain some space below the grid for the buttons
                    FieldsDataGrid.Height = this.Height - FieldsDataGrid.Top - 90;
            }
            else
            {
                MessageBox.Show(Utils.AppMessage("1"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
                Close();
            }
            // The fields level stays hidden in every case, after a successful load as well.
            FieldsLabel.Visible = false;
            FieldsDataGrid.Visible = false;
        }
        //==============================================================================================
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Shared by the sections and subsections grids; the fields grid has its own begin-edit
            // handler that also records the value. A null value is stored as an empty string so
            // the value-changed handlers can test for emptiness with one comparison.
            if (registerChanges)
            {
                DataGridView dg = (DataGridView)sender;        //the current grid

                if (dg[e.ColumnIndex, e.RowIndex].Value == null)
                    origCellValue = "";
                else
                    origCellValue = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
            }
        }
        //==============================================================================================
        private void SectionsDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only runs for user edits. The flag is off for the whole handler because it writes
            // cells itself (id, number, restored text, Tag) and can call FillGrids, and those
            // writes would raise this event again.
            if (registerChanges)
            {
                registerChanges = false;
                DataGridView dg = (DataGridView)sender;        //the current grid
                int sectionId = 0;
                string name = "";

                // A null or empty cell leaves name empty, which is what selects the delete branch
                // below.
                if (dg[e.ColumnIndex, e.RowIndex].Value != null && dg[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
                {
                    name = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
                }

                //next sectionId must be determined
                if (dg.Rows[e.RowIndex].Cells["SectionId"].Value == null || dg.Rows[e.RowIndex].Cells["SectionId"].Value.ToString() == "")
                {
                    // A row without a SectionId is new and takes the highest id in the database
                    // plus one. Example: highest id 12 gives 13 and number 13; highest id 8 gives
                    // 9 and number 09. The id is written into the row only when a name was
                    // entered, so a new row left empty gets no id and asks the database again at
                    // its next edit.
                    sectionId = DBHandler.getMaxSectionId() + 1;
                    if (dg[e.ColumnIndex, e.RowIndex].Value != null && dg[e.ColumnIndex, e.RowIndex].Value.ToString() != "")      //write ID and number only if there is a cell value, so not if a newly created row would be left empty
                    {
                        dg.Rows[e.RowIndex].Cells["SectionId"].Value = sectionId;
                        dg.Rows[e.RowIndex].Cells["SectionNr"].Value = (sectionId > 99 ? sectionId.ToString() : sectionId.ToString().PadLeft(2, '0'));
                    }
                }
                else
                {
                    // Existing rows reuse the id loaded by FillGrids or written when the row was
                    // new.
                    sectionId = Convert.ToInt32(dg.Rows[e.RowIndex].Cells["SectionId"].Value);
                }

                //insert a new row in the db
                if (origCellValue == "" && name != "")
                {
                    // Empty before and text now: a record is inserted for this section and the
                    // column's language code, which is the column name. On success the returned id
                    // goes into the Tag so later edits of this cell count as updates or deletes;
                    // on failure the old text is written back. Other results leave the cell as it
                    // is.
                    int newGuid = 0;
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.insertSection(sectionId, dg.Columns[e.ColumnIndex].Name, name, out newGuid);
                    switch(res)       //insert over delete, so the user can relive
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            dg[e.ColumnIndex, e.RowIndex].Tag = newGuid;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:     //failed, so restore the value to the original value:
                            MessageBox.Show(Utils.AppMessage("44"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                    }
                }

                //update the record because the name has changed
                if (origCellValue != "" && name != "" && dg[e.ColumnIndex, e.RowIndex].Tag != null)
                {
                    // Text changed to other text: the update also goes through insertSection, and
                    // the id it returns replaces the Tag. A conflict with another user reloads
                    // every grid from the database and resets the labels and button positions.
                    int newGuid = 0;
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.insertSection(sectionId, dg.Columns[e.ColumnIndex].Name, name, out newGuid);
                    switch (res)       //insert over delete, so the user can relive
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            dg[e.ColumnIndex, e.RowIndex].Tag = newGuid;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:     //failed, so restore the value to the original value:
                            MessageBox.Show(Utils.AppMessage("44"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            FillGrids();
                            SetLabels();
                            break;
                    }
                }

                //delete a row in the db (if the cell becomes empty)
                if (origCellValue != "" && name == "" && dg[e.ColumnIndex, e.RowIndex].Tag != null)  //name should not be empty
                {
                    // Text removed from a cell backed by a record: the record of this section in
                    // this language is deleted, named by section id, the column's language code
                    // and the id in the Tag. Success clears the Tag so a later entry in this cell
                    // counts as a new insert; a database refusal shows the database's own message
                    // and writes the text back.
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.deleteSection(new SafetyAuditTypes.SectionType (sectionId, dg.Columns[e.ColumnIndex].Name, 0, Globals.MinDate, name, Convert.ToInt32(dg[e.ColumnIndex, e.RowIndex].Tag) ));
                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            dg[e.ColumnIndex, e.RowIndex].Tag = null;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:     //failed, so restore the value to the original value:
                            MessageBox.Show(Utils.AppMessage("41"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:     //failed, so restore the value to the original value:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            FillGrids();
                            SetLabels();
                            break;
                    }
                }
                // Set again after every branch, including after a reload by FillGrids, which
                // leaves the flag on already.
                registerChanges = true;
            }
        }
        //==============================================================================================
        private void FillSubsectionsGrid(int sectionId)
        {
            registerChanges = false;  //no need to register first initialization of columns by program
            // Reads the subsections of one section; the export passes -1 to the same call.
            Collection<SafetyAuditTypes.SubsectionType> allSubsections = DBHandler.readAllSubsections(sectionId, "");
            int oldId = -1;
            int curRow = -1;
            
            SubsectionsDataGrid.Rows.Clear();
            foreach (SafetyAuditTypes.SubsectionType subsection in allSubsections)
            {
                if (SubsectionsDataGrid.Columns[subsection.LangCode] != null)  //otherwise this.Tag will cause an error
                {
                    // Same grouping as in the sections grid: consecutive records with one
                    // SubsectionId share a row, and each change of id opens a new one.
                    if (subsection.SubsectionId != oldId)
                    {
                        curRow++;
                        SubsectionsDataGrid.Rows.Add();

                        // SectionId comes from the parameter, not from the record, so each row
                        // carries the section it was loaded for.
                        SubsectionsDataGrid.Rows[curRow].Cells["SectionId"].Value = sectionId;
                        SubsectionsDataGrid.Rows[curRow].Cells["SubsectionId"].Value = subsection.SubsectionId;
                        // The number joins the padded section and subsection ids with a dot:
                        // section 3 and subsection 12 give 03.12, section 105 and subsection 4
                        // give 105.04.
                        SubsectionsDataGrid.Rows[curRow].Cells["SubsectionNr"].Value = (sectionId > 99 ? sectionId.ToString() : sectionId.ToString().PadLeft(2, '0')) + "." + (subsection.SubsectionId > 99 ? subsection.SubsectionId.ToString() : subsection.SubsectionId.ToString().PadLeft(2, '0'));
                    }
                    SubsectionsDataGrid.Rows[curRow].Cells[subsection.LangCode].Value = subsection.Name;
                    SubsectionsDataGrid.Rows[curRow].Cells[subsection.LangCode].Tag = subsection.LastModified.ToString();
                    oldId = subsection.SubsectionId;
                }
            }

            // Turned on here even when called from SectionsDataGrid_RowEnter, which had turned it
            // off itself and sets it again after this returns.
            registerChanges = true;
        }
        //==============================================================================================
        private void FillFieldsGrid(int sectionId, int subsectionId)
        {
        }
        //==============================================================================================
        private void HSEProtocolsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Moving focus to the button takes it off the grids, so a cell edit still in progress
            // is ended and stored by its value-changed handler before the form goes.
            CloseButton.Focus();       //closing is done in the control lost focus part in the datagrid triggered by the closebutton
        }
        //==============================================================================================
        private void SectionsDataGrid_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Entering a section row replaces the subsection and field rows with those of that
            // section; the flag is turned off so clearing and refilling rows is not taken for
            // edits.
            if (registerChanges)
            {
                SubsectionsDataGrid.Rows.Clear();
                FieldsDataGrid.Rows.Clear(); 
                registerChanges = false;

                if (SectionsDataGrid.Rows[e.RowIndex] != null)
                {
                    // The placeholder row for new entries has no section yet, so for it the
                    // subsections grid becomes read-only and stays empty; new subsections need the
                    // section id that SubsectionsDataGrid_CellValueChanged reads from the sections
                    // grid's current row.
                    if (!SectionsDataGrid.Rows[e.RowIndex].IsNewRow)
                    {
                        SubsectionsDataGrid.ReadOnly = false;
                        // A row whose SectionId cell is null gives 0 here, since Convert.ToInt32
                        // turns null into 0.
                        FillSubsectionsGrid(Convert.ToInt32(SectionsDataGrid.Rows[e.RowIndex].Cells["SectionId"].Value));
                        // Fields are requested only when the refilled subsections grid has a
                        // current row with both ids set.
                        if (SubsectionsDataGrid.CurrentRow != null && SubsectionsDataGrid.CurrentRow.Cells["SectionId"].Value != null && SubsectionsDataGrid.CurrentRow.Cells["SubsectionId"].Value != null)
                        {
                            FillFieldsGrid(Convert.ToInt32(SubsectionsDataGrid.CurrentRow.Cells["SectionId"].Value), Convert.ToInt32(SubsectionsDataGrid.CurrentRow.Cells["SubsectionId"].Value));
                        }
                        registerChanges = true;
                        return;
                    }
                    SubsectionsDataGrid.ReadOnly = true;
                }
                // Reached for the placeholder row, and for a row index whose row is null; both
                // lower grids end up empty before edits are registered again.
                SubsectionsDataGrid.Rows.Clear();
                FieldsDataGrid.Rows.Clear();
                registerChanges = true;
            }
        }
        //==============================================================================================
        private void SubsectionsDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Same insert, update and delete rules as the sections handler, keyed by the pair of
            // section and subsection ids.
            if (registerChanges)
            {
                registerChanges = false;
                DataGridView dg = (DataGridView)sender;        //the current grid
                int sectionId = 0, subsectionId = 0;
                string name = "";

                if (dg[e.ColumnIndex, e.RowIndex].Value != null && dg[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
                {
                    name = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
                }

                //next sectionId and subsectionId must be determined
                if (dg.Rows[e.RowIndex].Cells["SubsectionId"].Value == null || dg.Rows[e.RowIndex].Cells["SubsectionId"].Value.ToString() == "")
                {
                    // For a new row the section comes from the sections grid's current row, which
                    // is why SectionsDataGrid_RowEnter makes this grid read-only for the sections
                    // placeholder row. The subsection id is the highest in that section plus one:
                    // section 3 with subsections up to 4 gives 5, numbered 03.05.
                    sectionId = Convert.ToInt32(SectionsDataGrid.CurrentRow.Cells["SectionId"].Value.ToString());
                    subsectionId = DBHandler.getMaxSubsectionId(sectionId) + 1;
                    if (dg[e.ColumnIndex, e.RowIndex].Value != null && dg[e.ColumnIndex, e.RowIndex].Value.ToString() != "")      //write ID and number only if there is a cell value, so not if a newly created row would be left empty
                    {
                        dg.Rows[e.RowIndex].Cells["SectionId"].Value = sectionId;
                        dg.Rows[e.RowIndex].Cells["SubsectionId"].Value = subsectionId;
                        dg.Rows[e.RowIndex].Cells["SubsectionNr"].Value = (sectionId > 99 ? sectionId.ToString() : sectionId.ToString().PadLeft(2, '0')) + "." + (subsectionId > 99 ? subsectionId.ToString() : subsectionId.ToString().PadLeft(2, '0'));
                    }
                }
                else
                {
                    // Existing rows use the ids stored in their hidden columns by
                    // FillSubsectionsGrid or by an earlier new-row edit.
                    sectionId = Convert.ToInt32(dg.Rows[e.RowIndex].Cells["SectionId"].Value);
                    subsectionId = Convert.ToInt32(dg.Rows[e.RowIndex].Cells["SubsectionId"].Value);
                }

                //insert a new row in the db
                if (origCellValue == "" && name != "")
                {
                    int newGuid = 0;
                    // Inserts the name of this subsection in the edited column's language; on
                    // success its returned id becomes the cell's Tag.
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.insertSubsection(sectionId, subsectionId, dg.Columns[e.ColumnIndex].Name, name, out newGuid);
                    switch(res)       //insert over delete, so the user can relive
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            dg[e.ColumnIndex, e.RowIndex].Tag = newGuid;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:     //failed, so restore the value to the original value:
                            MessageBox.Show(Utils.AppMessage("49"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                    }
                }

                //update the record because the name has changed
                if (origCellValue != "" && name != "" && dg[e.ColumnIndex, e.RowIndex].Tag != null)
                {
                    int newGuid = 0;
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.insertSubsection(sectionId, subsectionId, dg.Columns[e.ColumnIndex].Name, name, out newGuid);
                    switch (res)       //insert over delete, so the user can relive
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            dg[e.ColumnIndex, e.RowIndex].Tag = newGuid;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:     //failed, so restore the value to the original value:
                            MessageBox.Show(Utils.AppMessage("49"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // On a conflict only the subsections of this section are reloaded, not
                            // every grid as in the sections handler.
                            FillSubsectionsGrid(sectionId);
                            break;
                    }
                }

                //delete a row in the db (if the cell becomes empty)
                if (origCellValue != "" && name == "" && dg[e.ColumnIndex, e.RowIndex].Tag != null)  //name should not be empty
                {
                    // Deletes the record for this language only, named by both ids, the column's
                    // language code and the id in the Tag.
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.deleteSubsection(new SafetyAuditTypes.SubsectionType(sectionId, subsectionId, dg.Columns[e.ColumnIndex].Name, 0, Globals.MinDate, name, Convert.ToInt32(dg[e.ColumnIndex, e.RowIndex].Tag)));
                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            dg[e.ColumnIndex, e.RowIndex].Tag = null;   //no guid anymore, there is a new one, see database: inactive removed here
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:     //failed, so restore the value to the original value:
                            MessageBox.Show(Utils.AppMessage("46"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:     //failed, so restore the value to the original value:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            FillSubsectionsGrid(sectionId);
                            break;
                    }
                }
                registerChanges = true;
            }
        }
        //=================================================================================================================
        private void FieldsDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Field rows have, per language, a column named code plus Description and one named
            // code plus Legislation, and one EULeg column shared by all languages. The handler
            // works out the three ids, then either stores EULeg for the whole field or stores the
            // description and legislation text of the edited language.
            if (registerChanges)
            {
                registerChanges = false;
                DataGridView dg = (DataGridView)sender;        //the current grid
                int sectionId = 0, subsectionId = 0, fieldId = 0;
                string name = "";

                if (dg[e.ColumnIndex, e.RowIndex].Value != null && dg[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
                {
                    name = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
                }

                //next sectionId, subsectionId and fieldId
                if (dg.Rows[e.RowIndex].Cells["FieldId"].Value == null || dg.Rows[e.RowIndex].Cells["FieldId"].Value.ToString() == "")
                {
                    // New field rows take section and subsection from the subsections grid's
                    // current row; the field id is the highest for that pair plus one, and the
                    // number joins all three padded ids, for example 03.05.11.
                    sectionId = Convert.ToInt32(SubsectionsDataGrid.CurrentRow.Cells["SectionId"].Value.ToString());
                    subsectionId = Convert.ToInt32(SubsectionsDataGrid.CurrentRow.Cells["SubsectionId"].Value.ToString());
                    fieldId = DBHandler.getMaxFieldId(sectionId, subsectionId) + 1;
                    if (dg[e.ColumnIndex, e.RowIndex].Value != null && dg[e.ColumnIndex, e.RowIndex].Value.ToString() != "")      //write ID and number only if there is a cell value, so not if a newly created row would be left empty
                    {
                        dg.Rows[e.RowIndex].Cells["SectionId"].Value = sectionId;
                        dg.Rows[e.RowIndex].Cells["SubsectionId"].Value = subsectionId;
                        dg.Rows[e.RowIndex].Cells["FieldId"].Value = fieldId;
                        dg.Rows[e.RowIndex].Cells["FieldNr"].Value = (sectionId > 99 ? sectionId.ToString() : sectionId.ToString().PadLeft(2, '0')) + "." + (subsectionId > 99 ? subsectionId.ToString() : subsectionId.ToString().PadLeft(2, '0')) + "." + (fieldId > 99 ? fieldId.ToString() : fieldId.ToString().PadLeft(2, '0'));
                    }
                }
                else
                {
                    sectionId = Convert.ToInt32(dg.Rows[e.RowIndex].Cells["SectionId"].Value);
                    subsectionId = Convert.ToInt32(dg.Rows[e.RowIndex].Cells["SubsectionId"].Value);
                    fieldId = Convert.ToInt32(dg.Rows[e.RowIndex].Cells["FieldId"].Value);
                }

                //retrieve the 5 columns of the row
                string descr = "", recomm = "", note = "", eu = "";

                // EULeg is read first because every language record of the field is written with
                // it.
                if(dg.Rows[e.RowIndex].Cells["EULeg"].Value != null && dg.Rows[e.RowIndex].Cells["EULeg"].Value.ToString() != "")
                {
                    eu = dg.Rows[e.RowIndex].Cells["EULeg"].Value.ToString();
                }

                string col = "";

                //the obligato fields should be updated all with the same legislation
                if (dg.Columns[e.ColumnIndex].Name == "EULeg")
                {
                    int guid = 0;
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.updateSSFieldEULegislation(new SafetyAuditTypes.SSFieldType(sectionId, subsectionId, fieldId, "", 0, Globals.MinDate, "", "", "", (dg.Rows[e.RowIndex].Cells["EULeg"].Value != null? dg.Rows[e.RowIndex].Cells["EULeg"].Value.ToString() : ""), 0, 0, 0, true, "", ""), out guid);
                    switch (res)       //insert over delete, so the user can relive
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            foreach (DataGridViewColumn c in dg.Columns)
                            {
                                // IndexOf must be greater than 0, so a language prefix is required
                                // before Description; a column named just Description would not
                                // match.
                                if (c.Name.IndexOf("Description") > 0)  //a description cell
                                {
                                    dg.Rows[e.RowIndex].Cells[c.Name].Tag = guid;
                                }
                            }
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:     //failed, so restore the value to the original value:
                            MessageBox.Show(Utils.AppMessage("54"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            FillGrids();
                            SetLabels();
                            break;
                    }
                }
                else   //an actual field for a language was edited
                { 
                    // Takes the language code from the edited column's name: ENGLegislation gives
                    // ENG, L1Description gives L1. That code then selects the description and
                    // legislation cells of that language in this row.
                    if (dg.Columns[e.ColumnIndex].Name.IndexOf("Description") > 0)
                        col = dg.Columns[e.ColumnIndex].Name.Replace ("Description", "");
                    else if (dg.Columns[e.ColumnIndex].Name.IndexOf ("Legislation") > 0)
                        col = dg.Columns[e.ColumnIndex].Name.Replace("Legislation", "");

                    if (dg.Rows[e.RowIndex].Cells[col + "Description"].Value != null && dg.Rows[e.RowIndex].Cells[col + "Description"].Value.ToString() != "")
                    {
                        descr = dg.Rows[e.RowIndex].Cells[col + "Description"].Value.ToString();
                    }
                    if (dg.Rows[e.RowIndex].Cells[col + "Legislation"].Value != null && dg.Rows[e.RowIndex].Cells[col + "Legislation"].Value.ToString() != "")
                    {
                        recomm = dg.Rows[e.RowIndex].Cells[col + "Legislation"].Value.ToString();
                    }

                    //currently there is no notes demanded

                    //insert a new row in the db
                    if (origCellValue == "" && name != "" && dg.Columns[e.ColumnIndex].Name == col + "Description")  //by querying on "Description" column, only the row is insterted with the correct columncode "ENG" or any legtype
                    {
                        // The record's id passed in comes from the cell's Tag, with null giving 0;
                        // on success the returned id replaces it.
                        int guid = 0;
                        SafetyAuditTypes.RecordUpdateStateType res = DBHandler.insertSSField(new SafetyAuditTypes.SSFieldType(sectionId, subsectionId, fieldId, col, 0, Globals.MinDate, descr, recomm, note, eu, Convert.ToInt32(dg[e.ColumnIndex, e.RowIndex].Tag), 0, 0,true, "", ""), out guid);
                        switch (res)       //insert over delete, so the user can relive
                        {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                dg[e.ColumnIndex, e.RowIndex].Tag = guid;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:     //failed, so restore the value to the original value:
                                MessageBox.Show(Utils.AppMessage("54"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                        }
                    }
                    //update the record because the name has changed
                    else if (!(origCellValue != "" && name == "" && dg.Columns[e.ColumnIndex].Name == col + "Description" && dg.Rows[e.RowIndex].Cells[col + "Description"].Tag != null))
                    {
                        // Every edit other than a first description or the clearing of an existing
                        // one arrives here, legislation edits included. The language's record is
                        // written again with its current description and legislation, but only
                        // while a description exists, so a legislation text without a description
                        // is not stored. The returned id goes to the Description cell's Tag
                        // whichever column was edited.
                        if (descr != "")
                        {
                            int guid = 0;
                            SafetyAuditTypes.RecordUpdateStateType res = DBHandler.insertSSField(new SafetyAuditTypes.SSFieldType(sectionId, subsectionId, fieldId, col, 0, Globals.MinDate, descr, recomm, note, eu, Convert.ToInt32(dg.Rows[e.RowIndex].Cells[col + "Description"].Tag), 0, 0, true, "", ""), out guid);
                            switch (res)       //insert over delete, so the user can relive
                            {
                                case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                    dg.Rows[e.RowIndex].Cells[col + "Description"].Tag = guid;
                                    break;
                                case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:     //failed, so restore the value to the original value:
                                    MessageBox.Show(Utils.AppMessage("54"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                    break;
                                case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                    MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    FillGrids();
                                    SetLabels();
                                    break;
                            }
                        }
                    }
                    //delete a row in the db (if the column become empty)
                    else
                    {
                        // Clearing the ENG description is undone by writing the old text back, so
                        // each field keeps its English record.
                        if (col == "ENG")   //the base (English) sections cannot be deleted, so cell should be not empty again
                        {
                            dg.Rows[e.RowIndex].Cells[col + "Description"].Value = origCellValue;
                        }
                        else
                        {
                            // For another language the record is deleted, named by the three ids,
                            // the language code and the id in the description's Tag. On success
                            // that language's legislation cell is emptied too, because the same
                            // record held both texts.
                            SafetyAuditTypes.RecordUpdateStateType res = DBHandler.deleteSSField(new SafetyAuditTypes.SSFieldType(sectionId, subsectionId, fieldId, col, 0, Globals.MinDate, "", "", "", "", Convert.ToInt32(dg.Rows[e.RowIndex].Cells[col + "Description"].Tag), 0, 0,true, "", ""));
                            switch (res)
                            {
                                case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                    dg.Rows[e.RowIndex].Cells[col + "Description"].Tag = null;   //no guid anymore, there is a new one, see database: inactive removed here
                                    dg.Rows[e.RowIndex].Cells[col + "Legislation"].Value = null; //also delete the legislation, but there was no guid in the Tag
                                    break;
                                case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:     //failed, so restore the value to the original value:
                                    MessageBox.Show(Utils.AppMessage("51"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                    break;
                                case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:     //failed, so restore the value to the original value:
                                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    dg[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                    break;
                                case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                    MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    FillGrids();
                                    SetLabels();
                                    break;
                            }
                        }
                    }
                }
                // Edits are registered again after every branch, including those that reloaded the
                // grids.
                registerChanges = true;
            }
        }
        //================================================================================================
        private bool DeleteSectionRow(DataGridView dg, int curRow)
        {
            // Returns true only when the section was deleted in the database, so the caller may
            // remove the grid row or let the grid remove it. A row without a SectionId, such as
            // one never saved, returns false at once.
            bool success = true;
            DataGridViewRow selRow = dg.Rows[curRow];

            if (selRow.Cells["SectionId"].Value != null)
            {
                int secId = Convert.ToInt32(selRow.Cells["SectionId"].Value);
                // A section still in use is refused before any question is asked, with the message
                // text supplied by DBHandler.
                if (DBHandler.sectionIsUsed(secId))
                {
                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // The question is skipped when an earlier row of the same multi-row delete was
                // confirmed, and a Yes answer sets the flag for the rows that follow. A No answer
                // returns false without touching the database.
                if((delConfirmed == 1) || MessageBox.Show(Utils.AppMessage("40"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question)  == DialogResult.Yes)
                {
                    delConfirmed = 1;
                    // Unlike the delete from clearing a cell, no language code and no record id
                    // are given here, only the section id.
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.deleteSection (new SafetyAuditTypes.SectionType(secId,"", 0, Globals.MinDate, "", 0)); //the tag is not set, but it can be empty in the table row
                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("41"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            success = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            success = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            success = false;
                            // On a conflict every grid is reloaded and false is returned, so the
                            // caller removes nothing itself.
                            FillGrids();
                            SetLabels();
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            break;
                    }

                    if (!success)
                        return false;

                    success = true;
                }
                else
                {
                    success = false;
                }
            }
            else
            {
                success = false;
            }
            return success;
       }

        //=================================================================================================
        private bool DeleteSubsectionRow(DataGridView dg, int curRow)
        {
            // Same steps as DeleteSectionRow for one subsection, named by its section and
            // subsection ids; the check is on SubsectionId only, and a conflict reloads just the
            // subsections of that section.
            bool success = true;
            if (dg.Rows[curRow].Cells["SubsectionId"].Value != null)
            {
                int secId = Convert.ToInt32(dg.Rows[curRow].Cells["SectionId"].Value);
                int subSecId = Convert.ToInt32(dg.Rows[curRow].Cells["SubsectionId"].Value);
                // A subsection still in use is refused before the question, with DBHandler's
                // message.
                if (DBHandler.subsectionIsUsed(secId, subSecId))
                {
                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                if ((delConfirmed == 1) ||  MessageBox.Show(Utils.AppMessage("45"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    delConfirmed = 1;
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.deleteSubsection(new SafetyAuditTypes.SubsectionType(secId, subSecId, "", 0, Globals.MinDate, "", 0));
                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("46"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            success = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            success = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            success = false;
                            FillSubsectionsGrid(secId);
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            break;
                    }
                    if (!success)
                        return false;

                    success = true;
                }
                else
                {
                    success = false;
                }
            }
            else
            {
                success = false;
            }
            return success;
        }
        //==============================================================================================
        private bool DeleteFieldRow(DataGridView dg, int curRow)
        {
            // Same steps for one field, named by its three ids; only a non-null FieldId lets the
            // delete go ahead, and a conflict calls FillFieldsGrid for its subsection.
            bool success = true;
            if (dg.Rows[curRow].Cells["FieldId"].Value != null)
            {
                int secId = Convert.ToInt32(dg.Rows[curRow].Cells["SectionId"].Value);
                int subSecId = Convert.ToInt32(dg.Rows[curRow].Cells["SubsectionId"].Value);
                int fieldId = Convert.ToInt32(dg.Rows[curRow].Cells["FieldId"].Value);

                if(DBHandler.ssFieldIsUsed(secId, subSecId, fieldId))
                {
                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                if ((delConfirmed == 1) || MessageBox.Show(Utils.AppMessage("50"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    delConfirmed = 1;
                    SafetyAuditTypes.RecordUpdateStateType res = DBHandler.deleteSSField(new SafetyAuditTypes.SSFieldType(secId, subSecId, fieldId, "", 0, Globals.MinDate, "", "", "", "", 0, 0, 0, true, "", ""));
                    switch (res)
                    {
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("51"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            success = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            success = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            success = false;
                            FillFieldsGrid(secId, subSecId);
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            break;
                    }
                    if (!success)
                        return false;

                    success = true;
                }
                else
                {
                    success = false;
                }
            }
            else
            {
                success = false;
            }
            return success;
        }
        //==============================================================================================
        private void SectionsDataGrid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            // Called by the grid for each row the user deletes with the Delete key; cancelling
            // keeps the row in the grid whenever the database delete was declined or did not
            // succeed.
            e.Cancel = !DeleteSectionRow(dg, e.Row.Index);
        
        }
        //=================================================================================================================
        private void SubsectionsDataGrid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            // Same rule for subsection rows, through DeleteSubsectionRow.
            e.Cancel = !DeleteSubsectionRow(dg, e.Row.Index);
        }
        //==============================================================================================
        private void FieldsDataGrid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            // Same rule for field rows, through DeleteFieldRow.
            e.Cancel = !DeleteFieldRow(dg, e.Row.Index);
        }
        //=================================================================================================================
        private void MenuDeleteSectionHandler(object sender, EventArgs e)
        {
            // Runs from the menu built in SectionsDataGrid_CellMouseDown. Without a selection it
            // selects the current row, which that handler has just made the right-clicked row, so
            // the delete acts on the row that was clicked.
            DataGridView dg = SectionsDataGrid;
            if (dg.SelectedRows.Count == 0 && dg.CurrentRow != null && dg.CurrentRow.Cells["SectionId"].Value != null)
            {
                dg.CurrentRow.Selected = true;
            }

            if (dg.SelectedRows.Count > 0)
            {
                DataGridViewSelectedRowCollection rows = dg.SelectedRows;
                for (int row = 0; row < rows.Count; row++)
                {
                    // Each selected row with a SectionId goes through DeleteSectionRow, which asks
                    // once for the whole batch, and is removed from the grid only when the
                    // database delete succeeded; rows still in use or failing stay.
                    if (rows[row].Index > -1 && rows[row].Cells["SectionId"].Value != null && DeleteSectionRow(dg, rows[row].Index))
                    {
                        dg.Rows.Remove(dg.Rows[rows[row].Index]);
                    }
                }
                delConfirmed = 0;    //reset after the last deletion
            }
        }
        //===================================================================================================================
        private void SectionsDataGrid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            // Only right-clicks on a data row open the menu; RowIndex -1 is the column header row.
            // A click on the row header has column -1, replaced by column 0 so a real cell can
            // become current.
            if (e.RowIndex != -1 && e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                int col = e.ColumnIndex == -1 ? 0 : e.ColumnIndex;   //so in a header the first column menu is triggered

                if (dg.SelectedRows.Count == 0)
                    dg.CurrentCell = dg.Rows[e.RowIndex].Cells[col];  //first: if no rows selected, select the row that was right clicked by making the new current cell active, so the currentrow responds

                // A new menu with a single Delete item is built on each right-click; the item is
                // named after the grid.
                var rowMenu = new ContextMenuStrip();
                rowMenu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Delete", "136"), null, MenuDeleteSectionHandler, dg.Name));
                // Cursor.Position is in screen coordinates; PointToClient converts it to the
                // grid's own coordinates, which Show expects when the grid is given as owner.
                Point locationOnForm = dg.PointToClient(Cursor.Position);
                rowMenu.Show(dg, locationOnForm);
            }
        }
        //===================================================================================================================
        private void MenuDeleteSubsectionHandler(object sender, EventArgs e)
        {
            DataGridView dg = SubsectionsDataGrid;
            // Same fallback as for sections: without a selection the right-clicked current row is
            // selected, but only when it has a SubsectionId.
            if (dg.SelectedRows.Count == 0 && dg.CurrentRow != null && dg.CurrentRow.Cells["SubsectionId"].Value != null)
            {
                dg.CurrentRow.Selected = true;
            }

            if (dg.SelectedRows.Count > 0)
            {
                DataGridViewSelectedRowCollection rows = dg.SelectedRows;
                for (int row = 0; row < rows.Count; row++)
                {
                    // Rows leave the grid only when DeleteSubsectionRow succeeded; the flag is
                    // reset after the batch.
                    if (rows[row].Index > -1 && rows[row].Cells["SubsectionId"].Value != null && DeleteSubsectionRow(dg, rows[row].Index))
                    {
                        dg.Rows.Remove(dg.Rows[rows[row].Index]);
                    }
                }
                delConfirmed = 0;
            }
        }
        //===================================================================================================================
        private void SubsectionsDataGrid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            // Same right-click rules as in the sections grid, with the menu item wired to
            // MenuDeleteSubsectionHandler.
            if (e.RowIndex != -1 && e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                int col = e.ColumnIndex == -1 ? 0 : e.ColumnIndex;   //so in a header the first column menu is triggered

                if (dg.SelectedRows.Count == 0)
                    dg.CurrentCell = dg.Rows[e.RowIndex].Cells[col];  //first: if no rows selected, select the row that was right clicked by making the new current cell active, so the currentrow responds

                var rowMenu = new ContextMenuStrip();
                rowMenu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Delete", "136"), null, MenuDeleteSubsectionHandler, dg.Name));
                Point locationOnForm = dg.PointToClient(Cursor.Position);
                rowMenu.Show(dg, locationOnForm);
            }
        }
        //===================================================================================================================
        private void MenuDeleteFieldHandler(object sender, EventArgs e)
        {
            DataGridView dg = FieldsDataGrid;
            // Same fallback for fields, keyed by FieldId.
            if (dg.SelectedRows.Count == 0 && dg.CurrentRow != null && dg.CurrentRow.Cells["FieldId"].Value != null)
            {
                dg.CurrentRow.Selected = true;
            }

            if (dg.SelectedRows.Count > 0)
            {
                DataGridViewSelectedRowCollection rows = dg.SelectedRows;
                for (int row = 0; row < rows.Count; row++)
                {
                    // Rows leave the grid only when DeleteFieldRow succeeded.
                    if (rows[row].Index > -1 && rows[row].Cells["FieldId"].Value != null && DeleteFieldRow(dg, rows[row].Index))
                    {
                        dg.Rows.Remove(dg.Rows[rows[row].Index]);
                    }
                }
                delConfirmed = 0;
            }
        }
        //===================================================================================================================
        private void FieldsDataGrid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            // Same right-click rules, with the menu item wired to MenuDeleteFieldHandler.
            if (e.RowIndex != -1 && e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                int col = e.ColumnIndex == -1 ? 0 : e.ColumnIndex;   //so in a header the first column menu is triggered

                if (dg.SelectedRows.Count == 0)
                    dg.CurrentCell = dg.Rows[e.RowIndex].Cells[col];  //first: if no rows selected, select the row that was right clicked by making the new current cell active, so the currentrow responds

                var rowMenu = new ContextMenuStrip();
                rowMenu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Delete", "136"), null, MenuDeleteFieldHandler, dg.Name));
                Point locationOnForm = dg.PointToClient(Cursor.Position);
                rowMenu.Show(dg, locationOnForm);
            }
        }
        //===================================================================================================================
        private void ExportButton_Click(object sender, EventArgs e)
        {
            // Writes sections and subsections to a semicolon-separated file: a header line
            // starting with # for each part, then one line per item with its number, its ENG name
            // and its name in one other language.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // With the overwrite prompt off, choosing an existing file replaces it without a
            // question when the lines are written.
            saveFileDialog.OverwritePrompt = false;
            saveFileDialog.Filter = Utils.AppLabel("csv files", "49b") + "|*.csv";
            saveFileDialog.Title = Utils.AppLabel("Specify csv file", "49");
            if (Globals.LastExportDir != "")
                saveFileDialog.InitialDirectory = Globals.LastExportDir;
            else
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            saveFileDialog.FileName = "HSEprotocols.csv";
            // The dialog result is not read: on Cancel FileName keeps the bare name
            // HSEprotocols.csv, GetDirectoryName returns an empty string and nothing is written.
            saveFileDialog.ShowDialog();

            string directory = Path.GetDirectoryName(saveFileDialog.FileName);
            string file = "";
            if (directory != "" && Directory.Exists(directory))
            {
                Cursor.Current = Cursors.WaitCursor;
                // The folder is remembered and offered first by the next export or import dialog.
                Globals.LastExportDir = directory;
                file = saveFileDialog.FileName;

                try
                {
                    List<string> allLines = new List<string>();

                    allLines.Add("#Nr;ENG;" + Globals.Settings.LegislationLang);
                    Collection<SafetyAuditTypes.SectionType> allSections = DBHandler.readAllSections("");
                    // An empty section table makes First throw, which ends in the catch below with
                    // the failure message and no file.
                    SafetyAuditTypes.SectionType firstSection = allSections.First();
                    SafetyAuditTypes.SectionType lastSection = allSections.Last();
                    // Consecutive records with the same SectionId form one line. A section's line
                    // is written when the first record of the next section arrives, and the last
                    // record needs the handling below because no later record triggers its write.
                    int oldId = firstSection.SectionId; //easy to determine the first of the next section 
                    string number = "", englName = "", otheName = "";  //otherName is the legislation name
                    foreach (SafetyAuditTypes.SectionType sect in allSections)
                    {
                        // Example with records (1, ENG, A), (1, L1, B), (2, ENG, C): the first two
                        // only collect A and B; at the last record the id change writes 01;A;B,
                        // its own name C is collected, and the check below writes 02;C;. With only
                        // (1, ENG, A), (1, L1, B) the id does not change at the last record, so
                        // the check below writes 01;A;B.
                        if (sect.Equals(lastSection))
                        {
                            // The last record starts a new section: the previous one is written first.
                            if (sect.SectionId != oldId)
                            {
                                allLines.Add((oldId > 99 ? oldId.ToString() : oldId.ToString().PadLeft(2, '0')) + ";" + englName + ";" + otheName);
                                englName = "";
                                otheName = "";
                            }
                            number = sect.SectionId > 99 ? sect.SectionId.ToString() : sect.SectionId.ToString().PadLeft(2, '0');
                            if (sect.LangCode == "ENG")
                                englName = sect.Name.Replace("\r\n", "%%%");    //escape cr-lf for export
                            else
                                otheName = sect.Name.Replace("\r\n", "%%%");    //escape cr-lf for export
                        }
                        else
                        {
                            // For all but the last record the number is that of the previous id,
                            // the section whose line a change of id is about to write.
                            number = oldId > 99 ? oldId.ToString() : oldId.ToString().PadLeft(2, '0');
                        }


                        //when there is a new id, or it is the end of the list, export the previous line. There are only 2 or 3 legislation names, maximum, so it does not matter that the "ENG" name might not be the first column
                        if (sect.SectionId != oldId || sect.Equals(lastSection))
                        {
                            // Writes the collected line and starts collecting the next one. Any
                            // non-ENG record fills the third column, so if a section has several
                            // non-ENG records the last one read wins.
                            allLines.Add(number + ";" + englName + ";" + otheName);
                            englName = "";
                            otheName = "";
                        }

                        // The current record's name is collected after a possible write, so it
                        // belongs to the line that starts here.
                        if (sect.LangCode == "ENG")
                            englName = sect.Name.Replace("\r\n", "%%%");    //escape cr-lf for export
                        else
                            otheName = sect.Name.Replace("\r\n", "%%%");    //escape cr-lf for export

                        oldId = sect.SectionId;
                    }

                    // Header of the subsections part; each following line holds section number,
                    // subsection number, ENG name and the other name.
                    allLines.Add("#Section Nr;Subsection Nr;ENG;" + Globals.Settings.LegislationLang);
                    Collection<SafetyAuditTypes.SubsectionType> allSubsections = DBHandler.readAllSubsections(-1, "");
                    SafetyAuditTypes.SubsectionType firstSubsection = allSubsections.First();
                    SafetyAuditTypes.SubsectionType lastSubsection = allSubsections.Last();
                    // Same grouping as for sections, but a line ends when either id changes, so
                    // subsection 1 of section 2 is not merged with subsection 1 of section 1.
                    oldId = firstSubsection.SectionId;
                    int oldLowerId = firstSubsection.SubsectionId;
                    number = ""; string lowerNumber = "";
                    englName = ""; otheName = "";  //otherName is the legislation name
                    foreach (SafetyAuditTypes.SubsectionType sect in allSubsections)
                    {
                        if (sect.Equals(lastSubsection))
                        {
                            if (sect.SectionId != oldId || sect.SubsectionId != oldLowerId)
                            {
                                allLines.Add((oldId > 99 ? oldId.ToString() : oldId.ToString().PadLeft(2, '0')) + ";" + (oldLowerId > 99 ? oldLowerId.ToString() : oldLowerId.ToString().PadLeft(2, '0')) + ";" + englName + ";" + otheName);
                                englName = "";
                                otheName = "";
                            }
                            number = sect.SectionId > 99 ? sect.SectionId.ToString() : sect.SectionId.ToString().PadLeft(2, '0');
                            lowerNumber = sect.SubsectionId > 99 ? sect.SubsectionId.ToString() : sect.SubsectionId.ToString().PadLeft(2, '0');
                            if (sect.LangCode == "ENG")
                                englName = sect.Name.Replace("\r\n", "%%%");    //escape cr-lf for export
                            else
                                otheName = sect.Name.Replace("\r\n", "%%%");    //escape cr-lf for export
                        }
                        else
                        {
                            number = oldId > 99 ? oldId.ToString() : oldId.ToString().PadLeft(2, '0');
                            lowerNumber = oldLowerId > 99 ? oldLowerId.ToString() : oldLowerId.ToString().PadLeft(2, '0');
                        }

                        if (sect.SectionId != oldId || sect.SubsectionId != oldLowerId || sect.Equals(lastSubsection))   //some slower, as when 1 is unique everything is written
                        {
                            allLines.Add(number + ";" + lowerNumber + ";" + englName + ";" + otheName);
                            englName = "";
                            otheName = "";
                        }

                        if (sect.LangCode == "ENG")
                            englName = sect.Name.Replace("\r\n", "%%%");    //escape cr-lf for export
                        else
                            otheName = sect.Name.Replace("\r\n", "%%%");    //escape cr-lf for export

                        oldId = sect.SectionId;
                        oldLowerId = sect.SubsectionId;
                    }

                    // All lines are built in memory and written once as UTF-8; any exception from
                    // reading or writing ends in the catch below.
                    System.IO.File.WriteAllLines(file, allLines.ToArray(), Encoding.UTF8);

                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(Utils.AppMessage("137"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception)
                {
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(Utils.AppMessage("138"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        //================================================================================================
        private void SubsectionsDataGrid_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Mirrors SectionsDataGrid_RowEnter one level down: a saved subsection row opens its
            // fields for editing, the placeholder row makes the fields grid read-only and empty.
            if (registerChanges)
            {
                FieldsDataGrid.Rows.Clear();
                registerChanges = false;
                if (SubsectionsDataGrid.Rows[e.RowIndex] != null)
                {
                    if (!SubsectionsDataGrid.Rows[e.RowIndex].IsNewRow)
                    {
                        FieldsDataGrid.ReadOnly = false;
                        FillFieldsGrid(Convert.ToInt32(SubsectionsDataGrid.Rows[e.RowIndex].Cells["SectionId"].Value), Convert.ToInt32(SubsectionsDataGrid.Rows[e.RowIndex].Cells["SubsectionId"].Value));

                        registerChanges = true;
                        return;
                    }
                    FieldsDataGrid.ReadOnly = true;
                }
                FieldsDataGrid.Rows.Clear();
                registerChanges = true;
            }
        }
        //=================================================================================================
        private void FieldsDataGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Besides recording the original value it steers the user: a field needs its ENG
            // description before anything else, and a language needs its description before its
            // legislation or citation text.
            if (registerChanges)
            {
                DataGridView dg = (DataGridView)sender;        //the current grid

                //make sure that the English text is set always, otherwise it could be that only some language is filled for a field
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    // Starting an edit in any other column while the ENG description is empty
                    // moves the current cell to ENGDescription. Example: typing into EULeg on a
                    // row without an English text jumps to ENGDescription.
                    if (dg.Columns[e.ColumnIndex].Name != "ENGDescription" && (dg.CurrentRow.Cells["ENGDescription"].Value == null || dg.CurrentRow.Cells["ENGDescription"].Value.ToString() == ""))
                    {
                        dg.CurrentCell = dg.CurrentRow.Cells["ENGDescription"];
                    }
                    else
                    {
                        string col = "";
                        // The Citation suffix is only considered while productCustomization has
                        // its default value.
                        if (dg.Columns[e.ColumnIndex].Name.IndexOf("Description") > 0)
                            col = dg.Columns[e.ColumnIndex].Name.Replace("Description", "");
                        else if (dg.Columns[e.ColumnIndex].Name.IndexOf("Legislation") > 0)
                            col = dg.Columns[e.ColumnIndex].Name.Replace("Legislation", "");
                        else if (Globals.productCustomization == default(SafetyAuditTypes.ProductCustomizationType) && dg.Columns[e.ColumnIndex].Name.IndexOf("Citation") > 0)
                            col = dg.Columns[e.ColumnIndex].Name.Replace("Citation", "");
                        if (col != "" && col != "ENG" && dg.Columns[e.ColumnIndex].Name.IndexOf("Description") == -1)  //so the user can change the description from e nglish into, for example, dutch, by first giving a dutch description
                        {
                            // For a non-ENG language, a legislation or citation edit with that
                            // language's description still empty jumps to the description;
                            // description columns themselves are never redirected here.
                            if (dg.CurrentRow.Cells[col +"Description"].Value == null || dg.CurrentRow.Cells[col + "Description"].Value.ToString() == "")
                            {
                                dg.CurrentCell = dg.CurrentRow.Cells[col + "Description"];
                            }
                        }
                    }
                }

                // The original value is taken from the cell whose edit started, even when the
                // current cell was moved above.
                if (dg[e.ColumnIndex, e.RowIndex].Value == null)
                    origCellValue = "";
                else
                    origCellValue = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
            }
        }
        //================================================================================================
        private void SectionsDataGrid_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // Any row gaining or losing selection resets the confirmation, so a new selection gets
            // its own question before deletion.
            if (e.StateChanged == DataGridViewElementStates.Selected)
                delConfirmed = 0;
        }
        //=================================================================================================================
        private void SubsectionsDataGrid_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            if (e.StateChanged == DataGridViewElementStates.Selected)
                delConfirmed = 0;
        }
        //=================================================================================================================
        private void FieldsDataGrid_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            if (e.StateChanged == DataGridViewElementStates.Selected)
                delConfirmed = 0;
        }

        /// <summary>
        /// Replaces the catalogue from a file in the export format plus a fields part. All three
        /// parts are checked first; then existing sections are deleted and every item is inserted
        /// inside one collective transaction, which is committed only at the end.
        /// </summary>
        private void ImportButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = Utils.AppLabel("CSV files", "49b") + "|*.csv";
            openFileDialog.Title = Utils.AppLabel("Select CSV file", "49a");
            if (Globals.LastExportDir != "")
                openFileDialog.InitialDirectory = Globals.LastExportDir;
            else
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // As in the export the dialog result is not read: on Cancel FileName stays empty,
            // directory stays empty and nothing happens.
            openFileDialog.ShowDialog();
            string directory = "", file = "";
            if (openFileDialog.FileName != "")
            {
                file = openFileDialog.FileName;
                directory = Path.GetDirectoryName (file);
            }

            if (directory != "" && Directory.Exists(directory))
            {
                // With the folder present but the file missing, the invalid-file message is shown
                // instead.
                if (File.Exists(file))
                {
                    Globals.LastExportDir = directory;
                    try //for catching at conversion from string to other format may throw error items
                    {
                        string[] fileLines = File.ReadAllLines(file, Encoding.Default);
                        int sectionNr = 0, subsectionNr = 0, fieldNr = 0;

                        //SECTIONS
                        //check the entire file first, before actually worrying about deleting the original records for import
                        int colnr = 1;
                        // First pass, checks only: nothing is written until all three parts pass,
                        // and any bad line stops the import with message 139.
                        while (colnr < fileLines.Length && fileLines[colnr].Substring(0, 1) != "#")   //part one of the file: SECTIONS
                        {
                            string[] lineItems = fileLines[colnr].Split(new char[] { ';' });
                            // The expected item count is the 3 items of the export, the grid's
                            // column count minus one with 4 sections columns: "Nr;ENG;legislation".
                            // Only the number is parsed in this pass.
                            if (lineItems.Length != 3 || !int.TryParse(lineItems[0], out sectionNr)) //number check, if no number conversion is possible
                            {
                                MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }
                            colnr++;
                        }

                        //SUBSECTIONS
                        //check the entire file first, before actually worrying about deleting the original records for import
                        colnr++;  //skip the second text line (marked by #)
                        while (colnr < fileLines.Length && fileLines[colnr].Substring(0, 1) != "#")   //part two of the file: SUBSECTIONS
                        {
                            string[] lineItems = fileLines[colnr].Split(new char[] { ';' });
                            // Subsection lines need exactly four items, with numeric section and
                            // subsection ids.
                            if (lineItems.Length != 4 || !int.TryParse(lineItems[0], out sectionNr) || !int.TryParse(lineItems[1], out subsectionNr)) //number check, if no number conversion is possible
                            {
                                MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }
                            colnr++;
                        }

                        //FIELDS
                        //check the entire file first, before actually worrying about deleting the original records for import
                        colnr++;  //skip the third text line (marked by #)
                        while (colnr < fileLines.Length && fileLines[colnr].Substring(0, 1) != "#")   //part three of the file: FIELDS
                        {
                            string[] lineItems = fileLines[colnr].Split(new char[] { ';' });
                            // Field lines need as many items as the fields grid has columns, less
                            // one, plus 2 under the Custom1 customization, and three numeric ids;
                            // the insert pass below reads items up to index 9.
                            if (lineItems.Length != FieldsDataGrid.Columns.Count - 1 + (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? 2 : 0) || !int.TryParse(lineItems[0], out sectionNr) || !int.TryParse(lineItems[1], out subsectionNr) || !int.TryParse(lineItems[2], out fieldNr)) //number check, if no number conversion is possible
                            {
                                MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }
                            colnr++;
                        }

                        //NOW WE SEEM TO BE SURE THE FILE IS OK

                        Collection<SafetyAuditTypes.SectionType> allSections = DBHandler.readAllSections("");
                        // When sections already exist the user must agree to replacing them; into
                        // an empty table the file is imported without a question.
                        if (allSections.Count > 0 && MessageBox.Show(Utils.AppMessage("142"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            return;
                        }


                        //SECTIONS
                        colnr = 1;
                        // Every delete and insert below passes false so it joins the collective
                        // transaction instead of committing on its own; an Unsuccessful result
                        // rolls all of them back and stops.
                        DBHandler.beginCollectiveTransaction();
                        if (allSections.Count > 0)
                        {
                            // Each existing section record read above is deleted first, so the
                            // file's sections take their place.
                            foreach (SafetyAuditTypes.SectionType rec in allSections)    //deactivate the current records
                            {
                                if (DBHandler.deleteSection(rec, false) != SafetyAuditTypes.RecordUpdateStateType.Successful)  //do not commit these transactions
                                { 
                                    MessageBox.Show(Utils.AppMessage("41"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    DBHandler.rollbackCollectiveTransaction();
                                    return;
                                }
                            }
                        }

                        while (colnr < fileLines.Length && fileLines[colnr].Substring(0, 1) != "#")
                        {
                            string[] lineItems = fileLines[colnr].Split(new char[] { ';' });
                            int sectionId = Convert.ToInt32(lineItems[0]);
                            // Item 1 goes to ENG and item 2 to the legislation language; an empty
                            // item inserts nothing for that language. The %%% marker written by
                            // the export becomes a line break again.
                            for (int lang = 1; lang < 3; lang++)    //there are two languages on these lines: "ENG;" and Globals.Settings.LegislationLang + ";"
                            {
                                string lng = (lang == 1 ? "ENG" : Globals.Settings.LegislationLang);
                                if (lineItems[lang].Length > 0)
                                {
                                    SafetyAuditTypes.RecordUpdateStateType res;
                                    int newguid = 0;
                                    res = DBHandler.insertSection(sectionId, lng, lineItems[lang].Replace("%%%", "\r\n"), out newguid, false);
                                    
                                    // Only Unsuccessful stops the import; any other result that is
                                    // not Successful skips that item and the import goes on.
                                    if (res != SafetyAuditTypes.RecordUpdateStateType.Successful)
                                    {
                                        if (res == SafetyAuditTypes.RecordUpdateStateType.Unsuccessful)
                                        {
                                            MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            DBHandler.rollbackCollectiveTransaction();
                                            return;
                                        }
                                    }
                                }
                            }
                            colnr++;
                        }

                        //SUBSECTIONS
                        colnr++;    //skip the #-line
                        while (colnr < fileLines.Length && fileLines[colnr].Substring(0, 1) != "#")
                        {
                            string[] lineItems = fileLines[colnr].Split(new char[] { ';' });
                            int sectionId = Convert.ToInt32(lineItems[0]);
                            int subsectionId = Convert.ToInt32(lineItems[1]);
                            // Items 2 and 3 hold the ENG and legislation-language names, after the
                            // two ids.
                            for (int lang = 2; lang < 4; lang++)    //there are two languages on these lines: "ENG;" and Globals.Settings.LegislationLang + ";"
                            {
                                string lng = (lang == 2 ? "ENG" : Globals.Settings.LegislationLang);
                                if (lineItems[lang].Length > 0)
                                {
                                    SafetyAuditTypes.RecordUpdateStateType res;
                                    int newguid = 0;
                                    res = DBHandler.insertSubsection(sectionId, subsectionId, lng, lineItems[lang].Replace("%%%", "\r\n"), out newguid, false);
                                    
                                    if (res != SafetyAuditTypes.RecordUpdateStateType.Successful)
                                    {
                                        if (res == SafetyAuditTypes.RecordUpdateStateType.Unsuccessful)
                                        {
                                            MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            DBHandler.rollbackCollectiveTransaction();
                                            return;
                                        }
                                    }
                                }
                            }
                            colnr++;
                        }

                        //FIELDS
                        colnr++;    //skip the #-line
                        while (colnr < fileLines.Length && fileLines[colnr].Substring(0, 1) != "#")
                        {
                            string[] lineItems = fileLines[colnr].Split(new char[] { ';' });
                            int sectionId = Convert.ToInt32(lineItems[0]);
                            int subsectionId = Convert.ToInt32(lineItems[1]);
                            int fieldId = Convert.ToInt32(lineItems[2]);
                            // lang takes 3 and 6: items 3 to 5 are the ENG description,
                            // legislation and note, items 6 to 8 the same for the legislation
                            // language, and item 9 is EULeg for both. Example:
                            // 01;02;03;d;r;n;D;R;N;E inserts field 1.2.3 with d, r, n in ENG and
                            // D, R, N in the other language, both with E.
                            for (int lang = 3; lang < 9; lang += 3)    //there are two languages on these lines: "ENG;" and Globals.Settings.LegislationLang + ";"
                            {
                                string lng = (lang == 3 ? "ENG" : Globals.Settings.LegislationLang);
                                if (lineItems[lang].Length > 0)
                                {
                                    SafetyAuditTypes.RecordUpdateStateType res;
                                    int newguid = 0;

                                    res = DBHandler.insertSSField(new SafetyAuditTypes.SSFieldType(sectionId, subsectionId, fieldId, lng, 0, Globals.MinDate, lineItems[lang].Replace("%%%", "\r\n"), lineItems[lang + 1].Replace("%%%", "\r\n"), lineItems[lang + 2].Replace("%%%", "\r\n"), lineItems[9].Replace("%%%", "\r\n"), 0, 0, 0, true, "", ""), out newguid, false);
                                    if (res != SafetyAuditTypes.RecordUpdateStateType.Successful)
                                    {
                                        if (res == SafetyAuditTypes.RecordUpdateStateType.Unsuccessful)
                                        {
                                            MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            DBHandler.rollbackCollectiveTransaction();
                                            return;
                                        }
                                    }
                                }
                            }
                            colnr++;
                        }

                        // Commits only after all three parts are inserted, then rebuilds the grids
                        // from the database and shows the success message.
                        DBHandler.commitCollectiveTransaction();

                        FillGrids();
                        SetLabels();
                        MessageBox.Show(Utils.AppMessage("140"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception)
                    {
                        // Any exception, from parsing a value or from the database, shows the
                        // invalid-file message.
                        MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                    MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
    }
}
