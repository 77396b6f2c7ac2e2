using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class SettingsForm : Form
    {
        /// <summary>
        /// The passwords come and go in the form the file stores them (Utils.Enc). A new file
        /// starts from empty texts; an open file starts from Globals.Settings.
        /// </summary>
        public SettingsForm(bool newFile1, string adminPassword1, string password1)
        {
            InitializeComponent();
            newFile = newFile1;
            adminPassword = adminPassword1;
            password = password1;
        }

        private bool newFile;
        private string adminPassword;
        private string password;

        /// <summary>
        /// A password box still holding the stored value gives it back unchanged; any other text
        /// is a new password and is encoded.
        /// </summary>
        public SettingsType GetSettings()
        {
            return new SettingsType((string)LanguageComboBox.SelectedValue, (string)LegislationLangComboBox.SelectedValue,
                OwnerTitleText.Text, ContractNameText.Text,
                (AdminPasswordText.Text == adminPassword ? adminPassword : Utils.Enc(AdminPasswordText.Text)),
                (PasswordText.Text == password ? password : Utils.Enc(PasswordText.Text)),
                RecommendationsCheckBox.Checked, LogoPictureBox.Image,
                (newFile ? 0 : Globals.Settings.LastModified));
        }

        private void SetFont()
        {
            Utils.SetFont(this);

            // One row per box, its label on the left; the contract name is asked for a new file
            // only (the contract node is named from it when the file is created).
            Utils.PlaceRows(new Label[] { LanguageLabel, LegislationLangLabel, OwnerTitleLabel, ContractNameLabel, null,
                AdminPasswordLabel, AdminPasswordConfirmLabel, PasswordLabel, PasswordConfirmLabel, LogoLabel },
                new Control[] { LanguageComboBox, LegislationLangComboBox, OwnerTitleText, newFile ? ContractNameText : null, RecommendationsCheckBox,
                AdminPasswordText, AdminPasswordConfirmText, PasswordText, PasswordConfirmText, LogoPictureBox }, 8);

            Utils.PlaceRight(LogoButton, LogoPictureBox, 6);
            Utils.PlaceUnder(LogoRemoveButton, LogoButton, 6, true);

            Utils.PlaceUnder(OKButton, LogoPictureBox, 20, true);
            // Cancel's right edge lines up with the boxes' right edge.
            CancelButton.Top = OKButton.Top;
            CancelButton.Left = LanguageComboBox.Left + LanguageComboBox.Width - CancelButton.Width;

            this.Width = LanguageComboBox.Left + LanguageComboBox.Width + 25 + (this.Width - this.ClientSize.Width);
            this.Height = OKButton.Top + OKButton.Height + 15 + (this.Height - this.ClientSize.Height);
        }

        private void SetLabels()
        {
            this.Text = Utils.AppLabel("Settings", "7");
            LanguageLabel.Text = Utils.AppLabel("Language", "27");
            LegislationLangLabel.Text = Utils.AppLabel("Legislation Language", "250");
            OwnerTitleLabel.Text = Utils.AppLabel("Owner Title", "251");
            ContractNameLabel.Text = Utils.AppLabel("Contract Name", "252");
            RecommendationsCheckBox.Text = Utils.AppLabel("Recommendations", "100b");
            AdminPasswordLabel.Text = Utils.AppLabel("Administrator Password", "254");
            AdminPasswordConfirmLabel.Text = Utils.AppLabel("Confirm Password", "255");
            PasswordLabel.Text = Utils.AppLabel("Password", "253");
            PasswordConfirmLabel.Text = Utils.AppLabel("Confirm Password", "255");
            LogoLabel.Text = Utils.AppLabel("Logo", "256");
            LogoButton.Text = Utils.AppLabel("Browse...", "257");
            LogoRemoveButton.Text = Utils.AppLabel("Delete", "136");
            OKButton.Text = Utils.AppLabel("OK", "50a");
            CancelButton.Text = Utils.AppLabel("Cancel", "54");
        }

        private void SettingsForm_Load(object sender, EventArgs e)
        {
            ContractNameLabel.Visible = newFile;
            ContractNameText.Visible = newFile;

            // A new file offers the languages of the Lang folder, an open file its own languages.
            Collection<LanguageType> langs = newFile ? Globals.AllLangs : DBHandler.readLanguages(Globals.CurrentLanguage);
            List<KeyValuePair<string, string>> comboBoxLanguageData = new List<KeyValuePair<string, string>>();
            foreach (LanguageType lang in langs)
                comboBoxLanguageData.Add(new KeyValuePair<string, string>(lang.Name, lang.Code));
            LanguageComboBox.DataSource = new BindingSource(comboBoxLanguageData, null);
            LanguageComboBox.DisplayMember = "Key";
            LanguageComboBox.ValueMember = "Value";
            LegislationLangComboBox.DataSource = new BindingSource(comboBoxLanguageData, null);
            LegislationLangComboBox.DisplayMember = "Key";
            LegislationLangComboBox.ValueMember = "Value";

            if (newFile)
            {
                LanguageComboBox.SelectedValue = Globals.CurrentLanguage;
                LegislationLangComboBox.SelectedValue = Globals.CurrentLanguage;
                RecommendationsCheckBox.Checked = true;
            }
            else
            {
                LanguageComboBox.SelectedValue = Globals.Settings.LangCode;
                LegislationLangComboBox.SelectedValue = Globals.Settings.LegislationLang;
                OwnerTitleText.Text = Globals.Settings.OwnerTitle;
                ContractNameText.Text = Globals.Settings.ContractName;
                RecommendationsCheckBox.Checked = Globals.Settings.Recommendations;
                // The stored logo is kept unless changed: updateSettings clears it when Logo is null.
                if (Globals.Settings.ImageStream != null)
                {
                    Globals.Settings.ImageStream.Position = 0;
                    LogoPictureBox.Image = new Bitmap(Globals.Settings.ImageStream);
                }
            }

            AdminPasswordText.Text = adminPassword;
            AdminPasswordConfirmText.Text = adminPassword;
            PasswordText.Text = password;
            PasswordConfirmText.Text = password;

            // Labels first, because SetFont measures them.
            SetLabels();
            SetFont();
        }

        /// <summary>
        /// OK stays disabled while a password and its confirmation differ.
        /// </summary>
        private void PasswordText_TextChanged(object sender, EventArgs e)
        {
            OKButton.Enabled = AdminPasswordText.Text == AdminPasswordConfirmText.Text
                && PasswordText.Text == PasswordConfirmText.Text;
        }

        private void LogoButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "*.jpg;*.jpeg;*.png;*.bmp;*.gif|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
            fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // Read through memory, so the picture file is not kept locked.
                LogoPictureBox.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(fileDialog.FileName)));
            }
        }

        private void LogoRemoveButton_Click(object sender, EventArgs e)
        {
            LogoPictureBox.Image = null;
        }
    }
}
