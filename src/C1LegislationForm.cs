/*
 * Shows legislation records in an upper grid and the fields of one legislation in a lower grid,
 * with a pair of text columns for each language shown. On load, the form checks the database
 * connection, adds four hidden attachment buttons, builds both grids' columns and legislation rows
 * in FillGrids, and then sets labels, fonts and sizes in that order. FillFieldsGrid loads the
 * lower grid for one legislation id. Both fill methods clear registerChanges while they write rows
 * and set it again when done. langColFrom and langColTo track the span of language columns across
 * both grids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SafetyAudit
{
    public partial class C1LegislationForm : Form
    {
        /// <summary>
        /// False while FillGrids or FillFieldsGrid is writing rows, and set back to true at the end
        /// of each. Row loading therefore never runs with this flag true.
        /// </summary>
        private bool registerChanges = false;
        /// <summary>
        /// Index of the first language column. It is set only while it is still -1, so the first
        /// language column added keeps it. Because the grids are cleared first, that is normally
        /// index 0.
        /// </summary>
        private int langColFrom = -1;
        /// <summary>
        /// End index of the language columns. The upper grid sets it equal to langColFrom, and then
        /// every language added to the lower grid overwrites it with that grid's Citation column
        /// index.
        /// </summary>
        private int langColTo = -1;
        private bool sectionsComboAct = false;
        private bool subsectionsComboAct = false;
        /// <summary>
        /// The four attachment buttons are built in code, not by the designer. They are configured
        /// in the constructor but are added to the form's Controls only when Load finds a database
        /// connection.
        /// </summary>
        private Button aAttachedFileOpenButton = new Button();
        private Button aAttachedFileAttachButton = new Button();
        private Button aAttachedFileSaveButton = new Button();
        private Button aAttachedFileRemoveButton = new Button();
        private short delConfirmed;
        private IContainer components;
        private Button CloseButton;
        private DataGridView LegislationDataGrid;
        private Button ImportButton;
        private Button ExportButton;
        private ImageList LinkedFileImageList;
        private DataGridView FieldsDataGrid;
        private Label FieldsLabel;
        private ComboBox SectionsComboBox;
        private ComboBox SubsectionsComboBox;
        private string origCellValue = "";
        private ToolTip toolTip1 = new ToolTip();

        /// <summary>
        /// After designer setup, each attachment button gets the same look, the same 20x20 size at
        /// point (52,71) and the same tab index, and starts hidden. The buttons differ only in
        /// their image (indexes 0 to 3 of LinkedFileImageList), tooltip and click handler. They sit
        /// on top of one another, so only the visible one can be seen. The image list must hold at
        /// least four images.
        /// </summary>
        public C1LegislationForm()
        {
            InitializeComponent();
            MonoGrid.AttachUserEvents(LegislationDataGrid);
            MonoGrid.AttachUserEvents(FieldsDataGrid);

            // Banner - OPEN
            aAttachedFileOpenButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // Image index 0 of LinkedFileImageList is the open picture; attach, save and remove
            // use indexes 1, 2 and 3.
            aAttachedFileOpenButton.BackgroundImage = this.LinkedFileImageList.Images[0];
            aAttachedFileOpenButton.BackgroundImageLayout = ImageLayout.Stretch;
            aAttachedFileOpenButton.FlatStyle = FlatStyle.Flat;
            aAttachedFileOpenButton.FlatAppearance.BorderColor = Color.Gray;
            aAttachedFileOpenButton.Location = new System.Drawing.Point(52, 71);
            aAttachedFileOpenButton.Size = new System.Drawing.Size(20, 20);
            aAttachedFileOpenButton.TabIndex = 15;
            aAttachedFileOpenButton.UseVisualStyleBackColor = true;
            aAttachedFileOpenButton.Click += new System.EventHandler(this.aAttachedFileOpenButton_ButtonClick);
            // AppLabel is passed English text and a label key, here for the open tooltip.
            this.toolTip1.SetToolTip(aAttachedFileOpenButton, Utils.AppLabel("Open attachment", "C1-31"));
            aAttachedFileOpenButton.Visible = false;

            // Banner - ATTACH
            aAttachedFileAttachButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            aAttachedFileAttachButton.BackgroundImage = this.LinkedFileImageList.Images[1];
            aAttachedFileAttachButton.BackgroundImageLayout = ImageLayout.Stretch;
            aAttachedFileAttachButton.FlatStyle = FlatStyle.Flat;
            aAttachedFileAttachButton.FlatAppearance.BorderColor = Color.Gray;
            aAttachedFileAttachButton.Location = new System.Drawing.Point(52, 71);
            aAttachedFileAttachButton.Size = new System.Drawing.Size(20, 20);
            aAttachedFileAttachButton.TabIndex = 15;
            aAttachedFileAttachButton.UseVisualStyleBackColor = true;
            aAttachedFileAttachButton.Click += new System.EventHandler(this.aAttachedFileAttachButton_ButtonClick);
            this.toolTip1.SetToolTip(aAttachedFileAttachButton, Utils.AppLabel("Attach file...", "C1-28"));
            aAttachedFileAttachButton.Visible = false;

            // Banner - SAVE
            aAttachedFileSaveButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            aAttachedFileSaveButton.BackgroundImage = this.LinkedFileImageList.Images[2];
            aAttachedFileSaveButton.BackgroundImageLayout = ImageLayout.Stretch;
            aAttachedFileSaveButton.FlatStyle = FlatStyle.Flat;
            aAttachedFileSaveButton.FlatAppearance.BorderColor = Color.Gray;
            aAttachedFileSaveButton.Location = new System.Drawing.Point(52, 71);
            aAttachedFileSaveButton.Size = new System.Drawing.Size(20, 20);
            aAttachedFileSaveButton.TabIndex = 15;
            aAttachedFileSaveButton.UseVisualStyleBackColor = true;
            aAttachedFileSaveButton.Click += new System.EventHandler(this.aAttachedFileSaveButton_ButtonClick);
            this.toolTip1.SetToolTip(aAttachedFileSaveButton, Utils.AppLabel("Save attachment...", "C1-30"));
            aAttachedFileSaveButton.Visible = false;

            // Banner - REMOVE
            aAttachedFileRemoveButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            aAttachedFileRemoveButton.BackgroundImage = this.LinkedFileImageList.Images[3];
            aAttachedFileRemoveButton.BackgroundImageLayout = ImageLayout.Stretch;
            aAttachedFileRemoveButton.FlatStyle = FlatStyle.Flat;
            aAttachedFileRemoveButton.FlatAppearance.BorderColor = Color.Gray;
            aAttachedFileRemoveButton.Location = new System.Drawing.Point(52, 71);
            aAttachedFileRemoveButton.Size = new System.Drawing.Size(20, 20);
            aAttachedFileRemoveButton.TabIndex = 15;
            aAttachedFileRemoveButton.UseVisualStyleBackColor = true;
            aAttachedFileRemoveButton.Click += new System.EventHandler(this.aAttachedFileRemoveButton_ButtonClick);
            this.toolTip1.SetToolTip(aAttachedFileRemoveButton, Utils.AppLabel("Remove attachment", "C1-32"));
            aAttachedFileRemoveButton.Visible = false;
        }

        /// <summary>
        /// Rebuilds both grids from scratch: language columns first, then hidden id columns, then
        /// form layout, then the legislation rows. The lower grid only gets its columns here; its
        /// rows come from FillFieldsGrid. registerChanges stays false until every row has been
        /// written.
        /// </summary>
        private void FillGrids()
        {
            int grid1Width;
            registerChanges = false;
            LegislationDataGrid.Rows.Clear();
            LegislationDataGrid.Columns.Clear();
            LegislationDataGrid.Refresh();
            FieldsDataGrid.Rows.Clear();
            FieldsDataGrid.Columns.Clear();
            FieldsDataGrid.Refresh();

            // Columns in left GRID
            bool LangL;
            // This one style object is assigned to every language column in both grids, so they
            // all share no wrapping and top-left alignment.
            DataGridViewCellStyle myStyle = LegislationDataGrid.DefaultCellStyle;
            myStyle.WrapMode = DataGridViewTriState.False;
            myStyle.Alignment = DataGridViewContentAlignment.TopLeft;
            LegislationDataGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            // The sort key is 0 for the current language and 1 for the rest, so the current
            // language's columns come first. OrderBy is stable, so the others keep the order of
            // AllLangs. Only ENG and the configured legislation language pass the filter below.
            // For example, with current language FRA and legislation language FRA, the order is
            // FRA then ENG.
            foreach (SafetyAuditTypes.LanguageType lang in Globals.AllLangs.OrderBy(l => ((l.Code == Globals.CurrentLanguage) ? 0 : 1)))
            {
                if ((lang.Code == "ENG") || (lang.Code == Globals.Settings.LegislationLang))
                {
                    // The current language takes its headers from the loaded labels. Any other
                    // language reads its own language file so its headers appear in that language.
                    if (lang.Code == Globals.CurrentLanguage)
                    {
                        LegislationDataGrid.Columns.Add(lang.Code + "Name", Utils.AppLabel("Legislation", "C1-24"));
                        LegislationDataGrid.Columns.Add(lang.Code + "Document", Utils.AppLabel("Document", "C1-24a"));
                    }
                    else
                    {
                        // Other language headers are in English, need to find headers in other language
                        Collection<SafetyAuditTypes.LanguageType> aLangsLabels = new Collection<SafetyAuditTypes.LanguageType>();
                        Dictionary<string, string> aAppLabels = new Dictionary<string, string>();
                        Collection<string> aAppMessages = new Collection<string>();
                        Utils.ReadLangFile(lang.Code, out aLangsLabels, out aAppLabels, out aAppMessages);

                        LegislationDataGrid.Columns.Add(lang.Code + "Name", Utils.AppLabel("Legislation", "C1-24", aAppLabels));
                        LegislationDataGrid.Columns.Add(lang.Code + "Document", Utils.AppLabel("Document", "C1-24a", aAppLabels));
                    }
                    LegislationDataGrid.Columns[lang.Code + "Name"].DefaultCellStyle = myStyle;
                    LegislationDataGrid.Columns[lang.Code + "Name"].Width = 250;
                    LegislationDataGrid.Columns[lang.Code + "Document"].DefaultCellStyle = myStyle;
                    LegislationDataGrid.Columns[lang.Code + "Document"].Width = 200;
                    // The Document column shows the attached file name and is not typed into in
                    // this block.
                    LegislationDataGrid.Columns[lang.Code + "Document"].ReadOnly = true;

                    // Only the first language added sets langColFrom. Later languages leave it
                    // alone.
                    if (langColFrom == -1)
                    {
                        langColFrom = LegislationDataGrid.Columns[lang.Code + "Name"].Index;
                    }
                    langColTo = langColFrom;
                }
            }
            // Adds columns for languages listed in AllFileLangs whose code is not found in
            // AllLangs by the linear search below. Their headers come from their own language
            // file, and their columns are narrower (200 and 150).
            foreach (SafetyAuditTypes.LanguageType lang in Globals.AllFileLangs)
            {
                LangL = false;
                foreach (SafetyAuditTypes.LanguageType lang2 in Globals.AllLangs)
                {
                    if (lang.Code == lang2.Code)
                    {
                        LangL = true;
                        break;
                    }
                }
                if (!LangL)
                {
                    Collection<SafetyAuditTypes.LanguageType> aLangsLabels = new Collection<SafetyAuditTypes.LanguageType>();
                    Dictionary<string, string> aAppLabels = new Dictionary<string, string>();
                    Collection<string> aAppMessages = new Collection<string>();
                    Utils.ReadLangFile(lang.Code, out aLangsLabels, out aAppLabels, out aAppMessages);

                    LegislationDataGrid.Columns.Add(lang.Code + "Name", Utils.AppLabel("Legislation", "C1-24", aAppLabels));
                    LegislationDataGrid.Columns[lang.Code + "Name"].DefaultCellStyle = myStyle;
                    LegislationDataGrid.Columns.Add(lang.Code + "Document", Utils.AppLabel("Document", "C1-24a", aAppLabels));
                    LegislationDataGrid.Columns[lang.Code + "Document"].DefaultCellStyle = myStyle;

                    LegislationDataGrid.Columns[lang.Code + "Name"].Width = 200;
                    LegislationDataGrid.Columns[lang.Code + "Document"].Width = 150;

                    if (langColFrom == -1)
                    {
                        langColFrom = LegislationDataGrid.Columns[lang.Code + "Name"].Index;
                    }
                    langColTo = langColFrom;
                }
            }

            // The hidden key columns are added after all language columns, so the language columns
            // take the lowest indexes.
            LegislationDataGrid.Columns.Add("LegislationId", "Field Id");
            LegislationDataGrid.Columns["LegislationId"].Visible = false;

            LegislationDataGrid.Columns.Add("SystemId", "SystemId");
            LegislationDataGrid.Columns["SystemId"].Visible = false;

            // Resets the shared style to the same values before the lower grid's columns are
            // built.
            myStyle.WrapMode = DataGridViewTriState.False;
            myStyle.Alignment = DataGridViewContentAlignment.TopLeft;
            FieldsDataGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            // Columns in right GRID
            foreach (SafetyAuditTypes.LanguageType lang in Globals.AllLangs.OrderBy(l => ((l.Code == Globals.CurrentLanguage) ? 0 : 1)))
            {
                if ((lang.Code == "ENG") || (lang.Code == Globals.Settings.LegislationLang))
                {
                    if (lang.Code == Globals.CurrentLanguage)
                    {
                        FieldsDataGrid.Columns.Add(lang.Code + "Description", Utils.AppLabel("Field", "C1-24b"));
                        FieldsDataGrid.Columns.Add(lang.Code + "Citation", Utils.AppLabel("Citation", "C1-25"));
                    }
                    else
                    {
                        // Other language headers are in English, need to find headers in other language
                        Collection<SafetyAuditTypes.LanguageType> aLangsLabels = new Collection<SafetyAuditTypes.LanguageType>();
                        Dictionary<string, string> aAppLabels = new Dictionary<string, string>();
                        Collection<string> aAppMessages = new Collection<string>();
                        Utils.ReadLangFile(lang.Code, out aLangsLabels, out aAppLabels, out aAppMessages);

                        FieldsDataGrid.Columns.Add(lang.Code + "Description", Utils.AppLabel("Field", "C1-24b", aAppLabels));
                        FieldsDataGrid.Columns.Add(lang.Code + "Citation", Utils.AppLabel("Citation", "C1-25", aAppLabels));
                    }
                    FieldsDataGrid.Columns[lang.Code + "Description"].DefaultCellStyle = myStyle;
                    FieldsDataGrid.Columns[lang.Code + "Description"].Width = 350;
                    FieldsDataGrid.Columns[lang.Code + "Citation"].DefaultCellStyle = myStyle;
                    FieldsDataGrid.Columns[lang.Code + "Citation"].Width = 80;

                    // langColFrom was almost always set by the upper grid already, so this branch
                    // runs only if that grid added no language column.
                    if (langColFrom == -1)
                    {
                        langColFrom = FieldsDataGrid.Columns[lang.Code + "Description"].Index;
                    }

                    // Each language moves langColTo to its own Citation column. For example, with
                    // two languages the lower grid has columns 0 to 3, so langColTo ends at 3.
                    langColTo = FieldsDataGrid.Columns[lang.Code + "Citation"].Index;
                }
            }

            // Languages from AllFileLangs not found in AllLangs also get Description/Citation
            // columns here, with the same widths as the main languages.
            foreach (SafetyAuditTypes.LanguageType lang in Globals.AllFileLangs)
            {
                LangL = false;
                foreach (SafetyAuditTypes.LanguageType lang2 in Globals.AllLangs)
                {
                    if (lang.Code == lang2.Code)
                    {
                        LangL = true;
                        break;
                    }
                }
                if (!LangL)
                {
                    Collection<SafetyAuditTypes.LanguageType> aLangsLabels = new Collection<SafetyAuditTypes.LanguageType>();
                    Dictionary<string, string> aAppLabels = new Dictionary<string, string>();
                    Collection<string> aAppMessages = new Collection<string>();
                    Utils.ReadLangFile(lang.Code, out aLangsLabels, out aAppLabels, out aAppMessages);

                    FieldsDataGrid.Columns.Add(lang.Code + "Description", Utils.AppLabel("Field", "C1-24b", aAppLabels));
                    FieldsDataGrid.Columns[lang.Code + "Description"].DefaultCellStyle = myStyle;
                    FieldsDataGrid.Columns.Add(lang.Code + "Citation", Utils.AppLabel("Citation", "C1-25", aAppLabels));
                    FieldsDataGrid.Columns[lang.Code + "Citation"].DefaultCellStyle = myStyle;
                    FieldsDataGrid.Columns[lang.Code + "Description"].Width = 350;
                    FieldsDataGrid.Columns[lang.Code + "Citation"].Width = 80;

                    if (langColFrom == -1)
                    {
                        langColFrom = FieldsDataGrid.Columns[lang.Code + "Description"].Index;
                    }
                    langColTo = FieldsDataGrid.Columns[lang.Code + "Citation"].Index;
                }
            }

            // The section and subsection name columns stay visible. The four id columns and
            // SystemId are hidden and only carry keys for each row.
            FieldsDataGrid.Columns.Add("SectionId", "Section Id");
            FieldsDataGrid.Columns.Add("SubsectionId", "Subsection Id");
            FieldsDataGrid.Columns.Add("LegislationId", "Legislation Id");                     
            FieldsDataGrid.Columns.Add("FieldId", "Field Id");
            FieldsDataGrid.Columns.Add("SectionName", Utils.AppLabel("Section", "66"));
            FieldsDataGrid.Columns.Add("SubsectionName", Utils.AppLabel("Subsection", "67"));
            FieldsDataGrid.Columns.Add("SystemId", "SystemId");

            FieldsDataGrid.Columns["SectionId"].Visible = false;
            FieldsDataGrid.Columns["SubsectionId"].Visible = false;
            FieldsDataGrid.Columns["LegislationId"].Visible = false;
            FieldsDataGrid.Columns["FieldId"].Visible = false;
            FieldsDataGrid.Columns["SystemId"].Visible = false;

            // Adjusting form height and grids height and width
            FieldsDataGrid.Height = 150;
            // The label goes 20 pixels under the upper grid and the lower grid 3 pixels under the
            // label. Load later stretches the grid's height.
            FieldsLabel.Top = LegislationDataGrid.Top + LegislationDataGrid.Height + 20;
            FieldsDataGrid.Top = FieldsLabel.Top + FieldsLabel.Height + 3;

            // Rough width of 250 per lower-grid column beyond the first, plus 100. For example,
            // two languages give 4 language columns plus 7 others, which is 11 columns: 10*250+100
            // = 2600. On a working area 1920 wide this is capped to 1720.
            grid1Width = (FieldsDataGrid.ColumnCount - 1) * 250 + 100;

            if (grid1Width < Screen.PrimaryScreen.WorkingArea.Width - 200)
            {
                this.Width = grid1Width;
            }
            else
            {
                this.Width = Screen.PrimaryScreen.WorkingArea.Width - 200;
            }
            // Centres a button of about 100 pixels wide. SetLabels, which Load calls after this
            // method, places CloseButton again to the right of ImportButton.
            CloseButton.Left = this.Width / 2 - 50;
            this.Height = 500;

            // Each record holds one language version of one legislation. Rows are grouped by
            // LegislationId changing between consecutive records, so versions of the same
            // legislation must arrive next to each other. For example, (1,ENG),(1,FRA),(2,ENG)
            // gives two rows.
            Collection<SafetyAuditTypes.C1LegislationType> aLegislation = DBHandler.readAllC1Legislation("");

            int oldLegislationId = -1;
            int legislationRow = -1;
            LegislationDataGrid.Rows.Clear();
            foreach (SafetyAuditTypes.C1LegislationType leg in aLegislation)
            {
                // A record in a language with no column is skipped entirely, so it neither starts
                // a row nor moves oldLegislationId.
                if (LegislationDataGrid.Columns[leg.LangCode + "Name"] != null)
                {
                    if (leg.LegislationId != oldLegislationId)
                    {
                        legislationRow++;
                        LegislationDataGrid.Rows.Add();
                        LegislationDataGrid.Rows[legislationRow].Cells["LegislationId"].Value = leg.LegislationId;
                    }
                    LegislationDataGrid.Rows[legislationRow].Cells[leg.LangCode + "Name"].Value = leg.Name;
                    LegislationDataGrid.Rows[legislationRow].Cells[leg.LangCode + "Document"].Value = leg.AttachedFileName;
                    // The Name cell's Tag holds the last-modified time as text, the Document
                    // cell's Tag holds that language record's Id, and the SystemId cell's Tag
                    // holds the enabled flag.
                    LegislationDataGrid.Rows[legislationRow].Cells[leg.LangCode + "Name"].Tag = leg.LastModified.ToString();
                    LegislationDataGrid.Rows[legislationRow].Cells[leg.LangCode + "Document"].Tag = leg.Id;
                    // SystemId and its Tag are written by every language record of the row, so the
                    // last record of a legislation decides what stays there.
                    LegislationDataGrid.Rows[legislationRow].Cells["SystemId"].Value = leg.SystemId;
                    LegislationDataGrid.Rows[legislationRow].Cells["SystemId"].Tag = leg.LegEnabled;
                    // Disabled legislation is shown grey. Enabled legislation with a SystemId
                    // above zero is shown blue and locked as read-only. Other rows keep the
                    // default look.
                    if (leg.LegEnabled == false)
                    {
                        LegislationDataGrid.Rows[legislationRow].DefaultCellStyle.BackColor = Color.LightGray;
                    }
                    else if (leg.SystemId > 0)
                    {
                        LegislationDataGrid.Rows[legislationRow].DefaultCellStyle.BackColor = Color.LightBlue;
                        LegislationDataGrid.Rows[legislationRow].ReadOnly = true;
                    }
                    oldLegislationId = leg.LegislationId;
                }
            }

            // Rows are complete, so registerChanges can be true again.
            registerChanges = true;
            LegislationDataGrid.Focus();
        }

        /// <summary>
        /// Applies the common form font first, then bold blue column headers in both grids. It
        /// widens any column narrower than its header text to the text width plus 10; for example,
        /// a header measuring 260 on a 250-wide column makes it 270. Because Load calls this after
        /// FillGrids, all columns exist when this runs.
        /// </summary>
        private void SetFont()
        {
            float widthheader;
            Size headerSize;

            Utils.SetFont(this);

            LegislationDataGrid.EnableHeadersVisualStyles = false;
            LegislationDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            LegislationDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(LegislationDataGrid.Font, FontStyle.Bold);
            FieldsDataGrid.EnableHeadersVisualStyles = false;
            FieldsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
            // Both grids' header fonts are built from LegislationDataGrid's font.
            FieldsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(LegislationDataGrid.Font, FontStyle.Bold);

            // Make columns wider if header is wider
            foreach (DataGridViewColumn column in LegislationDataGrid.Columns)
            {
                headerSize = TextRenderer.MeasureText(column.HeaderText, LegislationDataGrid.ColumnHeadersDefaultCellStyle.Font);
                widthheader = headerSize.Width;
                if (column.Width < widthheader)
                {
                    column.Width = (int)widthheader + 10;
                }
            }

            foreach (DataGridViewColumn column in FieldsDataGrid.Columns)
            {
                headerSize = TextRenderer.MeasureText(column.HeaderText, FieldsDataGrid.ColumnHeadersDefaultCellStyle.Font);
                widthheader = (int)headerSize.Width;
                if (column.Width < widthheader)
                {
                    column.Width = (int)widthheader + 10;
                }
            }
            // After widths and fonts change, the lower grid is placed again relative to the upper
            // one with a gap of 20.
            Utils.PlaceUnder(FieldsDataGrid, LegislationDataGrid, 20);
        }

        /// <summary>
        /// Sets the window title, the close text and the export/import tooltips, then lays the
        /// three buttons out in a row. It uses the form width set by FillGrids, so it must run
        /// after that method.
        /// </summary>
        private void SetLabels()
        {
            this.Text = Utils.AppLabel("Legislation", "C1-22");
            CloseButton.Text = Utils.AppLabel("Close", "104");
            Utils.SetText(toolTip1, ExportButton, "47", "C1-35");
            Utils.SetText(toolTip1, ImportButton, "48", "C1-36");
            // Left offset that centres the row of buttons with 6-pixel gaps. For example, a
            // 1000-wide form with three 100-wide buttons gives (1000-100-6-100-6-100)/2 = 344. A
            // zero or negative result falls back to 5.
            int totbWidth = (this.Width - ExportButton.Width - 6 - ImportButton.Width - 6 - CloseButton.Width) / 2;
            if (totbWidth <= 0) { totbWidth = 5; }
            ExportButton.Left = totbWidth;
            Utils.PlaceRight(ImportButton, ExportButton);
            Utils.PlaceRight(CloseButton, ImportButton);

        }
        /// <summary>
        /// Runs only when connected. The steps are: add the attachment buttons, fill the grids,
        /// limit export/import, set labels, fonts and the lower grid's height. Without a
        /// connection, it shows a message and closes the form.
        /// </summary>
        private void C1Legislation_Load(object sender, EventArgs e)
        {
            bool isConnected;

            isConnected = DBHandler.isConnectedToDB();
            if(isConnected == true)
            {
                this.Controls.Add(aAttachedFileOpenButton);
                this.Controls.Add(aAttachedFileAttachButton);
                this.Controls.Add(aAttachedFileSaveButton);
                this.Controls.Add(aAttachedFileRemoveButton);

                FillGrids();
                // The upper grid has a Name and Document column per language plus two hidden
                // columns. One language gives 4 columns and two give 6, both of which keep export
                // and import enabled. A third language gives 8 and disables them.
                if (LegislationDataGrid.Columns.Count > 6)
                {
                    ExportButton.Enabled = false;
                    ImportButton.Enabled = false;
                }
                SetLabels();
                SetFont();
                
                // Stretches the lower grid toward the bottom of the form, leaving 90 pixels. Any
                // result of zero or less leaves the 150 set in FillGrids.
                int newHeight = this.Height - FieldsDataGrid.Top - 90;
                if(newHeight > 0)
                {
                    FieldsDataGrid.Height = newHeight;
                }
            }
            else
            {
                MessageBox.Show(Utils.AppMessage("1"), Properties.Resources.ApplicationTitle + " v" + Properties.Resources.ApplicationVersion);
                this.Close();
            }
        }

        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
        }

        /// <summary>
        /// Replaces the lower grid's rows with the fields of one legislation. One row is built per
        /// FieldId from consecutive per-language records, in the same way as the upper grid.
        /// Section names are looked up in the current language's sections, and subsection names in
        /// all subsections, matched by section and subsection id.
        /// </summary>
        private void FillFieldsGrid(int legislationId)
        {
            registerChanges = false;

            // Fields come back as one record per language, and a new row starts only when FieldId
            // changes from the previous record.
            Collection<SafetyAuditTypes.SSFieldType> aSSFields = DBHandler.readC1AllSSFields(legislationId, "");

            int oldFieldId = -1;
            int fieldRow = -1;
            Collection<SafetyAuditTypes.SectionType> aSections = DBHandler.readSections(Globals.CurrentLanguage);
            Collection<SafetyAuditTypes.SubsectionType> aSubsections = DBHandler.readAllSubsections(-1);
            
            FieldsDataGrid.Rows.Clear();
            foreach (SafetyAuditTypes.SSFieldType field in aSSFields)
            {
                // A field record in a language with no Description column is skipped without
                // starting a row.
                if (FieldsDataGrid.Columns[field.LangCode + "Description"] != null)
                {
                    if (field.FieldId != oldFieldId)
                    {
                        fieldRow++;
                        FieldsDataGrid.Rows.Add();
                        FieldsDataGrid.Rows[fieldRow].Cells["SectionId"].Value = field.SectionId;
                        FieldsDataGrid.Rows[fieldRow].Cells["SubsectionId"].Value = field.SubsectionId;
                        // The row's LegislationId comes from the argument, not from the field
                        // record.
                        FieldsDataGrid.Rows[fieldRow].Cells["LegislationId"].Value = legislationId;
                        FieldsDataGrid.Rows[fieldRow].Cells["FieldId"].Value = field.FieldId;
                    }
                    FieldsDataGrid.Rows[fieldRow].Cells[field.LangCode + "Description"].Value = field.Description;
                    FieldsDataGrid.Rows[fieldRow].Cells[field.LangCode + "Citation"].Value = field.Citation;
                    // The Description cell's Tag keeps the last-modified time as text for that
                    // language.
                    FieldsDataGrid.Rows[fieldRow].Cells[field.LangCode + "Description"].Tag = field.LastModified.ToString();

                    FieldsDataGrid.Rows[fieldRow].Cells["SectionId"].Value = field.SectionId;
                    // An id of 0 means no section and shows an empty name. The subsection is
                    // matched on both section and subsection id, because the id alone is looked up
                    // within its section.
                    FieldsDataGrid.Rows[fieldRow].Cells["SectionName"].Value = (field.SectionId == 0) ? "" : aSections.Where(s => ((s.SectionId == field.SectionId))).FirstOrDefault().Name;
                    FieldsDataGrid.Rows[fieldRow].Cells["SubsectionId"].Value = field.SubsectionId;
                    FieldsDataGrid.Rows[fieldRow].Cells["SubsectionName"].Value = (field.SubsectionId == 0) ? "" : aSubsections.Where(s => ((s.SectionId == field.SectionId) && (s.SubsectionId == field.SubsectionId))).FirstOrDefault().Name;
                    FieldsDataGrid.Rows[fieldRow].Cells["SystemId"].Value = field.C1SystemId;
                    // The SystemId cell holds the field's C1SystemId, and its Tag holds the
                    // enabled flag. The last language record of the field writes them last.
                    FieldsDataGrid.Rows[fieldRow].Cells["SystemId"].Tag = field.FieldEnabled;

                    // The colour rule is the same as the upper grid's: grey when disabled, and
                    // blue and read-only when enabled with a SystemId above zero.
                    if (field.FieldEnabled == false)
                    {
                        FieldsDataGrid.Rows[fieldRow].DefaultCellStyle.BackColor = Color.LightGray;
                    }
                    else if (field.C1SystemId > 0)
                    {
                        FieldsDataGrid.Rows[fieldRow].DefaultCellStyle.BackColor = Color.LightBlue;
                        FieldsDataGrid.Rows[fieldRow].ReadOnly = true;
                    }
                    oldFieldId = field.FieldId;
                }
            }
            registerChanges = true;
        }

        private void C1LegislationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Remove focus from fields - User may have left active data in grid that needs saving.
            CloseButton.Focus();
        }
    }
}
