/*
 * Shows a modal options dialog for the internal audit report, where the user picks whether to
 * recompute completion dates, Excel or PDF output, and a target folder and file name. The
 * constructor builds a default file name from the selected tree node, its parent and its
 * grandparent, and numbers it until no such file exists in ReportFolder. On load the form is kept
 * on screen, then SetLabels, SetFont and SetButtons run in that order. The toggle buttons change
 * the flags and call SetButtons to redraw. On OK, FormClosing copies the text boxes back into the
 * public fields and checks them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;
using System.IO;

/// <summary>
/// This form displays options for C1 audit report. 
/// </summary>
/// 

namespace SafetyAudit
{
    public partial class C1AuditReportOptionsForm : Form
    {
        /// <summary>
        /// Input from the calling form
        /// </summary>
        public string ReportFolder = Globals.LastReportDir, ReportFileName = "";

        /// <summary>
        /// Indicates whether to generate pdf output
        /// </summary>
        public bool pdfOutput = false;
        /// <summary>
        /// Indicates whether to recompute the dates
        /// </summary>
        public bool recomputeCompletionDates = false;
        
        
        /// <summary>
        /// Position of the screen for this form
        /// </summary>
        private int leftPos, topPos;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="recomputeCompletionDates1"></param>
        /// <param name="pdfOutput1"></param>
        /// <param name="top"></param>
        /// <param name="left"></param>
        /// <param name="selectedNode"></param>
        public C1AuditReportOptionsForm(Boolean recomputeCompletionDates1, Boolean pdfOutput1, TreeNode selectedNode, int left, int top)
        {
            // InitializeComponent must run first, because the steps below write into text boxes it
            // creates.
            InitializeComponent();
            
            // Set options 
            recomputeCompletionDates = recomputeCompletionDates1;
            pdfOutput = pdfOutput1;
            leftPos = left;
            topPos = top;

            // Default file name
            ReportFileName = selectedNode.Parent.Parent.Text.Replace('/', '.').Replace(':', ' ') + " - " + selectedNode.Parent.Text.Replace('/', '.').Replace(':', ' ') + " - " + selectedNode.Text.Substring(0, selectedNode.Text.IndexOf(" ")) + (pdfOutput ? ".pdf" : ".xlsx");

            // If the file exists, then try again with a numbered file name
            int k = 1;
            // The name is the grandparent text, the parent text and the node text up to its first
            // space, with '/' turned into '.' and ':' into a space, and an extension chosen by
            // pdfOutput. So the node needs two ancestor levels and a space in its text. Example:
            // grandparent "Site: North", parent "Area/1" and node "C1 check", with Excel output,
            // give "Site  North - Area.1 - C1.xlsx".
            while (File.Exists(Path.Combine(ReportFolder, ReportFileName)))
            {
                // Each retry rebuilds the whole name with " - k" before the extension. A taken
                // "X.xlsx" is followed by "X - 1.xlsx", then "X - 2.xlsx", until the combined path
                // names no existing file.
                ReportFileName = selectedNode.Parent.Parent.Text.Replace('/', '.').Replace(':', ' ') + " - " + selectedNode.Parent.Text.Replace('/', '.').Replace(':', ' ') + " - " + selectedNode.Text.Substring(0, selectedNode.Text.IndexOf(" ")) + " - " + k.ToString() + (pdfOutput ? ".pdf" : ".xlsx");
                k++;
            }

            // Default folder and file name text boxes
	        if (ReportFolder != "")
            {
                ReportFolderTextBox.Text = ReportFolder;
            }
            else
            {
                // An empty ReportFolder shows the Personal (Documents) folder in the box.
                // ReportFolder itself stays empty until OK copies the box back.
                ReportFolderTextBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            FileNameTextBox.Text = ReportFileName;
        }

        /// <summary>
        /// Set RecomputeCompletionDates Button
        /// </summary>
        private void SetButtons()
        {
            // The check image is taken from the hidden YesPictureBox, and a new Font is built
            // because a font's style cannot be changed in place. An image plus bold text marks an
            // active choice.
            if (recomputeCompletionDates)
            {
                RecomputeCompletionDateButton.Image = YesPictureBox.Image;
                RecomputeCompletionDateButton.Font = new Font(RecomputeCompletionDateButton.Font, FontStyle.Bold);
            }
            else
            {
                RecomputeCompletionDateButton.Image = null;
                RecomputeCompletionDateButton.Font = new Font(RecomputeCompletionDateButton.Font, FontStyle.Regular);
            }

            // Excel and PDF act as a pair: from pdfOutput, exactly one of them gets the image and
            // bold text, and the other is cleared.
            if (pdfOutput)
            {
                pdfOutput = true;
                PDFButton.Image = YesPictureBox.Image;
                PDFButton.Font = new Font(ExcelButton.Font, FontStyle.Bold);
                ExcelButton.Image = null;
                ExcelButton.Font = new Font(PDFButton.Font, FontStyle.Regular);
            }
            else
            {
                ExcelButton.Image = YesPictureBox.Image;
                ExcelButton.Font = new Font(ExcelButton.Font, FontStyle.Bold);
                PDFButton.Image = null;
                PDFButton.Font = new Font(PDFButton.Font, FontStyle.Regular);
            }
        }

        /// <summary>
        /// Set font
        /// </summary>
        private void SetFont()
        {
            // The placement below reads control sizes, so it follows Utils.SetFont.
            Utils.SetFont(this);

            // Locate the buttons for group options
            Utils.PlaceUnder(ExcelButton, RecomputeCompletionDateButton, 0);

            Utils.PlaceUnder(PDFButton, RecomputeCompletionDateButton, 0);
         

            // Locate report folder and filename
            Utils.PlaceUnder(ReportFolderLabel, ExcelButton, 20);
            Utils.PlaceUnder(ReportFolderTextBox, ReportFolderLabel, 3);
            // The folder box width is set so that the box, a 1 pixel gap and the folder button end
            // at the right edge of the recompute button. With the designer values: 4 + 327 - 4 -
            // 31 - 1 = 295.
            ReportFolderTextBox.Width = RecomputeCompletionDateButton.Left + RecomputeCompletionDateButton.Width - ReportFolderTextBox.Left - OpenFolderButton.Width - 1;
            Utils.PlaceRight(OpenFolderButton, ReportFolderTextBox, 1, true);
            // The folder button is given the text box height so the two line up.
            OpenFolderButton.Height = ReportFolderTextBox.Height;
            Utils.PlaceUnder(ReportFileNameLabel, ReportFolderTextBox, 10);
            Utils.PlaceUnder(FileNameTextBox, ReportFileNameLabel, 3);
            // The file name box spans the same width as the recompute button, which is the full
            // content width.
            FileNameTextBox.Width = RecomputeCompletionDateButton.Width;

            // Locate buttons to the middle
            var midPos = (RecomputeCompletionDateButton.Left + RecomputeCompletionDateButton.Width) / 2;
            // midPos is half of the recompute button's right edge, so OK ends 10 pixels left of
            // that point and Cancel follows 20 pixels to its right. With the designer sizes,
            // midPos = (4 + 327) / 2 = 165 by integer division, and OK.Left = 165 - 106 - 10 = 49.
            OKButton.Left = midPos - OKButton.Width - 10;
            Utils.PlaceUnder(OKButton, FileNameTextBox, 10);
            Utils.PlaceRight(CancelButton, OKButton, 20, true);

            // Set height for form
            this.Height = OKButton.Top + OKButton.Height + 30 + (this.RectangleToScreen(this.ClientRectangle).Top - this.Top);
        }

        /// <summary>
        /// Set labels
        /// </summary>
        private void SetLabels()
        {
            // Texts come from Utils lookups by code and overwrite the designer texts, so the OK
            // button takes a Print label.
            this.Text = Utils.AppLabel("Internal Audit Report Options", "C1-111");
            OKButton.Text = Utils.AppLabel("Print", "101a");
            CancelButton.Text = Utils.AppLabel("Cancel", "54");
            RecomputeCompletionDateButton.Text = Utils.AppMessage("C1-17");
            Utils.SetText(ReportFolderLabel, "226");
            Utils.SetText(ReportFileNameLabel, "227");
        }

        /// <summary>
        /// Load form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void C1AuditReportOptionsForm_Load(object sender, EventArgs e)
        {
            // Move form inside visible window
            if (leftPos + this.Width > SystemInformation.VirtualScreen.Width)
            {
                // Keep the whole form inside the virtual screen: first clamp the right edge, then
                // the bottom edge, with 1 as the smallest coordinate. Example: a form 351 wide at
                // leftPos 1800 on a screen 1920 wide moves to 1920 - 351 = 1569.
                leftPos = SystemInformation.VirtualScreen.Width - this.Width;
                if (leftPos < 1)
                {
                    leftPos = 1;
                }
            }
            if (topPos + this.Height > SystemInformation.VirtualScreen.Height)
            {
                topPos = SystemInformation.VirtualScreen.Height - this.Height;
                if (topPos < 1)
                {
                    topPos = 1;
                }
            }
            this.Left = leftPos;
            this.Top = topPos;

            // Set labels etc
            SetLabels();
            SetFont();
            // SetButtons runs last because it builds bold or regular fonts from each button's
            // current font, which SetFont has just set.
            SetButtons();
        }
        
       /// <summary>
        /// Choose to recompute completion dates
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecomputeCompletionDatesButton_Click(object sender, EventArgs e)
        {
            // The flag is flipped and the button redrawn; the state lives only in
            // recomputeCompletionDates.
            if (recomputeCompletionDates)
            {
                recomputeCompletionDates = false;
            }
            else
            {
                recomputeCompletionDates = true;
            }
            SetButtons();
        }


        private void ExcelButton_Click(object sender, EventArgs e)
        {
            // Switching to Excel sets pdfOutput to false and redraws. The file name keeps its
            // base, with '/' and '\' turned into spaces so no folder part survives, and takes
            // .xlsx. Example: "A/B - C1.pdf" becomes "A B - C1.xlsx", and an empty box becomes
            // ".xlsx".
            ExcelButton.Image = YesPictureBox.Image;
            pdfOutput = false;
            SetButtons();
            if (FileNameTextBox.Text != "")
            {
                FileNameTextBox.Text = Path.GetFileNameWithoutExtension(FileNameTextBox.Text.Replace('/', ' ').Replace('\\', ' ')) + ".xlsx";
            }
            else
            {
                FileNameTextBox.Text = Path.GetFileNameWithoutExtension(FileNameTextBox.Text.Replace('/', ' ').Replace('\\', ' ')) + ".xlsx";
            }
            // ReportFileName follows the box, and OpenFolderButton_Click uses it as a fallback
            // name.
            ReportFileName = FileNameTextBox.Text;
        }

        private void PDFButton_Click(object sender, EventArgs e)
        {
            // Works like the Excel handler, but sets pdfOutput to true and uses the .pdf
            // extension.
            PDFButton.Image = YesPictureBox.Image;
            pdfOutput = true;
            SetButtons();
            if (FileNameTextBox.Text != "")
            {
                FileNameTextBox.Text = Path.GetFileNameWithoutExtension(FileNameTextBox.Text.Replace('/', ' ').Replace('\\', ' ')) + ".pdf";
            }
            else
            {
                FileNameTextBox.Text = Path.GetFileNameWithoutExtension(FileNameTextBox.Text.Replace('/', ' ').Replace('\\', ' ')) + ".pdf";
            }
            ReportFileName = FileNameTextBox.Text;
        }

        /// <summary>
        /// Open folder button click
        /// Get directory and file name for the report
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenFolderButton_Click(object sender, EventArgs e)
        {
            // OverwritePrompt is off because the dialog only picks a location; nothing is written
            // here.
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.OverwritePrompt = false;
            // The file type filter matches the current output format.
            if (pdfOutput)
            {
                saveFileDialog1.Filter = Utils.AppLabel("PDF Files", "230") + "|*.pdf";
            }
            else
            {
                saveFileDialog1.Filter = Utils.AppLabel("Excel Files", "229") + "|*.xlsx;*.xls";
            }
            saveFileDialog1.Title = Utils.AppLabel("Specify report location and file name", "231");
            // The start folder falls back from the folder box to Globals.LastReportDir, then to
            // Documents.
            if (ReportFolderTextBox.Text !="")
            {
                saveFileDialog1.InitialDirectory = ReportFolderTextBox.Text;
            }
            else if (Globals.LastReportDir != "")
            {
                saveFileDialog1.InitialDirectory = Globals.LastReportDir;
            }
            else
            {
                saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            if (FileNameTextBox.Text != "")
            {
                saveFileDialog1.FileName = FileNameTextBox.Text;
            }
            else if (ReportFileName != "")
            {
                saveFileDialog1.FileName = ReportFileName;
            }
            // The result of ShowDialog is not checked. The boxes change only when the chosen
            // FileName has a non-empty directory part that exists.
            saveFileDialog1.ShowDialog();
            string s = Path.GetDirectoryName(saveFileDialog1.FileName);
            if (s != "" && Directory.Exists(s))
            {
                ReportFolderTextBox.Text = Path.GetDirectoryName(saveFileDialog1.FileName);
                FileNameTextBox.Text = Path.GetFileName(saveFileDialog1.FileName);
            }
        }

        /// <summary>
        /// Closing the form. Set options
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void C1AuditReportOptionsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only OK is checked; any other result closes the form without copying the boxes back.
            if (this.DialogResult == DialogResult.OK)
            {
                ReportFolder = ReportFolderTextBox.Text;
                ReportFileName = FileNameTextBox.Text;

                // Both checks run, so both messages can appear. Setting e.Cancel keeps the dialog
                // open for a correction.
                if (ReportFolder == "" || !Directory.Exists(ReportFolder))
                {
                    MessageBox.Show(Utils.AppMessage("147"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                }
                if (ReportFileName == "")
                {
                    MessageBox.Show(Utils.AppMessage("148"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                }
            }
        }
    }
}
