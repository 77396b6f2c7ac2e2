namespace SafetyAudit
{
    partial class NodeForm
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
            this.NameText = new System.Windows.Forms.TextBox();
            this.CountryLabel = new System.Windows.Forms.Label();
            this.CountryText = new System.Windows.Forms.TextBox();
            this.AddressLabel = new System.Windows.Forms.Label();
            this.AddressText = new System.Windows.Forms.TextBox();
            this.ContractorLabel = new System.Windows.Forms.Label();
            this.ContractorText = new System.Windows.Forms.TextBox();
            this.SubcontractorsLabel = new System.Windows.Forms.Label();
            this.SubcontractorsText = new System.Windows.Forms.TextBox();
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
            // NameText
            // 
            this.NameText.Location = new System.Drawing.Point(120, 15);
            this.NameText.Name = "NameText";
            this.NameText.Size = new System.Drawing.Size(300, 20);
            this.NameText.TabIndex = 1;
            // 
            // CountryLabel
            // 
            this.CountryLabel.AutoSize = true;
            this.CountryLabel.Location = new System.Drawing.Point(12, 46);
            this.CountryLabel.Name = "CountryLabel";
            this.CountryLabel.Size = new System.Drawing.Size(100, 13);
            this.CountryLabel.TabIndex = 2;
            this.CountryLabel.Text = "Country";
            // 
            // CountryText
            // 
            this.CountryText.Location = new System.Drawing.Point(120, 43);
            this.CountryText.Name = "CountryText";
            this.CountryText.Size = new System.Drawing.Size(300, 20);
            this.CountryText.TabIndex = 3;
            // 
            // AddressLabel
            // 
            this.AddressLabel.AutoSize = true;
            this.AddressLabel.Location = new System.Drawing.Point(12, 74);
            this.AddressLabel.Name = "AddressLabel";
            this.AddressLabel.Size = new System.Drawing.Size(100, 13);
            this.AddressLabel.TabIndex = 4;
            this.AddressLabel.Text = "Address";
            // 
            // AddressText
            // 
            this.AddressText.Location = new System.Drawing.Point(120, 71);
            this.AddressText.Name = "AddressText";
            this.AddressText.Size = new System.Drawing.Size(300, 20);
            this.AddressText.TabIndex = 5;
            // 
            // ContractorLabel
            // 
            this.ContractorLabel.AutoSize = true;
            this.ContractorLabel.Location = new System.Drawing.Point(12, 102);
            this.ContractorLabel.Name = "ContractorLabel";
            this.ContractorLabel.Size = new System.Drawing.Size(100, 13);
            this.ContractorLabel.TabIndex = 6;
            this.ContractorLabel.Text = "Contractor";
            // 
            // ContractorText
            // 
            this.ContractorText.Location = new System.Drawing.Point(120, 99);
            this.ContractorText.Name = "ContractorText";
            this.ContractorText.Size = new System.Drawing.Size(300, 20);
            this.ContractorText.TabIndex = 7;
            // 
            // SubcontractorsLabel
            // 
            this.SubcontractorsLabel.AutoSize = true;
            this.SubcontractorsLabel.Location = new System.Drawing.Point(12, 130);
            this.SubcontractorsLabel.Name = "SubcontractorsLabel";
            this.SubcontractorsLabel.Size = new System.Drawing.Size(100, 13);
            this.SubcontractorsLabel.TabIndex = 8;
            this.SubcontractorsLabel.Text = "Subcontractors";
            // 
            // SubcontractorsText
            // 
            this.SubcontractorsText.Location = new System.Drawing.Point(120, 127);
            this.SubcontractorsText.Name = "SubcontractorsText";
            this.SubcontractorsText.Size = new System.Drawing.Size(300, 20);
            this.SubcontractorsText.TabIndex = 9;
            // 
            // OKButton
            // 
            this.OKButton.AutoSize = true;
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Location = new System.Drawing.Point(120, 170);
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
            this.CancelButton.Location = new System.Drawing.Point(325, 170);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(95, 29);
            this.CancelButton.TabIndex = 11;
            this.CancelButton.Text = "Cancel";
            // 
            // NodeForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 212);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.SubcontractorsText);
            this.Controls.Add(this.SubcontractorsLabel);
            this.Controls.Add(this.ContractorText);
            this.Controls.Add(this.ContractorLabel);
            this.Controls.Add(this.AddressText);
            this.Controls.Add(this.AddressLabel);
            this.Controls.Add(this.CountryText);
            this.Controls.Add(this.CountryLabel);
            this.Controls.Add(this.NameText);
            this.Controls.Add(this.NameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NodeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "";
            this.Load += new System.EventHandler(this.NodeForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label NameLabel;
        private System.Windows.Forms.TextBox NameText;
        private System.Windows.Forms.Label CountryLabel;
        private System.Windows.Forms.TextBox CountryText;
        private System.Windows.Forms.Label AddressLabel;
        private System.Windows.Forms.TextBox AddressText;
        private System.Windows.Forms.Label ContractorLabel;
        private System.Windows.Forms.TextBox ContractorText;
        private System.Windows.Forms.Label SubcontractorsLabel;
        private System.Windows.Forms.TextBox SubcontractorsText;
        private System.Windows.Forms.Button OKButton;
        private new System.Windows.Forms.Button CancelButton;
    }
}
