namespace SafetyAudit
{
    partial class RatingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView RatingsDataGrid;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.ComboBox DeadlinesComboBox;
        private System.Windows.Forms.Button ImportButton;
        private System.Windows.Forms.Button ExportButton;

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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RatingsForm));
            this.RatingsDataGrid = new System.Windows.Forms.DataGridView();
            this.CloseButton = new System.Windows.Forms.Button();
            this.DeadlinesComboBox = new System.Windows.Forms.ComboBox();
            this.ImportButton = new System.Windows.Forms.Button();
            this.ExportButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.RatingsDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // RatingsDataGrid
            // 
            this.RatingsDataGrid.AllowUserToOrderColumns = true;
            this.RatingsDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RatingsDataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.RatingsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.RatingsDataGrid.Location = new System.Drawing.Point(3, 2);
            this.RatingsDataGrid.Name = "RatingsDataGrid";
            this.RatingsDataGrid.Size = new System.Drawing.Size(638, 213);
            this.RatingsDataGrid.TabIndex = 1;
            this.RatingsDataGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridView_CellBeginEdit);
            this.RatingsDataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.RatingsDataGrid_CellClick);
            this.RatingsDataGrid.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.RatingsDataGrid_CellEnter);
            this.RatingsDataGrid.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseDown);
            this.RatingsDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellValueChanged);
            this.RatingsDataGrid.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.DataGridView_UserDeletingRow);
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CloseButton.AutoSize = true;
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(434, 223);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(118, 29);
            this.CloseButton.TabIndex = 11;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            // 
            // DeadlinesComboBox
            // 
            this.DeadlinesComboBox.BackColor = System.Drawing.Color.White;
            this.DeadlinesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DeadlinesComboBox.FormattingEnabled = true;
            this.DeadlinesComboBox.Location = new System.Drawing.Point(53, 221);
            this.DeadlinesComboBox.Name = "DeadlinesComboBox";
            this.DeadlinesComboBox.Size = new System.Drawing.Size(121, 21);
            this.DeadlinesComboBox.TabIndex = 0;
            this.DeadlinesComboBox.Visible = false;
            this.DeadlinesComboBox.SelectedIndexChanged += new System.EventHandler(this.DeadlinesComboBox_SelectedIndexChanged);
            // 
            // ImportButton
            // 
            this.ImportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ImportButton.AutoSize = true;
            this.ImportButton.Location = new System.Drawing.Point(310, 223);
            this.ImportButton.Name = "ImportButton";
            this.ImportButton.Size = new System.Drawing.Size(118, 29);
            this.ImportButton.TabIndex = 10;
            this.ImportButton.Text = "Import...";
            this.ImportButton.UseVisualStyleBackColor = true;
            this.ImportButton.Click += new System.EventHandler(this.ImportButton_Click);
            // 
            // ExportButton
            // 
            this.ExportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ExportButton.AutoSize = true;
            this.ExportButton.Location = new System.Drawing.Point(186, 223);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(118, 29);
            this.ExportButton.TabIndex = 9;
            this.ExportButton.Text = "Export...";
            this.ExportButton.UseVisualStyleBackColor = true;
            this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
            // 
            // RatingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(644, 264);
            this.Controls.Add(this.DeadlinesComboBox);
            this.Controls.Add(this.ImportButton);
            this.Controls.Add(this.ExportButton);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.RatingsDataGrid);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RatingsForm";
            this.Text = "Ratings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RatingsForm_FormClosing);
            this.Load += new System.EventHandler(this.Ratings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RatingsDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
