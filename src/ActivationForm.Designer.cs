namespace SafetyAudit
{
    partial class ActivationForm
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
            this.MessageText = new System.Windows.Forms.TextBox();
            this.UsageCodeLabel = new System.Windows.Forms.Label();
            this.DeactivationCodeLabel = new System.Windows.Forms.Label();
            this.NameLabel = new System.Windows.Forms.Label();
            this.ActivationCodeLabel = new System.Windows.Forms.Label();
            this.UsageCodeText = new System.Windows.Forms.TextBox();
            this.DeactivationCodeText = new System.Windows.Forms.TextBox();
            this.NameText = new System.Windows.Forms.TextBox();
            this.ActivationCodeText = new System.Windows.Forms.TextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // MessageText
            // 
            this.MessageText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.MessageText.Location = new System.Drawing.Point(13, 13);
            this.MessageText.Multiline = true;
            this.MessageText.Name = "MessageText";
            this.MessageText.ReadOnly = true;
            this.MessageText.Size = new System.Drawing.Size(536, 78);
            this.MessageText.TabIndex = 0;
            this.MessageText.TabStop = false;
            this.MessageText.Text = "Send the usage code to your local representative. Enter the name and the activation code you receive, then press Activation.";
            // 
            // UsageCodeLabel
            // 
            this.UsageCodeLabel.AutoSize = true;
            this.UsageCodeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.UsageCodeLabel.Location = new System.Drawing.Point(12, 103);
            this.UsageCodeLabel.Name = "UsageCodeLabel";
            this.UsageCodeLabel.Size = new System.Drawing.Size(110, 13);
            this.UsageCodeLabel.Text = "Usage Code";
            // 
            // UsageCodeText
            // 
            this.UsageCodeText.Location = new System.Drawing.Point(181, 100);
            this.UsageCodeText.Name = "UsageCodeText";
            this.UsageCodeText.ReadOnly = true;
            this.UsageCodeText.Size = new System.Drawing.Size(368, 20);
            this.UsageCodeText.TabIndex = 1;
            // 
            // DeactivationCodeLabel
            // 
            this.DeactivationCodeLabel.AutoSize = true;
            this.DeactivationCodeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.DeactivationCodeLabel.Location = new System.Drawing.Point(12, 143);
            this.DeactivationCodeLabel.Name = "DeactivationCodeLabel";
            this.DeactivationCodeLabel.Size = new System.Drawing.Size(110, 13);
            this.DeactivationCodeLabel.Text = "Deactivation Code";
            // 
            // DeactivationCodeText
            // 
            this.DeactivationCodeText.Location = new System.Drawing.Point(181, 140);
            this.DeactivationCodeText.Name = "DeactivationCodeText";
            this.DeactivationCodeText.ReadOnly = true;
            this.DeactivationCodeText.Size = new System.Drawing.Size(368, 20);
            this.DeactivationCodeText.TabIndex = 2;
            // 
            // NameLabel
            // 
            this.NameLabel.AutoSize = true;
            this.NameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.NameLabel.Location = new System.Drawing.Point(12, 183);
            this.NameLabel.Name = "NameLabel";
            this.NameLabel.Size = new System.Drawing.Size(110, 13);
            this.NameLabel.Text = "Name";
            // 
            // NameText
            // 
            this.NameText.Location = new System.Drawing.Point(181, 180);
            this.NameText.Name = "NameText";
            this.NameText.Size = new System.Drawing.Size(368, 20);
            this.NameText.TabIndex = 3;
            // 
            // ActivationCodeLabel
            // 
            this.ActivationCodeLabel.AutoSize = true;
            this.ActivationCodeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.ActivationCodeLabel.Location = new System.Drawing.Point(12, 223);
            this.ActivationCodeLabel.Name = "ActivationCodeLabel";
            this.ActivationCodeLabel.Size = new System.Drawing.Size(110, 13);
            this.ActivationCodeLabel.Text = "Activation Code";
            // 
            // ActivationCodeText
            // 
            this.ActivationCodeText.Location = new System.Drawing.Point(181, 220);
            this.ActivationCodeText.Name = "ActivationCodeText";
            this.ActivationCodeText.Size = new System.Drawing.Size(368, 20);
            this.ActivationCodeText.TabIndex = 4;
            // 
            // OKButton
            // 
            this.OKButton.AutoSize = true;
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(181, 270);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(130, 32);
            this.OKButton.TabIndex = 5;
            this.OKButton.Text = "Activation";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // CancelButton
            // 
            this.CancelButton.AutoSize = true;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(419, 270);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(130, 32);
            this.CancelButton.TabIndex = 6;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // ActivationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(564, 320);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.ActivationCodeText);
            this.Controls.Add(this.NameText);
            this.Controls.Add(this.DeactivationCodeText);
            this.Controls.Add(this.UsageCodeText);
            this.Controls.Add(this.ActivationCodeLabel);
            this.Controls.Add(this.NameLabel);
            this.Controls.Add(this.DeactivationCodeLabel);
            this.Controls.Add(this.UsageCodeLabel);
            this.Controls.Add(this.MessageText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActivationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Application Activation";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ActivationForm_FormClosing);
            this.Load += new System.EventHandler(this.ActivationForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox MessageText;
        private System.Windows.Forms.Label UsageCodeLabel;
        private System.Windows.Forms.Label DeactivationCodeLabel;
        private System.Windows.Forms.Label NameLabel;
        private System.Windows.Forms.Label ActivationCodeLabel;
        private System.Windows.Forms.TextBox UsageCodeText;
        private System.Windows.Forms.TextBox DeactivationCodeText;
        private System.Windows.Forms.TextBox NameText;
        private System.Windows.Forms.TextBox ActivationCodeText;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelButton;
    }
}
