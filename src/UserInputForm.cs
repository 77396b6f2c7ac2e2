using System;
using System.Drawing;
using System.Windows.Forms;

namespace SafetyAudit
{
    public partial class UserInputForm : Form
    {
        /// <summary>
        /// Left and top are the requested screen position, which is corrected on load. A
        /// read-only text is shown for viewing only.
        /// </summary>
        public UserInputForm(string commentsText1, string fieldName1, int left, int top, bool readOnly1)
        {
            InitializeComponent();
            commentsText = commentsText1;
            fieldName = fieldName1;
            leftPos = left;
            topPos = top;
            readOnly = readOnly1;
        }

        private string commentsText;
        private string fieldName;
        private int leftPos, topPos;
        private bool readOnly;

        private void SetFont()
        {
            Utils.SetFont(this);

            Utils.PlaceUnder(OKButton, CommentsText, 10, true);
            // Cancel's right edge lines up with the text's right edge.
            CancelButton.Top = OKButton.Top;
            CancelButton.Left = CommentsText.Left + CommentsText.Width - CancelButton.Width;

            this.Height = OKButton.Top + OKButton.Height + 10 + (this.Height - this.ClientSize.Height);
        }

        private void SetLabels()
        {
            // The caption names the field the comment belongs to.
            this.Text = Utils.AppLabel("Comments", "95") + (fieldName != "" ? ": " + fieldName : "");
            OKButton.Text = Utils.AppLabel("OK", "50a");
            CancelButton.Text = Utils.AppLabel("Cancel", "54");
        }

        private void UserInputForm_Load(object sender, EventArgs e)
        {
            CommentsText.Text = commentsText;
            CommentsText.ReadOnly = readOnly;
            CancelButton.Visible = !readOnly;

            SetLabels();
            SetFont();

            // Keeps the dialog on the virtual screen, and never less than 1.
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

            CommentsText.SelectionStart = CommentsText.Text.Length;
        }

        /// <summary>
        /// The caller reads CommentsText whatever the result, so any close but OK puts the
        /// original text back.
        /// </summary>
        private void UserInputForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK)
            {
                CommentsText.Text = commentsText;
            }
        }
    }
}
