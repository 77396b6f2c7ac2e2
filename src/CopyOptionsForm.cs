/*
 * Lets the user choose which parts to copy: findings, ratings, recommendations, comments and
 * attachments, each an independent on/off flag. The constructor stores the starting flags and
 * position. The Load handler clamps the position, hides the recommendations button when settings
 * turn recommendations off, sets texts, stacks the buttons and marks the current choices. Each
 * click flips one public flag and calls SetButtons, so the flags hold the final choice when OK or
 * Cancel closes the dialog.
 */
using SafetyAudit.Properties;
using static SafetyAudit.SafetyAuditTypes;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace SafetyAudit
{
	public partial class CopyOptionsForm : Form
	{
		#region Constructor
		/// <summary>
		/// Only stores values; the position is applied in Load, where clamping can use the form's
		/// size.
		/// </summary>
		public CopyOptionsForm(bool copyFindings1, bool copyRatings1, bool copyRecommendations1, bool copyComments1, bool copyAttachments1, int left, int top)
		{
			InitializeComponent();

			//setup the display values
			copyFindings = copyFindings1;
			copyRatings = copyRatings1;
			copyRecommendations = copyRecommendations1;
			copyComments = copyComments1;
			copyAttachments = copyAttachments1;

			leftPos = left;
			topPos = top;
		}
		#endregion

		#region Variables
		private int leftPos, topPos;

		public SafetyAuditTypes.StructureNodeType nodeData; //not used on this display
		public bool copyFindings;
		public bool copyRatings;
		public bool copyRecommendations;
		public bool copyComments;
		public bool copyAttachments;
		#endregion

		#region Functions
		/// <summary>
		/// Each flag is shown on its own button by the hidden YesPictureBox's image and a bold font
		/// when set, or no image and a regular font when clear. The flags are independent, so any
		/// combination can be marked.
		/// </summary>
		private void SetButtons()
		{
			if (copyFindings)
			{
				CopyFindingsButton.Image = YesPictureBox.Image;
				CopyFindingsButton.Font = new Font(CopyFindingsButton.Font, FontStyle.Bold);
			}
			else
			{
				CopyFindingsButton.Image = null;
				CopyFindingsButton.Font = new Font(CopyFindingsButton.Font, FontStyle.Regular);
			}

			if (copyRatings)
			{
				CopyRatingsButton.Image = YesPictureBox.Image;
				CopyRatingsButton.Font = new Font(CopyRatingsButton.Font, FontStyle.Bold);
			}
			else
			{
				CopyRatingsButton.Image = null;
				CopyRatingsButton.Font = new Font(CopyRatingsButton.Font, FontStyle.Regular);
			}

			if (copyRecommendations)
			{
				CopyRecommendationsButton.Image = YesPictureBox.Image;
				CopyRecommendationsButton.Font = new Font(CopyRecommendationsButton.Font, FontStyle.Bold);
			}
			else
			{
				CopyRecommendationsButton.Image = null;
				CopyRecommendationsButton.Font = new Font(CopyRecommendationsButton.Font, FontStyle.Regular);
			}

			if (copyComments)
			{
				CopyCommentsButton.Image = YesPictureBox.Image;
				CopyCommentsButton.Font = new Font(CopyCommentsButton.Font, FontStyle.Bold);
			}
			else
			{
				CopyCommentsButton.Image = null;
				CopyCommentsButton.Font = new Font(CopyCommentsButton.Font, FontStyle.Regular);
			}

			if (copyAttachments)
			{
				CopyAttachmentsButton.Image = YesPictureBox.Image;
				CopyAttachmentsButton.Font = new Font(CopyAttachmentsButton.Font, FontStyle.Bold);
			}
			else
			{
				CopyAttachmentsButton.Image = null;
				CopyAttachmentsButton.Font = new Font(CopyAttachmentsButton.Font, FontStyle.Regular);
			}
		}

		private void SetFont()
		{
			//set the default font and size
			Utils.SetFont(this);

			// Buttons are stacked in the order Findings, Ratings, Recommendations, Comments,
			// Attachments, each placed against the one before, so these calls must run in this
			// order.
			Utils.PlaceUnder(CopyRatingsButton, CopyFindingsButton, 0, false, false);

			if (Globals.Settings.Recommendations)
			{
				Utils.PlaceUnder(CopyRecommendationsButton, CopyRatingsButton, 0, false, false);
				Utils.PlaceUnder(CopyCommentsButton, CopyRecommendationsButton, 0, false, false);
			}
			else
			{
				// Skips the hidden recommendations button so Comments follows Ratings with no gap.
				Utils.PlaceUnder(CopyCommentsButton, CopyRatingsButton, 0, false, false);
			}

			Utils.PlaceUnder(CopyAttachmentsButton, CopyCommentsButton, 0, false, false);
			// OK sits 10 pixels below the last option row, and the form height then adds a
			// 30-pixel margin plus the gap between the window top and its client area, so the form
			// fits only the rows shown.
			Utils.PlaceUnder(OKButton, CopyAttachmentsButton, 10, false, false);
			Utils.PlaceRight(CancelButton, OKButton, 0, true, false);
			// Aligns Cancel's right edge with the attachments button; with the designer sizes, 3 +
			// 217 - 95 gives a left of 125.
			CancelButton.Left = (CopyAttachmentsButton.Left + CopyAttachmentsButton.Width) - CancelButton.Width;

			//set the height of the form
			this.Height = OKButton.Top + OKButton.Height + 30 + (RectangleToScreen(this.ClientRectangle).Top - this.Top);
		}

		private void SetLabels()
		{
			this.Text = Utils.AppLabel("Copy Options", "100");
			OKButton.Text = Utils.AppLabel("OK", "50a");
			CancelButton.Text = Utils.AppLabel("Cancel", "54");

			CopyFindingsButton.Text = Utils.AppLabel("Findings", "100d");
			CopyRatingsButton.Text = Utils.AppLabel("Ratings", "100e");
			CopyRecommendationsButton.Text = Utils.AppLabel("Recommendations", "100b");
			CopyCommentsButton.Text = Utils.AppLabel("Comments", "100c");
			CopyAttachmentsButton.Text = Utils.AppLabel("Attachments", "100a");
		}
		#endregion

		#region Events
		private void CopyOptionsForm_Load(object sender, EventArgs e)
		{
			// Clamps the stored position so the form fits on the virtual screen, with 1 as the
			// smallest value: a top of 1000 on a 1080-high screen with a 240-high form becomes
			// 840.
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

			this.Left = leftPos;
			this.Top = topPos;

			if (!Globals.Settings.Recommendations) CopyRecommendationsButton.Visible = false;

			SetLabels();
			SetFont();

			SetButtons();
		}

		private void CopyFindingsButton_Click(object sender, EventArgs e)
		{
			if (copyFindings) copyFindings = false;
			else copyFindings = true;
			SetButtons();
		}

		private void CopyRatingsButton_Click(object sender, EventArgs e)
		{
			if (copyRatings) copyRatings = false;
			else copyRatings = true;
			SetButtons();
		}

		/// <summary>
		/// If recommendations are off in settings this button is hidden, so copyRecommendations
		/// keeps the value passed to the constructor.
		/// </summary>
		private void CopyRecommendationsButton_Click(object sender, EventArgs e)
		{
			if (copyRecommendations) copyRecommendations = false;
			else copyRecommendations = true;
			SetButtons();
		}

		private void CopyCommentsButton_Click(object sender, EventArgs e)
		{
			if (copyComments) copyComments = false;
			else copyComments = true;
			SetButtons();
		}

		private void CopyAttachmentsButton_Click(object sender, EventArgs e)
		{
			if (copyAttachments) copyAttachments = false;
			else copyAttachments = true;
			SetButtons();
		}
		#endregion
	}
}
