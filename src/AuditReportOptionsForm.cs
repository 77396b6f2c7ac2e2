/*
 * A dialog for choosing which report sections to include and whether output goes to Word or PDF.
 * The constructor stores the starting selections in the public bool fields and keeps the requested
 * screen position. On Load the position is clamped to the virtual screen, the texts are set, the
 * controls are laid out, and every button is painted from its flag. Each click handler changes one
 * or more flags and repaints the affected buttons through SetButton. The designer gives OK and
 * Cancel their DialogResult, and the flags stay on the form for whoever holds it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace SafetyAudit {
    public partial class AuditReportOptionsForm : Form {
        /// <summary>
        /// Requested screen position. Load may clamp it before applying it to Left and Top.
        /// </summary>
        private int leftPos;
        private int topPos;
        /// <summary>
        /// Selection flags, one per toggle button. Only the click handlers keep ratings,
        /// recommendations, comments and references from being true while details is false; the
        /// constructor accepts any combination.
        /// </summary>
        public bool coverPage;
        public bool generalData;
        public bool graphSummaryResults;
        public bool graphResultsPerSubsection;
        public bool graphSummaryResultsMonitoring;
        public bool details;
        public bool ratings;
        public bool recommendations;
        public bool comments;
        public bool references;
        public bool pdfOutput;

        public AuditReportOptionsForm(bool coverPage1, bool generalData1, bool
                                      graphSummaryResults1, bool
                                      graphResultsPerSubsection1, bool
                                      graphSummaryResultsMonitoring1, bool
                                      details1,
                                      bool ratings1, bool recommendations1,
                                      bool comments1, bool references1,
                                      bool pdfOutput1,
                                      int left, int top) {

            // Controls must exist before the flags are stored, although nothing is painted until
            // Load.
            InitializeComponent();
            coverPage = coverPage1;
            generalData = generalData1;
            graphSummaryResults = graphSummaryResults1;
            graphResultsPerSubsection = graphResultsPerSubsection1;
            graphSummaryResultsMonitoring = graphSummaryResultsMonitoring1;
            details = details1;
            ratings = ratings1;
            recommendations = recommendations1;
            comments = comments1;
            references = references1;
            pdfOutput = pdfOutput1;
            this.leftPos = left;
            this.topPos = top;
        }

        
        /// <summary>
        /// A selected button shows the image of the hidden YesPictureBox and turns bold; an
        /// unselected one loses its image and turns regular. Each call builds a new Font from the
        /// button's current font.
        /// </summary>
        private void SetButton(Button btn, bool trueValue) {
            if (trueValue) {
                btn.Image = YesPictureBox.Image;
                btn.Font = new System.Drawing.Font(btn.Font, FontStyle.Bold);
            }
            else {
                btn.Image = null;
                btn.Font = new System.Drawing.Font(btn.Font, FontStyle.Regular);                
            }
        }

        /// <summary>
        /// Lays the controls out top to bottom with Utils.PlaceUnder, so the order of calls
        /// matters: each one places a control below a control placed earlier. Both group boxes get
        /// their height from their last child's bottom plus 5.
        /// </summary>
        private void SetFont() {
            Utils.SetFont(this);
            Utils.PlaceUnder(
                GeneralDataButton, CoverPageButton, 0, false);
            Utils.PlaceUnder(
                GraphsGroupBox, GeneralDataButton, 5, false, false);
            // The first graph button sits one text line plus 2 below the group box top, which
            // clears the "Graphs" caption drawn in the box's border.
            int h1 = (int)TextRenderer.MeasureText
                (GraphSummaryButton.Text, GraphSummaryButton.Font).Height;
            GraphSummaryButton.Top = h1 + 2;
            Utils.PlaceUnder(
                 GraphResultsPerSubsectionButton, GraphSummaryButton, 0, false);
            Utils.PlaceUnder(
                GraphSummaryResultsMonitoringButton,
                GraphResultsPerSubsectionButton, 0, false);
            GraphsGroupBox.Height = GraphSummaryResultsMonitoringButton.Top +
                GraphSummaryResultsMonitoringButton.Height + 5;
            Utils.PlaceUnder(
                 DetailsButton, GraphsGroupBox, 5, false, false);
            Utils.PlaceUnder(
                groupBox1, DetailsButton, 0, false, false);
            RatingsButton.Top = 12;
            // With the Recommendations setting off, Comments goes directly under Ratings and
            // RecommendationsButton is not moved here.
            if (Globals.Settings.Recommendations) {
                Utils.PlaceUnder(
                    RecommendationsButton, RatingsButton, 0, false);
                Utils.PlaceUnder(
                    CommentsButton, RecommendationsButton, 0, false);
            }
            else {
                Utils.PlaceUnder(
                    CommentsButton, RatingsButton, 0, false);
            }
            Utils.PlaceUnder(
                ReferencesButton, CommentsButton, 0, false);
            groupBox1.Height = ReferencesButton.Top + ReferencesButton.Height + 5;            
            Utils.PlaceUnder(
                 WordButton, groupBox1, 5, false, false);
            Utils.PlaceUnder(
                 PDFButton, groupBox1, 5, false, false);
            // The width of both group boxes is the larger of the current group width and each
            // graph button's width plus 50. For example, with a group width of 274 and a widest
            // button of 261, w becomes 311 and the form grows to at least 336.
            int w = GraphsGroupBox.Width;
            if (w < GraphSummaryButton.Width + 50) {
                w = GraphSummaryButton.Width + 50;
            }
            if (w < GraphResultsPerSubsectionButton.Width + 50) {
                w = GraphResultsPerSubsectionButton.Width + 50;
            }
            if (w < GraphSummaryResultsMonitoringButton.Width + 50) {
                w = GraphSummaryResultsMonitoringButton.Width + 50;
            }
            GraphsGroupBox.Width = w;
            groupBox1.Width = w;
            if (this.Width < GraphsGroupBox.Width + 25) {
                this.Width = GraphsGroupBox.Width + 25;
            }
            // center OKButton and Cancel
            int middle = (int)(CoverPageButton.Left + CoverPageButton.Width) / 2;
            if (middle > PDFButton.Left) {
                WordButton.Left = middle - WordButton.Width - 10;
                PDFButton.Left = middle + 10;
                OKButton.Left = middle - OKButton.Width - 10;
                CancelButton.Left = middle + 10;
            }
            Utils.PlaceUnder(
                 OKButton, WordButton, 10, false, false);
            Utils.PlaceRight(
                CancelButton, OKButton, 0, true);
            // if cancel too long:
            CancelButton.Left = PDFButton.Left;
            // The difference between the client area's screen top and the form's top is the title
            // bar and border height. It is added so that 30 pixels remain below OK inside the
            // window.
            this.Height = OKButton.Top + OKButton.Height + 30 +
                          (this.RectangleToScreen(this.ClientRectangle).Top -
                           this.Top);
        }

        /// <summary>
        /// Texts come from Utils.AppLabel with a default text and a key. They must be set before
        /// SetFont, because the layout measures GraphSummaryButton.Text and depends on the buttons'
        /// sizes.
        /// </summary>
        private void SetLabels() {
            this.Text = Utils.AppLabel("Audit Report Options", "113");
            OKButton.Text = Utils.AppLabel("Print", "101a");
            CancelButton.Text = Utils.AppLabel("Cancel", "54");
            CoverPageButton.Text = Utils.AppLabel("Cover Page", "114");
            GeneralDataButton.Text = Utils.AppLabel("General Data", "115");
            GraphsGroupBox.Text = Utils.AppLabel("Graphs", "116");
            GraphSummaryButton.Text = Utils.AppLabel(
                "Audit Summary Results", "117");
            GraphResultsPerSubsectionButton.Text = Utils.AppLabel(
                "Audit Results Per Subsection", "118");
            GraphSummaryResultsMonitoringButton.Text = Utils.AppLabel(
                "Audit Summary Results Monitoring", "119");
            DetailsButton.Text = Utils.AppLabel("Audit Details", "120");
            RatingsButton.Text = Utils.AppLabel("Ratings", "124");
            RecommendationsButton.Text = Utils.AppLabel(
                "Recommendations", "121");
            CommentsButton.Text = Utils.AppLabel("Comments", "122");
            ReferencesButton.Text = Utils.AppLabel("References", "123");
        }

        /// <summary>
        /// If the form would extend past the virtual screen's right or bottom edge, it is moved
        /// back so that it ends at that edge, but never to less than 1. For example, with a screen
        /// width of 1920, a form width of 300 and leftPos 1800, leftPos becomes 1620.
        /// </summary>
        private void AuditReportOptionsForm_Load(object sender, EventArgs e) {
            // following screens situations will occur, but they are rare:
            // form is to wide for current screen
            if (leftPos + this.Width > SystemInformation.VirtualScreen.Width) {
                leftPos = SystemInformation.VirtualScreen.Width - this.Width;
                if (leftPos < 1) {
                    leftPos = 1;
                }
            }
            // form is to high for current screen
            if (topPos + this.Height > 
                SystemInformation.VirtualScreen.Height) {
                topPos = SystemInformation.VirtualScreen.Height - this.Height;
                if (topPos < 1) {
                    topPos = 1;
                }
            }
            this.Left = leftPos;
            this.Top = topPos;
            // Order matters: the labels set the text, the layout sizes and places the controls,
            // and only then are the selection images and bold fonts applied.
            SetLabels();
            SetFont();
            SetButton(CoverPageButton, coverPage);
            SetButton(GeneralDataButton, generalData);
            SetButton(GraphSummaryButton, graphSummaryResults);
            SetButton(GraphResultsPerSubsectionButton, 
                      graphResultsPerSubsection);
            SetButton(GraphSummaryResultsMonitoringButton,
                      graphSummaryResultsMonitoring);
            SetButton(DetailsButton, details);
            SetButton(RatingsButton, ratings);
            SetButton(RecommendationsButton, recommendations);
            SetButton(CommentsButton, comments);
            SetButton(ReferencesButton, references);
            // Word and PDF are exclusive, so Word shows as selected exactly when pdfOutput is
            // false.
            SetButton(WordButton, !pdfOutput);
            SetButton(PDFButton, pdfOutput);
        }

        /// <summary>
        /// Not a toggle: clicking the already selected output button leaves it selected.
        /// </summary>
        private void WordButton_Click(object sender, EventArgs e) {
            pdfOutput = false;
            SetButton(WordButton, !pdfOutput);
            SetButton(PDFButton, pdfOutput);
        }

        private void PDFButton_Click(object sender, EventArgs e) {
            pdfOutput = true;
            SetButton(WordButton, !pdfOutput);
            SetButton(PDFButton, pdfOutput);
        }

        /// <summary>
        /// Flips the flag and repaints only this button; the cover page has no dependent flags.
        /// </summary>
        private void CoverPageButton_Click(object sender, EventArgs e) {
            if (coverPage) {
                coverPage = false;
            } else {
                coverPage = true;
            }
            SetButton(CoverPageButton, coverPage);          
        }

        private void GeneralDataButton_Click(object sender, EventArgs e) {
            if (generalData) {
                generalData = false;
            } else {
                generalData = true;
            }
            SetButton(GeneralDataButton, generalData);           
        }

        /// <summary>
        /// The three graph flags toggle independently of each other and of the details flags.
        /// </summary>
        private void GraphSummaryButton_Click(object sender, EventArgs e) {
            if (graphSummaryResults) {
                graphSummaryResults = false;
            } else {
                graphSummaryResults = true;
            }
            SetButton(GraphSummaryButton, graphSummaryResults);
        }

        private void GraphResultsPerSubsectionButton_Click
                                       (object sender, EventArgs e) {
            if (graphResultsPerSubsection) {
                graphResultsPerSubsection = false;
            } else {
                graphResultsPerSubsection = true;
            }
            SetButton(GraphResultsPerSubsectionButton, 
                      graphResultsPerSubsection);
        }

        private void GraphSummaryResultsMonitoringButton_Click
                                       (object sender, EventArgs e) {
            if (graphSummaryResultsMonitoring) {
                graphSummaryResultsMonitoring = false;
            } else {
                graphSummaryResultsMonitoring = true;
            }
            SetButton(GraphSummaryResultsMonitoringButton, 
                      graphSummaryResultsMonitoring);
        }

        /// <summary>
        /// Turning details off also clears ratings, recommendations, comments and references,
        /// because those parts exist only within details. Turning it back on leaves them cleared
        /// until they are clicked again. All five buttons are repainted because any of them may
        /// have changed.
        /// </summary>
        private void DetailsButton_Click(object sender, EventArgs e) {
            if (details) {
                details = false;
                ratings = false;
                recommendations = false;
                comments = false;
                references = false;
            } else {
                details = true;
            }
            SetButton(DetailsButton, details);
            SetButton(RatingsButton, ratings);
            SetButton(RecommendationsButton, recommendations);
            SetButton(CommentsButton, comments);
            SetButton(ReferencesButton, references);
        }

        /// <summary>
        /// Turning ratings on also turns details on, since a sub-part cannot be printed without
        /// details. Turning it off leaves details as it was.
        /// </summary>
        private void RatingsButton_Click(object sender, EventArgs e) {
            if (ratings) {
                ratings = false;
            } else {
                ratings = true;
                details = true;
            }
            SetButton(RatingsButton, ratings);
            SetButton(DetailsButton, details);
        }

        /// <summary>
        /// Same rule as ratings: selecting recommendations forces details on, and deselecting it
        /// leaves details unchanged.
        /// </summary>
        private void RecommendationsButton_Click(object sender, EventArgs e) {
            if (recommendations) {
                recommendations = false;
            } else {
                recommendations = true;
                details = true;
            }
            SetButton(RecommendationsButton, recommendations);
            SetButton(DetailsButton, details);
        }

        /// <summary>
        /// Selecting comments forces details on; deselecting it does not affect details.
        /// </summary>
        private void CommentsButton_Click(object sender, EventArgs e) {
            if (comments) {
                comments = false;
            } else {
                comments = true;
                details = true;
            }
            SetButton(CommentsButton, comments);
            SetButton(DetailsButton, details);
        }

        /// <summary>
        /// Selecting references forces details on; deselecting it does not affect details. Both
        /// buttons are repainted because details may have changed.
        /// </summary>
        private void ReferencesButton_Click(object sender, EventArgs e) {            
            if (references) {
                references = false;
            } else {
                references = true;
                details = true;
            }
            SetButton(ReferencesButton, references);
            SetButton(DetailsButton, details);
        }
    }
}
