namespace SafetyAudit
{
    partial class MainForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// The control fields are declared in MainForm.cs and Dispose is in MainForm.ControlEvents.cs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuToolStrip = new System.Windows.Forms.ToolStrip();
            this.OpenFileButton = new System.Windows.Forms.ToolStripButton();
            this.NewFileButton = new System.Windows.Forms.ToolStripButton();
            this.CloseFileButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.PrintButton = new System.Windows.Forms.ToolStripSplitButton();
            this.CARToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AuditReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.C1AuditReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.printAllRAsInThisFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.SettingsButton = new System.Windows.Forms.ToolStripButton();
            this.AuditFunctionsButton = new System.Windows.Forms.ToolStripButton();
            this.RatingsButton = new System.Windows.Forms.ToolStripButton();
            this.DeadlinesButton = new System.Windows.Forms.ToolStripButton();
            this.HSEProtocolsButton = new System.Windows.Forms.ToolStripButton();
            this.C1ProgressButton = new System.Windows.Forms.ToolStripButton();
            this.C1LegislationButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.AuditTrailButton = new System.Windows.Forms.ToolStripButton();
            this.ApplicationLabelsButton = new System.Windows.Forms.ToolStripButton();
            this.SelectLanguageButton = new System.Windows.Forms.ToolStripSplitButton();
            this.FontSizeButton = new System.Windows.Forms.ToolStripSplitButton();
            this.FontSizeMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
            this.FontSizeMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
            this.FontSizeMenuItem10 = new System.Windows.Forms.ToolStripMenuItem();
            this.FontSizeMenuItem12 = new System.Windows.Forms.ToolStripMenuItem();
            this.FontSizeMenuItem14 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.HelpButton = new System.Windows.Forms.ToolStripButton();
            this.AboutButton = new System.Windows.Forms.ToolStripButton();
            this.ExitButton = new System.Windows.Forms.ToolStripButton();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.UserNameLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.dummySpringLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.ActivationStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.ApplicationDeactivationLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.TreeImageList = new System.Windows.Forms.ImageList(this.components);
            this.ToggleTreeViewImageList = new System.Windows.Forms.ImageList(this.components);
            this.MenuImageList = new System.Windows.Forms.ImageList(this.components);
            this.LinkedFileImageList = new System.Windows.Forms.ImageList(this.components);
            this.PDFFileImageList = new System.Windows.Forms.ImageList(this.components);
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.CompanyTree = new System.Windows.Forms.TreeView();
            this.ToggleShowTreeButton = new System.Windows.Forms.Button();
            this.AuditTabControl = new System.Windows.Forms.TabControl();
            this.GeneralDataTabPage = new System.Windows.Forms.TabPage();
            this.AuditNumPanel = new System.Windows.Forms.Panel();
            this.AuditNumberLabel = new System.Windows.Forms.Label();
            this.AuditNumberText = new System.Windows.Forms.Label();
            this.StartDatePanel = new System.Windows.Forms.Panel();
            this.StartDateLabel = new System.Windows.Forms.Label();
            this.StartDateDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.EndDatePanel = new System.Windows.Forms.Panel();
            this.EndDateLabel = new System.Windows.Forms.Label();
            this.EndDateDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.LegislationUsedPanel = new System.Windows.Forms.Panel();
            this.Legislationlabel = new System.Windows.Forms.Label();
            this.LegislationComboBox = new System.Windows.Forms.ComboBox();
            this.AuditeePanel = new System.Windows.Forms.Panel();
            this.AuditeeLabel = new System.Windows.Forms.Label();
            this.AuditeeTextBox = new System.Windows.Forms.TextBox();
            this.C1AuditeesListBox = new System.Windows.Forms.CheckedListBox();
            this.C1AuditeeListTextBox = new System.Windows.Forms.TextBox();
            this.WeatherConditionsPanel = new System.Windows.Forms.Panel();
            this.WeatherConditionsLabel = new System.Windows.Forms.Label();
            this.WeatherConditionsTextBox = new System.Windows.Forms.TextBox();
            this.OtherPanel = new System.Windows.Forms.Panel();
            this.OtherLabel = new System.Windows.Forms.Label();
            this.OtherTextBox = new System.Windows.Forms.TextBox();
            this.AuditParticipantsLabel = new System.Windows.Forms.Label();
            this.AuditParticipantsPanel = new System.Windows.Forms.Panel();
            this.AuditFunctionsComboBox = new System.Windows.Forms.ComboBox();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.AuditParticipantsDataGrid = new System.Windows.Forms.DataGridView();
            this.AuditInsertButton = new System.Windows.Forms.Button();
            this.NewAuditCancelButton = new System.Windows.Forms.Button();
            this.QuestionnaireTabPage = new System.Windows.Forms.TabPage();
            this.aSectionLabel = new System.Windows.Forms.TextBox();
            this.aSubsectionLabel = new System.Windows.Forms.TextBox();
            this.aFieldsLabel = new System.Windows.Forms.TextBox();
            this.AddSectionButton = new System.Windows.Forms.Button();
            this.RestoreItemSizeButton = new System.Windows.Forms.Button();
            this.aFieldDescriptionLabel = new System.Windows.Forms.TextBox();
            this.FieldBackPanel = new System.Windows.Forms.Panel();
            this.aFieldC1ComplianceLabel = new System.Windows.Forms.TextBox();
            this.aFieldFindingsLabel = new System.Windows.Forms.TextBox();
            this.aFieldC1ProgressLabel = new System.Windows.Forms.TextBox();
            this.aFieldRatingsLabel = new System.Windows.Forms.TextBox();
            this.aFieldC1ResponsibleLabel = new System.Windows.Forms.TextBox();
            this.aFieldC1DeadlineLabel = new System.Windows.Forms.TextBox();
            this.aFieldC1CompletionDateLabel = new System.Windows.Forms.TextBox();
            this.aFieldRecommendationLabel = new System.Windows.Forms.TextBox();
            this.aFieldCommentsLabel = new System.Windows.Forms.TextBox();
            this.aFieldReferencesLabel = new System.Windows.Forms.TextBox();
            this.aAttachmentsNumLabel = new System.Windows.Forms.TextBox();
            this.FillerPanel = new System.Windows.Forms.Panel();
            this.AuditBackPanel = new System.Windows.Forms.Panel();
            this.C1CompletionDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.BackgroundLogo = new System.Windows.Forms.PictureBox();
            this.menuToolStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.AuditTabControl.SuspendLayout();
            this.GeneralDataTabPage.SuspendLayout();
            this.AuditNumPanel.SuspendLayout();
            this.StartDatePanel.SuspendLayout();
            this.EndDatePanel.SuspendLayout();
            this.LegislationUsedPanel.SuspendLayout();
            this.AuditeePanel.SuspendLayout();
            this.WeatherConditionsPanel.SuspendLayout();
            this.OtherPanel.SuspendLayout();
            this.AuditParticipantsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AuditParticipantsDataGrid)).BeginInit();
            this.QuestionnaireTabPage.SuspendLayout();
            this.FieldBackPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BackgroundLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // menuToolStrip
            // 
            this.menuToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.OpenFileButton,
            this.NewFileButton,
            this.CloseFileButton,
            this.toolStripSeparator1,
            this.PrintButton,
            this.toolStripSeparator2,
            this.SettingsButton,
            this.AuditFunctionsButton,
            this.RatingsButton,
            this.DeadlinesButton,
            this.HSEProtocolsButton,
            this.C1ProgressButton,
            this.C1LegislationButton,
            this.toolStripSeparator3,
            this.AuditTrailButton,
            this.ApplicationLabelsButton,
            this.SelectLanguageButton,
            this.FontSizeButton,
            this.toolStripSeparator4,
            this.HelpButton,
            this.AboutButton,
            this.ExitButton});
            this.menuToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.menuToolStrip.Location = new System.Drawing.Point(0, 0);
            this.menuToolStrip.Name = "menuToolStrip";
            this.menuToolStrip.Size = new System.Drawing.Size(1084, 25);
            this.menuToolStrip.TabIndex = 0;
            this.menuToolStrip.Text = "menuToolStrip";
            // 
            // OpenFileButton
            // 
            this.OpenFileButton.Name = "OpenFileButton";
            this.OpenFileButton.Size = new System.Drawing.Size(40, 22);
            this.OpenFileButton.Text = "Open";
            this.OpenFileButton.Click += new System.EventHandler(this.OpenFileButton_Click);
            // 
            // NewFileButton
            // 
            this.NewFileButton.Name = "NewFileButton";
            this.NewFileButton.Size = new System.Drawing.Size(35, 22);
            this.NewFileButton.Text = "New";
            this.NewFileButton.Click += new System.EventHandler(this.NewFileButton_Click);
            // 
            // CloseFileButton
            // 
            this.CloseFileButton.Name = "CloseFileButton";
            this.CloseFileButton.Size = new System.Drawing.Size(40, 22);
            this.CloseFileButton.Text = "Close";
            this.CloseFileButton.Click += new System.EventHandler(this.CloseFileButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // PrintButton
            // 
            this.PrintButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CARToolStripMenuItem,
            this.AuditReportToolStripMenuItem,
            this.C1AuditReportToolStripMenuItem,
            this.toolStripSeparator5,
            this.printAllRAsInThisFileToolStripMenuItem});
            this.PrintButton.Name = "PrintButton";
            this.PrintButton.Size = new System.Drawing.Size(48, 22);
            this.PrintButton.Text = "Print";
            this.PrintButton.ButtonClick += new System.EventHandler(this.PrintButton_ButtonClick);
            // 
            // CARToolStripMenuItem
            // 
            this.CARToolStripMenuItem.Name = "CARToolStripMenuItem";
            this.CARToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.CARToolStripMenuItem.Text = "CAR";
            this.CARToolStripMenuItem.Click += new System.EventHandler(this.CARToolStripMenuItem_Click);
            // 
            // AuditReportToolStripMenuItem
            // 
            this.AuditReportToolStripMenuItem.Name = "AuditReportToolStripMenuItem";
            this.AuditReportToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.AuditReportToolStripMenuItem.Text = "Audit Report";
            this.AuditReportToolStripMenuItem.Click += new System.EventHandler(this.AuditReportToolStripMenuItem_Click);
            // 
            // C1AuditReportToolStripMenuItem
            // 
            this.C1AuditReportToolStripMenuItem.Name = "C1AuditReportToolStripMenuItem";
            this.C1AuditReportToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.C1AuditReportToolStripMenuItem.Text = "Internal Audit Report...";
            this.C1AuditReportToolStripMenuItem.Click += new System.EventHandler(this.C1AuditReportToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(197, 6);
            this.toolStripSeparator5.Visible = false;
            // 
            // printAllRAsInThisFileToolStripMenuItem
            // 
            this.printAllRAsInThisFileToolStripMenuItem.Name = "printAllRAsInThisFileToolStripMenuItem";
            this.printAllRAsInThisFileToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.printAllRAsInThisFileToolStripMenuItem.Text = "Print all audits in this file";
            this.printAllRAsInThisFileToolStripMenuItem.Visible = false;
            this.printAllRAsInThisFileToolStripMenuItem.Click += new System.EventHandler(this.printAllRAsInThisFileToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // SettingsButton
            // 
            this.SettingsButton.Name = "SettingsButton";
            this.SettingsButton.Size = new System.Drawing.Size(53, 22);
            this.SettingsButton.Text = "Settings";
            this.SettingsButton.Click += new System.EventHandler(this.SettingsButton_Click);
            // 
            // AuditFunctionsButton
            // 
            this.AuditFunctionsButton.Name = "AuditFunctionsButton";
            this.AuditFunctionsButton.Size = new System.Drawing.Size(95, 22);
            this.AuditFunctionsButton.Text = "Audit Functions";
            this.AuditFunctionsButton.Click += new System.EventHandler(this.AuditFunctionsButton_Click);
            // 
            // RatingsButton
            // 
            this.RatingsButton.Name = "RatingsButton";
            this.RatingsButton.Size = new System.Drawing.Size(50, 22);
            this.RatingsButton.Text = "Ratings";
            this.RatingsButton.Click += new System.EventHandler(this.RatingsButton_Click);
            // 
            // DeadlinesButton
            // 
            this.DeadlinesButton.Name = "DeadlinesButton";
            this.DeadlinesButton.Size = new System.Drawing.Size(62, 22);
            this.DeadlinesButton.Text = "Deadlines";
            this.DeadlinesButton.Click += new System.EventHandler(this.DeadlinesButton_Click);
            // 
            // HSEProtocolsButton
            // 
            this.HSEProtocolsButton.Name = "HSEProtocolsButton";
            this.HSEProtocolsButton.Size = new System.Drawing.Size(84, 22);
            this.HSEProtocolsButton.Text = "HSE Protocols";
            this.HSEProtocolsButton.Click += new System.EventHandler(this.HSEProtocolsButton_Click);
            // 
            // C1ProgressButton
            // 
            this.C1ProgressButton.Name = "C1ProgressButton";
            this.C1ProgressButton.Size = new System.Drawing.Size(56, 22);
            this.C1ProgressButton.Text = "Progress";
            this.C1ProgressButton.Click += new System.EventHandler(this.C1ProgressButton_Click);
            // 
            // C1LegislationButton
            // 
            this.C1LegislationButton.Name = "C1LegislationButton";
            this.C1LegislationButton.Size = new System.Drawing.Size(67, 22);
            this.C1LegislationButton.Text = "Legislation";
            this.C1LegislationButton.Visible = false;
            this.C1LegislationButton.Click += new System.EventHandler(this.C1LegislationButton_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // AuditTrailButton
            // 
            this.AuditTrailButton.Name = "AuditTrailButton";
            this.AuditTrailButton.Size = new System.Drawing.Size(66, 22);
            this.AuditTrailButton.Text = "Audit Trail";
            this.AuditTrailButton.Click += new System.EventHandler(this.AuditTrailButton_Click);
            // 
            // ApplicationLabelsButton
            // 
            this.ApplicationLabelsButton.Name = "ApplicationLabelsButton";
            this.ApplicationLabelsButton.Size = new System.Drawing.Size(44, 22);
            this.ApplicationLabelsButton.Text = "Labels";
            this.ApplicationLabelsButton.Click += new System.EventHandler(this.ApplicationLabelsButton_Click);
            // 
            // SelectLanguageButton
            // 
            this.SelectLanguageButton.Name = "SelectLanguageButton";
            this.SelectLanguageButton.Size = new System.Drawing.Size(75, 22);
            this.SelectLanguageButton.Text = "Language";
            this.SelectLanguageButton.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.SelectLanguageButton_DropDownItemClicked);
            // 
            // FontSizeButton
            // 
            this.FontSizeButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FontSizeMenuItem8,
            this.FontSizeMenuItem9,
            this.FontSizeMenuItem10,
            this.FontSizeMenuItem12,
            this.FontSizeMenuItem14});
            this.FontSizeButton.Name = "FontSizeButton";
            this.FontSizeButton.Size = new System.Drawing.Size(74, 22);
            this.FontSizeButton.Text = "Font Size";
            this.FontSizeButton.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.FontSizeButton_DropDownItemClicked);
            // 
            // FontSizeMenuItem8
            // 
            this.FontSizeMenuItem8.Name = "FontSizeMenuItem8";
            this.FontSizeMenuItem8.Size = new System.Drawing.Size(86, 22);
            this.FontSizeMenuItem8.Text = "8";
            // 
            // FontSizeMenuItem9
            // 
            this.FontSizeMenuItem9.Name = "FontSizeMenuItem9";
            this.FontSizeMenuItem9.Size = new System.Drawing.Size(86, 22);
            this.FontSizeMenuItem9.Text = "9";
            // 
            // FontSizeMenuItem10
            // 
            this.FontSizeMenuItem10.Name = "FontSizeMenuItem10";
            this.FontSizeMenuItem10.Size = new System.Drawing.Size(86, 22);
            this.FontSizeMenuItem10.Text = "10";
            // 
            // FontSizeMenuItem12
            // 
            this.FontSizeMenuItem12.Name = "FontSizeMenuItem12";
            this.FontSizeMenuItem12.Size = new System.Drawing.Size(86, 22);
            this.FontSizeMenuItem12.Text = "12";
            // 
            // FontSizeMenuItem14
            // 
            this.FontSizeMenuItem14.Name = "FontSizeMenuItem14";
            this.FontSizeMenuItem14.Size = new System.Drawing.Size(86, 22);
            this.FontSizeMenuItem14.Text = "14";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // HelpButton
            // 
            this.HelpButton.Name = "HelpButton";
            this.HelpButton.Size = new System.Drawing.Size(36, 22);
            this.HelpButton.Text = "Help";
            this.HelpButton.Click += new System.EventHandler(this.HelpButton_Click);
            // 
            // AboutButton
            // 
            this.AboutButton.Name = "AboutButton";
            this.AboutButton.Size = new System.Drawing.Size(44, 22);
            this.AboutButton.Text = "About";
            this.AboutButton.Click += new System.EventHandler(this.AboutButton_Click);
            // 
            // ExitButton
            // 
            this.ExitButton.Name = "ExitButton";
            this.ExitButton.Size = new System.Drawing.Size(29, 22);
            this.ExitButton.Text = "Exit";
            this.ExitButton.Click += new System.EventHandler(this.ExitButton_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.UserNameLabel,
            this.dummySpringLabel,
            this.ActivationStatusLabel,
            this.ApplicationDeactivationLabel,
            this.toolStripStatusLabel1});
            this.statusStrip.Location = new System.Drawing.Point(0, 678);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(1084, 22);
            this.statusStrip.TabIndex = 2;
            this.statusStrip.Text = "statusStrip";
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.Name = "UserNameLabel";
            this.UserNameLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // dummySpringLabel
            // 
            this.dummySpringLabel.Name = "dummySpringLabel";
            this.dummySpringLabel.Size = new System.Drawing.Size(1069, 17);
            this.dummySpringLabel.Spring = true;
            // 
            // ActivationStatusLabel
            // 
            this.ActivationStatusLabel.IsLink = true;
            this.ActivationStatusLabel.Name = "ActivationStatusLabel";
            this.ActivationStatusLabel.Size = new System.Drawing.Size(0, 17);
            this.ActivationStatusLabel.Click += new System.EventHandler(this.ActivationStatusLabel_Click);
            // 
            // ApplicationDeactivationLabel
            // 
            this.ApplicationDeactivationLabel.IsLink = true;
            this.ApplicationDeactivationLabel.Name = "ApplicationDeactivationLabel";
            this.ApplicationDeactivationLabel.Size = new System.Drawing.Size(65, 17);
            this.ApplicationDeactivationLabel.Text = "Deactivate";
            this.ApplicationDeactivationLabel.Visible = false;
            this.ApplicationDeactivationLabel.Click += new System.EventHandler(this.ApplicationDeactivationLabel_Click);
            this.ApplicationDeactivationLabel.MouseHover += new System.EventHandler(this.ApplicationDeactivationLabel_MouseHover);
            this.ApplicationDeactivationLabel.MouseLeave += new System.EventHandler(this.ApplicationDeactivationLabel_MouseLeave);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // TreeImageList
            // 
            this.TreeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.TreeImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.TreeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.TreeImageList.Images.Add(new System.Drawing.Bitmap(16, 16));
            this.TreeImageList.Images.Add(new System.Drawing.Bitmap(16, 16));
            this.TreeImageList.Images.Add(new System.Drawing.Bitmap(16, 16));
            this.TreeImageList.Images.Add(new System.Drawing.Bitmap(16, 16));
            this.TreeImageList.Images.Add(new System.Drawing.Bitmap(16, 16));
            // 
            // ToggleTreeViewImageList
            // 
            this.ToggleTreeViewImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ToggleTreeViewImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.ToggleTreeViewImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.ToggleTreeViewImageList.Images.Add(new System.Drawing.Bitmap(16, 16));
            this.ToggleTreeViewImageList.Images.Add(new System.Drawing.Bitmap(16, 16));
            // 
            // MenuImageList
            // 
            this.MenuImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.MenuImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.MenuImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // LinkedFileImageList
            // 
            this.LinkedFileImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.LinkedFileImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.LinkedFileImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // PDFFileImageList
            // 
            this.PDFFileImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.PDFFileImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.PDFFileImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.CompanyTree);
            this.splitContainer1.Panel1MinSize = 0;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.ToggleShowTreeButton);
            this.splitContainer1.Panel2.Controls.Add(this.AuditTabControl);
            this.splitContainer1.Panel2.Controls.Add(this.BackgroundLogo);
            this.splitContainer1.Size = new System.Drawing.Size(1084, 653);
            this.splitContainer1.SplitterDistance = 270;
            this.splitContainer1.TabIndex = 1;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // CompanyTree
            // 
            this.CompanyTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CompanyTree.HideSelection = false;
            this.CompanyTree.ImageIndex = 0;
            this.CompanyTree.ImageList = this.TreeImageList;
            this.CompanyTree.Location = new System.Drawing.Point(0, 0);
            this.CompanyTree.Name = "CompanyTree";
            this.CompanyTree.SelectedImageIndex = 0;
            this.CompanyTree.ShowNodeToolTips = true;
            this.CompanyTree.Size = new System.Drawing.Size(270, 653);
            this.CompanyTree.TabIndex = 0;
            this.CompanyTree.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.CompanyTree_BeforeCollapse);
            this.CompanyTree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.CompanyTree_BeforeExpand);
            this.CompanyTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.CompanyTree_AfterSelect);
            this.CompanyTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.CompanyTree_NodeMouseClick);
            // 
            // ToggleShowTreeButton
            // 
            this.ToggleShowTreeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ToggleShowTreeButton.Location = new System.Drawing.Point(0, 629);
            this.ToggleShowTreeButton.Name = "ToggleShowTreeButton";
            this.ToggleShowTreeButton.Size = new System.Drawing.Size(40, 20);
            this.ToggleShowTreeButton.TabIndex = 2;
            this.ToggleShowTreeButton.TabStop = false;
            this.ToggleShowTreeButton.Tag = "Hide";
            this.ToggleShowTreeButton.Text = "Tree";
            this.ToggleShowTreeButton.UseVisualStyleBackColor = true;
            this.ToggleShowTreeButton.Visible = false;
            this.ToggleShowTreeButton.Click += new System.EventHandler(this.ToggleShowTreeButton_Click);
            // 
            // AuditTabControl
            // 
            this.AuditTabControl.Controls.Add(this.GeneralDataTabPage);
            this.AuditTabControl.Controls.Add(this.QuestionnaireTabPage);
            this.AuditTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AuditTabControl.Location = new System.Drawing.Point(0, 0);
            this.AuditTabControl.Name = "AuditTabControl";
            this.AuditTabControl.SelectedIndex = 0;
            this.AuditTabControl.Size = new System.Drawing.Size(810, 653);
            this.AuditTabControl.TabIndex = 1;
            this.AuditTabControl.Visible = false;
            this.AuditTabControl.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.RATabControl_Selecting);
            // 
            // GeneralDataTabPage
            // 
            this.GeneralDataTabPage.Controls.Add(this.AuditNumPanel);
            this.GeneralDataTabPage.Controls.Add(this.StartDatePanel);
            this.GeneralDataTabPage.Controls.Add(this.EndDatePanel);
            this.GeneralDataTabPage.Controls.Add(this.LegislationUsedPanel);
            this.GeneralDataTabPage.Controls.Add(this.AuditeePanel);
            this.GeneralDataTabPage.Controls.Add(this.WeatherConditionsPanel);
            this.GeneralDataTabPage.Controls.Add(this.OtherPanel);
            this.GeneralDataTabPage.Controls.Add(this.AuditParticipantsLabel);
            this.GeneralDataTabPage.Controls.Add(this.AuditParticipantsPanel);
            this.GeneralDataTabPage.Controls.Add(this.AuditInsertButton);
            this.GeneralDataTabPage.Controls.Add(this.NewAuditCancelButton);
            this.GeneralDataTabPage.Location = new System.Drawing.Point(4, 22);
            this.GeneralDataTabPage.Name = "GeneralDataTabPage";
            this.GeneralDataTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.GeneralDataTabPage.Size = new System.Drawing.Size(802, 627);
            this.GeneralDataTabPage.TabIndex = 0;
            this.GeneralDataTabPage.Text = "General data";
            this.GeneralDataTabPage.UseVisualStyleBackColor = true;
            // 
            // AuditNumPanel
            // 
            this.AuditNumPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AuditNumPanel.Controls.Add(this.AuditNumberLabel);
            this.AuditNumPanel.Controls.Add(this.AuditNumberText);
            this.AuditNumPanel.Location = new System.Drawing.Point(6, 6);
            this.AuditNumPanel.Name = "AuditNumPanel";
            this.AuditNumPanel.Size = new System.Drawing.Size(790, 26);
            this.AuditNumPanel.TabIndex = 0;
            // 
            // AuditNumberLabel
            // 
            this.AuditNumberLabel.Location = new System.Drawing.Point(3, 5);
            this.AuditNumberLabel.Name = "AuditNumberLabel";
            this.AuditNumberLabel.Size = new System.Drawing.Size(155, 16);
            this.AuditNumberLabel.TabIndex = 0;
            this.AuditNumberLabel.Text = "Audit No.";
            // 
            // AuditNumberText
            // 
            this.AuditNumberText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.AuditNumberText.Location = new System.Drawing.Point(165, 2);
            this.AuditNumberText.Name = "AuditNumberText";
            this.AuditNumberText.Size = new System.Drawing.Size(120, 21);
            this.AuditNumberText.TabIndex = 1;
            this.AuditNumberText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StartDatePanel
            // 
            this.StartDatePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.StartDatePanel.Controls.Add(this.StartDateLabel);
            this.StartDatePanel.Controls.Add(this.StartDateDateTimePicker);
            this.StartDatePanel.Location = new System.Drawing.Point(6, 34);
            this.StartDatePanel.Name = "StartDatePanel";
            this.StartDatePanel.Size = new System.Drawing.Size(790, 26);
            this.StartDatePanel.TabIndex = 1;
            // 
            // StartDateLabel
            // 
            this.StartDateLabel.Location = new System.Drawing.Point(3, 5);
            this.StartDateLabel.Name = "StartDateLabel";
            this.StartDateLabel.Size = new System.Drawing.Size(155, 16);
            this.StartDateLabel.TabIndex = 0;
            this.StartDateLabel.Text = "Start date";
            // 
            // StartDateDateTimePicker
            // 
            this.StartDateDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.StartDateDateTimePicker.Location = new System.Drawing.Point(165, 2);
            this.StartDateDateTimePicker.Name = "StartDateDateTimePicker";
            this.StartDateDateTimePicker.Size = new System.Drawing.Size(120, 20);
            this.StartDateDateTimePicker.TabIndex = 1;
            this.StartDateDateTimePicker.ValueChanged += new System.EventHandler(this.StartDateDateTimePicker_ValueChanged);
            // 
            // EndDatePanel
            // 
            this.EndDatePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EndDatePanel.Controls.Add(this.EndDateLabel);
            this.EndDatePanel.Controls.Add(this.EndDateDateTimePicker);
            this.EndDatePanel.Location = new System.Drawing.Point(6, 62);
            this.EndDatePanel.Name = "EndDatePanel";
            this.EndDatePanel.Size = new System.Drawing.Size(790, 26);
            this.EndDatePanel.TabIndex = 2;
            // 
            // EndDateLabel
            // 
            this.EndDateLabel.Location = new System.Drawing.Point(3, 5);
            this.EndDateLabel.Name = "EndDateLabel";
            this.EndDateLabel.Size = new System.Drawing.Size(155, 16);
            this.EndDateLabel.TabIndex = 0;
            this.EndDateLabel.Text = "End date";
            // 
            // EndDateDateTimePicker
            // 
            this.EndDateDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.EndDateDateTimePicker.Location = new System.Drawing.Point(165, 2);
            this.EndDateDateTimePicker.Name = "EndDateDateTimePicker";
            this.EndDateDateTimePicker.Size = new System.Drawing.Size(120, 20);
            this.EndDateDateTimePicker.TabIndex = 1;
            this.EndDateDateTimePicker.ValueChanged += new System.EventHandler(this.EndDateDateTimePicker_ValueChanged);
            // 
            // LegislationUsedPanel
            // 
            this.LegislationUsedPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.LegislationUsedPanel.Controls.Add(this.Legislationlabel);
            this.LegislationUsedPanel.Controls.Add(this.LegislationComboBox);
            this.LegislationUsedPanel.Location = new System.Drawing.Point(6, 90);
            this.LegislationUsedPanel.Name = "LegislationUsedPanel";
            this.LegislationUsedPanel.Size = new System.Drawing.Size(790, 26);
            this.LegislationUsedPanel.TabIndex = 3;
            // 
            // Legislationlabel
            // 
            this.Legislationlabel.Location = new System.Drawing.Point(3, 5);
            this.Legislationlabel.Name = "Legislationlabel";
            this.Legislationlabel.Size = new System.Drawing.Size(155, 16);
            this.Legislationlabel.TabIndex = 0;
            this.Legislationlabel.Text = "Legislation used";
            // 
            // LegislationComboBox
            // 
            this.LegislationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LegislationComboBox.FormattingEnabled = true;
            this.LegislationComboBox.Location = new System.Drawing.Point(165, 2);
            this.LegislationComboBox.Name = "LegislationComboBox";
            this.LegislationComboBox.Size = new System.Drawing.Size(250, 21);
            this.LegislationComboBox.TabIndex = 1;
            this.LegislationComboBox.SelectedIndexChanged += new System.EventHandler(this.LegislationComboBox_SelectedIndexChanged);
            // 
            // AuditeePanel
            // 
            this.AuditeePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AuditeePanel.Controls.Add(this.AuditeeLabel);
            this.AuditeePanel.Controls.Add(this.C1AuditeesListBox);
            this.AuditeePanel.Controls.Add(this.C1AuditeeListTextBox);
            this.AuditeePanel.Controls.Add(this.AuditeeTextBox);
            this.AuditeePanel.Location = new System.Drawing.Point(6, 118);
            this.AuditeePanel.Name = "AuditeePanel";
            this.AuditeePanel.Size = new System.Drawing.Size(790, 70);
            this.AuditeePanel.TabIndex = 4;
            // 
            // AuditeeLabel
            // 
            this.AuditeeLabel.Location = new System.Drawing.Point(3, 5);
            this.AuditeeLabel.Name = "AuditeeLabel";
            this.AuditeeLabel.Size = new System.Drawing.Size(155, 16);
            this.AuditeeLabel.TabIndex = 0;
            this.AuditeeLabel.Text = "Auditee";
            // 
            // AuditeeTextBox
            // 
            this.AuditeeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AuditeeTextBox.Location = new System.Drawing.Point(165, 2);
            this.AuditeeTextBox.Multiline = true;
            this.AuditeeTextBox.Name = "AuditeeTextBox";
            this.AuditeeTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.AuditeeTextBox.Size = new System.Drawing.Size(620, 64);
            this.AuditeeTextBox.TabIndex = 1;
            // 
            // C1AuditeesListBox
            // 
            this.C1AuditeesListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.C1AuditeesListBox.CheckOnClick = true;
            this.C1AuditeesListBox.FormattingEnabled = true;
            this.C1AuditeesListBox.IntegralHeight = false;
            this.C1AuditeesListBox.Location = new System.Drawing.Point(535, 2);
            this.C1AuditeesListBox.Name = "C1AuditeesListBox";
            this.C1AuditeesListBox.Size = new System.Drawing.Size(250, 64);
            this.C1AuditeesListBox.TabIndex = 2;
            this.C1AuditeesListBox.Visible = false;
            this.C1AuditeesListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.C1AuditeesListBox_ItemCheck);
            // 
            // C1AuditeeListTextBox
            // 
            this.C1AuditeeListTextBox.Location = new System.Drawing.Point(535, 2);
            this.C1AuditeeListTextBox.Name = "C1AuditeeListTextBox";
            this.C1AuditeeListTextBox.Size = new System.Drawing.Size(250, 20);
            this.C1AuditeeListTextBox.TabIndex = 3;
            this.C1AuditeeListTextBox.Visible = false;
            // 
            // WeatherConditionsPanel
            // 
            this.WeatherConditionsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.WeatherConditionsPanel.Controls.Add(this.WeatherConditionsLabel);
            this.WeatherConditionsPanel.Controls.Add(this.WeatherConditionsTextBox);
            this.WeatherConditionsPanel.Location = new System.Drawing.Point(6, 190);
            this.WeatherConditionsPanel.Name = "WeatherConditionsPanel";
            this.WeatherConditionsPanel.Size = new System.Drawing.Size(790, 50);
            this.WeatherConditionsPanel.TabIndex = 5;
            // 
            // WeatherConditionsLabel
            // 
            this.WeatherConditionsLabel.Location = new System.Drawing.Point(3, 5);
            this.WeatherConditionsLabel.Name = "WeatherConditionsLabel";
            this.WeatherConditionsLabel.Size = new System.Drawing.Size(155, 16);
            this.WeatherConditionsLabel.TabIndex = 0;
            this.WeatherConditionsLabel.Text = "Weather conditions";
            // 
            // WeatherConditionsTextBox
            // 
            this.WeatherConditionsTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.WeatherConditionsTextBox.Location = new System.Drawing.Point(165, 2);
            this.WeatherConditionsTextBox.Multiline = true;
            this.WeatherConditionsTextBox.Name = "WeatherConditionsTextBox";
            this.WeatherConditionsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.WeatherConditionsTextBox.Size = new System.Drawing.Size(620, 44);
            this.WeatherConditionsTextBox.TabIndex = 1;
            // 
            // OtherPanel
            // 
            this.OtherPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.OtherPanel.Controls.Add(this.OtherLabel);
            this.OtherPanel.Controls.Add(this.OtherTextBox);
            this.OtherPanel.Location = new System.Drawing.Point(6, 242);
            this.OtherPanel.Name = "OtherPanel";
            this.OtherPanel.Size = new System.Drawing.Size(790, 50);
            this.OtherPanel.TabIndex = 6;
            // 
            // OtherLabel
            // 
            this.OtherLabel.Location = new System.Drawing.Point(3, 5);
            this.OtherLabel.Name = "OtherLabel";
            this.OtherLabel.Size = new System.Drawing.Size(155, 16);
            this.OtherLabel.TabIndex = 0;
            this.OtherLabel.Text = "Other";
            // 
            // OtherTextBox
            // 
            this.OtherTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.OtherTextBox.Location = new System.Drawing.Point(165, 2);
            this.OtherTextBox.Multiline = true;
            this.OtherTextBox.Name = "OtherTextBox";
            this.OtherTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.OtherTextBox.Size = new System.Drawing.Size(620, 44);
            this.OtherTextBox.TabIndex = 1;
            // 
            // AuditParticipantsLabel
            // 
            this.AuditParticipantsLabel.AutoSize = true;
            this.AuditParticipantsLabel.Location = new System.Drawing.Point(9, 298);
            this.AuditParticipantsLabel.Name = "AuditParticipantsLabel";
            this.AuditParticipantsLabel.Size = new System.Drawing.Size(92, 13);
            this.AuditParticipantsLabel.TabIndex = 7;
            this.AuditParticipantsLabel.Text = "Audit participants";
            // 
            // AuditParticipantsPanel
            // 
            this.AuditParticipantsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AuditParticipantsPanel.Controls.Add(this.AuditFunctionsComboBox);
            this.AuditParticipantsPanel.Controls.Add(this.dateTimePicker1);
            this.AuditParticipantsPanel.Controls.Add(this.AuditParticipantsDataGrid);
            this.AuditParticipantsPanel.Location = new System.Drawing.Point(6, 316);
            this.AuditParticipantsPanel.Name = "AuditParticipantsPanel";
            this.AuditParticipantsPanel.Size = new System.Drawing.Size(790, 265);
            this.AuditParticipantsPanel.TabIndex = 8;
            // 
            // AuditFunctionsComboBox
            // 
            this.AuditFunctionsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AuditFunctionsComboBox.FormattingEnabled = true;
            this.AuditFunctionsComboBox.Location = new System.Drawing.Point(20, 40);
            this.AuditFunctionsComboBox.Name = "AuditFunctionsComboBox";
            this.AuditFunctionsComboBox.Size = new System.Drawing.Size(121, 21);
            this.AuditFunctionsComboBox.TabIndex = 1;
            this.AuditFunctionsComboBox.Visible = false;
            this.AuditFunctionsComboBox.SelectedIndexChanged += new System.EventHandler(this.AuditFunctionsComboBox_SelectedIndexChanged);
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker1.Location = new System.Drawing.Point(150, 40);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(100, 20);
            this.dateTimePicker1.TabIndex = 2;
            this.dateTimePicker1.Visible = false;
            this.dateTimePicker1.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
            // 
            // AuditParticipantsDataGrid
            // 
            this.AuditParticipantsDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AuditParticipantsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.AuditParticipantsDataGrid.Location = new System.Drawing.Point(0, 0);
            this.AuditParticipantsDataGrid.Name = "AuditParticipantsDataGrid";
            this.AuditParticipantsDataGrid.Size = new System.Drawing.Size(790, 265);
            this.AuditParticipantsDataGrid.TabIndex = 0;
            this.AuditParticipantsDataGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.AuditParticipantsDataGrid_CellBeginEdit);
            this.AuditParticipantsDataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.AuditParticipantsDataGrid_CellClick);
            this.AuditParticipantsDataGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.AuditParticipantsDataGrid_CellContentClick);
            this.AuditParticipantsDataGrid.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.AuditParticipantsDataGrid_CellEnter);
            this.AuditParticipantsDataGrid.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.AuditParticipantsDataGrid_CellMouseDown);
            this.AuditParticipantsDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.AuditParticipantsDataGrid_CellValueChanged);
            this.AuditParticipantsDataGrid.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.AuditParticipantsDataGrid_ColumnWidthChanged);
            this.AuditParticipantsDataGrid.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.AuditParticipantsDataGrid_UserDeletingRow);
            // 
            // AuditInsertButton
            // 
            this.AuditInsertButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AuditInsertButton.Location = new System.Drawing.Point(171, 590);
            this.AuditInsertButton.Name = "AuditInsertButton";
            this.AuditInsertButton.Size = new System.Drawing.Size(118, 29);
            this.AuditInsertButton.TabIndex = 9;
            this.AuditInsertButton.Text = "Insert";
            this.AuditInsertButton.UseVisualStyleBackColor = true;
            this.AuditInsertButton.Visible = false;
            this.AuditInsertButton.Click += new System.EventHandler(this.AuditInsertButton_Click);
            // 
            // NewAuditCancelButton
            // 
            this.NewAuditCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.NewAuditCancelButton.Location = new System.Drawing.Point(295, 590);
            this.NewAuditCancelButton.Name = "NewAuditCancelButton";
            this.NewAuditCancelButton.Size = new System.Drawing.Size(118, 29);
            this.NewAuditCancelButton.TabIndex = 10;
            this.NewAuditCancelButton.Text = "Cancel";
            this.NewAuditCancelButton.UseVisualStyleBackColor = true;
            this.NewAuditCancelButton.Visible = false;
            this.NewAuditCancelButton.Click += new System.EventHandler(this.NewAuditCancelButton_Click);
            // 
            // QuestionnaireTabPage
            // 
            this.QuestionnaireTabPage.Controls.Add(this.C1CompletionDateTimePicker);
            this.QuestionnaireTabPage.Controls.Add(this.aSectionLabel);
            this.QuestionnaireTabPage.Controls.Add(this.aSubsectionLabel);
            this.QuestionnaireTabPage.Controls.Add(this.aFieldsLabel);
            this.QuestionnaireTabPage.Controls.Add(this.AddSectionButton);
            this.QuestionnaireTabPage.Controls.Add(this.RestoreItemSizeButton);
            this.QuestionnaireTabPage.Controls.Add(this.aFieldDescriptionLabel);
            this.QuestionnaireTabPage.Controls.Add(this.FieldBackPanel);
            this.QuestionnaireTabPage.Controls.Add(this.FillerPanel);
            this.QuestionnaireTabPage.Controls.Add(this.AuditBackPanel);
            this.QuestionnaireTabPage.Location = new System.Drawing.Point(4, 22);
            this.QuestionnaireTabPage.Name = "QuestionnaireTabPage";
            this.QuestionnaireTabPage.Size = new System.Drawing.Size(802, 627);
            this.QuestionnaireTabPage.TabIndex = 1;
            this.QuestionnaireTabPage.Text = "Questionnaire";
            this.QuestionnaireTabPage.UseVisualStyleBackColor = true;
            // 
            // aSectionLabel
            // 
            this.aSectionLabel.Location = new System.Drawing.Point(2, 2);
            this.aSectionLabel.Name = "aSectionLabel";
            this.aSectionLabel.ReadOnly = true;
            this.aSectionLabel.Size = new System.Drawing.Size(200, 20);
            this.aSectionLabel.TabIndex = 0;
            this.aSectionLabel.TabStop = false;
            this.aSectionLabel.Text = "Section";
            this.aSectionLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aSubsectionLabel
            // 
            this.aSubsectionLabel.Location = new System.Drawing.Point(204, 2);
            this.aSubsectionLabel.Name = "aSubsectionLabel";
            this.aSubsectionLabel.ReadOnly = true;
            this.aSubsectionLabel.Size = new System.Drawing.Size(250, 20);
            this.aSubsectionLabel.TabIndex = 1;
            this.aSubsectionLabel.TabStop = false;
            this.aSubsectionLabel.Text = "Subsection";
            this.aSubsectionLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aFieldsLabel
            // 
            this.aFieldsLabel.Location = new System.Drawing.Point(456, 2);
            this.aFieldsLabel.Name = "aFieldsLabel";
            this.aFieldsLabel.ReadOnly = true;
            this.aFieldsLabel.Size = new System.Drawing.Size(700, 20);
            this.aFieldsLabel.TabIndex = 2;
            this.aFieldsLabel.TabStop = false;
            this.aFieldsLabel.Text = "Fields";
            this.aFieldsLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // AddSectionButton
            // 
            this.AddSectionButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.AddSectionButton.FlatAppearance.BorderSize = 0;
            this.AddSectionButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.AddSectionButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.AddSectionButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.AddSectionButton.Location = new System.Drawing.Point(2, 28);
            this.AddSectionButton.Name = "AddSectionButton";
            this.AddSectionButton.Size = new System.Drawing.Size(125, 24);
            this.AddSectionButton.TabIndex = 3;
            this.AddSectionButton.Text = "Add";
            this.AddSectionButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.AddSectionButton.UseVisualStyleBackColor = true;
            this.AddSectionButton.Click += new System.EventHandler(this.AddSectionButton_Click);
            // 
            // RestoreItemSizeButton
            // 
            this.RestoreItemSizeButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.RestoreItemSizeButton.FlatAppearance.BorderSize = 0;
            this.RestoreItemSizeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.RestoreItemSizeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.RestoreItemSizeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RestoreItemSizeButton.Location = new System.Drawing.Point(204, 28);
            this.RestoreItemSizeButton.Name = "RestoreItemSizeButton";
            this.RestoreItemSizeButton.Size = new System.Drawing.Size(125, 24);
            this.RestoreItemSizeButton.TabIndex = 4;
            this.RestoreItemSizeButton.Text = "Restore sizes";
            this.RestoreItemSizeButton.UseVisualStyleBackColor = true;
            this.RestoreItemSizeButton.Click += new System.EventHandler(this.RestoreItemSizeButton_Click);
            // 
            // aFieldDescriptionLabel
            // 
            this.aFieldDescriptionLabel.Location = new System.Drawing.Point(456, 24);
            this.aFieldDescriptionLabel.Multiline = true;
            this.aFieldDescriptionLabel.Name = "aFieldDescriptionLabel";
            this.aFieldDescriptionLabel.ReadOnly = true;
            this.aFieldDescriptionLabel.Size = new System.Drawing.Size(200, 34);
            this.aFieldDescriptionLabel.TabIndex = 5;
            this.aFieldDescriptionLabel.TabStop = false;
            this.aFieldDescriptionLabel.Text = "Field description";
            this.aFieldDescriptionLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // FieldBackPanel
            // 
            this.FieldBackPanel.Controls.Add(this.aFieldC1ComplianceLabel);
            this.FieldBackPanel.Controls.Add(this.aFieldFindingsLabel);
            this.FieldBackPanel.Controls.Add(this.aFieldC1ProgressLabel);
            this.FieldBackPanel.Controls.Add(this.aFieldRatingsLabel);
            this.FieldBackPanel.Controls.Add(this.aFieldC1ResponsibleLabel);
            this.FieldBackPanel.Controls.Add(this.aFieldC1DeadlineLabel);
            this.FieldBackPanel.Controls.Add(this.aFieldC1CompletionDateLabel);
            this.FieldBackPanel.Controls.Add(this.aFieldRecommendationLabel);
            this.FieldBackPanel.Controls.Add(this.aFieldCommentsLabel);
            this.FieldBackPanel.Controls.Add(this.aFieldReferencesLabel);
            this.FieldBackPanel.Controls.Add(this.aAttachmentsNumLabel);
            this.FieldBackPanel.Location = new System.Drawing.Point(658, 24);
            this.FieldBackPanel.Name = "FieldBackPanel";
            this.FieldBackPanel.Size = new System.Drawing.Size(498, 34);
            this.FieldBackPanel.TabIndex = 6;
            // 
            // aFieldC1ComplianceLabel
            // 
            this.aFieldC1ComplianceLabel.Location = new System.Drawing.Point(0, 0);
            this.aFieldC1ComplianceLabel.Multiline = true;
            this.aFieldC1ComplianceLabel.Name = "aFieldC1ComplianceLabel";
            this.aFieldC1ComplianceLabel.ReadOnly = true;
            this.aFieldC1ComplianceLabel.Size = new System.Drawing.Size(78, 34);
            this.aFieldC1ComplianceLabel.TabIndex = 0;
            this.aFieldC1ComplianceLabel.TabStop = false;
            this.aFieldC1ComplianceLabel.Text = "Compliance";
            this.aFieldC1ComplianceLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aFieldFindingsLabel
            // 
            this.aFieldFindingsLabel.Location = new System.Drawing.Point(0, 0);
            this.aFieldFindingsLabel.Multiline = true;
            this.aFieldFindingsLabel.Name = "aFieldFindingsLabel";
            this.aFieldFindingsLabel.ReadOnly = true;
            this.aFieldFindingsLabel.Size = new System.Drawing.Size(248, 34);
            this.aFieldFindingsLabel.TabIndex = 1;
            this.aFieldFindingsLabel.TabStop = false;
            this.aFieldFindingsLabel.Text = "Findings";
            this.aFieldFindingsLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aFieldC1ProgressLabel
            // 
            this.aFieldC1ProgressLabel.Location = new System.Drawing.Point(250, 0);
            this.aFieldC1ProgressLabel.Multiline = true;
            this.aFieldC1ProgressLabel.Name = "aFieldC1ProgressLabel";
            this.aFieldC1ProgressLabel.ReadOnly = true;
            this.aFieldC1ProgressLabel.Size = new System.Drawing.Size(148, 34);
            this.aFieldC1ProgressLabel.TabIndex = 2;
            this.aFieldC1ProgressLabel.TabStop = false;
            this.aFieldC1ProgressLabel.Text = "Progress";
            this.aFieldC1ProgressLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aFieldRatingsLabel
            // 
            this.aFieldRatingsLabel.Location = new System.Drawing.Point(250, 0);
            this.aFieldRatingsLabel.Multiline = true;
            this.aFieldRatingsLabel.Name = "aFieldRatingsLabel";
            this.aFieldRatingsLabel.ReadOnly = true;
            this.aFieldRatingsLabel.Size = new System.Drawing.Size(78, 34);
            this.aFieldRatingsLabel.TabIndex = 3;
            this.aFieldRatingsLabel.TabStop = false;
            this.aFieldRatingsLabel.Text = "Rating";
            this.aFieldRatingsLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aFieldC1ResponsibleLabel
            // 
            this.aFieldC1ResponsibleLabel.Location = new System.Drawing.Point(330, 0);
            this.aFieldC1ResponsibleLabel.Multiline = true;
            this.aFieldC1ResponsibleLabel.Name = "aFieldC1ResponsibleLabel";
            this.aFieldC1ResponsibleLabel.ReadOnly = true;
            this.aFieldC1ResponsibleLabel.Size = new System.Drawing.Size(148, 34);
            this.aFieldC1ResponsibleLabel.TabIndex = 4;
            this.aFieldC1ResponsibleLabel.TabStop = false;
            this.aFieldC1ResponsibleLabel.Text = "Responsible";
            this.aFieldC1ResponsibleLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aFieldC1DeadlineLabel
            // 
            this.aFieldC1DeadlineLabel.Location = new System.Drawing.Point(330, 0);
            this.aFieldC1DeadlineLabel.Multiline = true;
            this.aFieldC1DeadlineLabel.Name = "aFieldC1DeadlineLabel";
            this.aFieldC1DeadlineLabel.ReadOnly = true;
            this.aFieldC1DeadlineLabel.Size = new System.Drawing.Size(118, 34);
            this.aFieldC1DeadlineLabel.TabIndex = 5;
            this.aFieldC1DeadlineLabel.TabStop = false;
            this.aFieldC1DeadlineLabel.Text = "Deadline";
            this.aFieldC1DeadlineLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aFieldC1CompletionDateLabel
            // 
            this.aFieldC1CompletionDateLabel.Location = new System.Drawing.Point(330, 0);
            this.aFieldC1CompletionDateLabel.Multiline = true;
            this.aFieldC1CompletionDateLabel.Name = "aFieldC1CompletionDateLabel";
            this.aFieldC1CompletionDateLabel.ReadOnly = true;
            this.aFieldC1CompletionDateLabel.Size = new System.Drawing.Size(98, 34);
            this.aFieldC1CompletionDateLabel.TabIndex = 6;
            this.aFieldC1CompletionDateLabel.TabStop = false;
            this.aFieldC1CompletionDateLabel.Text = "Completion date";
            this.aFieldC1CompletionDateLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aFieldRecommendationLabel
            // 
            this.aFieldRecommendationLabel.Location = new System.Drawing.Point(330, 0);
            this.aFieldRecommendationLabel.Multiline = true;
            this.aFieldRecommendationLabel.Name = "aFieldRecommendationLabel";
            this.aFieldRecommendationLabel.ReadOnly = true;
            this.aFieldRecommendationLabel.Size = new System.Drawing.Size(248, 34);
            this.aFieldRecommendationLabel.TabIndex = 7;
            this.aFieldRecommendationLabel.TabStop = false;
            this.aFieldRecommendationLabel.Text = "Recommendation";
            this.aFieldRecommendationLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aFieldCommentsLabel
            // 
            this.aFieldCommentsLabel.Location = new System.Drawing.Point(580, 0);
            this.aFieldCommentsLabel.Multiline = true;
            this.aFieldCommentsLabel.Name = "aFieldCommentsLabel";
            this.aFieldCommentsLabel.ReadOnly = true;
            this.aFieldCommentsLabel.Size = new System.Drawing.Size(148, 34);
            this.aFieldCommentsLabel.TabIndex = 8;
            this.aFieldCommentsLabel.TabStop = false;
            this.aFieldCommentsLabel.Text = "Comments";
            this.aFieldCommentsLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aFieldReferencesLabel
            // 
            this.aFieldReferencesLabel.Location = new System.Drawing.Point(730, 0);
            this.aFieldReferencesLabel.Multiline = true;
            this.aFieldReferencesLabel.Name = "aFieldReferencesLabel";
            this.aFieldReferencesLabel.ReadOnly = true;
            this.aFieldReferencesLabel.Size = new System.Drawing.Size(148, 34);
            this.aFieldReferencesLabel.TabIndex = 9;
            this.aFieldReferencesLabel.TabStop = false;
            this.aFieldReferencesLabel.Text = "References";
            this.aFieldReferencesLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // aAttachmentsNumLabel
            // 
            this.aAttachmentsNumLabel.Location = new System.Drawing.Point(880, 0);
            this.aAttachmentsNumLabel.Multiline = true;
            this.aAttachmentsNumLabel.Name = "aAttachmentsNumLabel";
            this.aAttachmentsNumLabel.ReadOnly = true;
            this.aAttachmentsNumLabel.Size = new System.Drawing.Size(28, 34);
            this.aAttachmentsNumLabel.TabIndex = 10;
            this.aAttachmentsNumLabel.TabStop = false;
            this.aAttachmentsNumLabel.Text = "#";
            this.aAttachmentsNumLabel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // FillerPanel
            // 
            this.FillerPanel.Location = new System.Drawing.Point(0, 58);
            this.FillerPanel.Name = "FillerPanel";
            this.FillerPanel.Size = new System.Drawing.Size(802, 2);
            this.FillerPanel.TabIndex = 7;
            this.FillerPanel.Visible = false;
            // 
            // AuditBackPanel
            // 
            this.AuditBackPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AuditBackPanel.AutoScroll = true;
            this.AuditBackPanel.Location = new System.Drawing.Point(0, 60);
            this.AuditBackPanel.Name = "AuditBackPanel";
            this.AuditBackPanel.Size = new System.Drawing.Size(802, 543);
            this.AuditBackPanel.TabIndex = 8;
            this.AuditBackPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AssessmentBackPanel_Scroll);
            this.AuditBackPanel.Click += new System.EventHandler(this.AuditBackPanel_Click);
            // 
            // C1CompletionDateTimePicker
            // 
            this.C1CompletionDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.C1CompletionDateTimePicker.Location = new System.Drawing.Point(400, 300);
            this.C1CompletionDateTimePicker.Name = "C1CompletionDateTimePicker";
            this.C1CompletionDateTimePicker.ShowCheckBox = true;
            this.C1CompletionDateTimePicker.Size = new System.Drawing.Size(100, 20);
            this.C1CompletionDateTimePicker.TabIndex = 9;
            this.C1CompletionDateTimePicker.Tag = "||";
            this.C1CompletionDateTimePicker.Visible = false;
            this.C1CompletionDateTimePicker.ValueChanged += new System.EventHandler(this.C1CompletionDateTimePicker_ValueChanged);
            // 
            // BackgroundLogo
            // 
            this.BackgroundLogo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BackgroundLogo.Location = new System.Drawing.Point(0, 0);
            this.BackgroundLogo.Name = "BackgroundLogo";
            this.BackgroundLogo.Size = new System.Drawing.Size(810, 653);
            this.BackgroundLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.BackgroundLogo.TabIndex = 0;
            this.BackgroundLogo.TabStop = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1084, 700);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuToolStrip);
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SafetyAudit";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.menuToolStrip.ResumeLayout(false);
            this.menuToolStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.AuditTabControl.ResumeLayout(false);
            this.GeneralDataTabPage.ResumeLayout(false);
            this.GeneralDataTabPage.PerformLayout();
            this.AuditNumPanel.ResumeLayout(false);
            this.StartDatePanel.ResumeLayout(false);
            this.EndDatePanel.ResumeLayout(false);
            this.LegislationUsedPanel.ResumeLayout(false);
            this.AuditeePanel.ResumeLayout(false);
            this.AuditeePanel.PerformLayout();
            this.WeatherConditionsPanel.ResumeLayout(false);
            this.WeatherConditionsPanel.PerformLayout();
            this.OtherPanel.ResumeLayout(false);
            this.OtherPanel.PerformLayout();
            this.AuditParticipantsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.AuditParticipantsDataGrid)).EndInit();
            this.QuestionnaireTabPage.ResumeLayout(false);
            this.QuestionnaireTabPage.PerformLayout();
            this.FieldBackPanel.ResumeLayout(false);
            this.FieldBackPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BackgroundLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
