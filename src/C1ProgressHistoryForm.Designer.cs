namespace SafetyAudit
{
    partial class C1ProgressHistoryForm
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
            this.ProgressHistoryDataGrid = new System.Windows.Forms.DataGridView();
            this.CloseButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.ProgressHistoryDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // ProgressHistoryDataGrid
            // 
            this.ProgressHistoryDataGrid.AllowUserToAddRows = false;
            this.ProgressHistoryDataGrid.AllowUserToDeleteRows = false;
            this.ProgressHistoryDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ProgressHistoryDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ProgressHistoryDataGrid.ReadOnly = true;
            this.ProgressHistoryDataGrid.RowHeadersVisible = false;
            this.ProgressHistoryDataGrid.Location = new System.Drawing.Point(12, 12);
            this.ProgressHistoryDataGrid.Name = "ProgressHistoryDataGrid";
            this.ProgressHistoryDataGrid.Size = new System.Drawing.Size(400, 300);
            this.ProgressHistoryDataGrid.TabIndex = 0;
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseButton.AutoSize = true;
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Location = new System.Drawing.Point(317, 322);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(95, 29);
            this.CloseButton.TabIndex = 1;
            this.CloseButton.Text = "Close";
            // 
            // C1ProgressHistoryForm
            // 
            this.CancelButton = this.CloseButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 363);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.ProgressHistoryDataGrid);
            this.MinimizeBox = false;
            this.Name = "C1ProgressHistoryForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Progress Change History";
            this.Load += new System.EventHandler(this.C1ProgressHistoryForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ProgressHistoryDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.DataGridView ProgressHistoryDataGrid;
        private System.Windows.Forms.Button CloseButton;
    }
}
