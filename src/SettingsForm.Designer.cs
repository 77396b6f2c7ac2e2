namespace SafetyAudit
{
    partial class SettingsForm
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
            this.LanguageLabel = new System.Windows.Forms.Label();
            this.LanguageComboBox = new System.Windows.Forms.ComboBox();
            this.LegislationLangLabel = new System.Windows.Forms.Label();
            this.LegislationLangComboBox = new System.Windows.Forms.ComboBox();
            this.OwnerTitleLabel = new System.Windows.Forms.Label();
            this.OwnerTitleText = new System.Windows.Forms.TextBox();
            this.ContractNameLabel = new System.Windows.Forms.Label();
            this.ContractNameText = new System.Windows.Forms.TextBox();
            this.RecommendationsCheckBox = new System.Windows.Forms.CheckBox();
            this.AdminPasswordLabel = new System.Windows.Forms.Label();
            this.AdminPasswordText = new System.Windows.Forms.TextBox();
            this.AdminPasswordConfirmLabel = new System.Windows.Forms.Label();
            this.AdminPasswordConfirmText = new System.Windows.Forms.TextBox();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.PasswordText = new System.Windows.Forms.TextBox();
            this.PasswordConfirmLabel = new System.Windows.Forms.Label();
            this.PasswordConfirmText = new System.Windows.Forms.TextBox();
            this.LogoLabel = new System.Windows.Forms.Label();
            this.LogoPictureBox = new System.Windows.Forms.PictureBox();
            this.LogoButton = new System.Windows.Forms.Button();
            this.LogoRemoveButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.LogoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // LanguageLabel
            // 
            this.LanguageLabel.AutoSize = true;
            this.LanguageLabel.Location = new System.Drawing.Point(12, 18);
            this.LanguageLabel.Name = "LanguageLabel";
            this.LanguageLabel.Size = new System.Drawing.Size(100, 13);
            this.LanguageLabel.TabIndex = 0;
            this.LanguageLabel.Text = "Language";
            // 
            // LanguageComboBox
            // 
            this.LanguageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LanguageComboBox.FormattingEnabled = true;
            this.LanguageComboBox.Location = new System.Drawing.Point(170, 15);
            this.LanguageComboBox.Name = "LanguageComboBox";
            this.LanguageComboBox.Size = new System.Drawing.Size(250, 21);
            this.LanguageComboBox.TabIndex = 1;
            // 
            // LegislationLangLabel
            // 
            this.LegislationLangLabel.AutoSize = true;
            this.LegislationLangLabel.Location = new System.Drawing.Point(12, 46);
            this.LegislationLangLabel.Name = "LegislationLangLabel";
            this.LegislationLangLabel.Size = new System.Drawing.Size(100, 13);
            this.LegislationLangLabel.TabIndex = 2;
            this.LegislationLangLabel.Text = "Legislation Language";
            // 
            // LegislationLangComboBox
            // 
            this.LegislationLangComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LegislationLangComboBox.FormattingEnabled = true;
            this.LegislationLangComboBox.Location = new System.Drawing.Point(170, 43);
            this.LegislationLangComboBox.Name = "LegislationLangComboBox";
            this.LegislationLangComboBox.Size = new System.Drawing.Size(250, 21);
            this.LegislationLangComboBox.TabIndex = 3;
            // 
            // OwnerTitleLabel
            // 
            this.OwnerTitleLabel.AutoSize = true;
            this.OwnerTitleLabel.Location = new System.Drawing.Point(12, 74);
            this.OwnerTitleLabel.Name = "OwnerTitleLabel";
            this.OwnerTitleLabel.Size = new System.Drawing.Size(100, 13);
            this.OwnerTitleLabel.TabIndex = 4;
            this.OwnerTitleLabel.Text = "Owner Title";
            // 
            // OwnerTitleText
            // 
            this.OwnerTitleText.Location = new System.Drawing.Point(170, 71);
            this.OwnerTitleText.Name = "OwnerTitleText";
            this.OwnerTitleText.Size = new System.Drawing.Size(250, 20);
            this.OwnerTitleText.TabIndex = 5;
            // 
            // ContractNameLabel
            // 
            this.ContractNameLabel.AutoSize = true;
            this.ContractNameLabel.Location = new System.Drawing.Point(12, 102);
            this.ContractNameLabel.Name = "ContractNameLabel";
            this.ContractNameLabel.Size = new System.Drawing.Size(100, 13);
            this.ContractNameLabel.TabIndex = 6;
            this.ContractNameLabel.Text = "Contract Name";
            // 
            // ContractNameText
            // 
            this.ContractNameText.Location = new System.Drawing.Point(170, 99);
            this.ContractNameText.Name = "ContractNameText";
            this.ContractNameText.Size = new System.Drawing.Size(250, 20);
            this.ContractNameText.TabIndex = 7;
            // 
            // RecommendationsCheckBox
            // 
            this.RecommendationsCheckBox.AutoSize = true;
            this.RecommendationsCheckBox.UseVisualStyleBackColor = true;
            this.RecommendationsCheckBox.Location = new System.Drawing.Point(170, 127);
            this.RecommendationsCheckBox.Name = "RecommendationsCheckBox";
            this.RecommendationsCheckBox.Size = new System.Drawing.Size(250, 17);
            this.RecommendationsCheckBox.TabIndex = 8;
            this.RecommendationsCheckBox.Text = "Recommendations";
            // 
            // AdminPasswordLabel
            // 
            this.AdminPasswordLabel.AutoSize = true;
            this.AdminPasswordLabel.Location = new System.Drawing.Point(12, 158);
            this.AdminPasswordLabel.Name = "AdminPasswordLabel";
            this.AdminPasswordLabel.Size = new System.Drawing.Size(100, 13);
            this.AdminPasswordLabel.TabIndex = 9;
            this.AdminPasswordLabel.Text = "Administrator Password";
            // 
            // AdminPasswordText
            // 
            this.AdminPasswordText.UseSystemPasswordChar = true;
            this.AdminPasswordText.Location = new System.Drawing.Point(170, 155);
            this.AdminPasswordText.Name = "AdminPasswordText";
            this.AdminPasswordText.Size = new System.Drawing.Size(250, 20);
            this.AdminPasswordText.TabIndex = 10;
            this.AdminPasswordText.TextChanged += new System.EventHandler(this.PasswordText_TextChanged);
            // 
            // AdminPasswordConfirmLabel
            // 
            this.AdminPasswordConfirmLabel.AutoSize = true;
            this.AdminPasswordConfirmLabel.Location = new System.Drawing.Point(12, 186);
            this.AdminPasswordConfirmLabel.Name = "AdminPasswordConfirmLabel";
            this.AdminPasswordConfirmLabel.Size = new System.Drawing.Size(100, 13);
            this.AdminPasswordConfirmLabel.TabIndex = 11;
            this.AdminPasswordConfirmLabel.Text = "Confirm Password";
            // 
            // AdminPasswordConfirmText
            // 
            this.AdminPasswordConfirmText.UseSystemPasswordChar = true;
            this.AdminPasswordConfirmText.Location = new System.Drawing.Point(170, 183);
            this.AdminPasswordConfirmText.Name = "AdminPasswordConfirmText";
            this.AdminPasswordConfirmText.Size = new System.Drawing.Size(250, 20);
            this.AdminPasswordConfirmText.TabIndex = 12;
            this.AdminPasswordConfirmText.TextChanged += new System.EventHandler(this.PasswordText_TextChanged);
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.AutoSize = true;
            this.PasswordLabel.Location = new System.Drawing.Point(12, 214);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(100, 13);
            this.PasswordLabel.TabIndex = 13;
            this.PasswordLabel.Text = "Password";
            // 
            // PasswordText
            // 
            this.PasswordText.UseSystemPasswordChar = true;
            this.PasswordText.Location = new System.Drawing.Point(170, 211);
            this.PasswordText.Name = "PasswordText";
            this.PasswordText.Size = new System.Drawing.Size(250, 20);
            this.PasswordText.TabIndex = 14;
            this.PasswordText.TextChanged += new System.EventHandler(this.PasswordText_TextChanged);
            // 
            // PasswordConfirmLabel
            // 
            this.PasswordConfirmLabel.AutoSize = true;
            this.PasswordConfirmLabel.Location = new System.Drawing.Point(12, 242);
            this.PasswordConfirmLabel.Name = "PasswordConfirmLabel";
            this.PasswordConfirmLabel.Size = new System.Drawing.Size(100, 13);
            this.PasswordConfirmLabel.TabIndex = 15;
            this.PasswordConfirmLabel.Text = "Confirm Password";
            // 
            // PasswordConfirmText
            // 
            this.PasswordConfirmText.UseSystemPasswordChar = true;
            this.PasswordConfirmText.Location = new System.Drawing.Point(170, 239);
            this.PasswordConfirmText.Name = "PasswordConfirmText";
            this.PasswordConfirmText.Size = new System.Drawing.Size(250, 20);
            this.PasswordConfirmText.TabIndex = 16;
            this.PasswordConfirmText.TextChanged += new System.EventHandler(this.PasswordText_TextChanged);
            // 
            // LogoLabel
            // 
            this.LogoLabel.AutoSize = true;
            this.LogoLabel.Location = new System.Drawing.Point(12, 270);
            this.LogoLabel.Name = "LogoLabel";
            this.LogoLabel.Size = new System.Drawing.Size(100, 13);
            this.LogoLabel.TabIndex = 17;
            this.LogoLabel.Text = "Logo";
            // 
            // LogoPictureBox
            // 
            this.LogoPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LogoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.LogoPictureBox.TabStop = false;
            this.LogoPictureBox.Location = new System.Drawing.Point(170, 267);
            this.LogoPictureBox.Name = "LogoPictureBox";
            this.LogoPictureBox.Size = new System.Drawing.Size(120, 60);
            this.LogoPictureBox.TabIndex = 18;
            // 
            // LogoButton
            // 
            this.LogoButton.AutoSize = true;
            this.LogoButton.UseVisualStyleBackColor = true;
            this.LogoButton.Location = new System.Drawing.Point(296, 267);
            this.LogoButton.Name = "LogoButton";
            this.LogoButton.Size = new System.Drawing.Size(95, 29);
            this.LogoButton.TabIndex = 19;
            this.LogoButton.Text = "Browse...";
            this.LogoButton.Click += new System.EventHandler(this.LogoButton_Click);
            // 
            // LogoRemoveButton
            // 
            this.LogoRemoveButton.AutoSize = true;
            this.LogoRemoveButton.UseVisualStyleBackColor = true;
            this.LogoRemoveButton.Location = new System.Drawing.Point(296, 298);
            this.LogoRemoveButton.Name = "LogoRemoveButton";
            this.LogoRemoveButton.Size = new System.Drawing.Size(95, 29);
            this.LogoRemoveButton.TabIndex = 20;
            this.LogoRemoveButton.Text = "Delete";
            this.LogoRemoveButton.Click += new System.EventHandler(this.LogoRemoveButton_Click);
            // 
            // OKButton
            // 
            this.OKButton.AutoSize = true;
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Location = new System.Drawing.Point(170, 345);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(95, 29);
            this.OKButton.TabIndex = 21;
            this.OKButton.Text = "OK";
            // 
            // CancelButton
            // 
            this.CancelButton.AutoSize = true;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Location = new System.Drawing.Point(325, 345);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(95, 29);
            this.CancelButton.TabIndex = 22;
            this.CancelButton.Text = "Cancel";
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 388);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.LogoRemoveButton);
            this.Controls.Add(this.LogoButton);
            this.Controls.Add(this.LogoPictureBox);
            this.Controls.Add(this.LogoLabel);
            this.Controls.Add(this.PasswordConfirmText);
            this.Controls.Add(this.PasswordConfirmLabel);
            this.Controls.Add(this.PasswordText);
            this.Controls.Add(this.PasswordLabel);
            this.Controls.Add(this.AdminPasswordConfirmText);
            this.Controls.Add(this.AdminPasswordConfirmLabel);
            this.Controls.Add(this.AdminPasswordText);
            this.Controls.Add(this.AdminPasswordLabel);
            this.Controls.Add(this.RecommendationsCheckBox);
            this.Controls.Add(this.ContractNameText);
            this.Controls.Add(this.ContractNameLabel);
            this.Controls.Add(this.OwnerTitleText);
            this.Controls.Add(this.OwnerTitleLabel);
            this.Controls.Add(this.LegislationLangComboBox);
            this.Controls.Add(this.LegislationLangLabel);
            this.Controls.Add(this.LanguageComboBox);
            this.Controls.Add(this.LanguageLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.LogoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label LanguageLabel;
        private System.Windows.Forms.ComboBox LanguageComboBox;
        private System.Windows.Forms.Label LegislationLangLabel;
        private System.Windows.Forms.ComboBox LegislationLangComboBox;
        private System.Windows.Forms.Label OwnerTitleLabel;
        private System.Windows.Forms.TextBox OwnerTitleText;
        private System.Windows.Forms.Label ContractNameLabel;
        private System.Windows.Forms.TextBox ContractNameText;
        private System.Windows.Forms.CheckBox RecommendationsCheckBox;
        private System.Windows.Forms.Label AdminPasswordLabel;
        private System.Windows.Forms.TextBox AdminPasswordText;
        private System.Windows.Forms.Label AdminPasswordConfirmLabel;
        private System.Windows.Forms.TextBox AdminPasswordConfirmText;
        private System.Windows.Forms.Label PasswordLabel;
        private System.Windows.Forms.TextBox PasswordText;
        private System.Windows.Forms.Label PasswordConfirmLabel;
        private System.Windows.Forms.TextBox PasswordConfirmText;
        private System.Windows.Forms.Label LogoLabel;
        private System.Windows.Forms.PictureBox LogoPictureBox;
        private System.Windows.Forms.Button LogoButton;
        private System.Windows.Forms.Button LogoRemoveButton;
        private System.Windows.Forms.Button OKButton;
        private new System.Windows.Forms.Button CancelButton;
    }
}
