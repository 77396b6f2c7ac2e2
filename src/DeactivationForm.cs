/*
 * Shows three read-only boxes: the user's name, a usage code computed from the machine serial
 * number, and a deactivation code, with a message asking the user to send them on. The constructor
 * stores the name and code, and Form1_Load sets the texts, then the layout, then fills the boxes.
 * Closing with OK is refused while the name or deactivation code box is empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SafetyAudit
{
    public partial class DeactivationForm : Form
    {
        /// <summary>
        /// The name, activation and deactivation codes
        /// </summary>
        /// 
        private string name = "";

        public string deactivationCode = "";

        public DeactivationForm(string name1 = "", string deactivationCode1 = "")
        {
            InitializeComponent();
            name = name1;
            deactivationCode = deactivationCode1;
        }

        /// <summary>
        /// Set font
        /// </summary>
        private void SetFont()
        {
            Utils.SetFont(this);


            // Indent text boxes
            var delta = TextRenderer.MeasureText(ActivationCodeLabel.Text, ActivationCodeLabel.Font).Width + 15;
            // The text boxes start at NameLabel.Left plus the measured width of the deactivation
            // code label text plus 15 pixels, so that label fits before them.
            NameText.Left = NameLabel.Left + (int)delta;
            UsageCodeText.Left = NameText.Left;
            DeactivationCodeText.Left = NameText.Left;

            // Buttons
            Utils.PlaceUnder(OKButton, DeactivationCodeText, 25, true);
            // Cancel is right-aligned with the text boxes and placed on the same row as OK.
            CancelButton.Left = DeactivationCodeText.Left + DeactivationCodeText.Width - CancelButton.Width;
            CancelButton.Top = OKButton.Top;

            // Set the width of the form
            this.Width = NameText.Left + NameText.Width + 35;

            // Set the height of the form
            this.Height = OKButton.Top + OKButton.Height + 60;
        }

        /// <summary>
        /// Set labels
        /// </summary>
        private void SetLabels()
        {
            this.Text = Utils.AppLabel("Application Deactivation", "191a");
            Utils.SetText(MessageText, "191b");

            // Labels
            Utils.SetText(NameLabel, "186");
            Utils.SetText(UsageCodeLabel, "187");
            Utils.SetText(ActivationCodeLabel, "191c");

            OKButton.Text = Utils.AppLabel("Deactivation", "191d");
            CancelButton.Text = Utils.AppLabel("Cancel", "180");
        }

        /// <summary>
        /// Load form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_Load(object sender, EventArgs e)
        {
            // Labels are set before SetFont because SetFont measures the label text that SetLabels
            // puts in place.
            SetLabels();
            SetFont();
            NameText.Text = name;
            // The usage code is computed again on each load, by Utils.Enc2 over
            // Utils.GetSerialNumber.
            UsageCodeText.Text = Utils.Enc2(Utils.GetSerialNumber());
            DeactivationCodeText.Text = deactivationCode;
        }

        private void SendEmailButton_Click(object sender, EventArgs e)
        {
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
        }

        private void DeactivationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Because of the else if, only the first empty value is reported, and the form stays
            // open.
            if (this.DialogResult == DialogResult.OK)
            {
                if (NameText.Text.Length == 0)
                {
                    MessageBox.Show(Utils.AppMessage("144"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    e.Cancel = true;
                }
                else if (DeactivationCodeText.Text.Length == 0)
                {
                    MessageBox.Show(Utils.AppMessage("145"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    e.Cancel = true;
                }
            }
        }
    }
}
