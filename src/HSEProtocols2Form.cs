/*
 * Edits a three-level hierarchy of sections, subsections and fields in three linked grids, with
 * each level stored as one record per language, and sends every cell edit straight to the database
 * through DBHandler. FillGrids builds all columns and the section rows. Entering a section row
 * loads its subsections, and entering a subsection row loads its fields. Every handler shares the
 * registerChanges flag, which is cleared while code fills or rewrites cells so that only user
 * edits reach the change handlers. origCellValue is captured when an edit starts and decides
 * between insert, update and delete, while each cell Tag carries the record's LastModified value
 * back to DBHandler. Export writes everything to a tab-separated file in three '#'-headed blocks,
 * and Import checks such a file completely before writing it inside one collective transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SafetyAudit {
    /// <summary>
    /// Text: Sections and fields main form
    /// </summary>
    public partial class HSEProtocols2Form : Form {
        /// <summary>
        /// Used to identify grid row changes:
        /// If cell value has been changed, validate grid
        /// </summary>
        string origCellValue = "";

        /// <summary>
        /// Tooltips of the form buttons
        /// </summary>
        private ToolTip toolTip1 = new ToolTip();

        /// <summary>
        /// Active langguage index From
        /// </summary>
        private int langColFrom;
        /// <summary>
        /// Active langguage index To
        /// </summary>
        private int langColTo;

        /// <summary>
        /// Constructor of the class
        /// </summary>
        public HSEProtocols2Form() {
            // InitializeComponent must run first, because it creates the three grids that the
            // MonoGrid calls below receive, each paired with its own CellValueChanged handler.
            InitializeComponent();
            MonoGrid.Attach(SectionsDataGrid, SectionsDataGrid_CellValueChanged);
            MonoGrid.Attach(SubsectionsDataGrid, SubsectionsDataGrid_CellValueChanged);
            MonoGrid.Attach(FieldsDataGrid, FieldsDataGrid_CellValueChanged);
            MonoGrid.AttachUserEvents(SectionsDataGrid);
            MonoGrid.AttachUserEvents(SubsectionsDataGrid);
            MonoGrid.AttachUserEvents(FieldsDataGrid);
        }

        /// <summary>
        /// Helper field used to prevent row interferences when updating
        /// </summary>
        private bool registerChanges = false;

        /// <summary>
        /// Fills the HSE Protocol grids
        /// </summary>
        private void FillGrids() {
            // The flag is cleared before the grids are emptied, because clearing rows and columns
            // can raise RowEnter and value events. Their handlers would otherwise query the
            // database or treat the changes as user edits. It is set back to true only at the end
            // of the method.
            registerChanges = false;
            // Rows and columns are rebuilt from scratch on every call, so FillGrids also serves as
            // the full reload after an import or after an UpdatedByOtherUser result.
            SectionsDataGrid.Rows.Clear();
            SectionsDataGrid.Columns.Clear();
            SectionsDataGrid.Refresh();

            SubsectionsDataGrid.Rows.Clear();
            SubsectionsDataGrid.Columns.Clear();
            SubsectionsDataGrid.Refresh();

            FieldsDataGrid.Rows.Clear();
            FieldsDataGrid.Columns.Clear();
            FieldsDataGrid.Refresh();

            // Sections
            bool hasLang = false;
            // The number column is read-only because its text is derived from the ids. Only this
            // method and the change handler write it, the latter when a new row gets its id.
            SectionsDataGrid.Columns.Add("SectionNr", Utils.AppLabel("Section Nr", "74"));
            SectionsDataGrid.Columns["SectionNr"].ReadOnly = true;
            // Only two application languages get columns: English and the legislation language
            // from the settings, and a single column is added when both codes are ENG. Each
            // language column is named by its code, and that name is how loaded records and edited
            // cells are matched to a language later.
            foreach (SafetyAuditTypes.LanguageType lng in Globals.AllLangs) {
                if (lng.Code == "ENG" || lng.Code == Globals.Settings.LegislationLang) {
                    SectionsDataGrid.Columns.Add(lng.Code, lng.Name);
                }
            }
            // A language in AllFileLangs whose code is missing from AllLangs also gets a column;
            // the inner loop only tests membership by code. Every such extra column raises the
            // column count above the limits HSEProtocols_Load allows for import and export.
            foreach (SafetyAuditTypes.LanguageType flng in Globals.AllFileLangs) {
                hasLang = false;
                foreach (SafetyAuditTypes.LanguageType lng in Globals.AllLangs) {
                    if (flng.Code == lng.Code) {
                        hasLang = true;
                        break;
                    }
                }
                if (!hasLang) {
                    SectionsDataGrid.Columns.Add(flng.Code, flng.Name);
                }

            }
            // The hidden SectionId column carries each row's database key. A null or empty value
            // marks a row that is not yet stored, and the change and delete handlers test for
            // exactly that.
            SectionsDataGrid.Columns.Add("SectionId", "Section Id");
            SectionsDataGrid.Columns["SectionId"].Visible = false;
            SectionsDataGrid.Columns["SectionNr"].Width = 80;
            // Every column after the number column, the hidden id included, is set to 500 pixels.
            // SetFont later widens any column whose header text is wider still.
            for (int i = 1; i < SectionsDataGrid.Columns.Count; i++) {
                SectionsDataGrid.Columns[i].Width = 500;
            }
            SectionsDataGrid.Height = 200;

            // Subsections
            SubsectionsDataGrid.Columns.Add("SubsectionNr", Utils.AppLabel("Subsection Nr", "75"));
            SubsectionsDataGrid.Columns["SubsectionNr"].ReadOnly = true;
            foreach (SafetyAuditTypes.LanguageType lng in Globals.AllLangs) {
                if (lng.Code == "ENG" || lng.Code == Globals.Settings.LegislationLang) {
                    SubsectionsDataGrid.Columns.Add(lng.Code, lng.Name);
                }
            }
            foreach (SafetyAuditTypes.LanguageType flng in Globals.AllFileLangs) {
                hasLang = false;
                foreach (SafetyAuditTypes.LanguageType lng in Globals.AllLangs) {
                    if (flng.Code == lng.Code) {
                        hasLang = true;
                        break;
                    }
                }
                if (!hasLang) {
                    SubsectionsDataGrid.Columns.Add(flng.Code, flng.Name);
                }

            }
            // Subsection rows carry two keys: SectionId of the parent section and their own
            // SubsectionId. The width loop below stops one column short, so SubsectionId keeps its
            // default width.
            SubsectionsDataGrid.Columns.Add("SectionId", "Section Id");
            SubsectionsDataGrid.Columns["SectionId"].Visible = false;
            SubsectionsDataGrid.Columns.Add("SubsectionId", "Subsection Id");
            SubsectionsDataGrid.Columns["SubsectionId"].Visible = false;
            SubsectionsDataGrid.Columns["SubsectionNr"].Width = 80;
            for (int i = 1; i < SubsectionsDataGrid.Columns.Count - 1; i++) {
                SubsectionsDataGrid.Columns[i].Width = 500;
            }
            SubsectionsDataGrid.Height = 150;

            // Labels and grids are stacked top to bottom, with each label 20 pixels below the grid
            // above it and its grid 3 pixels below the label. With the Sections grid at top 26 and
            // height 200, the Subsections label goes to 246.
            SubsectionsLabel.Top = SectionsDataGrid.Top + SectionsDataGrid.Height + 20;
            SubsectionsDataGrid.Top = SubsectionsLabel.Top + SubsectionsLabel.Height + 3;

            // Fields
            DataGridViewCellStyle dvws = FieldsDataGrid.DefaultCellStyle;
            // dvws is the grid's own default cell style, changed in place and then assigned to
            // each text column. Wrapped, top-left text combined with AutoSizeRowsMode.AllCells
            // lets rows grow to fit long descriptions.
            dvws.WrapMode = DataGridViewTriState.True;
            dvws.Alignment = DataGridViewContentAlignment.TopLeft;
            FieldsDataGrid.Columns.Add("FieldNr", Utils.AppLabel("Field Nr", "76"));
            FieldsDataGrid.Columns["FieldNr"].ReadOnly = true;
            FieldsDataGrid.Columns["FieldNr"].Width = 80;
            FieldsDataGrid.Columns["FieldNr"].DefaultCellStyle = dvws;
            FieldsDataGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            // Fields get three columns per language, named by the code plus Description,
            // Legislation and Citation. The change and begin-edit handlers recover the language by
            // stripping these suffixes from the column name, so the naming must stay in step with
            // them.
            foreach (SafetyAuditTypes.LanguageType lng in Globals.AllLangs) {
                if (lng.Code == "ENG" || lng.Code == Globals.Settings.LegislationLang) {
                    // Headers for the current language use the labels already loaded. For the
                    // other language, that language's label set is read with Utils.ReadLangFile
                    // and passed to AppLabel.
                    if (lng.Code == Globals.CurrentLanguage) {
                        FieldsDataGrid.Columns.Add(lng.Code + "Description", Utils.AppLabel("Field", "77"));
                        FieldsDataGrid.Columns.Add(lng.Code + "Legislation", Utils.AppLabel("Legislation", "78"));
                        FieldsDataGrid.Columns.Add(lng.Code + "Citation", Utils.AppLabel("Citation", "79"));
                    } else {
                        Collection<SafetyAuditTypes.LanguageType> langs = new Collection<SafetyAuditTypes.LanguageType>();
                        Dictionary<string, string> labels = new Dictionary<string, string>();
                        Collection<string> excls = new Collection<string>();
                        Utils.ReadLangFile(lng.Code, out langs, out labels, out excls);
                        FieldsDataGrid.Columns.Add(lng.Code + "Description", Utils.AppLabel("Field", "77", labels));
                        FieldsDataGrid.Columns.Add(lng.Code + "Legislation", Utils.AppLabel("Legislation", "78", labels));
                        FieldsDataGrid.Columns.Add(lng.Code + "Citation", Utils.AppLabel("Citation", "79", labels));
                    }
                    FieldsDataGrid.Columns[lng.Code + "Description"].DefaultCellStyle = dvws;
                    FieldsDataGrid.Columns[lng.Code + "Description"].Width = 350;
                    FieldsDataGrid.Columns[lng.Code + "Legislation"].DefaultCellStyle = dvws;
                    FieldsDataGrid.Columns[lng.Code + "Legislation"].Width = 80;
                    FieldsDataGrid.Columns[lng.Code + "Citation"].DefaultCellStyle = dvws;
                    FieldsDataGrid.Columns[lng.Code + "Citation"].Width = 80;
                    if (langColFrom == -1) {
                        langColFrom = FieldsDataGrid.Columns[lng.Code + "Description"].Index;
                    }
                    // langColTo ends as the index of the last Citation column added, across this
                    // loop and the loop over extra file languages below.
                    langColTo = FieldsDataGrid.Columns[lng.Code + "Citation"].Index;
                }
            }
            foreach (SafetyAuditTypes.LanguageType flng in Globals.AllFileLangs) {
                hasLang = false;
                foreach (SafetyAuditTypes.LanguageType lng in Globals.AllLangs) {
                    if (flng.Code == lng.Code) {
                        hasLang = true;
                        break;
                    }
                }
                if (!hasLang) {
                    Collection<SafetyAuditTypes.LanguageType> langs = new Collection<SafetyAuditTypes.LanguageType>();
                    Dictionary<string, string> labels = new Dictionary<string, string>();
                    Collection<string> excls = new Collection<string>();
                    Utils.ReadLangFile(flng.Code, out langs, out labels, out excls);
                    FieldsDataGrid.Columns.Add(flng.Code + "Description", Utils.AppLabel("Field", "77", labels));
                    FieldsDataGrid.Columns[flng.Code + "Description"].DefaultCellStyle = dvws;
                    FieldsDataGrid.Columns.Add(flng.Code + "Legislation", Utils.AppLabel("Legislation", "78", labels));
                    FieldsDataGrid.Columns[flng.Code + "Legislation"].DefaultCellStyle = dvws;
                    FieldsDataGrid.Columns.Add(flng.Code + "Citation", Utils.AppLabel("Citation", "79", labels));
                    FieldsDataGrid.Columns[flng.Code + "Citation"].DefaultCellStyle = dvws;
                    FieldsDataGrid.Columns[flng.Code + "Description"].Width = 350;
                    FieldsDataGrid.Columns[flng.Code + "Legislation"].Width = 80;
                    FieldsDataGrid.Columns[flng.Code + "Citation"].Width = 80;
                    if (langColFrom == -1) {
                        langColFrom = FieldsDataGrid.Columns[flng.Code + "Description"].Index;
                    }
                    langColTo = FieldsDataGrid.Columns[flng.Code + "Citation"].Index;
                }
            }

            // EULeg holds one value per field, shared by all its languages.
            // FieldsDataGrid_CellValueChanged stores it through a separate database call.
            FieldsDataGrid.Columns.Add("EULeg", Utils.AppLabel("EU Legislation", "80"));
            FieldsDataGrid.Columns["EULeg"].Width = 80;

            // The three hidden key columns identify a field row, and a null or empty FieldId marks
            // a field not yet stored.
            FieldsDataGrid.Columns.Add("SectionId", "Section Id");
            FieldsDataGrid.Columns.Add("SubsectionId", "Subsection Id");
            FieldsDataGrid.Columns.Add("FieldId", "Field Id");
            FieldsDataGrid.Columns["SectionId"].Visible = false;
            FieldsDataGrid.Columns["SubsectionId"].Visible = false;
            FieldsDataGrid.Columns["FieldId"].Visible = false;

            FieldsDataGrid.Height = 150;
            FieldsLabel.Top = SubsectionsDataGrid.Top + SubsectionsDataGrid.Height + 20;
            FieldsDataGrid.Top = FieldsLabel.Top + FieldsLabel.Height + 3;

            // This first width allows 300 pixels for every column after the first, hidden ones
            // included, plus 100, capped at the working-area width minus 100. With 11 columns that
            // gives 10 × 300 + 100 = 3100.
            int wWidth = (FieldsDataGrid.ColumnCount - 1) * 300 + 100;
            if (wWidth < Screen.PrimaryScreen.WorkingArea.Width - 100) {
                Width = wWidth;
            } else {
                Width = (Screen.PrimaryScreen.WorkingArea.Width) - 100;
            }
            // The width is then set to the working-area width minus 100. On a 1920-pixel working
            // area that gives 1820, which puts the Close button at 1820 / 2 − 50 = 860 until
            // SetLabels repositions the buttons.
            Width = (Screen.PrimaryScreen.WorkingArea.Width) - 100;
            CloseButton.Left = Width / 2 - 50;
            // The form takes the working-area height minus 20 and sits at (50, 10).
            // HSEProtocols_Load later stretches the Fields grid into the height that remains.
            Height = (Screen.PrimaryScreen.WorkingArea.Height) - 20;
            Top = 10;
            Left = 50;

            // Data
            Collection<SafetyAuditTypes.SectionType> hses = DBHandler.readAllSections("");
            // Each language of a section arrives as its own record. Consecutive records with the
            // same SectionId fill one grid row, so a new row starts only when the id changes, and
            // records of one section that are not adjacent would give two rows.
            int prevId = -1;
            int indx = -1;
            SectionsDataGrid.Rows.Clear();
            foreach (SafetyAuditTypes.SectionType hse in hses) {
                // A record whose language has no column is skipped entirely: it neither starts a
                // row nor updates prevId.
                if (SectionsDataGrid.Columns[hse.LangCode] != null) {
                    if (hse.SectionId != prevId) {
                        indx++;
                        SectionsDataGrid.Rows.Add();
                        SectionsDataGrid.Rows[indx].Cells["SectionId"].Value = hse.SectionId;
                        // Ids up to 99 are padded to two digits and larger ids are shown as they
                        // are, so 7 becomes "07", 42 stays "42" and 105 stays "105".
                        SectionsDataGrid.Rows[indx].Cells["SectionNr"].Value = hse.SectionId > 99 ? hse.SectionId.ToString() : hse.SectionId.ToString().PadLeft(2, '0');
                    }
                    SectionsDataGrid.Rows[indx].Cells[hse.LangCode].Value = hse.Name;
                    // The Tag keeps the record's LastModified value as text. The change handlers
                    // convert it back to an integer and send it with updates and deletes.
                    SectionsDataGrid.Rows[indx].Cells[hse.LangCode].Tag = hse.LastModified.ToString();
                    prevId = hse.SectionId;
                }
            }

            // Only the Sections rows are loaded here. Subsections and fields appear when
            // SectionsDataGrid_RowEnter runs with registerChanges true.
            registerChanges = true;
            SectionsDataGrid.Focus();
        }

        /// <summary>
        /// Sets the font used for controls
        /// </summary>
        private void SetFont() {
            // The bold header fonts below are built from each grid's Font as it stands after
            // Utils.SetFont(this) has run.
            Utils.SetFont(this);
            // Header visual styles are switched off so that the grid draws its headers with the
            // blue fore color and bold font set here, rather than the system theme.
            SectionsDataGrid.EnableHeadersVisualStyles = false;
            SectionsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            SectionsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(SectionsDataGrid.Font, FontStyle.Bold);
            SubsectionsDataGrid.EnableHeadersVisualStyles = false;
            SubsectionsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            SubsectionsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(SubsectionsDataGrid.Font, FontStyle.Bold);
            FieldsDataGrid.EnableHeadersVisualStyles = false;
            FieldsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            FieldsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(SubsectionsDataGrid.Font, FontStyle.Bold);

            float cWidth;
            Size tSize;
            // A column narrower than its header text is widened to the measured width plus 10, so
            // a header measuring 96 pixels in an 80-pixel column gives 106. Columns already wide
            // enough keep their width.
            foreach (DataGridViewColumn dc in SectionsDataGrid.Columns) {
                tSize = TextRenderer.MeasureText(dc.HeaderText, SectionsDataGrid.ColumnHeadersDefaultCellStyle.Font);
                cWidth = tSize.Width;
                if (dc.Width < cWidth) {
                    dc.Width = (int)cWidth + 10;
                }
            }

            foreach (DataGridViewColumn dc in SubsectionsDataGrid.Columns) {
                tSize = TextRenderer.MeasureText(dc.HeaderText, SubsectionsDataGrid.ColumnHeadersDefaultCellStyle.Font);
                cWidth = tSize.Width;
                if (dc.Width < cWidth) {
                    dc.Width = (int)cWidth + 10;
                }
            }
            foreach (DataGridViewColumn dc in FieldsDataGrid.Columns) {
                tSize = TextRenderer.MeasureText(dc.HeaderText, FieldsDataGrid.ColumnHeadersDefaultCellStyle.Font);
                cWidth = tSize.Width;
                if (dc.Width < cWidth) {
                    dc.Width = (int)cWidth + 10;
                }
            }

            // These calls run top to bottom, pairing each control with the one above it. The gap
            // argument is 20 before each label and 0 between a label and its grid, so each
            // reference control is placed before anything is set below it.
            Utils.PlaceUnder(SectionsDataGrid, SectionsLabel, 0, false, false);

            Utils.PlaceUnder(SubsectionsLabel, SectionsDataGrid, 20, false, false);
            Utils.PlaceUnder(SubsectionsDataGrid, SubsectionsLabel, 0, false, false);

            Utils.PlaceUnder(FieldsLabel, SubsectionsDataGrid, 20, false, false);
            Utils.PlaceUnder(FieldsDataGrid, FieldsLabel, 0, false, false);
        }

        /// <summary>
        /// Sets labels using active language codes
        /// </summary>
        private void SetLabels() {
            Text = Utils.AppLabel("Sections", "17");
            CloseButton.Text = Utils.AppLabel("Close", "104");
            Utils.SetText(SectionsLabel, "85");
            Utils.SetText(SubsectionsLabel, "86");
            Utils.SetText(FieldsLabel, "87");
            Utils.SetText(toolTip1, ExportButton, "47", "47a");
            Utils.SetText(toolTip1, ImportButton, "48", "48a");
            // Export, Import and Close are centred as one group with 6-pixel gaps. With a width of
            // 1820 and three 118-pixel buttons, xpos = (1820 − 354 − 12) / 2 = 727. A form too
            // narrow for the group gives xpos ≤ 0, and the buttons then start at 5.
            int xpos = (Width - ExportButton.Width - 6 - ImportButton.Width - 6 - CloseButton.Width) / 2;
            if (xpos <= 0) {
                xpos = 5;
            }
            ExportButton.Left = xpos;
            Utils.PlaceRight(ImportButton, ExportButton, 6, true, false);
            Utils.PlaceRight(CloseButton, ImportButton, 6, true, false);
        }

        /// <summary>
        /// Form load preparation
        /// </summary>
        private void HSEProtocols_Load(object sender, EventArgs e) {
            // Without a database connection the form shows message "1" and closes itself, so no
            // grid is built.
            if (DBHandler.isConnectedToDB()) {
                FillGrids();
                // These counts match the two-language layout. Sections has the number, ENG, the
                // legislation language and the hidden id (4), and Subsections adds a second id
                // (5). Fields has the number, three columns for each of two languages, EULeg and
                // three ids (11). Any extra file language adds columns, and the export writes only
                // English and one other language, so export and import are then disabled.
                if (SectionsDataGrid.Columns.Count > 4 || SubsectionsDataGrid.Columns.Count > 5 || FieldsDataGrid.Columns.Count > 11) {
                    ExportButton.Enabled = false;
                    ImportButton.Enabled = false;
                }
                // SetLabels and SetFont run after FillGrids because both work on the columns and
                // sizes FillGrids has just created.
                SetLabels();
                SetFont();

                // The Fields grid takes the remaining height, leaving 90 pixels for the buttons.
                // With a form height of 1040 and the grid at top 600, it becomes 350; if no height
                // is left, the grid keeps its current size.
                if (Height - FieldsDataGrid.Top - 90 > 0) {
                    FieldsDataGrid.Height = Height - FieldsDataGrid.Top - 90;
                }
            } else {
                MessageBox.Show(Utils.AppMessage("1"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
                Close();
            }
        }

        /// <summary>
        /// Original cell value storage needed for not to update database when 
        /// not required
        /// </summary>
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e) {
            // This handler serves the Sections and Subsections grids. The value before editing
            // goes to origCellValue, with null read as an empty string, and the change handler
            // compares it with the new text to choose insert, update or delete.
            if (registerChanges) {
                DataGridView dgv = (DataGridView)sender;
                if (dgv[e.ColumnIndex, e.RowIndex].Value == null) {
                    origCellValue = "";
                } else {
                    origCellValue = dgv[e.ColumnIndex, e.RowIndex].Value.ToString();
                }
            }
        }

        /// <summary>
        /// Sections grid value changed: update database
        /// </summary>
        private void SectionsDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
            // The flag stays cleared for the whole handler because writing the id, the number or a
            // restored value into cells raises CellValueChanged again. The nested call then
            // returns at once.
            if (registerChanges) {
                registerChanges = false;
                DataGridView dgv = (DataGridView)sender;

                // dtEng holds the edited cell's text, whichever language column was edited, and
                // null and empty both count as empty.
                int secId = 0;
                string dtEng = "";
                if (dgv[e.ColumnIndex, e.RowIndex].Value != null && dgv[e.ColumnIndex, e.RowIndex].Value.ToString() != "") {
                    dtEng = dgv[e.ColumnIndex, e.RowIndex].Value.ToString();
                }

                #region Fill section id if not filled
                // A row without a SectionId is new, and its id is the database maximum plus one: a
                // maximum of 12 gives 13, shown as "13", and a maximum of 4 gives 5, shown as
                // "05". The id and number are written to the row only when the edit left text, so
                // an empty first edit leaves the row unsaved.
                if (dgv.Rows[e.RowIndex].Cells["SectionId"].Value == null || dgv.Rows[e.RowIndex].Cells["SectionId"].Value.ToString() == "") {
                    secId = DBHandler.getMaxSectionId() + 1;
                    if (dgv[e.ColumnIndex, e.RowIndex].Value != null && dgv[e.ColumnIndex, e.RowIndex].Value.ToString() != "") {
                        dgv.Rows[e.RowIndex].Cells["SectionId"].Value = secId;
                        dgv.Rows[e.RowIndex].Cells["SectionNr"].Value = secId > 99 ? secId.ToString() : secId.ToString().PadLeft(2, '0');
                    }
                } else {
                    // A stored row reads its id from the hidden cell, whether that holds the
                    // number set above or the value loaded by FillGrids.
                    secId = Convert.ToInt32(dgv.Rows[e.RowIndex].Cells["SectionId"].Value);
                }
                #endregion

                #region Create new
                // A change from empty to text inserts a record for this column's language. On
                // success the returned tag is stored on the cell. On failure message "44" is shown
                // and the empty value is restored, which raises no nested handling because the
                // flag is still false.
                if (origCellValue == "" && dtEng != "") {
                    int tag = 0;
                    SafetyAuditTypes.RecordUpdateStateType updState = DBHandler.insertSection(secId, dgv.Columns[e.ColumnIndex].Name,
                        dtEng, out tag, true);
                    switch (updState) {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            dgv[e.ColumnIndex, e.RowIndex].Tag = tag;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("44"), Utils.AppMessage("SafetyAudit"),
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                    }
                    #endregion

                    #region Update old
                } else if (origCellValue != "" && dtEng != "") {
                    // A change from text to other text updates the record only when the cell has a
                    // Tag, which is the case when it was loaded or inserted. The Tag goes with the
                    // update, and its successor replaces it on success.
                    if (dgv[e.ColumnIndex, e.RowIndex].Tag != null) {
                        int tag = 0;
                        SafetyAuditTypes.RecordUpdateStateType updState = DBHandler.updateSection(
                            new SafetyAuditTypes.SectionType(secId, dgv.Columns[e.ColumnIndex].Name,
                                0, Globals.MinDate, dtEng,
                                Convert.ToInt32(dgv[e.ColumnIndex, e.RowIndex].Tag)), out tag, true);
                        switch (updState) {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                dgv[e.ColumnIndex, e.RowIndex].Tag = tag;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("44"), Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            // UpdatedByOtherUser rebuilds all grids and labels from the database,
                            // so this cell then shows the stored text instead of the user's entry.
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                FillGrids();
                                SetLabels();
                                break;
                        }
                    }
                    #endregion

                    #region Delete old
                } else if (origCellValue != "" && dtEng == "" && dgv[e.ColumnIndex, e.RowIndex].Tag != null) {
                    // Clearing a stored cell deletes only that language's record. On success the
                    // Tag is dropped, so later text in the same cell goes through the insert
                    // branch. CannotDelete shows DBHandler's last error message and puts the old
                    // text back.
                    SafetyAuditTypes.RecordUpdateStateType updState = DBHandler.deleteSection(
                        new SafetyAuditTypes.SectionType(secId, dgv.Columns[e.ColumnIndex].Name,
                            0, Globals.MinDate, dtEng,
                            Convert.ToInt32(dgv[e.ColumnIndex, e.RowIndex].Tag)), true);
                    switch (updState) {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            dgv[e.ColumnIndex, e.RowIndex].Tag = null;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("41"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            FillGrids();
                            SetLabels();
                            break;
                    }
                }
                #endregion
                // The flag is re-enabled last, so every write above, reloads included, ran with it
                // cleared.
                registerChanges = true;
            }
        }

        /// <summary>
        /// Fills SubsectionsDataGrid
        /// </summary>
        /// <param name="sectionId">
        /// Section id
        /// </param>
        private void FillSubsectionsGrid(int sectionId) {
            // This is called from the RowEnter handlers and after UpdatedByOtherUser results for
            // subsections. The flag is cleared while rows are rebuilt and set to true at the end,
            // also when the caller had cleared it.
            registerChanges = false;

            // Records arrive one per language. Consecutive records with the same SubsectionId
            // share a row, and records in languages without a column are skipped.
            Collection<SafetyAuditTypes.SubsectionType> hsps = DBHandler.readAllSubsections(sectionId, "");
            int prevId = -1;
            int indx = -1;
            SubsectionsDataGrid.Rows.Clear();
            foreach (SafetyAuditTypes.SubsectionType hsp in hsps) {
                if (SubsectionsDataGrid.Columns[hsp.LangCode] != null) {
                    if (hsp.SubsectionId != prevId) {
                        indx++;
                        SubsectionsDataGrid.Rows.Add();
                        SubsectionsDataGrid.Rows[indx].Cells["SectionId"].Value = sectionId;
                        SubsectionsDataGrid.Rows[indx].Cells["SubsectionId"].Value = hsp.SubsectionId;
                        // The number joins the section id passed in with the subsection id, each
                        // padded to two digits up to 99, so section 3 and subsection 12 give
                        // "03.12".
                        SubsectionsDataGrid.Rows[indx].Cells["SubsectionNr"].Value =
                            (sectionId > 99 ? sectionId.ToString() : sectionId.ToString().PadLeft(2, '0')) + "." +
                            (hsp.SubsectionId > 99 ? hsp.SubsectionId.ToString() : hsp.SubsectionId.ToString().PadLeft(2, '0'));
                    }
                    SubsectionsDataGrid.Rows[indx].Cells[hsp.LangCode].Value = hsp.Name;
                    SubsectionsDataGrid.Rows[indx].Cells[hsp.LangCode].Tag = hsp.LastModified.ToString();
                    prevId = hsp.SubsectionId;
                }
            }

            registerChanges = true;
        }

        /// <summary>
        /// Fills FieldsDataGrid
        /// </summary>
        /// <param name="sectionId">
        /// Section id
        /// </param>
        /// <param name="subsectionId">
        /// Subsection id
        /// </param>
        private void FillFieldsGrid(int sectionId, int subsectionId) {
            registerChanges = false;

            // The same grouping runs by FieldId, and each language record fills its own
            // Description, Legislation and Citation cells. Only the Description cell keeps the
            // LastModified tag, and it stands for the whole language record.
            Collection<SafetyAuditTypes.SSFieldType> hsfs = DBHandler.readAllSSFields(sectionId, subsectionId, "");
            int prevId = -1;
            string euLeg = "";
            int indx = -1;
            FieldsDataGrid.Rows.Clear();
            foreach (SafetyAuditTypes.SSFieldType hsf in hsfs) {
                if (FieldsDataGrid.Columns[hsf.LangCode + "Description"] != null) {
                    if (hsf.FieldId != prevId) {
                        // Before a new row starts, the EU legislation collected for the previous
                        // field is written to that field's row. euLeg is taken from the first
                        // record of each field.
                        if (indx > -1) {
                            FieldsDataGrid.Rows[indx].Cells["EULeg"].Value = euLeg;
                        }
                        indx++;
                        FieldsDataGrid.Rows.Add();
                        FieldsDataGrid.Rows[indx].Cells["SectionId"].Value = sectionId;
                        FieldsDataGrid.Rows[indx].Cells["SubsectionId"].Value = subsectionId;
                        FieldsDataGrid.Rows[indx].Cells["FieldId"].Value = hsf.FieldId;
                        // Field numbers join three padded ids taken from the record, so section 3,
                        // subsection 12 and field 7 give "03.12.07".
                        FieldsDataGrid.Rows[indx].Cells["FieldNr"].Value =
                            (hsf.SectionId > 99 ? hsf.SectionId.ToString() : hsf.SectionId.ToString().PadLeft(2, '0')) + "." +
                            (hsf.SubsectionId > 99 ? hsf.SubsectionId.ToString() : hsf.SubsectionId.ToString().PadLeft(2, '0')) + "." +
                            (hsf.FieldId > 99 ? hsf.FieldId.ToString() : hsf.FieldId.ToString().PadLeft(2, '0'));
                        euLeg = hsf.EULegislation;
                    }
                    FieldsDataGrid.Rows[indx].Cells[hsf.LangCode + "Description"].Value = hsf.Description;
                    FieldsDataGrid.Rows[indx].Cells[hsf.LangCode + "Legislation"].Value = hsf.Legislation;
                    FieldsDataGrid.Rows[indx].Cells[hsf.LangCode + "Citation"].Value = hsf.Citation;
                    FieldsDataGrid.Rows[indx].Cells[hsf.LangCode + "Description"].Tag = hsf.LastModified.ToString();
                    prevId = hsf.FieldId;
                }
                // The current row's EULeg cell is rewritten after every record, so the last row
                // also has its value once the loop ends.
                if (indx > -1) {
                    FieldsDataGrid.Rows[indx].Cells["EULeg"].Value = euLeg;
                }
            }

            registerChanges = true;
        }

        /// <summary>
        /// Closing of the HSE protocols form
        /// </summary>
        private void HSEProtocols2Form_FormClosing(object sender, FormClosingEventArgs e) {
            CloseButton.Focus();
        }

        /// <summary>
        /// Fills the grid
        /// </summary>
        private void SectionsDataGrid_RowEnter(object sender, DataGridViewCellEventArgs e) {
            // Entering a section row reloads both lower grids for that section. The
            // registerChanges check keeps the handler idle while code is filling grids, since
            // RowEnter can fire for rows as they are added.
            if (registerChanges) {
                SubsectionsDataGrid.Rows.Clear();
                FieldsDataGrid.Rows.Clear();
                registerChanges = false;
                if (SectionsDataGrid.Rows[e.RowIndex] != null) {
                    // For a stored row, the section's subsections are loaded, and then the fields
                    // of whichever subsection row is current after that fill. The new-row
                    // placeholder makes the Subsections grid read-only instead, because a
                    // subsection needs a stored parent section.
                    if (!SectionsDataGrid.Rows[e.RowIndex].IsNewRow) {
                        SubsectionsDataGrid.ReadOnly = false;
                        FillSubsectionsGrid(Convert.ToInt32(SectionsDataGrid.Rows[e.RowIndex].Cells["SectionId"].Value));
                        FillFieldsGrid(Convert.ToInt32(SubsectionsDataGrid.CurrentRow.Cells["SectionId"].Value),
                            Convert.ToInt32(SubsectionsDataGrid.CurrentRow.Cells["SubsectionId"].Value));
                        // The Fill methods already end with the flag true. It is set again here,
                        // and the method returns so the clearing below is skipped.
                        registerChanges = true;
                        return;
                    } else {
                        SubsectionsDataGrid.ReadOnly = true;
                    }
                }
                // This point is reached for the new-row placeholder, and both lower grids stay
                // empty.
                SubsectionsDataGrid.Rows.Clear();
                FieldsDataGrid.Rows.Clear();
                registerChanges = true;
            }
        }

        /// <summary>
        /// Subsections grid value changed: update database
        /// </summary>
        private void SubsectionsDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
            // This handler follows the same insert, update and delete rules as the Sections
            // handler. SubsectionId is the key that marks a new row, and messages "49" and "46"
            // report failures. An UpdatedByOtherUser result reloads only the subsections of the
            // section concerned, not all grids.
            if (registerChanges) {
                registerChanges = false;
                DataGridView dgv = (DataGridView)sender;

                int secId = 0;
                int subsecId = 0;
                string dt = "";
                if (dgv[e.ColumnIndex, e.RowIndex].Value != null && dgv[e.ColumnIndex, e.RowIndex].Value.ToString() != "") {
                    dt = dgv[e.ColumnIndex, e.RowIndex].Value.ToString();
                }

                #region Fill fields if not filled
                if (dgv.Rows[e.RowIndex].Cells["SubsectionId"].Value == null || dgv.Rows[e.RowIndex].Cells["SubsectionId"].Value.ToString() == "") {
                    // A new subsection takes its section from the current Sections row and the
                    // next free id within that section, the maximum plus one. With section 3 and a
                    // maximum of 5, the row becomes "03.06".
                    secId = Convert.ToInt32(SectionsDataGrid.CurrentRow.Cells["SectionId"].Value.ToString());
                    subsecId = DBHandler.getMaxSubsectionId(secId) + 1;
                    if (dgv[e.ColumnIndex, e.RowIndex].Value != null && dgv[e.ColumnIndex, e.RowIndex].Value.ToString() != "") {
                        dgv.Rows[e.RowIndex].Cells["SectionId"].Value = secId;
                        dgv.Rows[e.RowIndex].Cells["SubsectionId"].Value = subsecId;
                        dgv.Rows[e.RowIndex].Cells["SubsectionNr"].Value = (secId > 99 ? secId.ToString() : secId.ToString().PadLeft(2, '0')) + "." + (subsecId > 99 ? subsecId.ToString() : subsecId.ToString().PadLeft(2, '0'));
                    }
                } else {
                    // A stored row reads both ids from its own hidden cells, so the parent section
                    // comes from the row and not from the Sections grid.
                    secId = Convert.ToInt32(dgv.Rows[e.RowIndex].Cells["SectionId"].Value);
                    subsecId = Convert.ToInt32(dgv.Rows[e.RowIndex].Cells["SubsectionId"].Value);
                }
                #endregion

                #region Create new
                if (origCellValue == "" && dt != "") {
                    int tag = 0;
                    SafetyAuditTypes.RecordUpdateStateType updState = DBHandler.insertSubsection(secId, subsecId, dgv.Columns[e.ColumnIndex].Name,
                        dt, out tag, true);
                    switch (updState) {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            dgv[e.ColumnIndex, e.RowIndex].Tag = tag;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("49"), Utils.AppMessage("SafetyAudit"),
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                    }
                    #endregion

                    #region Update old
                } else if (origCellValue != "" && dt != "") {
                    if (dgv[e.ColumnIndex, e.RowIndex].Tag != null) {
                        int tag = 0;
                        SafetyAuditTypes.RecordUpdateStateType updState = DBHandler.updateSubsection(
                            new SafetyAuditTypes.SubsectionType(secId, subsecId, dgv.Columns[e.ColumnIndex].Name,
                                0, Globals.MinDate, dt,
                                Convert.ToInt32(dgv[e.ColumnIndex, e.RowIndex].Tag)), out tag, true);
                        switch (updState) {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                dgv[e.ColumnIndex, e.RowIndex].Tag = tag;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("49"), Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                FillSubsectionsGrid(secId);
                                break;
                        }
                    }
                    #endregion

                    #region Delete old
                } else if (origCellValue != "" && dt == "" && dgv[e.ColumnIndex, e.RowIndex].Tag != null) {
                    SafetyAuditTypes.RecordUpdateStateType updState = DBHandler.deleteSubsection(
                        new SafetyAuditTypes.SubsectionType(secId, subsecId, dgv.Columns[e.ColumnIndex].Name,
                            0, Globals.MinDate, dt,
                            Convert.ToInt32(dgv[e.ColumnIndex, e.RowIndex].Tag)), true);
                    switch (updState) {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            dgv[e.ColumnIndex, e.RowIndex].Tag = null;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("46"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            FillSubsectionsGrid(secId);
                            break;
                    }
                }
                #endregion
                registerChanges = true;
            }
        }

        /// <summary>
        /// Fields grid value changed: update database
        /// </summary>
        private void FieldsDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
            // This handler deals with three kinds of column. EULeg is stored by its own call for
            // the whole field. Emptying a language's Description deletes that language's record.
            // Legislation and Citation only update an existing language record, and every language
            // call carries all three texts of that language, read from the row.
            if (registerChanges) {
                registerChanges = false;
                DataGridView dgv = (DataGridView)sender;

                int secId = 0;
                int subsecId = 0;
                int fieldId = 0;
                string dt = "";
                if (dgv[e.ColumnIndex, e.RowIndex].Value != null && dgv[e.ColumnIndex, e.RowIndex].Value.ToString() != "") {
                    dt = dgv[e.ColumnIndex, e.RowIndex].Value.ToString();
                }

                #region Fill fields if not filled
                // A new field takes its section and subsection from the current Subsections row
                // and the maximum field id plus one. Section 3, subsection 12 and a maximum of 6
                // give "03.12.07". The ids are written only when the edit left text.
                if (dgv.Rows[e.RowIndex].Cells["FieldId"].Value == null || dgv.Rows[e.RowIndex].Cells["FieldId"].Value.ToString() == "") {
                    secId = Convert.ToInt32(SubsectionsDataGrid.CurrentRow.Cells["SectionId"].Value.ToString());
                    subsecId = Convert.ToInt32(SubsectionsDataGrid.CurrentRow.Cells["SubsectionId"].Value.ToString());
                    fieldId = DBHandler.getMaxFieldId(secId, subsecId) + 1;
                    if (dgv[e.ColumnIndex, e.RowIndex].Value != null && dgv[e.ColumnIndex, e.RowIndex].Value.ToString() != "") {
                        dgv.Rows[e.RowIndex].Cells["SectionId"].Value = secId;
                        dgv.Rows[e.RowIndex].Cells["SubsectionId"].Value = subsecId;
                        dgv.Rows[e.RowIndex].Cells["FieldId"].Value = fieldId;
                        dgv.Rows[e.RowIndex].Cells["FieldNr"].Value = (secId > 99 ? secId.ToString() : secId.ToString().PadLeft(2, '0')) + "." + (subsecId > 99 ? subsecId.ToString() : subsecId.ToString().PadLeft(2, '0')) + "." + (fieldId > 99 ? fieldId.ToString() : fieldId.ToString().PadLeft(2, '0'));
                    }
                } else {
                    secId = Convert.ToInt32(dgv.Rows[e.RowIndex].Cells["SectionId"].Value);
                    subsecId = Convert.ToInt32(dgv.Rows[e.RowIndex].Cells["SubsectionId"].Value);
                    fieldId = Convert.ToInt32(dgv.Rows[e.RowIndex].Cells["FieldId"].Value);
                }
                #endregion

                #region Collect cell values
                string descr = "";
                string leg = "";
                string citat = "";
                string euLeg = "";

                // The EU legislation text is read from the row once, so every language record sent
                // below carries the same value.
                if (dgv.Rows[e.RowIndex].Cells["EULeg"].Value != null && dgv.Rows[e.RowIndex].Cells["EULeg"].Value.ToString() != "") {
                    euLeg = dgv.Rows[e.RowIndex].Cells["EULeg"].Value.ToString();
                }
                #endregion

                string lang = "";
                // An EULeg edit goes through updateSSFieldEULegislation, with no language and a
                // tag of 0. On success the returned tag is copied into every language's
                // Description cell of the row, which is where later language updates read it.
                if (dgv.Columns[e.ColumnIndex].Name == "EULeg") {
                    int tag = 0;
                    SafetyAuditTypes.RecordUpdateStateType updState = DBHandler.updateSSFieldEULegislation(
                        new SafetyAuditTypes.SSFieldType(secId, subsecId, fieldId,
                        "", 0, Globals.MinDate, "", "", "",
                        dgv.Rows[e.RowIndex].Cells["EULeg"].Value.ToString(),
                        0, 0, 0, true, "", ""), out tag, true);
                    switch (updState) {
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            foreach (DataGridViewColumn dc in dgv.Columns) {
                                // IndexOf(...) > 0 matches names where Description follows a
                                // language code, such as ENGDescription, but not a name that
                                // begins with it.
                                if (dc.Name.IndexOf("Description") > 0) {
                                    dgv.Rows[e.RowIndex].Cells[dc.Name].Tag = tag;
                                }
                            }
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("54"), Utils.AppMessage("SafetyAudit"),
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            FillGrids();
                            SetLabels();
                            break;
                    }
                } else {
                    // The language is the column name minus its suffix, so ENGLegislation gives
                    // ENG. The three texts of that language are then read from the row, with null
                    // and empty both read as empty.
                    if (dgv.Columns[e.ColumnIndex].Name.IndexOf("Description") > 0) {
                        lang = dgv.Columns[e.ColumnIndex].Name.Replace("Description", "");
                    } else if (dgv.Columns[e.ColumnIndex].Name.IndexOf("Legislation") > 0) {
                        lang = dgv.Columns[e.ColumnIndex].Name.Replace("Legislation", "");
                    } else if (dgv.Columns[e.ColumnIndex].Name.IndexOf("Citation") > 0) {
                        lang = dgv.Columns[e.ColumnIndex].Name.Replace("Citation", "");
                    }
                    if (dgv.Rows[e.RowIndex].Cells[lang + "Description"].Value != null && dgv.Rows[e.RowIndex].Cells[lang + "Description"].Value.ToString() != "") {
                        descr = dgv.Rows[e.RowIndex].Cells[lang + "Description"].Value.ToString();
                    }
                    if (dgv.Rows[e.RowIndex].Cells[lang + "Legislation"].Value != null && dgv.Rows[e.RowIndex].Cells[lang + "Legislation"].Value.ToString() != "") {
                        leg = dgv.Rows[e.RowIndex].Cells[lang + "Legislation"].Value.ToString();
                    }
                    if (dgv.Rows[e.RowIndex].Cells[lang + "Citation"].Value != null && dgv.Rows[e.RowIndex].Cells[lang + "Citation"].Value.ToString() != "") {
                        citat = dgv.Rows[e.RowIndex].Cells[lang + "Citation"].Value.ToString();
                    }

                    #region Create new
                    // Typing into an empty Description cell inserts the language record, together
                    // with any Legislation and Citation already in the row. The cell's Tag is
                    // still null here, and Convert.ToInt32 turns null into 0. Text typed into
                    // Legislation or Citation alone does not insert, because
                    // FieldsDataGrid_CellBeginEdit moves those edits to the empty Description
                    // cell.
                    if (origCellValue == "" && dt != ""
                        && dgv.Columns[e.ColumnIndex].Name == lang + "Description") {
                        int tag = 0;
                        SafetyAuditTypes.RecordUpdateStateType updState = DBHandler.insertSSField(
                            new SafetyAuditTypes.SSFieldType(secId, subsecId, fieldId, lang,
                                0, Globals.MinDate, descr, leg, citat, euLeg,
                                Convert.ToInt32(dgv[e.ColumnIndex, e.RowIndex].Tag), 0, 0, true, "", ""), out tag, true);
                        switch (updState) {
                            case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                dgv[e.ColumnIndex, e.RowIndex].Tag = tag;
                                break;
                            case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                MessageBox.Show(Utils.AppMessage("54"), Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                break;
                        }
                        #endregion

                        #region Update old
                    } else if (origCellValue == "" || dt != "" || dgv.Columns[e.ColumnIndex].Name != lang + "Description"
                        || dgv.Rows[e.RowIndex].Cells[lang + "Description"].Tag == null) {
                        // The update branch covers every case except clearing a Description cell
                        // that has a Tag. It writes only while the language's Description has
                        // text, so Legislation or Citation edits for a language with no
                        // description stay in the grid unsaved. The Description cell's Tag is sent
                        // and replaced on success.
                        if (descr != "") {
                            int tag = 0;
                            SafetyAuditTypes.RecordUpdateStateType updState = DBHandler.updateSSField(
                                new SafetyAuditTypes.SSFieldType(secId, subsecId, fieldId, lang,
                                    0, Globals.MinDate, descr, leg, citat, euLeg,
                                    Convert.ToInt32(dgv.Rows[e.RowIndex].Cells[lang + "Description"].Tag), 0, 0, true, "", ""), out tag, true);
                            switch (updState) {
                                case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                    dgv.Rows[e.RowIndex].Cells[lang + "Description"].Tag = tag;
                                    break;
                                case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                    MessageBox.Show(Utils.AppMessage("54"), Utils.AppMessage("SafetyAudit"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                    dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                    break;
                                case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                    MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    FillGrids();
                                    SetLabels();
                                    break;
                            }
                        }
                        #endregion

                        #region Delete old
                    } else if (origCellValue != "" && dt == "" && dgv.Columns[e.ColumnIndex].Name == lang + "Description"
                        && dgv.Rows[e.RowIndex].Cells[lang + "Description"].Tag != null) {
                        // The English description cannot be cleared: the old text is put back and
                        // nothing is deleted. Any other language deletes its record.
                        if (lang == "ENG") {
                            dgv.Rows[e.RowIndex].Cells[lang + "Description"].Value = origCellValue;
                        } else {
                            SafetyAuditTypes.RecordUpdateStateType updState = DBHandler.deleteSSField(
                                new SafetyAuditTypes.SSFieldType(secId, subsecId, fieldId, lang,
                                    0, Globals.MinDate, "", "", "", "",
                                    Convert.ToInt32(dgv.Rows[e.RowIndex].Cells[lang + "Description"].Tag), 0, 0, true, "", ""), true);
                            switch (updState) {
                                case SafetyAuditTypes.RecordUpdateStateType.Successful:
                                    // After a delete, the language's Legislation and Citation
                                    // cells are emptied to match, and the Tag is dropped so new
                                    // text goes through insert. registerChanges is still false, so
                                    // these writes make no database calls.
                                    dgv.Rows[e.RowIndex].Cells[lang + "Description"].Tag = null;
                                    dgv.Rows[e.RowIndex].Cells[lang + "Legislation"].Value = null;
                                    dgv.Rows[e.RowIndex].Cells[lang + "Citation"].Value = null;
                                    break;
                                case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                                    MessageBox.Show(Utils.AppMessage("51"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                    dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                    break;
                                case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                    dgv[e.ColumnIndex, e.RowIndex].Value = origCellValue;
                                    break;
                                case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                                    MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    FillGrids();
                                    SetLabels();
                                    break;
                            }
                        }
                    }
                    #endregion
                }
                registerChanges = true;
            }
        }

        /// <summary>
        /// Deletes a section data row
        /// </summary>
        private bool DeleteSectionRow(DataGridView dg, int curRow) {
            // Returns true only when the stored section was deleted, and the caller removes or
            // keeps the grid row by that result. A row without a SectionId returns false, so
            // unsaved rows are kept. A section reported as in use is refused with DBHandler's last
            // error message before the user is asked anything.
            bool wOk = true;
            DataGridViewRow dr = dg.Rows[curRow];
            if (dr.Cells["SectionId"].Value != null) {
                int secId = Convert.ToInt32(dr.Cells["SectionId"].Value);
                if (DBHandler.sectionIsUsed(secId)) {
                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"),
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
                if (MessageBox.Show(Utils.AppMessage("40"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    // Unlike the single-cell delete in SectionsDataGrid_CellValueChanged, this
                    // passes only the section id, with no language code and a tag of 0.
                    SafetyAuditTypes.RecordUpdateStateType udpState = DBHandler.deleteSection(
                        new SafetyAuditTypes.SectionType(secId, "", 0, Globals.MinDate, "", 0), true);
                    switch (udpState) {
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("41"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            wOk = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            wOk = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            wOk = false;
                            // UpdatedByOtherUser counts as a failure, so the row is not removed,
                            // and the grids are rebuilt from the database.
                            FillGrids();
                            SetLabels();
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            break;
                    }
                    if (!wOk) {
                        return false;
                    }
                    wOk = true;
                } else {
                    wOk = false;
                }
            } else {
                wOk = false;
            }
            return wOk;
        }

        /// <summary>
        /// Deletes a subsection data row
        /// </summary>
        private bool DeleteSubsectionRow(DataGridView dg, int curRow) {
            // Applies the rules of DeleteSectionRow to one subsection, keyed by both ids.
            // UpdatedByOtherUser here reloads only the subsections of that section.
            bool wOk = true;
            DataGridViewRow dr = dg.Rows[curRow];
            if (dr.Cells["SubsectionId"].Value != null) {
                int secId = Convert.ToInt32(dr.Cells["SectionId"].Value);
                int subsecId = Convert.ToInt32(dr.Cells["SubsectionId"].Value);
                if (DBHandler.subsectionIsUsed(secId, subsecId)) {
                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"),
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
                if (MessageBox.Show(Utils.AppMessage("45"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    SafetyAuditTypes.RecordUpdateStateType udpState = DBHandler.deleteSubsection(
                        new SafetyAuditTypes.SubsectionType(secId, subsecId, "", 0, Globals.MinDate, "", 0), true);
                    switch (udpState) {
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("46"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            wOk = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            wOk = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            wOk = false;
                            FillSubsectionsGrid(secId);
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            break;
                    }
                    if (!wOk) {
                        return false;
                    }
                    wOk = true;
                } else {
                    wOk = false;
                }
            } else {
                wOk = false;
            }
            return wOk;
        }

        /// <summary>
        /// Deletes a field data row
        /// </summary>
        private bool DeleteFieldRow(DataGridView dg, int curRow) {
            // Applies the rules of DeleteSectionRow to one field, keyed by three ids.
            // UpdatedByOtherUser reloads only the fields of its subsection.
            bool wOk = true;
            DataGridViewRow dr = dg.Rows[curRow];
            if (dr.Cells["FieldId"].Value != null) {
                int secId = Convert.ToInt32(dr.Cells["SectionId"].Value);
                int subsecId = Convert.ToInt32(dr.Cells["SubsectionId"].Value);
                int fieldId = Convert.ToInt32(dr.Cells["FieldId"].Value);
                if (DBHandler.ssFieldIsUsed(secId, subsecId, fieldId)) {
                    MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"),
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
                if (MessageBox.Show(Utils.AppMessage("50"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    SafetyAuditTypes.RecordUpdateStateType udpState = DBHandler.deleteSSField(
                        new SafetyAuditTypes.SSFieldType(secId, subsecId, fieldId, "",
                            0, Globals.MinDate, "", "", "", "", 0, 0, 0, true, "", ""), true);
                    switch (udpState) {
                        case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                            MessageBox.Show(Utils.AppMessage("51"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            wOk = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                            MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            wOk = false;
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                            MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            wOk = false;
                            FillFieldsGrid(secId, subsecId);
                            break;
                        case SafetyAuditTypes.RecordUpdateStateType.Successful:
                            break;
                    }
                    if (!wOk) {
                        return false;
                    }
                    wOk = true;
                } else {
                    wOk = false;
                }
            } else {
                wOk = false;
            }
            return wOk;
        }

        /// <summary>
        ///  Sections: deleting a data row
        /// </summary>
        private void SectionsDataGrid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e) {
            DataGridView dg = (DataGridView)sender;
            // Setting Cancel when the delete is refused, declined or fails keeps the row in the
            // grid.
            e.Cancel = !DeleteSectionRow(dg, e.Row.Index);
        }

        /// <summary>
        /// Subsections: deleting a data row
        /// </summary>
        private void SubsectionsDataGrid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e) {
            DataGridView dg = (DataGridView)sender;
            e.Cancel = !DeleteSubsectionRow(dg, e.Row.Index);
        }

        /// <summary>
        /// Fields: deleting a data row
        /// </summary>
        private void FieldsDataGrid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e) {
            DataGridView dg = (DataGridView)sender;
            e.Cancel = !DeleteFieldRow(dg, e.Row.Index);
        }

        /// <summary>
        /// Event handler for deleting one or many Sections
        /// </summary>
        private void MenuDeleteSectionHandler(object sender, EventArgs e) {
            DataGridView dg = SectionsDataGrid;
            // With nothing selected, the current stored row is selected so the menu acts on it.
            // Only rows with a SectionId are passed to DeleteSectionRow.
            if (dg.SelectedRows.Count == 0 && dg.CurrentRow != null && dg.CurrentRow.Cells["SectionId"].Value != null) {
                dg.CurrentRow.Selected = true;
            }
            if (dg.SelectedRows.Count > 0) {
                DataGridViewSelectedRowCollection dgvsc = dg.SelectedRows;
                for (int i = 0; i < dgvsc.Count; i++) {
                    if (dgvsc[i].Index > -1 && dgvsc[i].Cells["SectionId"].Value != null) {
                        if (DeleteSectionRow(dg, dgvsc[i].Index)) {
                            // A row is removed only after its database delete succeeded.
                            // Rows.Remove is a code call, so it does not raise UserDeletingRow and
                            // ask the user a second time.
                            dg.Rows.Remove(dg.Rows[dgvsc[i].Index]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delete Section row context menu
        /// </summary>
        private void SectionsDataGrid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e) {
            DataGridView dg = (DataGridView)sender;
            // Only right clicks on data rows open the menu, and a click on the row header (column
            // -1) is mapped to the first cell. The current cell moves to the click only when no
            // row is selected, which keeps an existing multi-row selection for the delete. Moving
            // it raises RowEnter, which reloads the lower grids for the clicked row.
            if (e.RowIndex != -1 && e.Button == MouseButtons.Right) {
                int wcell = e.ColumnIndex == -1 ? 0 : e.ColumnIndex;
                if (dg.SelectedRows.Count == 0) {
                    dg.CurrentCell = dg.Rows[e.RowIndex].Cells[wcell];
                }
                Point p = dg.PointToClient(Cursor.Position);
                // A new context menu is built on each right click, holding a single Delete item
                // named after the grid and shown at the cursor in grid coordinates.
                ContextMenuStrip dgCmenu = new ContextMenuStrip {
                    Items = {
                        new ToolStripMenuItem(Utils.AppLabel("Delete","136"), null, MenuDeleteSectionHandler, dg.Name)
                    }
                };
                dgCmenu.Show(dg, p);
            }
        }

        /// <summary>
        /// Event handler for deleting one or many Subsections
        /// </summary>
        private void MenuDeleteSubsectionHandler(object sender, EventArgs e) {
            DataGridView dg = SubsectionsDataGrid;
            // Works like MenuDeleteSectionHandler for subsections, testing SubsectionId and
            // calling DeleteSubsectionRow.
            if (dg.SelectedRows.Count == 0 && dg.CurrentRow != null && dg.CurrentRow.Cells["SubsectionId"].Value != null) {
                dg.CurrentRow.Selected = true;
            }
            if (dg.SelectedRows.Count > 0) {
                DataGridViewSelectedRowCollection dgvsc = dg.SelectedRows;
                for (int i = 0; i < dgvsc.Count; i++) {
                    if (dgvsc[i].Index > -1 && dgvsc[i].Cells["SubsectionId"].Value != null) {
                        if (DeleteSubsectionRow(dg, dgvsc[i].Index)) {
                            dg.Rows.Remove(dg.Rows[dgvsc[i].Index]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delete Subsection row context menu
        /// </summary>
        private void SubsectionsDataGrid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e) {
            DataGridView dg = (DataGridView)sender;
            // Uses the same menu logic as SectionsDataGrid_CellMouseDown, and the Delete item
            // calls MenuDeleteSubsectionHandler.
            if (e.RowIndex != -1 && e.Button == MouseButtons.Right) {
                int wcell = e.ColumnIndex == -1 ? 0 : e.ColumnIndex;
                if (dg.SelectedRows.Count == 0) {
                    dg.CurrentCell = dg.Rows[e.RowIndex].Cells[wcell];
                }
                Point p = dg.PointToClient(Cursor.Position);
                ContextMenuStrip dgCmenu = new ContextMenuStrip {
                    Items = {
                        new ToolStripMenuItem(Utils.AppLabel("Delete","136"), null, MenuDeleteSubsectionHandler, dg.Name)
                    }
                };
                dgCmenu.Show(dg, p);
            }
        }

        /// <summary>
        /// Event handler for deleting one or many Fields
        /// </summary>
        private void MenuDeleteFieldHandler(object sender, EventArgs e) {
            DataGridView dg = FieldsDataGrid;
            // Works like MenuDeleteSectionHandler for fields, testing FieldId and calling
            // DeleteFieldRow.
            if (dg.SelectedRows.Count == 0 && dg.CurrentRow != null && dg.CurrentRow.Cells["FieldId"].Value != null) {
                dg.CurrentRow.Selected = true;
            }
            if (dg.SelectedRows.Count > 0) {
                DataGridViewSelectedRowCollection dgvsc = dg.SelectedRows;
                for (int i = 0; i < dgvsc.Count; i++) {
                    if (dgvsc[i].Index > -1 && dgvsc[i].Cells["FieldId"].Value != null) {
                        if (DeleteFieldRow(dg, dgvsc[i].Index)) {
                            dg.Rows.Remove(dg.Rows[dgvsc[i].Index]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delete Field row context menu
        /// </summary>
        private void FieldsDataGrid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e) {
            DataGridView dg = (DataGridView)sender;
            // Uses the same menu logic as SectionsDataGrid_CellMouseDown, and the Delete item
            // calls MenuDeleteFieldHandler.
            if (e.RowIndex != -1 && e.Button == MouseButtons.Right) {
                int wcell = e.ColumnIndex == -1 ? 0 : e.ColumnIndex;
                if (dg.SelectedRows.Count == 0) {
                    dg.CurrentCell = dg.Rows[e.RowIndex].Cells[wcell];
                }
                Point p = dg.PointToClient(Cursor.Position);
                ContextMenuStrip dgCmenu = new ContextMenuStrip {
                    Items = {
                        new ToolStripMenuItem(Utils.AppLabel("Delete","136"), null, MenuDeleteFieldHandler, dg.Name)
                    }
                };
                dgCmenu.Show(dg, p);
            }
        }

        /// <summary>
        /// Exports all HSE protocol data to .csv file with a bilingual structure;
        /// English is the exchange language
        /// </summary>
        private void ExportButton_Click(object sender, EventArgs e) {
            // Writes three blocks, each opened by a '#' header line. Sections carry a number, an
            // English text and a legislation-language text. Subsections carry two numbers and the
            // two texts. Fields carry three numbers, three texts per language and the EU
            // legislation. Values are tab-separated, and ids up to 99 are padded to two digits,
            // which is the layout ImportButton_Click checks.
            SaveFileDialog sfdExport = new SaveFileDialog();
            // The Save dialog does not ask whether the file should be overwritten.
            sfdExport.OverwritePrompt = false;
            sfdExport.Filter = Utils.AppLabel("csv files", "49b") + "|*.csv";
            sfdExport.Title = Utils.AppLabel("Specify csv file", "49");
            if (Globals.LastExportDir != "") {
                sfdExport.InitialDirectory = Globals.LastExportDir;
            } else {
                sfdExport.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            sfdExport.FileName = "HSEprotocols.csv";
            // What happens next depends on the file name left in the dialog. A name without a
            // directory part, such as the preset HSEprotocols.csv, gives an empty path and the
            // method ends without writing.
            sfdExport.ShowDialog();
            string path = Path.GetDirectoryName(sfdExport.FileName);
            if (path != "" && Directory.Exists(path)) {
                Cursor.Current = Cursors.WaitCursor;
                // The chosen folder is remembered, and both the export and import dialogs open
                // there next time.
                Globals.LastExportDir = path;
                string filepath = sfdExport.FileName;
                try {
                    List<string> wrOut = new List<string>();
                    // Sections, write headers
                    wrOut.Add("#Nr\tENG\t" + Globals.Settings.LegislationLang);
                    // First and Last throw on an empty collection, and the catch below then shows
                    // message "138", so an empty section table produces no file.
                    Collection<SafetyAuditTypes.SectionType> hses = DBHandler.readAllSections("");
                    SafetyAuditTypes.SectionType fHse = hses.First();
                    SafetyAuditTypes.SectionType lHse = hses.Last();
                    // wSId starts at the first record's id so that the first record does not close
                    // an empty group. Records are grouped by runs of equal SectionId. ENG text
                    // fills the first text column and any other code the second; if several other
                    // codes appear, the later one wins.
                    int wSId = fHse.SectionId;
                    string wsEng = "";
                    string wsResult = "";
                    foreach (SafetyAuditTypes.SectionType hse in hses) {
                        string dataLine = "";
                        if (hse.Equals(lHse)) {
                            // The last record starts a new section: the previous one is written first.
                            if (hse.SectionId != wSId) {
                                // When the last record starts a new section, the previous group is
                                // written first, so it is neither lost nor merged into the last
                                // line.
                                wrOut.Add((wSId > 99 ? wSId.ToString() : wSId.ToString().PadLeft(2, '0')) + "\t" + wsEng + "\t" + wsResult);
                                wsEng = "";
                                wsResult = "";
                            }
                            dataLine = hse.SectionId > 99 ? hse.SectionId.ToString() : hse.SectionId.ToString().PadLeft(2, '0');
                            if (hse.LangCode == "ENG") {
                                wsEng = hse.Name;
                            } else {
                                wsResult = hse.Name;
                            }
                        } else {
                            // For any other record the number comes from the previous id, because
                            // a line written here closes the previous group.
                            dataLine = wSId > 99 ? wSId.ToString() : wSId.ToString().PadLeft(2, '0');
                        }
                        // Write all items to file import structured
                        if (hse.SectionId != wSId || hse.Equals(lHse)) {
                            wrOut.Add(dataLine + "\t" + wsEng + "\t" + wsResult);
                            wsEng = "";
                            wsResult = "";
                        }
                        if (hse.LangCode == "ENG") {
                            wsEng = hse.Name;
                        } else {
                            wsResult = hse.Name;
                        }
                        wSId = hse.SectionId;
                    }

                    // Subsections, write headers and data
                    wrOut.Add("#Section Nr\tSubsection Nr\tENG\t" + Globals.Settings.LegislationLang);
                    // Subsections are fetched with -1 as the section argument, as in the import.
                    // Runs of equal section and subsection ids are grouped the same way as the
                    // sections.
                    Collection<SafetyAuditTypes.SubsectionType> hsps = DBHandler.readAllSubsections(-1, "");
                    SafetyAuditTypes.SubsectionType fHsp = hsps.First();
                    SafetyAuditTypes.SubsectionType lHsp = hsps.Last();
                    wSId = fHsp.SectionId;
                    int wpId = fHsp.SubsectionId;
                    wsEng = "";
                    wsResult = "";
                    string wsSId = "";
                    string wsPId = "";
                    foreach (SafetyAuditTypes.SubsectionType hsp in hsps) {
                        wsSId = "";
                        wsPId = "";
                        if (hsp.Equals(lHsp)) {
                            if (hsp.SectionId != wSId || hsp.SubsectionId != wpId) {
                                // As for sections, the last record first writes any preceding
                                // group whose ids differ from its own.
                                wrOut.Add((wSId > 99 ? wSId.ToString() : wSId.ToString().PadLeft(2, '0')) + "\t" + (wpId > 99 ? wpId.ToString() : wpId.ToString().PadLeft(2, '0')) + "\t" + wsEng + "\t" + wsResult);
                                wsEng = "";
                                wsResult = "";
                            }
                            wsSId = hsp.SectionId > 99 ? hsp.SectionId.ToString() : hsp.SectionId.ToString().PadLeft(2, '0');
                            wsPId = hsp.SubsectionId > 99 ? hsp.SubsectionId.ToString() : hsp.SubsectionId.ToString().PadLeft(2, '0');
                            if (hsp.LangCode == "ENG") {
                                wsEng = hsp.Name;
                            } else {
                                wsResult = hsp.Name;
                            }
                        } else {
                            wsSId = wSId > 99 ? wSId.ToString() : wSId.ToString().PadLeft(2, '0');
                            wsPId = wpId > 99 ? wpId.ToString() : wpId.ToString().PadLeft(2, '0');
                        }
                        if (hsp.SectionId != wSId || hsp.SubsectionId != wpId || hsp.Equals(lHsp)) {
                            wrOut.Add(wsSId + "\t" + wsPId + "\t" + wsEng + "\t" + wsResult);
                            wsEng = "";
                            wsResult = "";
                        }
                        if (hsp.LangCode == "ENG") {
                            wsEng = hsp.Name;
                        } else {
                            wsResult = hsp.Name;
                        }
                        wSId = hsp.SectionId;
                        wpId = hsp.SubsectionId;
                    }

                    // Fields, write headers and data
                    string wLng = Globals.Settings.LegislationLang;
                    // The header names ten columns, the count the import check requires on each
                    // field line.
                    wrOut.Add("#Section Nr\tSubsection Nr\tField Nr\tENGField\tENGLegislation\tENGCitation\t"
                        + wLng + "Field\t" + wLng + "Legislation\t" + wLng + "Citation\tEULegislation");

                    Collection<SafetyAuditTypes.SSFieldType> hsfs = DBHandler.readAllSSFields(-1, -1, "");
                    SafetyAuditTypes.SSFieldType fHsf = hsfs.First();
                    SafetyAuditTypes.SSFieldType lHsf = hsfs.Last();
                    wSId = fHsf.SectionId;
                    wpId = fHsf.SubsectionId;
                    int wfId = fHsf.FieldId;
                    string wsFId = "";
                    wsSId = "";
                    wsEng = "";
                    string wsEngLeg = "";
                    string wsEngCit = "";
                    wsResult = "";
                    string wsResLeg = "";
                    string wsResCit = "";
                    string wsEULeg = "";
                    foreach (SafetyAuditTypes.SSFieldType hsf in hsfs) {
                        wsSId = "";
                        wsPId = "";
                        wsFId = "";
                        // Fields follow the same pattern, with three texts per language. EU
                        // legislation is stored after each record is handled, so a written line
                        // carries the value of the last record in its group. The last-record path
                        // resets it to that record's own value after closing the previous group.
                        if (hsf.Equals(lHsf)) {
                            if (hsf.SectionId != wSId || hsf.SubsectionId != wpId || hsf.FieldId != wfId) {
                                wrOut.Add((wSId > 99 ? wSId.ToString() : wSId.ToString().PadLeft(2, '0')) + "\t" + (wpId > 99 ? wpId.ToString() : wpId.ToString().PadLeft(2, '0')) + "\t" + (wfId > 99 ? wfId.ToString() : wfId.ToString().PadLeft(2, '0')) + "\t" + wsEng + "\t" + wsEngLeg + "\t" + wsEngCit + "\t" + wsResult + "\t" + wsResLeg + "\t" + wsResCit + "\t" + wsEULeg);
                                wsEng = "";
                                wsEngLeg = "";
                                wsEngCit = "";
                                wsResult = "";
                                wsResLeg = "";
                                wsResCit = "";
                                wsEULeg = hsf.EULegislation;
                            }
                            wsSId = hsf.SectionId > 99 ? hsf.SectionId.ToString() : hsf.SectionId.ToString().PadLeft(2, '0');
                            wsPId = hsf.SubsectionId > 99 ? hsf.SubsectionId.ToString() : hsf.SubsectionId.ToString().PadLeft(2, '0');
                            wsFId = hsf.FieldId > 99 ? hsf.FieldId.ToString() : hsf.FieldId.ToString().PadLeft(2, '0');
                            if (hsf.LangCode == "ENG") {
                                wsEng = hsf.Description;
                                wsEngLeg = hsf.Legislation;
                                wsEngCit = hsf.Citation;
                            } else {
                                wsResult = hsf.Description;
                                wsResLeg = hsf.Legislation;
                                wsResCit = hsf.Citation;
                            }
                        } else {
                            // For other records the numbers come from the previous ids, since any
                            // line written now closes the previous field.
                            wsSId = wSId > 99 ? wSId.ToString() : wSId.ToString().PadLeft(2, '0');
                            wsPId = wpId > 99 ? wpId.ToString() : wpId.ToString().PadLeft(2, '0');
                            wsFId = wfId > 99 ? wfId.ToString() : wfId.ToString().PadLeft(2, '0');
                        }
                        if (hsf.SectionId != wSId || hsf.SubsectionId != wpId || hsf.FieldId != wfId || hsf.Equals(lHsf)) {
                            wrOut.Add(wsSId + "\t" + wsPId + "\t" + wsFId + "\t" + wsEng + "\t" + wsEngLeg + "\t" + wsEngCit + "\t" + wsResult + "\t" + wsResLeg + "\t" + wsResCit + "\t" + wsEULeg);
                            wsEng = "";
                            wsEngLeg = "";
                            wsEngCit = "";
                            wsResult = "";
                            wsResLeg = "";
                            wsResCit = "";
                        }
                        if (hsf.LangCode == "ENG") {
                            wsEng = hsf.Description;
                            wsEngLeg = hsf.Legislation;
                            wsEngCit = hsf.Citation;
                        } else {
                            wsResult = hsf.Description;
                            wsResLeg = hsf.Legislation;
                            wsResCit = hsf.Citation;
                        }
                        wsEULeg = hsf.EULegislation;
                        wSId = hsf.SectionId;
                        wpId = hsf.SubsectionId;
                        wfId = hsf.FieldId;
                    }

                    // All lines are collected first and written in one call, replacing any
                    // existing file without a prompt. Any error while reading or writing shows
                    // message "138" instead of the success notice.
                    File.WriteAllLines(filepath, wrOut.ToArray());
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(Utils.AppMessage("137"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                } catch (Exception) {
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(Utils.AppMessage("138"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
        }

        /// <summary>
        /// Fills the grid
        /// </summary>
        private void SubsectionsDataGrid_RowEnter(object sender, DataGridViewCellEventArgs e) {
            // Works like SectionsDataGrid_RowEnter one level down. A stored subsection row loads
            // its fields and makes the Fields grid editable. The new-row placeholder leaves the
            // Fields grid empty and read-only.
            if (registerChanges) {
                FieldsDataGrid.Rows.Clear();
                registerChanges = false;
                if (SubsectionsDataGrid.Rows[e.RowIndex] != null) {
                    if (!SubsectionsDataGrid.Rows[e.RowIndex].IsNewRow) {
                        FieldsDataGrid.ReadOnly = false;
                        // Both ids come from the entered row itself, so the fields shown belong to
                        // that subsection.
                        FillFieldsGrid(Convert.ToInt32(SubsectionsDataGrid.Rows[e.RowIndex].Cells["SectionId"].Value),
                            Convert.ToInt32(SubsectionsDataGrid.Rows[e.RowIndex].Cells["SubsectionId"].Value));
                        registerChanges = true;
                        return;
                    } else {
                        FieldsDataGrid.ReadOnly = true;
                    }
                }
                FieldsDataGrid.Rows.Clear();
                registerChanges = true;
            }
        }

        /// <summary>
        /// Save the original cell value; needed to decide whether to update the database
        /// </summary>
        private void FieldsDataGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e) {
            // Keeps descriptions first. While the row's ENGDescription is empty, starting to edit
            // any other cell moves the current cell to ENGDescription. Legislation and Citation of
            // another language likewise move to that language's Description while it is empty.
            if (registerChanges) {
                DataGridView dgv = (DataGridView)sender;

                if (e.RowIndex >= 0 && e.ColumnIndex >= 0) {
                    if (dgv.Columns[e.ColumnIndex].Name != "ENGDescription" &&
                        (dgv.CurrentRow.Cells["ENGDescription"].Value == null ||
                        dgv.CurrentRow.Cells["ENGDescription"].Value.ToString() == "")) {
                        dgv.CurrentCell = dgv.CurrentRow.Cells["ENGDescription"];
                    } else {
                        string lang = "";
                        if (dgv.Columns[e.ColumnIndex].Name.IndexOf("Description") > 0) {
                            lang = dgv.Columns[e.ColumnIndex].Name.Replace("Description", "");
                        } else if (dgv.Columns[e.ColumnIndex].Name.IndexOf("Legislation") > 0) {
                            lang = dgv.Columns[e.ColumnIndex].Name.Replace("Legislation", "");
                        } else if (dgv.Columns[e.ColumnIndex].Name.IndexOf("Citation") > 0) {
                            lang = dgv.Columns[e.ColumnIndex].Name.Replace("Citation", "");
                        }
                        // The IndexOf(...) == -1 test limits this second rule to Legislation and
                        // Citation cells. ENG is left out because the first rule already covers
                        // it.
                        if (lang != "" && lang != "ENG" && dgv.Columns[e.ColumnIndex].Name.IndexOf("Description") == -1) {
                            if (dgv.CurrentRow.Cells[lang + "Description"].Value == null ||
                                dgv.CurrentRow.Cells[lang + "Description"].Value.ToString() == "") {
                                dgv.CurrentCell = dgv.CurrentRow.Cells[lang + "Description"];
                            }
                        }
                    }
                }

                // The value before editing is stored for the cell named in the event arguments,
                // with null read as an empty string, just as in DataGridView_CellBeginEdit.
                if (dgv[e.ColumnIndex, e.RowIndex].Value == null) {
                    origCellValue = "";
                } else {
                    origCellValue = dgv[e.ColumnIndex, e.RowIndex].Value.ToString();
                }
            }
        }

        /// <summary>
        /// Imports sections, subsections and fields from a tab separated .csv file
        /// in the structure written by the export
        /// </summary>
        private void ImportButton_Click(object sender, EventArgs e) {
            OpenFileDialog opfImport = new OpenFileDialog();
            opfImport.Filter = Utils.AppLabel("CSV files", "49b") + "|*.csv";
            opfImport.Title = Utils.AppLabel("Select CSV file", "49a");
            if (Globals.LastExportDir != "") {
                opfImport.InitialDirectory = Globals.LastExportDir;
            } else {
                opfImport.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            opfImport.ShowDialog();
            string path = "";
            string filePath = "";
            // An empty FileName leaves path empty, and the method ends without a message. A name
            // whose file does not exist shows message "139".
            if (opfImport.FileName != "") {
                filePath = opfImport.FileName;
                path = Path.GetDirectoryName(filePath);
            }
            if (path != "" && Directory.Exists(path)) {
                if (File.Exists(filePath)) {
                    // The folder is remembered before the file is read, so both dialogs open there
                    // next time, even after a failed import.
                    Globals.LastExportDir = path;

                    // Define method variables and pre-read data for import loops
                    try {
                        // ReadAllLines loads the whole file. Each loop below stops at the end of
                        // the file or at a line starting with '#'. An empty line makes Substring
                        // throw, and the catch reports that as message "139".
                        string[] linesIn = File.ReadAllLines(filePath);
                        int checkSecId = 0;
                        int checkSubsecId = 0;
                        int checkFldId = 0;
                        // ln starts at 1 so that the header line written by the export is skipped.
                        int ln = 1;

                        // Checksum
                        while (ln < linesIn.Length && linesIn[ln].Substring(0, 1) != "#") {
                            // This first pass only checks the file. Nothing is written to the
                            // database until all three blocks pass, so a malformed file leaves the
                            // data unchanged. The expected number of values per line is the number
                            // the export writes, also when the legislation language is English. With
                            // English and another legislation language, the Sections grid has 4
                            // columns (SectionNr, two languages, hidden SectionId), and each line
                            // carries 3 values: number, English text and legislation-language text.
                            string[] data = linesIn[ln].Split(new char[] { '\t' });
                            if (data.Length != 3 ||
                                !int.TryParse(data[0], out checkSecId)) {
                                MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }
                            ln++;
                        }
                        // Steps over the '#' header that ended the sections block; the same skip
                        // comes before the fields block.
                        ln++;
                        while (ln < linesIn.Length && linesIn[ln].Substring(0, 1) != "#") {
                            string[] data = linesIn[ln].Split(new char[] { '\t' });
                            // Subsection lines need four values: two numbers and the two texts.
                            // Only the numbers are parsed, so the texts may be empty.
                            if (data.Length != 4 ||
                                !int.TryParse(data[0], out checkSecId) ||
                                !int.TryParse(data[1], out checkSubsecId)) {
                                MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }
                            ln++;
                        }
                        ln++;
                        while (ln < linesIn.Length && linesIn[ln].Substring(0, 1) != "#") {
                            string[] data = linesIn[ln].Split(new char[] { '\t' });
                            // Field lines need ten values: three numbers, then Field, Legislation
                            // and Citation for English and for the legislation language, then EU
                            // legislation.
                            if (data.Length != 10 ||
                                !int.TryParse(data[0], out checkSecId) ||
                                !int.TryParse(data[1], out checkSubsecId) ||
                                !int.TryParse(data[2], out checkFldId)) {
                                MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }
                            ln++;
                        }

                        // Pre-read lists
                        Collection<SafetyAuditTypes.SectionType> cives = DBHandler.readAllSections("");
                        // Existing records are read once, before any write. Each imported language
                        // is looked up in these lists to choose insert or update, so a record
                        // inserted earlier in the same import is not found here.
                        Collection<SafetyAuditTypes.SubsectionType> ciips = DBHandler.readAllSubsections(-1, "");
                        Collection<SafetyAuditTypes.SSFieldType> cips = DBHandler.readAllSSFields(-1, -1, "");

                        // From here on, all writes share one collective transaction. Any
                        // Unsuccessful result rolls it back and returns, and the commit comes only
                        // after all three blocks.
                        DBHandler.beginCollectiveTransaction();
                        // SECTIONS
                        ln = 1;
                        while (ln < linesIn.Length && linesIn[ln].Substring(0, 1) != "#") {
                            string[] data = linesIn[ln].Split(new char[] { '\t' });
                            // This text was already parsed with int.TryParse in the check pass.
                            int secId = Convert.ToInt32(data[0]);

                            #region Loop languages
                            // Text columns 1 and 2 hold English and the legislation language. An
                            // empty text is skipped, so it neither clears nor deletes a stored
                            // name.
                            for (int i = 1; i < 3; i++) {
                                string language = (i == 1 ? "ENG" : Globals.Settings.LegislationLang);
                                if (data[i].Length > 0) {
                                    SafetyAuditTypes.SectionType civSeek = cives.FirstOrDefault(p => p.SectionId == secId && p.LangCode == language);
                                    SafetyAuditTypes.RecordUpdateStateType civSave;
                                    int iTag = 0;
                                    if (civSeek == null) {
                                        civSave = DBHandler.insertSection(secId, language, data[i], out iTag, false);
                                    } else {
                                        // Updates from the file are sent with the stored record's
                                        // tag and the last argument false. Grid edits send the
                                        // cell's stored tag and true.
                                        civSave = DBHandler.updateSection(
                                            new SafetyAuditTypes.SectionType(secId, language, 0, Globals.MinDate,
                                            data[i], civSeek.LastModified), out iTag, false);
                                    }
                                    // Only Unsuccessful stops the import. Any other state that is
                                    // not Successful, such as UpdatedByOtherUser, is passed over
                                    // and the import continues.
                                    if (civSave != SafetyAuditTypes.RecordUpdateStateType.Successful) {
                                        if (civSave == SafetyAuditTypes.RecordUpdateStateType.Unsuccessful) {
                                            MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"),
                                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                            DBHandler.rollbackCollectiveTransaction();
                                            return;
                                        }
                                    }
                                }
                            }
                            #endregion
                            ln++;
                        }

                        // SUBSECTIONS
                        ln++;
                        while (ln < linesIn.Length && linesIn[ln].Substring(0, 1) != "#") {
                            string[] data = linesIn[ln].Split(new char[] { '\t' });
                            int secId = Convert.ToInt32(data[0]);
                            int subsecId = Convert.ToInt32(data[1]);

                            #region Loop languages
                            // Subsection texts are in columns 2 and 3, after the two ids.
                            for (int i = 2; i < 4; i++) {
                                string language = (i == 2 ? "ENG" : Globals.Settings.LegislationLang);
                                if (data[i].Length > 0) {
                                    SafetyAuditTypes.SubsectionType ipSeek = ciips.FirstOrDefault(p => p.SectionId == secId && p.SubsectionId == subsecId && p.LangCode == language);
                                    SafetyAuditTypes.RecordUpdateStateType ipSave;
                                    int iTag = 0;
                                    if (ipSeek == null) {
                                        ipSave = DBHandler.insertSubsection(secId, subsecId, language, data[i], out iTag, false);
                                    } else {
                                        ipSave = DBHandler.updateSubsection(
                                            new SafetyAuditTypes.SubsectionType(secId, subsecId, language,
                                                0, Globals.MinDate, data[i], ipSeek.LastModified), out iTag, false);
                                    }
                                    if (ipSave != SafetyAuditTypes.RecordUpdateStateType.Successful) {
                                        if (ipSave == SafetyAuditTypes.RecordUpdateStateType.Unsuccessful) {
                                            MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"),
                                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                            DBHandler.rollbackCollectiveTransaction();
                                            return;
                                        }
                                    }
                                }
                            }
                            #endregion
                            ln++;
                        }

                        // FIELDS
                        ln++;
                        while (ln < linesIn.Length && linesIn[ln].Substring(0, 1) != "#") {
                            string[] data = linesIn[ln].Split(new char[] { '\t' });
                            int secId = Convert.ToInt32(data[0]);
                            int subsecId = Convert.ToInt32(data[1]);
                            int fieldId = Convert.ToInt32(data[2]);

                            #region Loop languages
                            // i takes the values 3 and 6, and each step reads one language's
                            // Field, Legislation and Citation at i, i+1 and i+2, while data[9]
                            // supplies the EU legislation for both. For 01 02 03 D L C D2 L2 C2
                            // EU, English gets D, L and C and the legislation language gets D2, L2
                            // and C2. Only an empty Field text skips a language.
                            for (int i = 3; i < 9; i += 3) {
                                string language = (i == 3 ? "ENG" : Globals.Settings.LegislationLang);
                                if (data[i].Length > 0) {
                                    SafetyAuditTypes.SSFieldType cipSeek = cips.FirstOrDefault(p => p.SectionId == secId && p.SubsectionId == subsecId && p.FieldId == fieldId && p.LangCode == language);
                                    SafetyAuditTypes.RecordUpdateStateType cipSave;
                                    int iTag = 0;
                                    if (cipSeek == null) {
                                        cipSave = DBHandler.insertSSField(new SafetyAuditTypes.SSFieldType(secId, subsecId, fieldId, language,
                                            0, Globals.MinDate, data[i], data[i + 1], data[i + 2], data[9], 0, 0, 0, true, "", ""), out iTag, false);
                                    } else {
                                        // Field updates are built with a tag of 0, whereas the
                                        // section and subsection updates pass the stored record's
                                        // LastModified.
                                        cipSave = DBHandler.updateSSField(new SafetyAuditTypes.SSFieldType(secId, subsecId, fieldId, language,
                                            0, Globals.MinDate, data[i], data[i + 1], data[i + 2], data[9], 0, 0, 0, true, "", ""), out iTag, false);
                                    }
                                    if (cipSave != SafetyAuditTypes.RecordUpdateStateType.Successful) {
                                        if (cipSave == SafetyAuditTypes.RecordUpdateStateType.Unsuccessful) {
                                            MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                            DBHandler.rollbackCollectiveTransaction();
                                            return;
                                        }
                                    }
                                }
                            }
                            #endregion
                            ln++;
                        }
                        // The commit comes after all three blocks. The grids and labels are then
                        // rebuilt so they show the imported data.
                        DBHandler.commitCollectiveTransaction();
                        FillGrids();
                        SetLabels();
                        MessageBox.Show(Utils.AppMessage("140"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    } catch (Exception) {
                        MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                } else {
                    MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
        }
    }
}
