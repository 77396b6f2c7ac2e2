/*
 * A dialog that collects a new language's name, abbreviation, flag file name and labels file path.
 * On Load it sets the texts, lays out the controls, and then works out the OK button's state. The
 * text-change handler keeps that state current. The two browse buttons fill the file boxes from
 * open-file dialogs.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SafetyAudit
{
    public partial class LanguageInsertForm : Form
    {
        /// <summary>
        /// The caller reads the four public boxes after OK.
        /// </summary>
        public LanguageInsertForm()
        {
            InitializeComponent();
        }

        private void SetFont()
        {
            Utils.SetFont(this);

            Utils.PlaceRows(new Label[] { NameLabel, AbbreviationLabel, FlagFileLabel, LabelsFileLabel },
                new Control[] { LanguageInsertNameText, LanguageInsertAbbreviationText, LanguageInsertFlagFileText, LanguageInsertLabelsText }, 8);

            Utils.PlaceRight(FlagFileButton, LanguageInsertFlagFileText, 6);
            // Raised one pixel so the button lines up with its text box.
            FlagFileButton.Top = LanguageInsertFlagFileText.Top - 1;
            Utils.PlaceRight(LabelsFileButton, LanguageInsertLabelsText, 6);
            LabelsFileButton.Top = LanguageInsertLabelsText.Top - 1;

            Utils.PlaceUnder(OKButton, LanguageInsertLabelsText, 20, true);
            CancelButton.Top = OKButton.Top;
            // Right-aligns Cancel with the flag button's right edge.
            CancelButton.Left = FlagFileButton.Left + FlagFileButton.Width - CancelButton.Width;

            // The client area ends 15 pixels past the flag button, plus the border width. For
            // example, Left 300, Width 80 and a 16-pixel border give a form width of 411.
            this.Width = FlagFileButton.Left + FlagFileButton.Width + 15 + (this.Width - this.ClientSize.Width);
            this.Height = OKButton.Top + OKButton.Height + 15 + (this.Height - this.ClientSize.Height);
        }

        private void SetLabels()
        {
            // Drops the trailing dots from the menu-style caption, so "Insert Language..." becomes
            // "Insert Language".
            this.Text = Utils.AppLabel("Insert Language...", "169").TrimEnd('.');
            NameLabel.Text = Utils.AppLabel("Name", "81");
            AbbreviationLabel.Text = Utils.AppLabel("Abbreviation", "258");
            FlagFileLabel.Text = Utils.AppLabel("Flag File", "259");
            LabelsFileLabel.Text = Utils.AppLabel("Labels File", "260");
            OKButton.Text = Utils.AppLabel("OK", "50a");
            CancelButton.Text = Utils.AppLabel("Cancel", "54");
        }

        private void LanguageInsertForm_Load(object sender, EventArgs e)
        {
            // Labels first, because SetFont measures them.
            SetLabels();
            SetFont();
            // Runs the check once at start, so OK starts disabled while both boxes are empty.
            LanguageInsertText_TextChanged(sender, e);
        }

        /// <summary>
        /// A language needs a name and a code; the flag and the labels file may stay empty.
        /// </summary>
        private void LanguageInsertText_TextChanged(object sender, EventArgs e)
        {
            // Trim makes a box that holds only spaces count as empty.
            OKButton.Enabled = LanguageInsertNameText.Text.Trim() != "" && LanguageInsertAbbreviationText.Text.Trim() != "";
        }

        /// <summary>
        /// Flags are looked up by file name in the program's Resources\Lang\Flags folder, so only
        /// the name is kept.
        /// </summary>
        private void FlagFileButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            // The same pattern serves as both the filter's shown text and its match list.
            fileDialog.Filter = "*.png;*.jpg;*.gif;*.bmp;*.ico|*.png;*.jpg;*.gif;*.bmp;*.ico";
            fileDialog.InitialDirectory = Path.Combine(Application.StartupPath, "Resources", "Lang", "Flags");
            if (fileDialog.ShowDialog() == DialogResult.OK)
                LanguageInsertFlagFileText.Text = Path.GetFileName(fileDialog.FileName);
        }

        /// <summary>
        /// The labels file is copied from where it is, so the whole path is kept.
        /// </summary>
        private void LabelsFileButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = Utils.AppLabel("Labels files", "171b") + "|*.lng";
            fileDialog.Title = Utils.AppLabel("Specify labels file", "171a");
            // When no export folder has been recorded yet, the dialog opens in the user's
            // documents folder.
            if (Globals.LastExportDir != "")
                fileDialog.InitialDirectory = Globals.LastExportDir;
            else
                fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (fileDialog.ShowDialog() == DialogResult.OK)
                LanguageInsertLabelsText.Text = fileDialog.FileName;
        }
    }
}
