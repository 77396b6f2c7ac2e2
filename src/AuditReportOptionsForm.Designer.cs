namespace SafetyAudit {
    partial class AuditReportOptionsForm {

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuditReportOptionsForm));
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.RecommendationsButton = new System.Windows.Forms.Button();
            this.YesPictureBox = new System.Windows.Forms.PictureBox();
            this.WordButton = new System.Windows.Forms.Button();
            this.PDFButton = new System.Windows.Forms.Button();
            this.CoverPageButton = new System.Windows.Forms.Button();
            this.GeneralDataButton = new System.Windows.Forms.Button();
            this.GraphsGroupBox = new System.Windows.Forms.GroupBox();
            this.GraphSummaryResultsMonitoringButton = new System.Windows.Forms.Button();
            this.GraphResultsPerSubsectionButton = new System.Windows.Forms.Button();
            this.GraphSummaryButton = new System.Windows.Forms.Button();
            this.DetailsButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ReferencesButton = new System.Windows.Forms.Button();
            this.CommentsButton = new System.Windows.Forms.Button();
            this.RatingsButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.YesPictureBox)).BeginInit();
            this.GraphsGroupBox.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.AutoSize = true;
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(25, 414);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(106, 29);
            this.OKButton.TabIndex = 70;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // CancelButton
            // 
            this.CancelButton.AutoSize = true;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(149, 414);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(95, 29);
            this.CancelButton.TabIndex = 80;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // RecommendationsButton
            // 
            this.RecommendationsButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RecommendationsButton.AutoSize = true;
            this.RecommendationsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RecommendationsButton.Location = new System.Drawing.Point(6, 40);
            this.RecommendationsButton.Name = "RecommendationsButton";
            this.RecommendationsButton.Size = new System.Drawing.Size(261, 29);
            this.RecommendationsButton.TabIndex = 20;
            this.RecommendationsButton.Text = "Recommendations";
            this.RecommendationsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.RecommendationsButton.UseVisualStyleBackColor = true;
            this.RecommendationsButton.Click += new System.EventHandler(this.RecommendationsButton_Click);
            // 
            // YesPictureBox
            // 
            this.YesPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("YesPictureBox.Image")));
            this.YesPictureBox.Location = new System.Drawing.Point(244, 392);
            this.YesPictureBox.Name = "YesPictureBox";
            this.YesPictureBox.Size = new System.Drawing.Size(26, 22);
            this.YesPictureBox.TabIndex = 11;
            this.YesPictureBox.TabStop = false;
            this.YesPictureBox.Visible = false;
            // 
            // WordButton
            // 
            this.WordButton.AutoSize = true;
            this.WordButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.WordButton.Location = new System.Drawing.Point(3, 357);
            this.WordButton.Name = "WordButton";
            this.WordButton.Size = new System.Drawing.Size(128, 29);
            this.WordButton.TabIndex = 50;
            this.WordButton.Text = "Word";
            this.WordButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.WordButton.UseVisualStyleBackColor = true;
            this.WordButton.Click += new System.EventHandler(this.WordButton_Click);
            // 
            // PDFButton
            // 
            this.PDFButton.AutoSize = true;
            this.PDFButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.PDFButton.Location = new System.Drawing.Point(149, 357);
            this.PDFButton.Name = "PDFButton";
            this.PDFButton.Size = new System.Drawing.Size(128, 29);
            this.PDFButton.TabIndex = 60;
            this.PDFButton.Text = "PDF";
            this.PDFButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.PDFButton.UseVisualStyleBackColor = true;
            this.PDFButton.Click += new System.EventHandler(this.PDFButton_Click);
            // 
            // CoverPageButton
            // 
            this.CoverPageButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CoverPageButton.AutoSize = true;
            this.CoverPageButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CoverPageButton.Location = new System.Drawing.Point(3, 3);
            this.CoverPageButton.Name = "CoverPageButton";
            this.CoverPageButton.Size = new System.Drawing.Size(274, 29);
            this.CoverPageButton.TabIndex = 1;
            this.CoverPageButton.Text = "Cover Page";
            this.CoverPageButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.CoverPageButton.UseVisualStyleBackColor = true;
            this.CoverPageButton.Click += new System.EventHandler(this.CoverPageButton_Click);
            // 
            // GeneralDataButton
            // 
            this.GeneralDataButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.GeneralDataButton.AutoSize = true;
            this.GeneralDataButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.GeneralDataButton.Location = new System.Drawing.Point(3, 31);
            this.GeneralDataButton.Name = "GeneralDataButton";
            this.GeneralDataButton.Size = new System.Drawing.Size(274, 29);
            this.GeneralDataButton.TabIndex = 2;
            this.GeneralDataButton.Text = "General Data";
            this.GeneralDataButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.GeneralDataButton.UseVisualStyleBackColor = true;
            this.GeneralDataButton.Click += new System.EventHandler(this.GeneralDataButton_Click);
            // 
            // GraphsGroupBox
            // 
            this.GraphsGroupBox.Controls.Add(this.GraphSummaryResultsMonitoringButton);
            this.GraphsGroupBox.Controls.Add(this.GraphResultsPerSubsectionButton);
            this.GraphsGroupBox.Controls.Add(this.GraphSummaryButton);
            this.GraphsGroupBox.Location = new System.Drawing.Point(3, 65);
            this.GraphsGroupBox.Name = "GraphsGroupBox";
            this.GraphsGroupBox.Size = new System.Drawing.Size(274, 110);
            this.GraphsGroupBox.TabIndex = 13;
            this.GraphsGroupBox.TabStop = false;
            this.GraphsGroupBox.Text = "Graphs";
            // 
            // GraphSummaryResultsMonitoringButton
            // 
            this.GraphSummaryResultsMonitoringButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.GraphSummaryResultsMonitoringButton.AutoSize = true;
            this.GraphSummaryResultsMonitoringButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.GraphSummaryResultsMonitoringButton.Location = new System.Drawing.Point(6, 74);
            this.GraphSummaryResultsMonitoringButton.Name = "GraphSummaryResultsMonitoringButton";
            this.GraphSummaryResultsMonitoringButton.Size = new System.Drawing.Size(261, 29);
            this.GraphSummaryResultsMonitoringButton.TabIndex = 5;
            this.GraphSummaryResultsMonitoringButton.Text = "Audit Summary Results Monitoring";
            this.GraphSummaryResultsMonitoringButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.GraphSummaryResultsMonitoringButton.UseVisualStyleBackColor = true;
            this.GraphSummaryResultsMonitoringButton.Click += new System.EventHandler(this.GraphSummaryResultsMonitoringButton_Click);
            // 
            // GraphResultsPerSubsectionButton
            // 
            this.GraphResultsPerSubsectionButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.GraphResultsPerSubsectionButton.AutoSize = true;
            this.GraphResultsPerSubsectionButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.GraphResultsPerSubsectionButton.Location = new System.Drawing.Point(6, 46);
            this.GraphResultsPerSubsectionButton.Name = "GraphResultsPerSubsectionButton";
            this.GraphResultsPerSubsectionButton.Size = new System.Drawing.Size(261, 29);
            this.GraphResultsPerSubsectionButton.TabIndex = 4;
            this.GraphResultsPerSubsectionButton.Text = "Audit Results Per Subsection";
            this.GraphResultsPerSubsectionButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.GraphResultsPerSubsectionButton.UseVisualStyleBackColor = true;
            this.GraphResultsPerSubsectionButton.Click += new System.EventHandler(this.GraphResultsPerSubsectionButton_Click);
            // 
            // GraphSummaryButton
            // 
            this.GraphSummaryButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.GraphSummaryButton.AutoSize = true;
            this.GraphSummaryButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.GraphSummaryButton.Location = new System.Drawing.Point(6, 18);
            this.GraphSummaryButton.Name = "GraphSummaryButton";
            this.GraphSummaryButton.Size = new System.Drawing.Size(261, 29);
            this.GraphSummaryButton.TabIndex = 3;
            this.GraphSummaryButton.Text = "Audit Summary Results";
            this.GraphSummaryButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.GraphSummaryButton.UseVisualStyleBackColor = true;
            this.GraphSummaryButton.Click += new System.EventHandler(this.GraphSummaryButton_Click);
            // 
            // DetailsButton
            // 
            this.DetailsButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DetailsButton.AutoSize = true;
            this.DetailsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.DetailsButton.Location = new System.Drawing.Point(3, 181);
            this.DetailsButton.Name = "DetailsButton";
            this.DetailsButton.Size = new System.Drawing.Size(274, 29);
            this.DetailsButton.TabIndex = 6;
            this.DetailsButton.Text = "Details";
            this.DetailsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.DetailsButton.UseVisualStyleBackColor = true;
            this.DetailsButton.Click += new System.EventHandler(this.DetailsButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.RatingsButton);
            this.groupBox1.Controls.Add(this.ReferencesButton);
            this.groupBox1.Controls.Add(this.CommentsButton);
            this.groupBox1.Controls.Add(this.RecommendationsButton);
            this.groupBox1.Location = new System.Drawing.Point(3, 210);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(274, 137);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            // 
            // ReferencesButton
            // 
            this.ReferencesButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ReferencesButton.AutoSize = true;
            this.ReferencesButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ReferencesButton.Location = new System.Drawing.Point(6, 96);
            this.ReferencesButton.Name = "ReferencesButton";
            this.ReferencesButton.Size = new System.Drawing.Size(261, 29);
            this.ReferencesButton.TabIndex = 40;
            this.ReferencesButton.Text = "References";
            this.ReferencesButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ReferencesButton.UseVisualStyleBackColor = true;
            this.ReferencesButton.Click += new System.EventHandler(this.ReferencesButton_Click);
            // 
            // CommentsButton
            // 
            this.CommentsButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CommentsButton.AutoSize = true;
            this.CommentsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CommentsButton.Location = new System.Drawing.Point(6, 68);
            this.CommentsButton.Name = "CommentsButton";
            this.CommentsButton.Size = new System.Drawing.Size(261, 29);
            this.CommentsButton.TabIndex = 30;
            this.CommentsButton.Text = "Comments";
            this.CommentsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.CommentsButton.UseVisualStyleBackColor = true;
            this.CommentsButton.Click += new System.EventHandler(this.CommentsButton_Click);
            // 
            // RatingsButton
            // 
            this.RatingsButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RatingsButton.AutoSize = true;
            this.RatingsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RatingsButton.Location = new System.Drawing.Point(6, 12);
            this.RatingsButton.Name = "RatingsButton";
            this.RatingsButton.Size = new System.Drawing.Size(261, 29);
            this.RatingsButton.TabIndex = 10;
            this.RatingsButton.Text = "Ratings";
            this.RatingsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.RatingsButton.UseVisualStyleBackColor = true;
            this.RatingsButton.Click += new System.EventHandler(this.RatingsButton_Click);
            // 
            // AuditReportOptionsForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(282, 463);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.DetailsButton);
            this.Controls.Add(this.GraphsGroupBox);
            this.Controls.Add(this.GeneralDataButton);
            this.Controls.Add(this.CoverPageButton);
            this.Controls.Add(this.PDFButton);
            this.Controls.Add(this.WordButton);
            this.Controls.Add(this.YesPictureBox);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "AuditReportOptionsForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Audit Report Options";
            this.Load += new System.EventHandler(this.AuditReportOptionsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.YesPictureBox)).EndInit();
            this.GraphsGroupBox.ResumeLayout(false);
            this.GraphsGroupBox.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button RecommendationsButton;
        private System.Windows.Forms.PictureBox YesPictureBox;
        private System.Windows.Forms.Button WordButton;
        private System.Windows.Forms.Button PDFButton;
        private System.Windows.Forms.Button CoverPageButton;
        private System.Windows.Forms.Button GeneralDataButton;
        private System.Windows.Forms.GroupBox GraphsGroupBox;
        private System.Windows.Forms.Button GraphSummaryResultsMonitoringButton;
        private System.Windows.Forms.Button GraphResultsPerSubsectionButton;
        private System.Windows.Forms.Button GraphSummaryButton;
        private System.Windows.Forms.Button DetailsButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button ReferencesButton;
        private System.Windows.Forms.Button CommentsButton;
        private System.Windows.Forms.Button RatingsButton;
    }
}
