namespace SafetyAudit
{
    partial class DeactivationForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeactivationForm));
            this.NameText = new System.Windows.Forms.TextBox();
            this.UsageCodeText = new System.Windows.Forms.TextBox();
            this.DeactivationCodeText = new System.Windows.Forms.TextBox();
            this.MessageText = new System.Windows.Forms.TextBox();
            this.NameLabel = new System.Windows.Forms.Label();
            this.UsageCodeLabel = new System.Windows.Forms.Label();
            this.ActivationCodeLabel = new System.Windows.Forms.Label();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // NameText
            // 
            this.NameText.Location = new System.Drawing.Point(181, 97);
            this.NameText.Name = "NameText";
            this.NameText.ReadOnly = true;
            this.NameText.Size = new System.Drawing.Size(368, 20);
            this.NameText.TabIndex = 0;
            // 
            // UsageCodeText
            // 
            this.UsageCodeText.Location = new System.Drawing.Point(181, 141);
            this.UsageCodeText.Name = "UsageCodeText";
            this.UsageCodeText.ReadOnly = true;
            this.UsageCodeText.Size = new System.Drawing.Size(368, 20);
            this.UsageCodeText.TabIndex = 1;
            // 
            // DeactivationCodeText
            // 
            this.DeactivationCodeText.Location = new System.Drawing.Point(181, 184);
            this.DeactivationCodeText.Name = "DeactivationCodeText";
            this.DeactivationCodeText.ReadOnly = true;
            this.DeactivationCodeText.Size = new System.Drawing.Size(368, 20);
            this.DeactivationCodeText.TabIndex = 2;
            // 
            // MessageText
            // 
            this.MessageText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.MessageText.Location = new System.Drawing.Point(13, 13);
            this.MessageText.Multiline = true;
            this.MessageText.Name = "MessageText";
            this.MessageText.ReadOnly = true;
            this.MessageText.Size = new System.Drawing.Size(536, 78);
            this.MessageText.TabIndex = 3;
            this.MessageText.Text = "Αφού πατήσετε απενεργοποίηση, παρακαλώ αποστείλετέ το όνομά σας μαζί με τον κωδικό χρήσης και τον κωδικό απενεργοποίησης στον τοπικό σας αντιπρόσωπο.";
            // 
            // NameLabel
            // 
            this.NameLabel.AutoSize = true;
            this.NameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.NameLabel.Location = new System.Drawing.Point(12, 100);
            this.NameLabel.Name = "NameLabel";
            this.NameLabel.Size = new System.Drawing.Size(102, 13);
            this.NameLabel.TabIndex = 4;
            this.NameLabel.Text = "Ονοματεπώνυμο";
            // 
            // UsageCodeLabel
            // 
            this.UsageCodeLabel.AutoSize = true;
            this.UsageCodeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.UsageCodeLabel.Location = new System.Drawing.Point(12, 144);
            this.UsageCodeLabel.Name = "UsageCodeLabel";
            this.UsageCodeLabel.Size = new System.Drawing.Size(102, 13);
            this.UsageCodeLabel.TabIndex = 5;
            this.UsageCodeLabel.Text = "Κωδικός Χρήσης";
            // 
            // ActivationCodeLabel
            // 
            this.ActivationCodeLabel.AutoSize = true;
            this.ActivationCodeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.ActivationCodeLabel.Location = new System.Drawing.Point(13, 187);
            this.ActivationCodeLabel.Name = "ActivationCodeLabel";
            this.ActivationCodeLabel.Size = new System.Drawing.Size(162, 13);
            this.ActivationCodeLabel.TabIndex = 6;
            this.ActivationCodeLabel.Text = "Κωδικός Απενεργοποίησης";
            // 
            // OKButton
            // 
            this.OKButton.AutoSize = true;
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(168, 236);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(130, 32);
            this.OKButton.TabIndex = 8;
            this.OKButton.Text = "Deactivation";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelButton
            // 
            this.CancelButton.AutoSize = true;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(419, 236);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(130, 32);
            this.CancelButton.TabIndex = 9;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // DeactivationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(564, 289);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.ActivationCodeLabel);
            this.Controls.Add(this.UsageCodeLabel);
            this.Controls.Add(this.NameLabel);
            this.Controls.Add(this.MessageText);
            this.Controls.Add(this.DeactivationCodeText);
            this.Controls.Add(this.UsageCodeText);
            this.Controls.Add(this.NameText);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DeactivationForm";
            this.Text = "Απενεργοποίηση Εφαρμογής";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DeactivationForm_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox NameText;
        private System.Windows.Forms.TextBox DeactivationCodeText;
        private System.Windows.Forms.TextBox MessageText;
        private System.Windows.Forms.Label NameLabel;
        private System.Windows.Forms.Label UsageCodeLabel;
        private System.Windows.Forms.Label ActivationCodeLabel;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelButton;
        public System.Windows.Forms.TextBox UsageCodeText;
    }
}
