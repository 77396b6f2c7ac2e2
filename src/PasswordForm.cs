using System;
using System.Drawing;
using System.Windows.Forms;

namespace SafetyAudit
{
    public partial class PasswordForm : Form
    {
        /// <summary>
        /// special asks the administrator (special user) password instead of the file password;
        /// confirm adds a second box that must repeat the first before OK is allowed.
        /// </summary>
        public PasswordForm(bool special1, bool confirm1)
        {
            InitializeComponent();
            special = special1;
            confirm = confirm1;
        }

        private bool special;
        private bool confirm;

        /// <summary>
        /// The password as the file stores it (Utils.Enc), so it can be compared with
        /// DBHandler.passwordIsValid / adminPasswordIsValid or handed to SettingsForm as it is.
        /// </summary>
        public string getPassword()
        {
            return Utils.Enc(PasswordText.Text);
        }

        private void SetFont()
        {
            Utils.SetFont(this);

            // The boxes start 15 pixels past the wider label.
            int delta = Math.Max(TextRenderer.MeasureText(PasswordLabel.Text, PasswordLabel.Font).Width,
                TextRenderer.MeasureText(ConfirmLabel.Text, ConfirmLabel.Font).Width) + 15;
            PasswordText.Left = PasswordLabel.Left + delta;
            Utils.PlaceUnder(ConfirmText, PasswordText, 8, true);
            ConfirmLabel.Top = ConfirmText.Top + 3;

            Utils.PlaceUnder(OKButton, confirm ? ConfirmText : PasswordText, 20, true);
            // Cancel's right edge lines up with the boxes' right edge.
            CancelButton.Top = OKButton.Top;
            CancelButton.Left = PasswordText.Left + PasswordText.Width - CancelButton.Width;

            this.Width = PasswordText.Left + PasswordText.Width + 25 + (this.Width - this.ClientSize.Width);
            this.Height = OKButton.Top + OKButton.Height + 15 + (this.Height - this.ClientSize.Height);
        }

        private void SetLabels()
        {
            if (special)
            {
                this.Text = Utils.AppLabel("Administrator Password", "254");
                PasswordLabel.Text = Utils.AppLabel("Administrator Password", "254");
            }
            else
            {
                this.Text = Utils.AppLabel("Password", "253");
                PasswordLabel.Text = Utils.AppLabel("Password", "253");
            }
            ConfirmLabel.Text = Utils.AppLabel("Confirm Password", "255");
            OKButton.Text = Utils.AppLabel("OK", "50a");
            CancelButton.Text = Utils.AppLabel("Cancel", "54");
        }

        private void PasswordForm_Load(object sender, EventArgs e)
        {
            ConfirmLabel.Visible = confirm;
            ConfirmText.Visible = confirm;

            // Labels first, because SetFont measures them.
            SetLabels();
            SetFont();
        }

        /// <summary>
        /// With confirm, OK stays disabled until both boxes hold the same text.
        /// </summary>
        private void PasswordText_TextChanged(object sender, EventArgs e)
        {
            OKButton.Enabled = !confirm || PasswordText.Text == ConfirmText.Text;
        }
    }
}
