namespace SafetyAudit
{
	partial class CAROptionsForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAROptionsForm));
			this.OKButton = new System.Windows.Forms.Button();
			this.CancelButton = new System.Windows.Forms.Button();
			this.IncludeRecommendationsButton = new System.Windows.Forms.Button();
			this.YesPictureBox = new System.Windows.Forms.PictureBox();
			this.WordButton = new System.Windows.Forms.Button();
			this.PDFButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.YesPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// OKButton
			// 
			this.OKButton.AutoSize = true;
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(3, 74);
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
			this.CancelButton.Location = new System.Drawing.Point(113, 74);
			this.CancelButton.Name = "CancelButton";
			this.CancelButton.Size = new System.Drawing.Size(106, 29);
			this.CancelButton.TabIndex = 7;
			this.CancelButton.Text = "Cancel";
			this.CancelButton.UseVisualStyleBackColor = true;
			// 
			// IncludeRecommendationsButton
			// 
			this.IncludeRecommendationsButton.AutoSize = true;
			this.IncludeRecommendationsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.IncludeRecommendationsButton.Location = new System.Drawing.Point(3, 4);
			this.IncludeRecommendationsButton.Name = "IncludeRecommendationsButton";
			this.IncludeRecommendationsButton.Size = new System.Drawing.Size(217, 29);
			this.IncludeRecommendationsButton.TabIndex = 1;
			this.IncludeRecommendationsButton.Text = "Recommendations";
			this.IncludeRecommendationsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.IncludeRecommendationsButton.UseVisualStyleBackColor = true;
			this.IncludeRecommendationsButton.Click += new System.EventHandler(this.IncludeRecommendationsButton_Click);
			// 
			// YesPictureBox
			// 
			this.YesPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("YesPictureBox.Image")));
			this.YesPictureBox.Location = new System.Drawing.Point(194, 56);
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
			this.WordButton.Location = new System.Drawing.Point(3, 32);
			this.WordButton.Name = "WordButton";
			this.WordButton.Size = new System.Drawing.Size(108, 29);
			this.WordButton.TabIndex = 2;
			this.WordButton.Text = "Word";
			this.WordButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.WordButton.UseVisualStyleBackColor = true;
			this.WordButton.Click += new System.EventHandler(this.WordButton_Click);
			// 
			// PDFButton
			// 
			this.PDFButton.AutoSize = true;
			this.PDFButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.PDFButton.Location = new System.Drawing.Point(112, 32);
			this.PDFButton.Name = "PDFButton";
			this.PDFButton.Size = new System.Drawing.Size(108, 29);
			this.PDFButton.TabIndex = 12;
			this.PDFButton.Text = "PDF";
			this.PDFButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.PDFButton.UseVisualStyleBackColor = true;
			this.PDFButton.Click += new System.EventHandler(this.PDFButton_Click);
			// 
			// CAROptionsForm
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(224, 108);
			this.ControlBox = false;
			this.Controls.Add(this.PDFButton);
			this.Controls.Add(this.WordButton);
			this.Controls.Add(this.YesPictureBox);
			this.Controls.Add(this.IncludeRecommendationsButton);
			this.Controls.Add(this.CancelButton);
			this.Controls.Add(this.OKButton);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "CAROptionsForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "CAR Options";
			this.Load += new System.EventHandler(this.CAROptionsForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.YesPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Button OKButton;
		private new System.Windows.Forms.Button CancelButton;
		private System.Windows.Forms.Button IncludeRecommendationsButton;
		private System.Windows.Forms.PictureBox YesPictureBox;
		private System.Windows.Forms.Button WordButton;
		private System.Windows.Forms.Button PDFButton;
	}
}
