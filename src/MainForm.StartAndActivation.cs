/*
 * Prepares the main form at startup: MainForm_Load reads the splitter position, column widths and
 * option flags from the application configuration, falling back to fixed values, colors the panel
 * labels, calls HandleActivationStatus and then sets up the Custom1-only controls.
 * HandleActivationStatus reads the deactivation and activation files and chooses between first-run
 * activation, full, dated or trial licensing. It leaves the result in applicationActivated,
 * Globals.productCustomization and activationStatusLabelParams, and SetActivationStatusLabel turns
 * that array into the status bar text. The Custom1 block in MainForm_Load tests
 * productCustomization, so it must run after the activation check. Parameter handling moves
 * key=value pairs from a one-shot parameters file into a persistent file and from there into the
 * database, ReadParameters copies database parameters back into the persistent file, and
 * ReadLangFile parses a sectioned language file into languages, labels and messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Management;
using System.Configuration;


namespace SafetyAudit
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Order matters here: handlers are attached first, configuration values are loaded next,
        /// and the Custom1 controls are configured last because HandleActivationStatus decides the
        /// customization. Every key read below is expected to exist in appSettings, since .Value is
        /// read straight from the indexer result, which is null for an absent key.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // 1- Add event handlers to all controls
            AddEventHandlers();

            // 2- Restore last SplitterDistance value
            if (!Int32.TryParse(configManager.AppSettings.Settings["SplitDistance"].Value, out splitterDistance))
            {
                // On failure TryParse leaves splitterDistance at 0, so the default has to be
                // assigned again. A stored "abc" or an empty value gives 270, while a stored "0"
                // parses and is kept.
                splitterDistance = 270;
            }
            // Applied after parsing so that either the restored or the default width is in place
            // before the form is first displayed.
            splitContainer1.SplitterDistance = splitterDistance;

            // 3- Assign background image
            if (File.Exists(Path.Combine(Application.StartupPath, "Resources\\Images\\mfg.jpg")))
            {
                // The existence check keeps Image.FromFile from raising FileNotFoundException when
                // the logo is absent, and the image is simply not shown. Image.FromFile keeps the
                // file open for as long as the image is in use.
                BackgroundLogo.Image = Image.FromFile(Path.Combine(Application.StartupPath, "Resources\\Images\\mfg.jpg"));
                // Moves the logo behind the other controls in z-order so it acts as a background
                // and doesn't cover them.
                BackgroundLogo.SendToBack();
            }

            // 4- Initialize last directory and file directory values
            Globals.LastOpenDir = configManager.AppSettings.Settings["LastOpenDir"].Value;
            // Directory values are copied as stored, and unlike the numeric settings below they
            // get no fallback.
            Globals.LastLinkFileDir = configManager.AppSettings.Settings["LastLinkFileDir"].Value;
            // The out argument writes straight into the static field. A non-numeric value leaves
            // it at 0, which the next line replaces with 200.
            if (!Int32.TryParse(configManager.AppSettings.Settings["LogRecordsDisplayed"].Value, out Globals.LogRecordsDisplayed))
            {
                Globals.LogRecordsDisplayed = 200;
            }

            // Every width setting below uses the same pattern: a successful parse keeps the stored
            // pixel value, and any failure replaces the 0 left by TryParse with the hard-coded
            // default. For example, a missing-number value for AuditSectionNameWidth ends as 200.
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditParticipantFirstNameWidth"].Value, out auditParticipantFirstNameWidth))
            {
                auditParticipantFirstNameWidth = 120;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditParticipantLastNameWidth"].Value, out auditParticipantLastNameWidth))
            {
                auditParticipantLastNameWidth = 120;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditParticipantTitleWidth"].Value, out auditParticipantTitleWidth))
            {
                auditParticipantTitleWidth = 120;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditParticipantFromDateWidth"].Value, out auditParticipantFromDateWidth))
            {
                auditParticipantFromDateWidth = 100;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditParticipantToDateWidth"].Value, out auditParticipantToDateWidth))
            {
                auditParticipantToDateWidth = 100;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditParticipantCompanyWidth"].Value, out auditParticipantCompanyWidth))
            {
                auditParticipantCompanyWidth = 120;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditParticipantFunctionWidth"].Value, out auditParticipantFunctionWidth))
            {
                auditParticipantFunctionWidth = 120;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditSectionNameWidth"].Value, out auditSectionNameWidth))
            {
                auditSectionNameWidth = 200;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditSubsectionNameWidth"].Value, out auditSubsectionNameWidth))
            {
                auditSubsectionNameWidth = 250;
            }
            // The fields panel has the largest default, 700, because it holds the field columns
            // whose widths follow.
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditFieldsPanelWidth"].Value, out auditFieldsPanelWidth))
            {
                auditFieldsPanelWidth = 700;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditFieldDescriptionWidth"].Value, out auditFieldDescriptionWidth))
            {
                auditFieldDescriptionWidth = 200;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditC1ComplianceWidth"].Value, out auditC1ComplianceWidth))
            {
                auditC1ComplianceWidth = 80;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditFindingsWidth"].Value, out auditFindingsWidth))
            {
                auditFindingsWidth = 250;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditC1ProgressWidth"].Value, out auditC1ProgressWidth))
            {
                auditC1ProgressWidth = 150;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditRatingWidth"].Value, out auditRatingWidth))
            {
                auditRatingWidth = 80;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditC1ResponsibleWidth"].Value, out auditC1ResponsibleWidth))
            {
                auditC1ResponsibleWidth = 150;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditC1DeadlineWidth"].Value, out auditC1DeadlineWidth))
            {
                auditC1DeadlineWidth = 120;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditC1CompletionDateWidth"].Value, out auditC1CompletionDateWidth))
            {
                auditC1CompletionDateWidth = 100;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditRecommendationWidth"].Value, out auditRecommendationWidth))
            {
                auditRecommendationWidth = 250;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditCommentsWidth"].Value, out auditCommentsWidth))
            {
                auditCommentsWidth = 150;
            }
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditReferencesWidth"].Value, out auditReferencesWidth))
            {
                auditReferencesWidth = 150;
            }
            // The attachments count column is the narrowest, 30 pixels by default.
            if (!Int32.TryParse(configManager.AppSettings.Settings["AuditAttachmentsNumWidth"].Value, out auditAttachmentsNumWidth))
            {
                auditAttachmentsNumWidth = 30;
            }
            // Only the exact text "T" turns an option on. "t", "True" or any other value leaves
            // the field as it was, because this method only ever sets these options to true and
            // never sets any to false.
            if (configManager.AppSettings.Settings["OptionCopyFindings"].Value == "T")
            {
                optionCopyFindings = true;
            }
            if (configManager.AppSettings.Settings["OptionCopyRatings"].Value == "T")
            {
                optionCopyRatings = true;
            }
            if (configManager.AppSettings.Settings["OptionCopyRecommendations"].Value == "T")
            {
                optionCopyRecommendations = true;
            }
            if (configManager.AppSettings.Settings["OptionCopyComments"].Value == "T")
            {
                optionCopyComments = true;
            }
            if (configManager.AppSettings.Settings["OptionCopyAttachments"].Value == "T")
            {
                optionCopyAttachments = true;
            }
            if (configManager.AppSettings.Settings["OptionIncludeRecommendations"].Value == "T")
            {
                optionIncludeRecommendations = true;
            }
            if (configManager.AppSettings.Settings["OptionPDFOutput"].Value == "T")
            {
                optionPDFOutput = true;
            }

            // The flags named for report sections follow the same "T"-only rule as the copy
            // options above.
            if (configManager.AppSettings.Settings["OptionReportCoverPage"].Value == "T")
            {
                optionReportCoverPage = true;
            }
            if (configManager.AppSettings.Settings["OptionReportGeneralData"].Value == "T")
            {
                optionReportGeneralData = true;
            }
            if (configManager.AppSettings.Settings["OptionReportGraph1"].Value == "T")
            {
                optionReportGraph1 = true;
            }
            if (configManager.AppSettings.Settings["OptionReportGraph2"].Value == "T")
            {
                optionReportGraph2 = true;
            }
            if (configManager.AppSettings.Settings["OptionReportGraph3"].Value == "T")
            {
                optionReportGraph3 = true;
            }
            if (configManager.AppSettings.Settings["OptionReportDetails"].Value == "T")
            {
                optionReportDetails = true;
            }
            if (configManager.AppSettings.Settings["OptionReportRatings"].Value == "T")
            {
                optionReportRatings = true;
            }
            if (configManager.AppSettings.Settings["OptionReportRecommendations"].Value == "T")
            {
                optionReportRecommendations = true;
            }
            if (configManager.AppSettings.Settings["OptionReportComments"].Value == "T")
            {
                optionReportComments = true;
            }
            if (configManager.AppSettings.Settings["OptionReportReferences"].Value == "T")
            {
                optionReportReferences = true;
            }
            if (configManager.AppSettings.Settings["OptionReportPDFOutput"].Value == "T")
            {
                optionReportPDFOutput = true;
            }

            // 5- Set Color for Panel Labels
            aSectionLabel.BackColor = Globals.ABackColor;
            // All panel header labels share Globals.ABackColor, so one global value controls their
            // common color.
            aSubsectionLabel.BackColor = Globals.ABackColor;
            aFieldsLabel.BackColor = Globals.ABackColor;
            aFieldDescriptionLabel.BackColor = Globals.ABackColor;
            aFieldC1ComplianceLabel.BackColor = Globals.ABackColor;
            aFieldFindingsLabel.BackColor = Globals.ABackColor;
            aFieldC1ProgressLabel.BackColor = Globals.ABackColor;
            aFieldRatingsLabel.BackColor = Globals.ABackColor;
            aFieldC1ResponsibleLabel.BackColor = Globals.ABackColor;
            aFieldC1DeadlineLabel.BackColor = Globals.ABackColor;
            aFieldC1CompletionDateLabel.BackColor = Globals.ABackColor;
            aFieldRecommendationLabel.BackColor = Globals.ABackColor;
            aFieldCommentsLabel.BackColor = Globals.ABackColor;
            aFieldReferencesLabel.BackColor = Globals.ABackColor;
            aAttachmentsNumLabel.BackColor = Globals.ABackColor;

            // 6- Create Installation Folder Link File
            Utils.WriteInstallationFolderFile();

            // 7- Check Activation Status
            HandleActivationStatus();

            // 8- Set labels for custom options
            SetLabelsCustom();

            // Check if Custom1 customization
            if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
            {
                // Set combobox attributes
                aC1ProgressComboBox.DropDownStyle = ComboBoxStyle.DropDown;
                // This block runs only when HandleActivationStatus has set productCustomization to
                // Custom1. In Standard mode these combo boxes never get their event handlers
                // attached here.
                aC1ProgressComboBox.FormattingEnabled = true;
                aC1ProgressComboBox.TabIndex = 14;
                // Both Custom1 combo boxes start hidden, and this method never makes them visible.
                aC1ProgressComboBox.Visible = false;
                aC1ProgressComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                aC1ProgressComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
                // The font size follows Globals.CurrentFontSize so the combo text matches the size
                // used by the rest of the form.
                aC1ProgressComboBox.Font = new Font("Microsoft Sans Serif", Globals.CurrentFontSize, FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
                // Handlers are subscribed once per form load. aComboBox_DropDown is shared with
                // the other combo boxes, while the remaining three handlers are specific to this
                // combo.
                aC1ProgressComboBox.SelectedIndexChanged += new System.EventHandler(this.aC1ProgressComboBox_SelectedIndexChanged);
                aC1ProgressComboBox.Leave += new System.EventHandler(aC1ProgressComboBox_Leave);
                aC1ProgressComboBox.DropDown += new System.EventHandler(aComboBox_DropDown);
                aC1ProgressComboBox.DropDownClosed += new System.EventHandler(aC1ProgressComboBox_DropDownClosed);

                // The deadlines combo gets the same settings as the progress combo, including
                // TabIndex 14 and its own set of handlers.
                aC1DeadlinesComboBox.DropDownStyle = ComboBoxStyle.DropDown;
                aC1DeadlinesComboBox.FormattingEnabled = true;
                aC1DeadlinesComboBox.TabIndex = 14;
                aC1DeadlinesComboBox.Visible = false;
                aC1DeadlinesComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                aC1DeadlinesComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
                aC1DeadlinesComboBox.Font = new Font("Microsoft Sans Serif", Globals.CurrentFontSize, FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
                aC1DeadlinesComboBox.SelectedIndexChanged += new System.EventHandler(this.aC1DeadlinesComboBox_SelectedIndexChanged);
                aC1DeadlinesComboBox.Leave += new System.EventHandler(aC1DeadlinesComboBox_Leave);
                aC1DeadlinesComboBox.DropDown += new System.EventHandler(aComboBox_DropDown);
                aC1DeadlinesComboBox.DropDownClosed += new System.EventHandler(aC1DeadlinesComboBox_DropDownClosed);

                // Set List of Responsible People
                C1AuditeesListBox.Visible = true;
                // Aligns the responsible-people list with the top of the auditee text box so the
                // two controls sit side by side.
                C1AuditeesListBox.Top = AuditeeTextBox.Top;
                // Shrinks the text box so its right edge stops 5 pixels before the list. For
                // example, a text box Left of 100 and a list Left of 400 give a width of 295.
                AuditeeTextBox.Width = C1AuditeesListBox.Left - AuditeeTextBox.Left - 5;
            }
        }

        private void SetActivationStatusLabel(ToolStripItemDisplayStyle? ds = null, bool? isLink = null, bool? visible = null)
        {
            // When the array is null the status text is cleared rather than left at its previous
            // value.
            if (activationStatusLabelParams != null)
            {
                // Element 2 appears only if the text returned by AppLabel contains a {0}
                // placeholder; otherwise string.Format returns that text without it.
                ActivationStatusLabel.Text = string.Format(Utils.AppLabel(activationStatusLabelParams[0], activationStatusLabelParams[1]), activationStatusLabelParams[2]);
            }
            else
            {
                ActivationStatusLabel.Text = "";
            }
            if (ds.HasValue)
            {
                ActivationStatusLabel.DisplayStyle = ds.Value;
            }
            if (isLink.HasValue)
            {
                ActivationStatusLabel.IsLink = isLink.Value;
            }
            if (visible.HasValue)
            {
                // Only the full, dated-license and deactivation-list branches of
                // HandleActivationStatus pass a value here, so ApplicationDeactivationLabel stays
                // hidden in every other case.
                ApplicationDeactivationLabel.Visible = visible.Value;
            }

        }

        /// <summary>
        /// Decides the license state at startup. It loads the deactivation codes, asks for
        /// activation when no activation file exists, and then reads three lines from the
        /// activation file: usage code, activation code and end date. Its outcome is stored in
        /// applicationActivated, activationStatusLabelParams, Globals.productCustomization and, for
        /// trials, trialEndDate, and each branch shows the matching message.
        /// </summary>
        private void HandleActivationStatus()
        {
            // Set choice of application use: from Activation File
            ApplicationDeactivationLabel.Visible = false;
            // szDeactivationCode holds the first line of the deactivation file, and every later
            // line goes into deactivationCodesList.
            string szDeactivationCode = "";
            List<string> deactivationCodesList = new List<string>();
            // If the file is empty, the first ReadLine returns null, so szDeactivationCode becomes
            // null rather than staying empty and the list stays empty.
            if (File.Exists(Globals.DeactivationFile))
            {
                StreamReader srDeactivation = new StreamReader(Globals.DeactivationFile);
                string szLine = "";
                if ((szDeactivationCode = srDeactivation.ReadLine()) != null)
                {
                    while ((szLine = srDeactivation.ReadLine()) != null)
                    {
                        deactivationCodesList.Add(szLine);
                    }
                }
                // Closed before any activation logic runs, so the deactivation file is not kept
                // open during the dialog below.
                srDeactivation.Close();
            }

            // Check if Activation has already been performed
            bool activationJustCompleted = false;
            bool itIsATrial = false;
            // Neither the current nor the old activation file exists, so this is treated as a
            // first run. The activation dialog receives the stored appDeactivationCode.
            if (!File.Exists(Globals.ActivationFile) && !File.Exists(Globals.OldActivationFile))
            {
                // Set before the dialog is shown. On cancel the method returns at once, so the
                // flag only matters when activation succeeds.
                activationJustCompleted = true;
                // Application not activated yet, must request Activation
                applicationActivated = false;
                ActivationForm activationForm = new ActivationForm(appDeactivationCode, true);
                if (activationForm.ShowDialog() != DialogResult.OK)
                {
                    // Declining activation returns before the Custom1 block, leaving
                    // applicationActivated false and the customization as it was.
                    activationStatusLabelParams = new string[] {"Status: Not activated yet. Click to start activation process", "204d", "" };
                    SetActivationStatusLabel(null, null, null);
                    return;
                }
                else
                {
                    // Recorded so the success message later distinguishes a trial ("23b") from a
                    // full activation ("23").
                    itIsATrial = activationForm.isTrialStatus;
                }
            }
            // The current activation file takes precedence, and the old one is read only when the
            // current one is missing.
            StreamReader srActivation = null;
            if (File.Exists(Globals.ActivationFile))
            {
                srActivation = new StreamReader(Globals.ActivationFile);
            }
            else
            {
                if (File.Exists(Globals.OldActivationFile))
                {
                    srActivation = new StreamReader(Globals.OldActivationFile);
                }
            }
            // This is reached only if the dialog returned OK but neither file exists. The method
            // then returns with the label unchanged.
            if (srActivation == null)
            {
                return;
            }
            string szUsageCode = "";
            string szActivationCode = "";
            string szEndDate = "";
            int remainingDays = 0;
            DateTime dateDate = new DateTime();
            int customCode = 0;
            // All three lines must be present and non-empty for the license checks. A missing or
            // empty third line selects the trial branch, and a missing or empty first or second
            // line falls to the deactivated branches at the end.
            if ((szUsageCode = srActivation.ReadLine()) != null && szUsageCode.Length > 0)
            {
                if ((szActivationCode = srActivation.ReadLine()) != null && szActivationCode.Length > 0)
                {
                    if ((szEndDate = srActivation.ReadLine()) != null && szEndDate.Length > 0)
                    {
                        // The stored usage code must equal the encoded serial number from Utils. A
                        // mismatch marks the application deactivated, with no code shown in the
                        // label.
                        if (szUsageCode != Utils.Enc2(Utils.GetSerialNumber()))
                        {
                            MessageBox.Show(Utils.AppMessage("21"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.None);
                            activationStatusLabelParams = new string[] { "Status: Deactivated<parameter>. Click to start activation process", "204a", "" };
                            SetActivationStatusLabel(null, null, null);
                            applicationActivated = false;
                        }
                        else
                        {
                            // An activation code listed in the deactivation file is revoked. The
                            // first line of that file is kept in appDeactivationCode and shown in
                            // parentheses in the label, which also becomes a link.
                            if (deactivationCodesList.Contains(szActivationCode))
                            {
                                appDeactivationCode = szDeactivationCode;
                                activationStatusLabelParams = new string[] { "Status: Deactivated<parameter>. Click to start activation process", "204a", " (" + szDeactivationCode + ")" };
                                SetActivationStatusLabel(ToolStripItemDisplayStyle.ImageAndText, true, false);
                                applicationActivated = false;
                            }
                            else
                            {
                                // A 17-character code that equals the code produced from the end
                                // date, usage code and deactivation code is a full activation with
                                // no expiry date.
                                if (szActivationCode.Length == 17 &&
                                        szActivationCode == Utils.ProduceActivationCode(szEndDate, szUsageCode, szDeactivationCode)
                                   )
                                {
                                    // Full activation
                                    if (activationJustCompleted)
                                    {
                                        // The success message appears only on the run that has
                                        // just completed activation, not on later starts.
                                        MessageBox.Show(Utils.AppMessage(itIsATrial ? "23b" : "23"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.None);
                                    }
                                    activationStatusLabelParams = new string[] { "Full Version - Usage Code: <parameter>", "203", szUsageCode };
                                    SetActivationStatusLabel(ToolStripItemDisplayStyle.Text, false, true);
                                    applicationActivated = true;
                                    // ExtractTypeExpDateCustomFromCode is not called on this path,
                                    // so customCode is still 0 and the customization is set to
                                    // Standard.
                                    Globals.productCustomization = customCode == 1 ? SafetyAuditTypes.ProductCustomizationType.Custom1 : SafetyAuditTypes.ProductCustomizationType.Standard;
                                }
                                else
                                {
                                    // For any other code, the extra values are first separated
                                    // out, and the remaining code must match the produced code.
                                    // The separated values give the expiry date, the
                                    // remaining-days indicator and the customization.
                                    if (Utils.ExtractTypeExpDateCustomFromCode(szActivationCode, ref remainingDays, ref dateDate, ref customCode) ==
                                            Utils.ProduceActivationCode(szEndDate, szUsageCode, szDeactivationCode)
                                       )
                                    {
                                        Globals.productCustomization = customCode == 1 ? SafetyAuditTypes.ProductCustomizationType.Custom1 : SafetyAuditTypes.ProductCustomizationType.Standard;

                                        // A date still at DateTime.MinValue means no expiry date
                                        // came out of the code, so the application is treated as
                                        // deactivated.
                                        if (dateDate.Date == DateTime.MinValue)
                                        {
                                            MessageBox.Show(Utils.AppMessage("21"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.None);
                                            activationStatusLabelParams = new string[] { "Status: Deactivated<parameter>. Click to start activation process", "204a", " (" + szDeactivationCode + ")" };
                                            SetActivationStatusLabel(ToolStripItemDisplayStyle.ImageAndText, true, false);
                                            applicationActivated = false;
                                        }
                                        else
                                        {
                                            // Only calendar dates are compared, so the license
                                            // still works on its expiry day and counts as expired
                                            // from the next day on.
                                            if (dateDate.Date < System.DateTime.Now.Date)
                                            {
                                                MessageBox.Show(Utils.AppMessage("21a"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.None);
                                                activationStatusLabelParams = new string[] { "Status: License expired since <parameter>. Click to start renewal process", "204c", dateDate.Date.ToShortDateString() };
                                                SetActivationStatusLabel(ToolStripItemDisplayStyle.ImageAndText, true, false);
                                                applicationActivated = false;
                                            }
                                            else
                                            {
                                                // Inside the last 30 days before expiry, the warning
                                                // "21b" appears on about one start in five. For
                                                // example, with 12 days left, the expiry date is
                                                // earlier than today plus 30 days, and gen.Next(0,
                                                // 5) must return 0 out of 0 to 4 for the message to
                                                // show.
                                                if (remainingDays > 0)
                                                {
                                                    // Check if License is about to expire
                                                    if (dateDate.Date < DateTime.Now.Date.AddDays(30))
                                                    {
                                                        // generates a random number from 0 to 4
                                                        System.Random gen = new System.Random();
                                                        int randomSignalValue = gen.Next(0, 5);
                                                        if (randomSignalValue == 0)
                                                        {
                                                            MessageBox.Show(Utils.AppMessage("21b"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.None);
                                                        }
                                                    }
                                                }
                                                // Both branches use the same default text and date.
                                                // Only the label id differs: "203a" when
                                                // remainingDays is nonzero, "204" when it is zero.
                                                if (remainingDays != 0)
                                                {
                                                    activationStatusLabelParams = new string[] { "Full Version - Valid License until: <parameter>", "203a", dateDate.Date.ToShortDateString() };
                                                }
                                                else
                                                {
                                                    activationStatusLabelParams = new string[] { "Full Version - Valid License until: <parameter>", "204", dateDate.Date.ToShortDateString() };
                                                }
                                                // In this case the label shows its image and acts as
                                                // a link, and the deactivation label is shown.
                                                SetActivationStatusLabel(ToolStripItemDisplayStyle.ImageAndText, true, true);
                                                applicationActivated = true;
                                                Globals.productCustomization = customCode == 1 ? SafetyAuditTypes.ProductCustomizationType.Custom1 : SafetyAuditTypes.ProductCustomizationType.Standard;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A code whose remaining part does not match the produced
                                        // code is treated as deactivated.
                                        MessageBox.Show(Utils.AppMessage("21"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.None);
                                        activationStatusLabelParams = new string[] { "Status: Deactivated<parameter>. Click to start activation process", "204a", "" };
                                        SetActivationStatusLabel(null, null, null);
                                        applicationActivated = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Trial Activation
                        string format = "yyyyMMdd";
                        // Trial branch: the decoded activation code, from index 7 onward, must be
                        // exactly a four-digit year, two-digit month and two-digit day. Parsing
                        // uses the invariant culture, so the result does not depend on regional
                        // settings.
                        DateTime dateDateTmp;
                        if (!DateTime.TryParseExact(Utils.Dec(szActivationCode).Substring(7), format, System.Globalization.CultureInfo.InvariantCulture,
                            DateTimeStyles.None, out dateDateTmp))
                        {
                            // A trial code whose date part does not parse is treated as
                            // deactivated.
                            MessageBox.Show(Utils.AppMessage("21"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.None);
                            activationStatusLabelParams = new string[] { "Status: Deactivated<parameter>. Click to start activation process", "204a", "" };
                            SetActivationStatusLabel(null, null, null);
                            applicationActivated = false;
                        }
                        else
                        {
                            // The trial lasts 30 days from the parsed date. That date has no time
                            // part and is compared with the full current time, so a trial starting
                            // on day D expires at midnight at the start of day D+30.
                            if (dateDateTmp.AddDays(30) < System.DateTime.Now)
                            {
                                MessageBox.Show(Utils.AppMessage("22"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.None);
                                activationStatusLabelParams = new string[] { "Status: Deactivated<parameter>. Click to start activation process", "204a", "" };
                                SetActivationStatusLabel(null, null, null);
                                applicationActivated = false;
                            }
                            else
                            {
                                // trialEndDate is kept on the form so the end date is available
                                // beyond this method.
                                trialEndDate = dateDateTmp.AddDays(30);
                                activationStatusLabelParams = new string[] { "Trial Version - Trial period ends: <parameter>", "204", trialEndDate.ToShortDateString() };
                                // Null arguments leave the display style and link state unchanged,
                                // and ApplicationDeactivationLabel stays hidden from the start of
                                // the method.
                                SetActivationStatusLabel(null, null, null);
                                applicationActivated = true;
                                if (activationJustCompleted)
                                {
                                    MessageBox.Show(Utils.AppMessage("23b"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.None);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached when the activation code line is missing or empty.
                    MessageBox.Show(Utils.AppMessage("21"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.None);
                    activationStatusLabelParams = new string[] { "Status: Deactivated<parameter>. Click to start activation process", "204a", "" };
                    SetActivationStatusLabel(null, null, null);
                    applicationActivated = false;
                }
            }
            else
            {
                // Reached when the usage code line is missing or empty.
                MessageBox.Show(Utils.AppMessage("21"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.None);
                activationStatusLabelParams = new string[] { "Status: Deactivated<parameter>. Click to start activation process", "204a", "" };
                SetActivationStatusLabel(null, null, null);
                applicationActivated = false;
            }
            // Every branch after the reader was opened falls through to here, so the activation
            // file is closed exactly once.
            srActivation.Close();

            // Show controls for Custom1 customization
            if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
            {
                // These Custom1 controls are only ever shown here, never hidden, so in Standard
                // mode this method leaves them as they were.
                C1ProgressButton.Visible = true;
                C1LegislationButton.Visible = true;
                aFieldC1ProgressLabel.Visible = true;
                aFieldC1ComplianceLabel.Visible = true;
                aFieldC1ResponsibleLabel.Visible = true;
                aFieldC1DeadlineLabel.Visible = true;
                aFieldC1CompletionDateLabel.Visible = true;
                C1AuditReportToolStripMenuItem.Visible = true;
            }
        }

        // Manage Persistent Parameters file
        private void UpdatePersistentParametersFile(string paramId, string paramValue)
        {
            // Check if Persistent Parameters File exists
            if (!File.Exists(Globals.PersistentParametersFile))
            {
                // With no file yet, the file is created holding just this pair. An empty paramId
                // creates an empty file.
                using (StreamWriter outputFile = new StreamWriter(Globals.PersistentParametersFile))
                {
                    if (paramId.Length > 0)
                    {
                        outputFile.WriteLine(paramId + "=" + paramValue);
                    }
                }
            }
            else
            {
                // Otherwise the file is read whole, rebuilt line by line with the new value, and
                // written back only if something changed. For example,
                // "Lang=ENG\nFieldsMultiple=False\n" updated with ("FieldsMultiple", "True") keeps
                // the first line and replaces the second.
                string fileContents = string.Empty;
                string newFileContents = string.Empty;
                using (FileStream fs = System.IO.File.Open(Globals.PersistentParametersFile, System.IO.FileMode.Open))
                using (StreamReader sr = new StreamReader(fs))
                {
                    // The read stream is disposed before the writer below opens the same path, so
                    // the two never hold the file at once.
                    fileContents = sr.ReadToEnd();
                }
                bool addNewLine = true;
                bool paramFound = false;
                if (fileContents.Length > 0)
                {
                    // Splitting on '\n' and then trimming also removes a trailing '\r', so both LF
                    // and CRLF files are accepted.
                    string[] contentLines = fileContents.Split(new char[] { '\n' });
                    foreach (string parameterStringTmp in contentLines)
                    {
                        string parameterString = parameterStringTmp.Trim();
                        if (parameterString != "")
                        {
                            string[] paramTmp = parameterString.Split(new char[] { '=' });
                            // Lines without '=' or with an empty key are not copied into
                            // newFileContents, so a rewrite drops them from the file.
                            if (paramTmp.Length >= 2)
                            {
                                if (paramTmp[0] != "")
                                {
                                    // Only the text between the first and second '=' is compared.
                                    // A value that itself contains '=' therefore always looks
                                    // changed, and the line is rewritten.
                                    if (paramTmp[0] == paramId)
                                    {
                                        paramFound = true;
                                        if (paramTmp[1] != paramValue)
                                        {
                                            parameterString = paramId + "=" + paramValue;
                                        }
                                        else
                                        {
                                            // An unchanged value clears addNewLine, and that skips
                                            // the write entirely.
                                            addNewLine = false;
                                        }
                                    }
                                    // Every kept line, whether it matched or not, is appended
                                    // again with a '\n' in its original order.
                                    newFileContents += parameterString + "\n";
                                }
                            }
                        }
                    }
                }
                if (addNewLine)
                {
                    if (!paramFound)
                    {
                        // A key not found in the file is appended at the end.
                        newFileContents += paramId + "=" + paramValue + "\n";
                    }
                    using (StreamWriter outputFile = new StreamWriter(Globals.PersistentParametersFile))
                    {
                        // WriteLine adds another line break after content that already ends in
                        // '\n', so the file ends with an empty line, which the blank-line check
                        // skips on the next read.
                        outputFile.WriteLine(newFileContents);
                    }
                }
            }
        }

        /// <summary>
        /// A one-shot parameters file, if present, is merged into the persistent file and then
        /// deleted. After that every pair in the persistent file is pushed into the database, so
        /// the database receives the merged values.
        /// </summary>
        private void ReadParametersFile()
        {
            // Read Parameters File, if it exists
            if (File.Exists(Globals.ParametersFile))
            {
                // Open Parameters File for reading
                StreamReader prFile = new StreamReader(Globals.ParametersFile);
                string szLine = "";
                while ((szLine = prFile.ReadLine()) != null)
                {
                    // The split is at the first '=' only, so values may contain '='. For example,
                    // "Key=a=b" gives id "Key" and value "a=b". Lines without '=' are skipped.
                    int indexOfEqual = szLine.IndexOf("=");
                    if (szLine.Length > 0 && indexOfEqual > -1)
                    {
                        string paramId = szLine.Substring(0, indexOfEqual);
                        string paramValue = szLine.Substring(indexOfEqual + 1);
                        // Each line rewrites the persistent file separately, so a key repeated in
                        // the parameters file ends with its last value.
                        UpdatePersistentParametersFile(paramId, paramValue);
                    }
                }
                // The reader is closed before File.Delete so the open handle doesn't block the
                // deletion.
                prFile.Close();
                // Deleting the file means its values are applied only once, and later starts rely
                // on the persistent file.
                File.Delete(Globals.ParametersFile);
            }
            if (File.Exists(Globals.PersistentParametersFile))
            {
                // Open Persistent Parameters File for reading
                StreamReader prFile = new StreamReader(Globals.PersistentParametersFile);
                string szLine = "";
                while ((szLine = prFile.ReadLine()) != null)
                {
                    int indexOfEqual = szLine.IndexOf("=");
                    if (szLine.Length > 0 && indexOfEqual > -1)
                    {
                        string paramId = szLine.Substring(0, indexOfEqual);
                        string paramValue = szLine.Substring(indexOfEqual + 1);
                        // Pairs are sent in file order. A key repeated in the file is passed to
                        // the database once per occurrence, in that order.
                        DBHandler.UpdateApplicationParameters(paramId, paramValue);
                    }
                }
                prFile.Close();
            }
        }

        private void ReadParameters()
        {
            // This is the reverse direction: every database parameter is written into the
            // persistent file. Each string is expected to contain '=', since element 1 is read
            // without a length check.
            List<string> paramStrings = DBHandler.readApplicationParameters();
            foreach (string paramString in paramStrings)
            {
                string[] paramTmp = paramString.Split(new char[] { '=' });
                if (paramTmp[0] == "FieldsMultiple")
                {
                    // Only the exact text "True" enables FieldsMultiple. "true" or "False" both
                    // give false.
                    Globals.FieldsMultiple = paramTmp[1] == "True";
                }
                // The split is on every '=', so a value containing '=' is stored only up to its
                // second '='.
                UpdatePersistentParametersFile(paramTmp[0], paramTmp[1]);
            }
        }


        private void CheckOverdue()
        {
        }

        /// <summary>
        /// Returns true when the requested language file is missing and ENG.lng has been read
        /// instead. FileMode.Open needs whichever path is chosen to exist. The three out
        /// collections are created first, so they are valid even when the file is empty.
        /// </summary>
        private bool ReadLangFile(string lang, out Collection<SafetyAuditTypes.LanguageType> langs, out Dictionary<string, string> labels, out Dictionary<string, string> messages)
        {
            langs = new Collection<SafetyAuditTypes.LanguageType>();
            labels = new Dictionary<string, string>();
            messages = new Dictionary<string, string>();
            bool isFileNotFound = false;

            // Open Lang File for reading
            string pathLangFile = Path.Combine(Globals.PublicAppDocumentsDir, "Lang", lang + ".lng");
            if (!File.Exists(pathLangFile))
            {
                pathLangFile = Path.Combine(Globals.PublicAppDocumentsDir, "Lang", "ENG.lng");
                isFileNotFound = true;
            }
            string strTmp = string.Empty;
            using (FileStream fs = System.IO.File.Open(pathLangFile, System.IO.FileMode.Open))
            using (StreamReader sr = new StreamReader(fs))
            {
                strTmp = sr.ReadToEnd();
            }
            // Parsing is a small state machine driven by section headers. Lines starting with '*'
            // and blank lines are skipped. Pairs that appear before any header go to messages,
            // since both flags are still false.
            if (strTmp.Length > 0)
            {
                // Parse Collection
                bool isLanguage = false;
                int counter = 0;
                bool isLabel = false;
                foreach (string langStringTmp in strTmp.Split(new char[] { '\n' }))
                {
                    string langString = langStringTmp.Trim();
                    if (!langString.StartsWith("*") && langString != "")
                    {
                        if (langString == "[LANGUAGES]")
                        {
                            isLanguage = true;
                        }
                        else if (langString == "[LABELS]")
                        {
                            isLanguage = false;
                            isLabel = true;
                        }
                        else if (langString == "[MESSAGES]")
                        {
                            // [MESSAGES] only clears isLabel; isLanguage is already false after
                            // [LABELS]. A [MESSAGES] header placed directly after [LANGUAGES]
                            // would leave language mode on.
                            isLabel = false;
                        }
                        else
                        {
                            // The split is on every '=', so only the text up to a second '=' is
                            // kept as the value.
                            string[] str = langString.Split(new char[] { '=' });
                            if (str.Length >= 2)
                            {
                                if (isLanguage)
                                {
                                    // A language value has the form "name" or "name, extension".
                                    // The optional part after the comma becomes the fourth
                                    // constructor argument, and an empty string is used when it is
                                    // absent.
                                    string[] valueTmp = str[1].Trim().Split(new char[] { ',' });
                                    string valueTmp2 = "";
                                    if (valueTmp.Length > 1)
                                    {
                                        valueTmp2 = valueTmp[1].Trim();
                                    }
                                    // counter numbers the languages 1, 2, 3 and so on in file
                                    // order, and the number is passed as the sequence argument.
                                    counter = counter + 1;
                                    langs.Add(new SafetyAuditTypes.LanguageType(str[0].Trim(), Globals.CurrentLanguage, valueTmp[0].Trim(), counter, valueTmp2, 0));
                                }
                                else
                                {
                                    if (isLabel)
                                    {
                                        // A key repeated within the labels or messages section
                                        // makes Dictionary.Add throw ArgumentException.
                                        labels.Add(str[0].Trim(), str[1].Trim());
                                    }
                                    else
                                    {
                                        messages.Add(str[0].Trim(), str[1].Trim());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return isFileNotFound;
        }

        /// <summary>
        /// Parses the same "name, extension" form as the languages section of ReadLangFile and
        /// appends one LanguageType to Globals.AllLangs. flgLangSeq is passed by ref so consecutive
        /// calls number entries in order. For example, a caller value of 3 gives this entry
        /// sequence 4, and the caller's variable becomes 4.
        /// </summary>
        private void AddLangToMenu(string key, string lineText, Collection<SafetyAuditTypes.LanguageType> dbLangs, ref int flgLangSeq)
        {
            // Use Lang file to retrieve flag extension, if provided
            string[] values = lineText.Trim().Split(new char[] { ',' });
            string flgLangExt = "";
            if (values.Length > 1)
            {
                flgLangExt = values[1].Trim();
            }
            // The counter is incremented before use, so numbering starts at one more than the
            // caller's initial value.
            flgLangSeq = flgLangSeq + 1;
            Globals.AllLangs.Add(new SafetyAuditTypes.LanguageType(key.Trim(), Globals.CurrentLanguage, values[0].Trim(), flgLangSeq, flgLangExt, 0));
        }
    }
}
