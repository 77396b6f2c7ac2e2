/*
 * Lets the user choose whether recommendations are included and whether output goes to Word or
 * PDF. The constructor stores the starting flags and position. The Load handler clamps the
 * position, sets texts, lays out the buttons and marks the current choices. Each click changes a
 * public flag and calls SetButtons, so the flags hold the final choice when OK or Cancel closes
 * the dialog.
 */
using SafetyAudit.Properties;
using static SafetyAudit.SafetyAuditTypes;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace SafetyAudit
{
	public partial class CAROptionsForm : Form
	{
		#region Constructor
		public CAROptionsForm(bool includeRecommendations1, bool pdfOutput1, int left, int top)
		{
			InitializeComponent();

			//setup the display values
			includeRecommendations = includeRecommendations1;
			pdfOutput = pdfOutput1;

			leftPos = left;
			topPos = top;
		}
		#endregion

		#region Variables
		private int leftPos, topPos;

		public bool includeRecommendations;
		public bool pdfOutput; //bool so if PDF = TRUE else it is Word
		#endregion

		#region Functions
		/// <summary>
		/// Marks a chosen option with the hidden YesPictureBox's image and a bold font, and a
		/// cleared one with no image and a regular font.
		/// </summary>
		private void SetButtons()
		{
			if (includeRecommendations)
			{
				IncludeRecommendationsButton.Image = YesPictureBox.Image;
				IncludeRecommendationsButton.Font = new Font(IncludeRecommendationsButton.Font, FontStyle.Bold);
			}
			else
			{
				IncludeRecommendationsButton.Image = null;
				IncludeRecommendationsButton.Font = new Font(IncludeRecommendationsButton.Font, FontStyle.Regular);
			}

			// Word and PDF share one flag, so exactly one of the two buttons is marked at any
			// time.
			if (pdfOutput)
			{
				pdfOutput = true;
				PDFButton.Image = YesPictureBox.Image;
				PDFButton.Font = new Font(WordButton.Font, FontStyle.Bold);

				WordButton.Image = null;
				WordButton.Font = new Font(PDFButton.Font, FontStyle.Regular);
			}
			else
			{
				WordButton.Image = YesPictureBox.Image;
				WordButton.Font = new Font(WordButton.Font, FontStyle.Bold);

				PDFButton.Image = null;
				PDFButton.Font = new Font(PDFButton.Font, FontStyle.Regular);
			}
		}

		private void SetFont()
		{
			//set the default font and size
			Utils.SetFont(this);

			// When recommendations are off, Load hides their button before this runs, so Word and
			// PDF move up into its row.
			if (Globals.Settings.Recommendations)
			{
				Utils.PlaceUnder(WordButton, IncludeRecommendationsButton, 0, false, false);
				Utils.PlaceUnder(PDFButton, IncludeRecommendationsButton, 0, false, false);
			}
			else
			{
				//recommendations are not in use, so move the output buttons up 1 place
				WordButton.Top = IncludeRecommendationsButton.Top;
				PDFButton.Top = WordButton.Top;
			}

			// OK sits 10 pixels below the output row, and the form height adds a 30-pixel margin
			// plus the gap between the window top and the client area.
			Utils.PlaceUnder(OKButton, WordButton, 10, false, false);
			Utils.PlaceRight(CancelButton, OKButton, 0, true, false);
			// Right-aligns Cancel with the recommendations button even when that button is hidden;
			// with the designer sizes, 3 + 217 - 106 puts Cancel at 114.
			CancelButton.Left = (IncludeRecommendationsButton.Left + IncludeRecommendationsButton.Width) - CancelButton.Width;

			//set the height of the form
			this.Height = OKButton.Top + OKButton.Height + 30 + (RectangleToScreen(this.ClientRectangle).Top - this.Top);
		}

		private void SetLabels()
		{
			this.Text = Utils.AppLabel("CAR Options", "101");
			OKButton.Text = Utils.AppLabel("Print", "101a");
			CancelButton.Text = Utils.AppLabel("Cancel", "54");
			IncludeRecommendationsButton.Text = Utils.AppLabel("Recommendations", "100b");
		}
		#endregion

		#region Events
		private void CAROptionsForm_Load(object sender, EventArgs e)
		{
			// Pulls the form back inside the virtual screen, never below 1: a left of 1800 on a
			// 1920-wide screen with a 224-wide form becomes 1696.
			if (leftPos + this.Width > SystemInformation.VirtualScreen.Width)
			{
				leftPos = SystemInformation.VirtualScreen.Width - this.Width;
				if (leftPos < 1) leftPos = 1;
			}
			if (topPos + this.Height > SystemInformation.VirtualScreen.Height)
			{
				topPos = SystemInformation.VirtualScreen.Height - this.Height;
				if (topPos < 1) topPos = 1;
			}

			if (!Globals.Settings.Recommendations) IncludeRecommendationsButton.Visible = false;

			this.Left = leftPos;
			this.Top = topPos;

			SetLabels();
			SetFont();

			SetButtons();
		}

		private void IncludeRecommendationsButton_Click(object sender, EventArgs e)
		{
			// If recommendations are off in settings this button is hidden, so the flag keeps the
			// value passed to the constructor.
			if (includeRecommendations) includeRecommendations = false;
			else includeRecommendations = true;
			SetButtons();
		}

		private void WordButton_Click(object sender, EventArgs e)
		{
			pdfOutput = false;
			SetButtons();
		}

		private void PDFButton_Click(object sender, EventArgs e)
		{
			pdfOutput = true;
			SetButtons();
		}
		#endregion
	}
}
