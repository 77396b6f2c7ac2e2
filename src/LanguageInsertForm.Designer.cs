namespace SafetyAudit
{
    partial class LanguageInsertForm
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
            this.NameLabel = new System.Windows.Forms.Label();
            this.LanguageInsertNameText = new System.Windows.Forms.TextBox();
            this.AbbreviationLabel = new System.Windows.Forms.Label();
            this.LanguageInsertAbbreviationText = new System.Windows.Forms.TextBox();
            this.FlagFileLabel = new System.Windows.Forms.Label();
            this.LanguageInsertFlagFileText = new System.Windows.Forms.TextBox();
            this.FlagFileButton = new System.Windows.Forms.Button();
            this.LabelsFileLabel = new System.Windows.Forms.Label();
            this.LanguageInsertLabelsText = new System.Windows.Forms.TextBox();
            this.LabelsFileButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // NameLabel
            // 
            this.NameLabel.AutoSize = true;
            this.NameLabel.Location = new System.Drawing.Point(12, 18);
            this.NameLabel.Name = "NameLabel";
            this.NameLabel.Size = new System.Drawing.Size(100, 13);
            this.NameLabel.TabIndex = 0;
            this.NameLabel.Text = "Name";
            // 
            // LanguageInsertNameText
            // 
            this.LanguageInsertNameText.Location = new System.Drawing.Point(120, 15);
            this.LanguageInsertNameText.Name = "LanguageInsertNameText";
            this.LanguageInsertNameText.Size = new System.Drawing.Size(250, 20);
            this.LanguageInsertNameText.TabIndex = 1;
            this.LanguageInsertNameText.TextChanged += new System.EventHandler(this.LanguageInsertText_TextChanged);
            // 
            // AbbreviationLabel
            // 
            this.AbbreviationLabel.AutoSize = true;
            this.AbbreviationLabel.Location = new System.Drawing.Point(12, 46);
            this.AbbreviationLabel.Name = "AbbreviationLabel";
            this.AbbreviationLabel.Size = new System.Drawing.Size(100, 13);
            this.AbbreviationLabel.TabIndex = 2;
            this.AbbreviationLabel.Text = "Abbreviation";
            // 
            // LanguageInsertAbbreviationText
            // 
            this.LanguageInsertAbbreviationText.Location = new System.Drawing.Point(120, 43);
            this.LanguageInsertAbbreviationText.Name = "LanguageInsertAbbreviationText";
            this.LanguageInsertAbbreviationText.Size = new System.Drawing.Size(250, 20);
            this.LanguageInsertAbbreviationText.TabIndex = 3;
            this.LanguageInsertAbbreviationText.TextChanged += new System.EventHandler(this.LanguageInsertText_TextChanged);
            // 
            // FlagFileLabel
            // 
            this.FlagFileLabel.AutoSize = true;
            this.FlagFileLabel.Location = new System.Drawing.Point(12, 74);
            this.FlagFileLabel.Name = "FlagFileLabel";
            this.FlagFileLabel.Size = new System.Drawing.Size(100, 13);
            this.FlagFileLabel.TabIndex = 4;
            this.FlagFileLabel.Text = "Flag File";
            // 
            // LanguageInsertFlagFileText
            // 
            this.LanguageInsertFlagFileText.Location = new System.Drawing.Point(120, 71);
            this.LanguageInsertFlagFileText.Name = "LanguageInsertFlagFileText";
            this.LanguageInsertFlagFileText.Size = new System.Drawing.Size(250, 20);
            this.LanguageInsertFlagFileText.TabIndex = 5;
            // 
            // FlagFileButton
            // 
            this.FlagFileButton.AutoSize = true;
            this.FlagFileButton.UseVisualStyleBackColor = true;
            this.FlagFileButton.Location = new System.Drawing.Point(376, 70);
            this.FlagFileButton.Name = "FlagFileButton";
            this.FlagFileButton.Size = new System.Drawing.Size(30, 22);
            this.FlagFileButton.TabIndex = 6;
            this.FlagFileButton.Text = "...";
            this.FlagFileButton.Click += new System.EventHandler(this.FlagFileButton_Click);
            // 
            // LabelsFileLabel
            // 
            this.LabelsFileLabel.AutoSize = true;
            this.LabelsFileLabel.Location = new System.Drawing.Point(12, 102);
            this.LabelsFileLabel.Name = "LabelsFileLabel";
            this.LabelsFileLabel.Size = new System.Drawing.Size(100, 13);
            this.LabelsFileLabel.TabIndex = 7;
            this.LabelsFileLabel.Text = "Labels File";
            // 
            // LanguageInsertLabelsText
            // 
            this.LanguageInsertLabelsText.Location = new System.Drawing.Point(120, 99);
            this.LanguageInsertLabelsText.Name = "LanguageInsertLabelsText";
            this.LanguageInsertLabelsText.Size = new System.Drawing.Size(250, 20);
            this.LanguageInsertLabelsText.TabIndex = 8;
            // 
            // LabelsFileButton
            // 
            this.LabelsFileButton.AutoSize = true;
            this.LabelsFileButton.UseVisualStyleBackColor = true;
            this.LabelsFileButton.Location = new System.Drawing.Point(376, 98);
            this.LabelsFileButton.Name = "LabelsFileButton";
            this.LabelsFileButton.Size = new System.Drawing.Size(30, 22);
            this.LabelsFileButton.TabIndex = 9;
            this.LabelsFileButton.Text = "...";
            this.LabelsFileButton.Click += new System.EventHandler(this.LabelsFileButton_Click);
            // 
            // OKButton
            // 
            this.OKButton.AutoSize = true;
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Location = new System.Drawing.Point(120, 140);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(95, 29);
            this.OKButton.TabIndex = 10;
            this.OKButton.Text = "OK";
            // 
            // CancelButton
            // 
            this.CancelButton.AutoSize = true;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Location = new System.Drawing.Point(311, 140);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(95, 29);
            this.CancelButton.TabIndex = 11;
            this.CancelButton.Text = "Cancel";
            // 
            // LanguageInsertForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 182);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.LabelsFileButton);
            this.Controls.Add(this.LanguageInsertLabelsText);
            this.Controls.Add(this.LabelsFileLabel);
            this.Controls.Add(this.FlagFileButton);
            this.Controls.Add(this.LanguageInsertFlagFileText);
            this.Controls.Add(this.FlagFileLabel);
            this.Controls.Add(this.LanguageInsertAbbreviationText);
            this.Controls.Add(this.AbbreviationLabel);
            this.Controls.Add(this.LanguageInsertNameText);
            this.Controls.Add(this.NameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LanguageInsertForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert Language";
            this.Load += new System.EventHandler(this.LanguageInsertForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label NameLabel;
        public System.Windows.Forms.TextBox LanguageInsertNameText;
        private System.Windows.Forms.Label AbbreviationLabel;
        public System.Windows.Forms.TextBox LanguageInsertAbbreviationText;
        private System.Windows.Forms.Label FlagFileLabel;
        public System.Windows.Forms.TextBox LanguageInsertFlagFileText;
        private System.Windows.Forms.Button FlagFileButton;
        private System.Windows.Forms.Label LabelsFileLabel;
        public System.Windows.Forms.TextBox LanguageInsertLabelsText;
        private System.Windows.Forms.Button LabelsFileButton;
        private System.Windows.Forms.Button OKButton;
        private new System.Windows.Forms.Button CancelButton;
    }
}
