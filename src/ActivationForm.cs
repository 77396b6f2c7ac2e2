using System;
using System.IO;
using System.Windows.Forms;

namespace SafetyAudit
{
    /// <summary>
    /// Shows this machine's usage code and takes the licence name and activation code the user
    /// was given. OK writes them to the activation file, which HandleActivationStatus then checks.
    /// The form makes no code and starts no trial.
    /// </summary>
    public partial class ActivationForm : Form
    {
        /// <summary>
        /// Always false: the name is required, so the file written never takes the trial path.
        /// </summary>
        public bool isTrialStatus = false;

        private string deactivationCode = "";

        /// <summary>
        /// deactivationCode is shown read-only (empty when this install was never deactivated).
        /// forceActivation is true when no activation file exists yet; the form works the same
        /// either way.
        /// </summary>
        public ActivationForm(string deactivationCode, bool forceActivation)
        {
            InitializeComponent();
            this.deactivationCode = deactivationCode;
        }

        /// <summary>
        /// Set font
        /// </summary>
        private void SetFont()
        {
            Utils.SetFont(this);

            // Indent text boxes past the widest label
            int delta = 0;
            foreach (Label label in new Label[] { UsageCodeLabel, DeactivationCodeLabel, NameLabel, ActivationCodeLabel })
            {
                delta = Math.Max(delta, TextRenderer.MeasureText(label.Text, label.Font).Width + 15);
            }
            UsageCodeText.Left = UsageCodeLabel.Left + delta;
            DeactivationCodeText.Left = UsageCodeText.Left;
            NameText.Left = UsageCodeText.Left;
            ActivationCodeText.Left = UsageCodeText.Left;
            MessageText.Width = UsageCodeText.Left + UsageCodeText.Width - MessageText.Left;

            // Buttons
            Utils.PlaceUnder(OKButton, ActivationCodeText, 25, true);
            CancelButton.Left = ActivationCodeText.Left + ActivationCodeText.Width - CancelButton.Width;
            CancelButton.Top = OKButton.Top;

            this.Width = UsageCodeText.Left + UsageCodeText.Width + 35;
            this.Height = OKButton.Top + OKButton.Height + 60;
        }

        /// <summary>
        /// Set labels
        /// </summary>
        private void SetLabels()
        {
            this.Text = Utils.AppLabel("Application Activation", "183");
            Utils.SetText(MessageText, "184");

            // Labels
            Utils.SetText(UsageCodeLabel, "187");
            Utils.SetText(DeactivationCodeLabel, "191c");
            Utils.SetText(NameLabel, "186");
            Utils.SetText(ActivationCodeLabel, "185");

            OKButton.Text = Utils.AppLabel("Activation", "188");
            CancelButton.Text = Utils.AppLabel("Cancel", "180");
        }

        private void ActivationForm_Load(object sender, EventArgs e)
        {
            // SetLabels must come first, because SetFont measures the label text it sets.
            SetLabels();
            SetFont();
            UsageCodeText.Text = Utils.Enc2(Utils.GetSerialNumber());
            DeactivationCodeText.Text = deactivationCode;
        }

        private void ActivationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only OK writes the activation file: usage code, activation code, name.
            if (this.DialogResult == DialogResult.OK)
            {
                if (NameText.Text.Trim().Length == 0 || ActivationCodeText.Text.Trim().Length == 0)
                {
                    MessageBox.Show(Utils.AppMessage("144a"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    e.Cancel = true;
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Globals.ActivationFile));
                File.WriteAllLines(Globals.ActivationFile, new string[] { UsageCodeText.Text, ActivationCodeText.Text.Trim(), NameText.Text.Trim() });
            }
        }
    }
}
