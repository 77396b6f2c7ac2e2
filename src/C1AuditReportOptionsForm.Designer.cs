namespace SafetyAudit
{
    partial class C1AuditReportOptionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(C1AuditReportOptionsForm));
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.RecomputeCompletionDateButton = new System.Windows.Forms.Button();
            this.YesPictureBox = new System.Windows.Forms.PictureBox();
            this.PDFButton = new System.Windows.Forms.Button();
            this.ExcelButton = new System.Windows.Forms.Button();
            this.OpenFolderButton = new System.Windows.Forms.Button();
            this.FileNameTextBox = new System.Windows.Forms.TextBox();
            this.ReportFileNameLabel = new System.Windows.Forms.Label();
            this.ReportFolderTextBox = new System.Windows.Forms.TextBox();
            this.ReportFolderLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.YesPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.AutoSize = true;
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(53, 203);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(106, 29);
            this.OKButton.TabIndex = 6;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // CancelButton
            // 
            this.CancelButton.AutoSize = true;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(176, 203);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(106, 29);
            this.CancelButton.TabIndex = 7;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // RecomputeCompletionDateButton
            // 
            this.RecomputeCompletionDateButton.AutoSize = true;
            this.RecomputeCompletionDateButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RecomputeCompletionDateButton.Location = new System.Drawing.Point(4, 4);
            this.RecomputeCompletionDateButton.Name = "RecomputeCompletionDateButton";
            this.RecomputeCompletionDateButton.Size = new System.Drawing.Size(327, 59);
            this.RecomputeCompletionDateButton.TabIndex = 1;
            this.RecomputeCompletionDateButton.Text = "Recompute completion dates";
            this.RecomputeCompletionDateButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.RecomputeCompletionDateButton.UseVisualStyleBackColor = true;
            this.RecomputeCompletionDateButton.Click += new System.EventHandler(this.RecomputeCompletionDatesButton_Click);
            // 
            // YesPictureBox
            // 
            this.YesPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("YesPictureBox.Image")));
            this.YesPictureBox.Location = new System.Drawing.Point(194, 39);
            this.YesPictureBox.Name = "YesPictureBox";
            this.YesPictureBox.Size = new System.Drawing.Size(26, 22);
            this.YesPictureBox.TabIndex = 11;
            this.YesPictureBox.TabStop = false;
            this.YesPictureBox.Visible = false;
            // 
            // PDFButton
            // 
            this.PDFButton.AutoSize = true;
            this.PDFButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.PDFButton.Location = new System.Drawing.Point(167, 62);
            this.PDFButton.Name = "PDFButton";
            this.PDFButton.Size = new System.Drawing.Size(164, 29);
            this.PDFButton.TabIndex = 3;
            this.PDFButton.Text = "PDF";
            this.PDFButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.PDFButton.UseVisualStyleBackColor = true;
            this.PDFButton.Click += new System.EventHandler(this.PDFButton_Click);
            // 
            // ExcelButton
            // 
            this.ExcelButton.AutoSize = true;
            this.ExcelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ExcelButton.Location = new System.Drawing.Point(4, 62);
            this.ExcelButton.Name = "ExcelButton";
            this.ExcelButton.Size = new System.Drawing.Size(164, 29);
            this.ExcelButton.TabIndex = 2;
            this.ExcelButton.Text = "Excel";
            this.ExcelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ExcelButton.UseVisualStyleBackColor = true;
            this.ExcelButton.Click += new System.EventHandler(this.ExcelButton_Click);
            // 
            // OpenFolderButton
            // 
            this.OpenFolderButton.Image = ((System.Drawing.Image)(resources.GetObject("OpenFolderButton.Image")));
            this.OpenFolderButton.Location = new System.Drawing.Point(300, 116);
            this.OpenFolderButton.Name = "OpenFolderButton";
            this.OpenFolderButton.Size = new System.Drawing.Size(31, 23);
            this.OpenFolderButton.TabIndex = 23;
            this.OpenFolderButton.UseVisualStyleBackColor = true;
            this.OpenFolderButton.Click += new System.EventHandler(this.OpenFolderButton_Click);
            // 
            // FileNameTextBox
            // 
            this.FileNameTextBox.Location = new System.Drawing.Point(4, 167);
            this.FileNameTextBox.Name = "FileNameTextBox";
            this.FileNameTextBox.Size = new System.Drawing.Size(327, 20);
            this.FileNameTextBox.TabIndex = 24;
            // 
            // ReportFileNameLabel
            // 
            this.ReportFileNameLabel.AutoSize = true;
            this.ReportFileNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.ReportFileNameLabel.ForeColor = System.Drawing.Color.Black;
            this.ReportFileNameLabel.Location = new System.Drawing.Point(1, 151);
            this.ReportFileNameLabel.Name = "ReportFileNameLabel";
            this.ReportFileNameLabel.Size = new System.Drawing.Size(63, 13);
            this.ReportFileNameLabel.TabIndex = 26;
            this.ReportFileNameLabel.Text = "File Name";
            this.ReportFileNameLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // ReportFolderTextBox
            // 
            this.ReportFolderTextBox.Location = new System.Drawing.Point(4, 118);
            this.ReportFolderTextBox.Name = "ReportFolderTextBox";
            this.ReportFolderTextBox.Size = new System.Drawing.Size(298, 20);
            this.ReportFolderTextBox.TabIndex = 22;
            // 
            // ReportFolderLabel
            // 
            this.ReportFolderLabel.AutoSize = true;
            this.ReportFolderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.ReportFolderLabel.ForeColor = System.Drawing.Color.Black;
            this.ReportFolderLabel.Location = new System.Drawing.Point(1, 102);
            this.ReportFolderLabel.Name = "ReportFolderLabel";
            this.ReportFolderLabel.Size = new System.Drawing.Size(42, 13);
            this.ReportFolderLabel.TabIndex = 25;
            this.ReportFolderLabel.Text = "Folder";
            this.ReportFolderLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // C1AuditReportOptionsForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(335, 251);
            this.ControlBox = false;
            this.Controls.Add(this.OpenFolderButton);
            this.Controls.Add(this.FileNameTextBox);
            this.Controls.Add(this.ReportFileNameLabel);
            this.Controls.Add(this.ReportFolderTextBox);
            this.Controls.Add(this.ReportFolderLabel);
            this.Controls.Add(this.PDFButton);
            this.Controls.Add(this.ExcelButton);
            this.Controls.Add(this.YesPictureBox);
            this.Controls.Add(this.RecomputeCompletionDateButton);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "C1AuditReportOptionsForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Internal Audit Report";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.C1AuditReportOptionsForm_FormClosing);
            this.Load += new System.EventHandler(this.C1AuditReportOptionsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.YesPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button RecomputeCompletionDateButton;
        private System.Windows.Forms.PictureBox YesPictureBox;
        private System.Windows.Forms.Button PDFButton;
        private System.Windows.Forms.Button ExcelButton;
        private System.Windows.Forms.Button OpenFolderButton;
        private System.Windows.Forms.TextBox FileNameTextBox;
        private System.Windows.Forms.Label ReportFileNameLabel;
        private System.Windows.Forms.TextBox ReportFolderTextBox;
        private System.Windows.Forms.Label ReportFolderLabel;
    }
}
