/*
 * Sets up the main window and its database schema. The constructor prepares a per-user folder
 * holding a copy of the executable's config file, and a shared folder of language files that it
 * refreshes from the install folder by timestamp. It then reads language and font size from that
 * per-user config, styles four code-created combo boxes with that font, and defers opening a
 * passed file until the form is shown. UpgradeDB calls DBHandler.CheckAddTableColumn for a list of
 * columns and runs follow-up steps only when certain calls return true. Fields hold layout
 * fractions, widths, flags, language tables and nested panel and grid collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Windows.Forms;

using System.Management;
using System.Xml.Serialization;

namespace SafetyAudit
{
    public partial class MainForm : Form
    {
        ///<summary>This is the main constructor of MainForm class</summary>
        public MainForm( string selectedFile )
        {
            // Must stay first in the constructor: MonoGrid.Attach and the Visible settings below
            // touch control fields that have no initializer, so they would still be null before
            // this call.
            InitializeComponent();
            MonoGrid.Attach(AuditParticipantsDataGrid, AuditParticipantsDataGrid_CellValueChanged);
            MonoGrid.AttachUserEvents(AuditParticipantsDataGrid);

			// Copy sample files in the user My Documents directory
			string myDocumentsAppsFolderPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Personal ), Properties.Resources.ApplicationManufacturer );
            // Set only when the shared folder is created below. It then switches the language loop
            // from timestamp comparison to a plain copy of every installed file.
            bool bAppDocDirCreated = false;

			// Runs only on a first start for this user. Once Globals.AppDocumentsDir exists, the
			// config copy is never refreshed from the install folder, so later changes to the
			// installed config do not reach it.
			if( !Directory.Exists( Globals.AppDocumentsDir ) )
			{
                if( !Directory.Exists( myDocumentsAppsFolderPath ) )
				    Directory.CreateDirectory( myDocumentsAppsFolderPath );
				Directory.CreateDirectory( Globals.AppDocumentsDir );

                // The seed is the config file sitting next to the running executable; if it is
                // absent, CopyTo throws and construction stops there.
                FileInfo sampleEntry = new FileInfo( Path.Combine( Path.GetDirectoryName( Application.ExecutablePath ), "SafetyAudit.exe.config" ) );
                // Overwrite is false, but no clash can occur at this point because the target
                // folder was created just above.
                sampleEntry.CopyTo( Path.Combine( Globals.AppDocumentsDir, sampleEntry.Name ), false );
			}
            
            // Copy sample files in the Public Documents directory
			string publicDocumentsAppsFolderPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonDocuments ), Properties.Resources.ApplicationManufacturer );
			// Install-side language source. GetFiles below throws DirectoryNotFoundException if
			// this Resources\Lang folder is missing, so the install must ship it.
			DirectoryInfo sampleDirFiles = new DirectoryInfo( Path.Combine( Path.GetDirectoryName( Application.ExecutablePath ), "Resources", "Lang" ) );

			// Lang and Files are created only together with the shared folder itself, so the
			// copies below rely on Lang existing whenever the shared folder does.
			if( !Directory.Exists( Globals.PublicAppDocumentsDir ) )
			{
                if( !Directory.Exists( publicDocumentsAppsFolderPath ) )
                    Directory.CreateDirectory( publicDocumentsAppsFolderPath );
                Directory.CreateDirectory( Globals.PublicAppDocumentsDir );
				Directory.CreateDirectory( Path.Combine( Globals.PublicAppDocumentsDir, "Lang" ) );
				Directory.CreateDirectory( Path.Combine( Globals.PublicAppDocumentsDir, "Files" ) );
                // Marks a fresh shared folder, so the loop below copies every language file
                // without comparing dates.
                bAppDocDirCreated = true;
            }

            // Only the top-level files of Resources\Lang are walked; subfolders are not copied.
            foreach (FileInfo file in sampleDirFiles.GetFiles())
            {
                // A just-created Lang folder holds nothing yet, so the copy with overwrite false
                // cannot meet an existing target.
                if( bAppDocDirCreated )
                    file.CopyTo( Path.Combine( Globals.PublicAppDocumentsDir, "Lang", file.Name ), false );
                else
                {
                    // An existing shared copy is matched to the installed file by identical file
                    // name.
                    string sPathLangFile = Path.Combine( Globals.PublicAppDocumentsDir, "Lang", file.Name );
                    FileInfo currLangFile = new FileInfo( sPathLangFile );
                    // Replaces the shared copy when it is missing or older by last write time.
                    // Example: installed file written at 10:05 and shared copy at 09:00, so the
                    // copy is backed up and overwritten. If the shared copy was edited at 11:00,
                    // it is kept untouched.
                    if( !currLangFile.Exists || (file.LastWriteTime > currLangFile.LastWriteTime) )
                    {
                        // Before overwriting, the current shared copy is kept beside it. Its name
                        // becomes the original name plus a dot and a yyyyMMddHHmmss stamp of now,
                        // so a file named L becomes L.<stamp>.
                        if( currLangFile.Exists )
                        {
                            // save the existing language file for trackback
                            File.Copy( sPathLangFile, Path.Combine( Globals.PublicAppDocumentsDir, "Lang", file.Name + "." +  DateTime.Now.ToString("yyyyMMddHHmmss") ), false );
                        }
                        // overwrite the existing language file with a new or a more recent file, existing file in PublicAppDocumentsDir\Lang
                        // is saved as a backup file with the current date before be overwritten
                        file.CopyTo( sPathLangFile, true );
                    }
                }
            }

            // Opens the per-user copy seeded above, not the executable's own config;
            // ConfigurationUserLevel.None reads just that file. This must come after the copy
            // step, because on a first start the file only exists once that copy has run.
            configManager = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration( new System.Configuration.ExeConfigurationFileMap
                            { ExeConfigFilename = Path.Combine( Globals.AppDocumentsDir, "SafetyAudit.exe.config" ) }, System.Configuration.ConfigurationUserLevel.None );

            // Language Selection based on SafetyAudit.config
			if( configManager.AppSettings.Settings["Lang"].Value != "" )
            {
                // An empty Lang value leaves Globals.CurrentLanguage as it was. The value is read
                // directly from the Lang entry, so the config is expected to contain that key.
                Globals.CurrentLanguage = configManager.AppSettings.Settings["Lang"].Value;
            }

            // Font size falls back to 9 when the FontSize value does not parse as an integer: "12"
            // gives 12, while "12pt" or an empty value gives 9. As with Lang, the key itself is
            // expected to exist.
            int lFs = 0;
            if (Int32.TryParse(configManager.AppSettings.Settings["FontSize"].Value, out lFs))
            {
                Globals.CurrentFontSize = lFs;
            }
            else
            {
                Globals.CurrentFontSize = 9;
            }

            // applicationTitle is built by a field initializer, which runs before this constructor
            // body, so the text is ready here.
            this.Text = applicationTitle;

            // The C1-prefixed progress button, column header labels and report menu item start
            // hidden; the constructor itself never shows them again.
            C1ProgressButton.Visible = false;
            aFieldC1ProgressLabel.Visible = false;
            aFieldC1ComplianceLabel.Visible = false;
            aFieldC1ResponsibleLabel.Visible = false;
            aFieldC1DeadlineLabel.Visible = false;
            aFieldC1CompletionDateLabel.Visible = false;
            C1AuditReportToolStripMenuItem.Visible = false;

            //=============================================================
            ChangeLanguage( true );	// Set Menu/Output Report Language to Deafult
			//=============================================================
			SetFont(); // Set Font Size in the application in the main form
            //=============================================================

            // Start Definition of ComboBox in the tabcontrol of the Questionnaire Page
            // ComboBox for aSectionTextBox (values are saved in DataBase 'Labels'.)
            aSectionComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            // The section combo is created as a field rather than among the designer controls, so
            // its layout, autocomplete and event wiring are all done here. Autocomplete suggests
            // and appends from the combo's own item list.
            aSectionComboBox.FormattingEnabled = true;
            aSectionComboBox.TabIndex = 0;
            aSectionComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            aSectionComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            // Sized from Globals.CurrentFontSize, which is why the FontSize setting is read
            // earlier in the constructor; each combo gets its own Font instance.
            aSectionComboBox.Font = new Font("Microsoft Sans Serif", Globals.CurrentFontSize, FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
            aSectionComboBox.SelectedIndexChanged += new EventHandler( aSectionComboBox_SelectedIndexChanged );
            aSectionComboBox.Leave += new EventHandler( aSectionComboBox_Leave );
            // All four combos share one DropDown handler, while selection change, leave and
            // drop-down-closed each get a per-combo handler.
            aSectionComboBox.DropDown += new EventHandler( aComboBox_DropDown );
            aSectionComboBox.DropDownClosed += new EventHandler( aSectionComboBox_DropDownClosed );

            // ComboBox for aSubsectionTextBox (values are saved in DataBase 'Labels')
            aSubsectionComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            // Same setup as the section combo, wired to the subsection handlers.
            aSubsectionComboBox.FormattingEnabled = true;
            aSubsectionComboBox.TabIndex = 0;
            aSubsectionComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            aSubsectionComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            aSubsectionComboBox.Font = new Font("Microsoft Sans Serif", Globals.CurrentFontSize, FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
            aSubsectionComboBox.SelectedIndexChanged += new EventHandler( aSubsectionComboBox_SelectedIndexChanged );
            aSubsectionComboBox.Leave += new EventHandler( aSubsectionComboBox_Leave );
            aSubsectionComboBox.DropDown += new EventHandler( aComboBox_DropDown );
            aSubsectionComboBox.DropDownClosed += new EventHandler( aSubsectionComboBox_DropDownClosed );

            // ComboBox for aFieldsDataGrid (values are saved in DataBase 'Labels')
            aFieldsComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            // Unlike the two section-level combos, the fields combo starts hidden and uses the
            // DropDown style, which lets the user type text as well as pick an item.
            aFieldsComboBox.FormattingEnabled = true;
            aFieldsComboBox.TabIndex = 14;
            aFieldsComboBox.Visible = false;
            aFieldsComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            aFieldsComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            aFieldsComboBox.Font = new Font("Microsoft Sans Serif", Globals.CurrentFontSize, FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
            aFieldsComboBox.SelectedIndexChanged += new EventHandler( aFieldsComboBox_SelectedIndexChanged );
            aFieldsComboBox.Leave += new EventHandler( aFieldsComboBox_Leave );
            aFieldsComboBox.DropDown += new EventHandler( aComboBox_DropDown );
            aFieldsComboBox.DropDownClosed += new EventHandler( aFieldsComboBox_DropDownClosed );

            // ColmboBox for the Ratings (values are saved in DataBase 'Labels')
            aRatingsComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            // Mirrors the fields combo: same tab index, hidden at start, editable drop-down style
            // and the shared DropDown handler.
            aRatingsComboBox.FormattingEnabled = true;
            aRatingsComboBox.TabIndex = 14;
            aRatingsComboBox.Visible = false;
            aRatingsComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            aRatingsComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            aRatingsComboBox.Font = new Font("Microsoft Sans Serif", Globals.CurrentFontSize, FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
            aRatingsComboBox.SelectedIndexChanged += new EventHandler( aRatingsComboBox_SelectedIndexChanged );
            aRatingsComboBox.Leave += new EventHandler( aRatingsComboBox_Leave );
            aRatingsComboBox.DropDown += new EventHandler( aComboBox_DropDown );
            aRatingsComboBox.DropDownClosed += new EventHandler( aRatingsComboBox_DropDownClosed );
            // End Definition of ComboBox in the tabcontrol of the Questionnaire Page

            // The file is opened once the window is shown, after MainForm_Load has read the
            // options and the licence's product customization.
            if (selectedFile.Length > 0)
                Shown += (s, e) => OpenFile(selectedFile);
        }

        /// <summary>
        /// Brings the database schema forward by calling DBHandler.CheckAddTableColumn with a
        /// table, a column, its SQL type clause, an index name (empty where none is given) and
        /// true. Most calls ignore the result; two gate further steps, which run only when that
        /// call returns true. Example: when the AuditFieldId call on C1AuditFieldsLang returns
        /// false, neither the attachments column call nor c1PopulateAuditFieldId runs.
        /// </summary>
        private void UpgradeDB()
        {
            // update new C1Legislation table structure: SystemId, DisplayOrder, LegEnabled
            DBHandler.CheckAddTableColumn("C1Legislation", "SystemId", "INTEGER NULL", "", true);
            // The three C1Legislation columns are all nullable integers, so existing rows can take
            // them without a value.
            DBHandler.CheckAddTableColumn("C1Legislation", "DisplayOrder", "INTEGER NULL", "", true);
            DBHandler.CheckAddTableColumn("C1Legislation", "LegEnabled", "INTEGER NULL", "", true);

            // update new table structure SSFields : C1SystemId, C1DisplayOrder, FieldEnabled
            DBHandler.CheckAddTableColumn("SSFields", "C1SystemId", "INTEGER NULL", "", true);
            // SSFields receives three nullable integer columns and one nullable text column, none
            // with an index name.
            DBHandler.CheckAddTableColumn("SSFields", "C1DisplayOrder", "INTEGER NULL", "", true);
            DBHandler.CheckAddTableColumn("SSFields", "FieldEnabled", "INTEGER NULL", "", true);
            DBHandler.CheckAddTableColumn("SSFields", "C1LegislationText", "TEXT NULL", "", true);

            // update & convert C1AuditFieldsLang into audit fields
            if (DBHandler.CheckAddTableColumn("C1AuditFieldsLang", "AuditFieldId", "INTEGER NULL", "IdxC1AuditFieldsLangAuditFieldid", true))
            {
                // Reached only after the AuditFieldId call on C1AuditFieldsLang returned true. The
                // attachments column call comes first and c1PopulateAuditFieldId after it.
                DBHandler.CheckAddTableColumn("AuditFieldAttachments", "AuditFieldId", "INTEGER NULL", "IdxAuditFieldAttachmentsAuditFieldid", true);
                DBHandler.c1PopulateAuditFieldId();
            }

            // update ApplicationParameters Table
            if (DBHandler.CheckAddTableColumn("ApplicationParameters", "ParamId", "VARCHAR(50) NOT NULL DEFAULT ''", "", true))
            {
                // ParamValue is tried only when the ParamId call returned true. Both columns are
                // NOT NULL with an empty-string default, so existing rows get '' instead of no
                // value.
                DBHandler.CheckAddTableColumn("ApplicationParameters", "ParamValue", "VARCHAR(250) NOT NULL DEFAULT ''", "", true);
            }

            // Runs for every customization, outside any gate.
            DBHandler.CheckAddTableColumn("Labels", "OrigLabelDescr", "TEXT NULL", "", true);

            // The progress-history columns depend on Globals.productCustomization, so it must be
            // set before UpgradeDB runs; with any other value these four calls are skipped.
            if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
            {
                // Id is declared as a non-null auto-incrementing primary key, while the other
                // three history columns are nullable; only AuditFieldId also gets an index name.
                DBHandler.CheckAddTableColumn("C1AuditFieldsProgressHistory", "Id", "INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT", "", true);
                DBHandler.CheckAddTableColumn("C1AuditFieldsProgressHistory", "AuditFieldId", "INTEGER NULL", "IdxC1AuditFieldsProgressHistoryAuditFieldid", true);
                DBHandler.CheckAddTableColumn("C1AuditFieldsProgressHistory", "ProgressDate", "TEXT NULL", "", true);
                DBHandler.CheckAddTableColumn("C1AuditFieldsProgressHistory", "ProgressId", "INTEGER NULL", "", true);
            }

            // These two calls run on every pass through UpgradeDB, after all the column calls
            // above and whatever those calls returned.
            DBHandler.AlterAuditFieldsLang();
            DBHandler.PopulateC1LegislationSystemId();
        }

		bool applicationActivated;
    	/// <summary>
    	/// splitterDistance starts at 0, and panelResizeAct and auditUpdateOK start true, unlike
    	/// most flags in this class, which start false.
    	/// </summary>
    	int splitterDistance = 0;
    	bool panelResizeAct = true;
    	bool auditUpdateOK = true;
		
		/// <summary>
		/// Relative widths given as fractions. Section, subsection and fields panel total 0.98. The
		/// twelve per-column fractions after them total 1.14, or 0.80 without the five C1 columns.
		/// </summary>
		private const double defaultRelativeAuditSectionNameWidth  = 0.08;
		private const double defaultRelativeAuditSubsectionNameWidth   = 0.08;
        private const double defaultRelativeAuditFieldsPanelWidth = 0.82;
        private const double defaultRelativeAuditFieldDescriptionWidth = 0.18;
        private const double defaultRelativeAuditC1ComplianceWidth = 0.10;
        private const double defaultRelativeAuditFindingsWidth = 0.26;
        private const double defaultRelativeAuditC1ProgressWidth = 0.06;
		private const double defaultRelativeAuditRatingWidth   = 0.02;
        private const double defaultRelativeAuditC1ResponsibleWidth = 0.06;
        private const double defaultRelativeAuditC1DeadlineWidth = 0.06;
        private const double defaultRelativeAuditC1CompletionDateWidth = 0.06;
        private const double defaultRelativeAuditRecommendationWidth = 0.13;
        private const double defaultRelativeAuditCommentsWidth = 0.11;
        private const double defaultRelativeAuditReferencesWidth = 0.08;
        private const double defaultRelativeAuditAttachmentsNumWidth = 0.02;
        
        /// <summary>
        /// Pixel widths matching the relative constants one for one, all starting at 0;
        /// gridWidthChangeAct and forceResizeRows both start false.
        /// </summary>
        int auditSectionNameWidth = 0;
		int auditSubsectionNameWidth  = 0;
        int auditFieldsPanelWidth = 0;
		int auditFieldDescriptionWidth = 0;
		int auditC1ComplianceWidth = 0;
		int auditFindingsWidth = 0;
		int auditC1ProgressWidth = 0;
		int auditRatingWidth   = 0;
        int auditC1ResponsibleWidth = 0;
        int auditC1DeadlineWidth = 0;
        int auditC1CompletionDateWidth = 0;
        int auditRecommendationWidth = 0;
		int auditCommentsWidth = 0;
		int auditReferencesWidth = 0;
        int auditAttachmentsNumWidth = 0;
        bool gridWidthChangeAct = false;
        bool forceResizeRows;

        /// <summary>
        /// Fixed starting widths for the participant columns: 120 for the name, title, company and
        /// function columns, and 100 for the two date columns.
        /// </summary>
        int auditParticipantFirstNameWidth = 120;
        int auditParticipantLastNameWidth = 120;
        int auditParticipantTitleWidth = 120;
        int auditParticipantFromDateWidth = 100;
        int auditParticipantToDateWidth = 100;
        int auditParticipantCompanyWidth = 120;
        int auditParticipantFunctionWidth = 120;

        /// <summary>
        /// Joins two resource strings as title, space, v and version, so a title T with version N
        /// gives the caption "T vN".
        /// </summary>
        string applicationTitle = Properties.Resources.ApplicationTitle + " v" + Properties.Resources.ApplicationVersion;
   

		/// <summary>
		/// Copy and output options, all starting false.
		/// </summary>
		bool optionCopyFindings = false;
		bool optionCopyRatings = false;
		bool optionCopyRecommendations = false;
		bool optionIncludeRecommendations = false;
        bool optionCopyComments = false;
        bool optionCopyAttachments = false;
 		bool optionPDFOutput = false;

		/// <summary>
		/// Report section options, likewise all starting false.
		/// </summary>
		bool optionReportCoverPage = false;
		bool optionReportGeneralData = false;
		bool optionReportGraph1 = false;
		bool optionReportGraph2 = false;
		bool optionReportGraph3 = false;
		bool optionReportDetails = false;
		bool optionReportRatings = false;
		bool optionReportRecommendations = false;
        bool optionReportComments = false;
        bool optionReportReferences = false;
		bool optionReportPDFOutput = false;
        /// <summary>
        /// One flag named after each combo, including the audit functions combo and the two C1
        /// combos; all start false.
        /// </summary>
        bool auditFunctionsComboAct = false;
        bool sectionsComboAct = false;
        bool subsectionsComboAct = false;
        bool fieldsComboAct = false;
        bool ratingsComboAct = false;
        bool ProgressComboAct = false;
        bool deadlinesComboAct = false;

        /// <summary>
        /// origCellValue starts empty, and the three current-row indexes start at -1, below any
        /// valid zero-based row index.
        /// </summary>
        string origCellValue = "";
        int curSectionRow = -1;
        int curSubsectionRow = -1;
        int curFieldRow = -1;
        /// <summary>
        /// appDeactivationCode starts empty; activationStatusLabelParams has no initializer, so it
        /// stays null until assigned.
        /// </summary>
        string appDeactivationCode = "";
        bool c1CompletionDateChangeAct = false;
        string[] activationStatusLabelParams;

        /// <summary>
        /// Created with the form, before the constructor body runs.
        /// </summary>
        CompanyStructure str = new CompanyStructure();
        /// <summary>
        /// Controls created as fields, so they already exist when the constructor body configures
        /// them. aC1ProgressComboBox and aC1DeadlinesComboBox are the two that the constructor
        /// leaves with default settings.
        /// </summary>
        System.Windows.Forms.ComboBox aSectionComboBox = new System.Windows.Forms.ComboBox();
        System.Windows.Forms.ComboBox aSubsectionComboBox = new System.Windows.Forms.ComboBox();
        /// <summary>
        /// Starts as an empty button collection.
        /// </summary>
        Collection<System.Windows.Forms.Button> AddSubsectionButton = new Collection<System.Windows.Forms.Button>();
        ComboBox aFieldsComboBox = new ComboBox();
        ComboBox aRatingsComboBox = new ComboBox();
        ComboBox aC1ProgressComboBox = new ComboBox();
        ComboBox aC1DeadlinesComboBox = new ComboBox();
        /// <summary>
        /// Starts empty; both keys and values are integers.
        /// </summary>
        Dictionary<int, int> ratingDeadlines = new Dictionary<int, int>();

   		//Application Languages
        private Collection<SafetyAuditTypes.LanguageType> NatLangs = new Collection<SafetyAuditTypes.LanguageType>();
        /// <summary>
        /// Labels are looked up by string key and messages by position; the ENG set below repeats
        /// the same three shapes as this Nat set.
        /// </summary>
        private Dictionary<string, string> NatApplicationLabels = new Dictionary<string, string>();
        private Collection<string> NatApplicationMessages = new Collection<string>();
        private Collection<SafetyAuditTypes.LanguageType> ENGLangs = new Collection<SafetyAuditTypes.LanguageType>();
        private Dictionary<string, string> ENGApplicationLabels = new Dictionary<string, string>();
        private Collection<string> ENGApplicationMessages = new Collection<string>();
        //Application Form Columns
 		private	Collection<System.Windows.Forms.Panel> auditSectionPanel;			// Panel with rows for an array of questions for a main item of a sub-domain.
		/// <summary>
		/// The per-section collections here have no initializer, so they are null until assigned.
		/// auditPanel and rcPanel share the same three-level nesting, while aSubsectionTextBox,
		/// aFieldsDataGrid and currentFieldRow nest two levels deep.
		/// </summary>
		private Collection<ResizeableControl> rcSectionPanel;			// Panel with rows for an array of questions for a main item of a sub-domain.
		private Collection<Collection<Collection<Panel>>> auditPanel;			// Panel with rows for an array of questions for a main item of a sub-domain.
		private	Collection<Collection<Collection<ResizeableControl>>> rcPanel;			// Panel with rows for an array of questions for a main item of a sub-domain.
		private Collection<System.Windows.Forms.TextBox> aSectionTextBox;				// Label for the section names.
		private List<SafetyAuditTypes.AuditSectionType> aAuditSections;	// List of section names.
		private List<List<SafetyAuditTypes.AuditSubsectionType>> aAuditSubsections;	// List of subsection AuditSubsection.
		private Collection<Collection<System.Windows.Forms.TextBox>> aSubsectionTextBox;				// Label for the subsection names.
        private Collection<Collection<DataGridView>> aFieldsDataGrid;		// Data grid of questions.
        private Collection<Collection<int>> currentFieldRow;

        /// <summary>
        /// selectedNode has no initializer and the three copy nodes are set to null explicitly, so
        /// all four start null.
        /// </summary>
        System.Windows.Forms.TreeNode selectedNode;
        System.Windows.Forms.TreeNode copyProjectNode = null;
        System.Windows.Forms.TreeNode copySiteNode = null;
        System.Windows.Forms.TreeNode copyAuditNode = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip menuToolStrip;
        private System.Windows.Forms.ToolStripButton OpenFileButton;
        private System.Windows.Forms.ToolStripButton NewFileButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton HSEProtocolsButton;
        private System.Windows.Forms.ToolStripButton RatingsButton;
        private System.Windows.Forms.ToolStripButton ApplicationLabelsButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton HelpButton;
        private System.Windows.Forms.ToolStripButton AboutButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton ExitButton;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripButton SettingsButton;
        private System.Windows.Forms.ToolStripSplitButton PrintButton;
        private System.Windows.Forms.ToolStripButton AuditFunctionsButton;
        private System.Windows.Forms.ToolStripButton DeadlinesButton;
        private System.Windows.Forms.ToolStripSplitButton SelectLanguageButton;
        private System.Windows.Forms.ImageList TreeImageList;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView CompanyTree;
        private System.Windows.Forms.TabControl AuditTabControl;
        private System.Windows.Forms.TabPage GeneralDataTabPage;
        private System.Windows.Forms.TabPage QuestionnaireTabPage;
        private System.Windows.Forms.ToolStripSplitButton FontSizeButton;
        private System.Windows.Forms.ToolStripMenuItem FontSizeMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem FontSizeMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem FontSizeMenuItem12;
        private System.Windows.Forms.ToolStripMenuItem FontSizeMenuItem14;
        private System.Windows.Forms.ImageList MenuImageList;
        private System.Windows.Forms.PictureBox BackgroundLogo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripStatusLabel UserNameLabel;
        private System.Windows.Forms.Panel EndDatePanel;
        private System.Windows.Forms.DateTimePicker EndDateDateTimePicker;
        private System.Windows.Forms.Label EndDateLabel;
        private System.Windows.Forms.Panel StartDatePanel;
        private System.Windows.Forms.DateTimePicker StartDateDateTimePicker;
        private System.Windows.Forms.Label StartDateLabel;
        private System.Windows.Forms.Panel AuditNumPanel;
        private System.Windows.Forms.Label AuditNumberText;
        private System.Windows.Forms.Label AuditNumberLabel;
        private System.Windows.Forms.Button NewAuditCancelButton;
        private System.Windows.Forms.Button AuditInsertButton;
        private System.Windows.Forms.Label AuditParticipantsLabel;
        private System.Windows.Forms.Panel AuditParticipantsPanel;
        private System.Windows.Forms.Button AddSectionButton;
        private System.Windows.Forms.ImageList LinkedFileImageList;
        private System.Windows.Forms.ToolTip ToolTip1;
        private System.Windows.Forms.ToolStripMenuItem FontSizeMenuItem9;
        private System.Windows.Forms.ToolStripButton AuditTrailButton;
        private System.Windows.Forms.ImageList PDFFileImageList;
        private System.Windows.Forms.ToolStripMenuItem CARToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AuditReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printAllRAsInThisFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton CloseFileButton;
        private System.Windows.Forms.ImageList ToggleTreeViewImageList;
        private System.Windows.Forms.Button ToggleShowTreeButton;
        private System.Windows.Forms.Panel AuditBackPanel;
        private System.Windows.Forms.TextBox aSectionLabel;
        private System.Windows.Forms.TextBox aFieldsLabel;
        private System.Windows.Forms.TextBox aSubsectionLabel;
        private System.Windows.Forms.TextBox aFieldFindingsLabel;
        private System.Windows.Forms.TextBox aFieldCommentsLabel;
        private System.Windows.Forms.TextBox aFieldRecommendationLabel;
        private System.Windows.Forms.TextBox aFieldRatingsLabel;
        private System.Windows.Forms.TextBox aFieldReferencesLabel;
        private System.Windows.Forms.ToolStripStatusLabel ActivationStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel dummySpringLabel;
        private System.Windows.Forms.Panel OtherPanel;
        private System.Windows.Forms.Label OtherLabel;
        private System.Windows.Forms.TextBox OtherTextBox;
        private System.Windows.Forms.Panel WeatherConditionsPanel;
        private System.Windows.Forms.Label WeatherConditionsLabel;
        private System.Windows.Forms.TextBox WeatherConditionsTextBox;
        private System.Windows.Forms.Panel AuditeePanel;
        private System.Windows.Forms.Label AuditeeLabel;
        private System.Windows.Forms.TextBox AuditeeTextBox;
        private System.Windows.Forms.Panel LegislationUsedPanel;
        private System.Windows.Forms.ComboBox LegislationComboBox;
        private System.Windows.Forms.Label Legislationlabel;
        /// <summary>
        /// The grid that the constructor hands to MonoGrid along with its cell-value-changed
        /// handler.
        /// </summary>
        private System.Windows.Forms.DataGridView AuditParticipantsDataGrid;
        private System.Windows.Forms.ComboBox AuditFunctionsComboBox;
        private System.Windows.Forms.TextBox aAttachmentsNumLabel;
        private System.Windows.Forms.Panel FillerPanel;
        private System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.Panel FieldBackPanel;
        private System.Windows.Forms.TextBox aFieldDescriptionLabel;
        private System.Windows.Forms.Button RestoreItemSizeButton;
        private System.Windows.Forms.ToolStripStatusLabel ApplicationDeactivationLabel;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripButton C1ProgressButton;
        private System.Windows.Forms.TextBox aFieldC1CompletionDateLabel;
        private System.Windows.Forms.TextBox aFieldC1DeadlineLabel;
        private System.Windows.Forms.TextBox aFieldC1ResponsibleLabel;
        private System.Windows.Forms.TextBox aFieldC1ProgressLabel;
        private System.Windows.Forms.TextBox aFieldC1ComplianceLabel;
        private System.Windows.Forms.ToolStripMenuItem C1AuditReportToolStripMenuItem;
        private System.Windows.Forms.DateTimePicker C1CompletionDateTimePicker;
        private System.Windows.Forms.ToolStripButton C1LegislationButton;
        private System.Windows.Forms.CheckedListBox C1AuditeesListBox;
        private System.Windows.Forms.TextBox C1AuditeeListTextBox;

        #region trial
        /// <summary>
        /// Initialized when the form is constructed, so until reassigned it holds the form's
        /// creation time rather than any later moment.
        /// </summary>
        private DateTime trialEndDate = DateTime.Now;
        #endregion
	}
}
