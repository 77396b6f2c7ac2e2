namespace SafetyAudit
{
	partial class CopyOptionsForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyOptionsForm));
			this.OKButton = new System.Windows.Forms.Button();
			this.CancelButton = new System.Windows.Forms.Button();
			this.CopyAttachmentsButton = new System.Windows.Forms.Button();
			this.CopyRecommendationsButton = new System.Windows.Forms.Button();
			this.CopyCommentsButton = new System.Windows.Forms.Button();
			this.YesPictureBox = new System.Windows.Forms.PictureBox();
			this.CopyFindingsButton = new System.Windows.Forms.Button();
			this.CopyRatingsButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.YesPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// OKButton
			// 
			this.OKButton.AutoSize = true;
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(3, 164);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(106, 29);
			this.OKButton.TabIndex = 25;
			this.OKButton.Text = "OK";
			this.OKButton.UseVisualStyleBackColor = true;
			// 
			// CancelButton
			// 
			this.CancelButton.AutoSize = true;
			this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton.Location = new System.Drawing.Point(125, 164);
			this.CancelButton.Name = "CancelButton";
			this.CancelButton.Size = new System.Drawing.Size(95, 29);
			this.CancelButton.TabIndex = 30;
			this.CancelButton.Text = "Cancel";
			this.CancelButton.UseVisualStyleBackColor = true;
			// 
			// CopyAttachmentsButton
			// 
			this.CopyAttachmentsButton.AutoSize = true;
			this.CopyAttachmentsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.CopyAttachmentsButton.Location = new System.Drawing.Point(3, 116);
			this.CopyAttachmentsButton.Name = "CopyAttachmentsButton";
			this.CopyAttachmentsButton.Size = new System.Drawing.Size(217, 29);
			this.CopyAttachmentsButton.TabIndex = 20;
			this.CopyAttachmentsButton.Text = "Attachments";
			this.CopyAttachmentsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.CopyAttachmentsButton.UseVisualStyleBackColor = true;
			this.CopyAttachmentsButton.Click += new System.EventHandler(this.CopyAttachmentsButton_Click);
			// 
			// CopyRecommendationsButton
			// 
			this.CopyRecommendationsButton.AutoSize = true;
			this.CopyRecommendationsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.CopyRecommendationsButton.Location = new System.Drawing.Point(3, 60);
			this.CopyRecommendationsButton.Name = "CopyRecommendationsButton";
			this.CopyRecommendationsButton.Size = new System.Drawing.Size(217, 29);
			this.CopyRecommendationsButton.TabIndex = 10;
			this.CopyRecommendationsButton.Text = "Recommendations";
			this.CopyRecommendationsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.CopyRecommendationsButton.UseVisualStyleBackColor = true;
			this.CopyRecommendationsButton.Click += new System.EventHandler(this.CopyRecommendationsButton_Click);
			// 
			// CopyCommentsButton
			// 
			this.CopyCommentsButton.AutoSize = true;
			this.CopyCommentsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.CopyCommentsButton.Location = new System.Drawing.Point(3, 88);
			this.CopyCommentsButton.Name = "CopyCommentsButton";
			this.CopyCommentsButton.Size = new System.Drawing.Size(217, 29);
			this.CopyCommentsButton.TabIndex = 15;
			this.CopyCommentsButton.Text = "Comments";
			this.CopyCommentsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.CopyCommentsButton.UseVisualStyleBackColor = true;
			this.CopyCommentsButton.Click += new System.EventHandler(this.CopyCommentsButton_Click);
			// 
			// YesPictureBox
			// 
			this.YesPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("YesPictureBox.Image")));
			this.YesPictureBox.Location = new System.Drawing.Point(153, 68);
			this.YesPictureBox.Name = "YesPictureBox";
			this.YesPictureBox.Size = new System.Drawing.Size(26, 22);
			this.YesPictureBox.TabIndex = 11;
			this.YesPictureBox.TabStop = false;
			this.YesPictureBox.Visible = false;
			// 
			// CopyFindingsButton
			// 
			this.CopyFindingsButton.AutoSize = true;
			this.CopyFindingsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.CopyFindingsButton.Location = new System.Drawing.Point(3, 4);
			this.CopyFindingsButton.Name = "CopyFindingsButton";
			this.CopyFindingsButton.Size = new System.Drawing.Size(217, 29);
			this.CopyFindingsButton.TabIndex = 1;
			this.CopyFindingsButton.Text = "Findings";
			this.CopyFindingsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.CopyFindingsButton.UseVisualStyleBackColor = true;
			this.CopyFindingsButton.Click += new System.EventHandler(this.CopyFindingsButton_Click);
			// 
			// CopyRatingsButton
			// 
			this.CopyRatingsButton.AutoSize = true;
			this.CopyRatingsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.CopyRatingsButton.Location = new System.Drawing.Point(3, 32);
			this.CopyRatingsButton.Name = "CopyRatingsButton";
			this.CopyRatingsButton.Size = new System.Drawing.Size(217, 29);
			this.CopyRatingsButton.TabIndex = 5;
			this.CopyRatingsButton.Text = "Ratings";
			this.CopyRatingsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.CopyRatingsButton.UseVisualStyleBackColor = true;
			this.CopyRatingsButton.Click += new System.EventHandler(this.CopyRatingsButton_Click);
			// 
			// CopyOptionsForm
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(224, 213);
			this.ControlBox = false;
			this.Controls.Add(this.CopyRatingsButton);
			this.Controls.Add(this.CopyFindingsButton);
			this.Controls.Add(this.YesPictureBox);
			this.Controls.Add(this.CopyCommentsButton);
			this.Controls.Add(this.CopyRecommendationsButton);
			this.Controls.Add(this.CopyAttachmentsButton);
			this.Controls.Add(this.CancelButton);
			this.Controls.Add(this.OKButton);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "CopyOptionsForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Copy Options";
			this.Load += new System.EventHandler(this.CopyOptionsForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.YesPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Button OKButton;
		private new System.Windows.Forms.Button CancelButton;
		private System.Windows.Forms.Button CopyAttachmentsButton;
		private System.Windows.Forms.Button CopyRecommendationsButton;
		private System.Windows.Forms.Button CopyCommentsButton;
		private System.Windows.Forms.PictureBox YesPictureBox;
		private System.Windows.Forms.Button CopyFindingsButton;
		private System.Windows.Forms.Button CopyRatingsButton;
	}
}
