/*
 * Shows the application title, version and manufacturer, read from the resources, in a fixed
 * dialog that OK closes. On load the texts are set first and the layout is then built around them,
 * because the auto-sized labels take their widths from their text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SafetyAudit
{
    public partial class AboutForm : Form
    {
        public AboutForm()
        {
            InitializeComponent();
        }

        private void SetFont()
        {
            Utils.SetFont(this);

            // The title is shown larger and bold, the lines under it in the form's font.
            TitleLabel.Font = new Font(this.Font.FontFamily, this.Font.Size + 4, FontStyle.Bold);
            Utils.PlaceUnder(VersionLabel, TitleLabel, 10, true);
            Utils.PlaceUnder(ManufacturerLabel, VersionLabel, 6, true);
            Utils.PlaceUnder(OKButton, ManufacturerLabel, 20);

            // Width is the larger right edge of the title or the OK button, plus a 30-pixel
            // margin, plus the border width (Width minus ClientSize.Width). For example, if the
            // title ends at 135 and OK at 110, the client area becomes 165 wide.
            this.Width = Math.Max(TitleLabel.Left + TitleLabel.Width, OKButton.Left + OKButton.Width) + 30 + (this.Width - this.ClientSize.Width);
            // The border is added here too, so the client area ends 15 pixels below the OK button.
            this.Height = OKButton.Top + OKButton.Height + 15 + (this.Height - this.ClientSize.Height);
            // OK sits at the right edge.
            OKButton.Left = this.ClientSize.Width - OKButton.Width - 15;
        }

        private void SetLabels()
        {
            this.Text = Utils.AppLabel("About", "39");
            TitleLabel.Text = Properties.Resources.ApplicationTitle;
            VersionLabel.Text = "v" + Properties.Resources.ApplicationVersion;
            ManufacturerLabel.Text = Properties.Resources.ApplicationManufacturer;
            OKButton.Text = Utils.AppLabel("OK", "50a");
        }

        private void AboutForm_Load(object sender, EventArgs e)
        {
            // Labels come before fonts because the layout in SetFont measures the final texts.
            SetLabels();
            SetFont();
        }
    }
}
