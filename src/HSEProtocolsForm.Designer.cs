namespace SafetyAudit
{
    partial class HSEProtocolsForm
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HSEProtocolsForm));
            this.SectionsDataGrid = new System.Windows.Forms.DataGridView();
            this.CloseButton = new System.Windows.Forms.Button();
            this.SectionsLabel = new System.Windows.Forms.Label();
            this.SubsectionsLabel = new System.Windows.Forms.Label();
            this.SubsectionsDataGrid = new System.Windows.Forms.DataGridView();
            this.FieldsLabel = new System.Windows.Forms.Label();
            this.FieldsDataGrid = new System.Windows.Forms.DataGridView();
            this.ImportButton = new System.Windows.Forms.Button();
            this.ExportButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.SectionsDataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubsectionsDataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FieldsDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // SectionsDataGrid
            // 
            this.SectionsDataGrid.AllowUserToOrderColumns = true;
            this.SectionsDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SectionsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.SectionsDataGrid.Location = new System.Drawing.Point(4, 32);
            this.SectionsDataGrid.Margin = new System.Windows.Forms.Padding(4);
            this.SectionsDataGrid.Name = "SectionsDataGrid";
            this.SectionsDataGrid.RowHeadersWidth = 25;
            this.SectionsDataGrid.Size = new System.Drawing.Size(1139, 66);
            this.SectionsDataGrid.TabIndex = 0;
            this.SectionsDataGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridView_CellBeginEdit);
            this.SectionsDataGrid.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.SectionsDataGrid_CellMouseDown);
            this.SectionsDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.SectionsDataGrid_CellValueChanged);
            this.SectionsDataGrid.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.SectionsDataGrid_RowEnter);
            this.SectionsDataGrid.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.SectionsDataGrid_RowStateChanged);
            this.SectionsDataGrid.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.SectionsDataGrid_UserDeletingRow);
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CloseButton.AutoSize = true;
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(713, 336);
            this.CloseButton.Margin = new System.Windows.Forms.Padding(4);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(157, 36);
            this.CloseButton.TabIndex = 13;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            // 
            // SectionsLabel
            // 
            this.SectionsLabel.AutoSize = true;
            this.SectionsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.SectionsLabel.ForeColor = System.Drawing.SystemColors.WindowText;
            this.SectionsLabel.Location = new System.Drawing.Point(0, 11);
            this.SectionsLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.SectionsLabel.Name = "SectionsLabel";
            this.SectionsLabel.Size = new System.Drawing.Size(70, 17);
            this.SectionsLabel.TabIndex = 6;
            this.SectionsLabel.Text = "Sections";
            // 
            // SubsectionsLabel
            // 
            this.SubsectionsLabel.AutoSize = true;
            this.SubsectionsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.SubsectionsLabel.ForeColor = System.Drawing.SystemColors.WindowText;
            this.SubsectionsLabel.Location = new System.Drawing.Point(0, 126);
            this.SubsectionsLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.SubsectionsLabel.Name = "SubsectionsLabel";
            this.SubsectionsLabel.Size = new System.Drawing.Size(96, 17);
            this.SubsectionsLabel.TabIndex = 7;
            this.SubsectionsLabel.Text = "Subsections";
            // 
            // SubsectionsDataGrid
            // 
            this.SubsectionsDataGrid.AllowUserToOrderColumns = true;
            this.SubsectionsDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SubsectionsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.SubsectionsDataGrid.Location = new System.Drawing.Point(4, 145);
            this.SubsectionsDataGrid.Margin = new System.Windows.Forms.Padding(4);
            this.SubsectionsDataGrid.Name = "SubsectionsDataGrid";
            this.SubsectionsDataGrid.RowHeadersWidth = 25;
            this.SubsectionsDataGrid.Size = new System.Drawing.Size(1139, 54);
            this.SubsectionsDataGrid.TabIndex = 8;
            this.SubsectionsDataGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridView_CellBeginEdit);
            this.SubsectionsDataGrid.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.SubsectionsDataGrid_CellMouseDown);
            this.SubsectionsDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.SubsectionsDataGrid_CellValueChanged);
            this.SubsectionsDataGrid.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.SubsectionsDataGrid_RowEnter);
            this.SubsectionsDataGrid.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.SubsectionsDataGrid_RowStateChanged);
            this.SubsectionsDataGrid.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.SubsectionsDataGrid_UserDeletingRow);
            // 
            // FieldsLabel
            // 
            this.FieldsLabel.AutoSize = true;
            this.FieldsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.FieldsLabel.ForeColor = System.Drawing.SystemColors.WindowText;
            this.FieldsLabel.Location = new System.Drawing.Point(0, 225);
            this.FieldsLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.FieldsLabel.Name = "FieldsLabel";
            this.FieldsLabel.Size = new System.Drawing.Size(51, 17);
            this.FieldsLabel.TabIndex = 9;
            this.FieldsLabel.Text = "Fields";
            // 
            // FieldsDataGrid
            // 
            this.FieldsDataGrid.AllowUserToOrderColumns = true;
            this.FieldsDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FieldsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.FieldsDataGrid.Location = new System.Drawing.Point(4, 245);
            this.FieldsDataGrid.Margin = new System.Windows.Forms.Padding(4);
            this.FieldsDataGrid.Name = "FieldsDataGrid";
            this.FieldsDataGrid.RowHeadersWidth = 25;
            this.FieldsDataGrid.Size = new System.Drawing.Size(1139, 69);
            this.FieldsDataGrid.TabIndex = 10;
            this.FieldsDataGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.FieldsDataGrid_CellBeginEdit);
            this.FieldsDataGrid.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.FieldsDataGrid_CellMouseDown);
            this.FieldsDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.FieldsDataGrid_CellValueChanged);
            this.FieldsDataGrid.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.FieldsDataGrid_RowStateChanged);
            this.FieldsDataGrid.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.FieldsDataGrid_UserDeletingRow);
            // 
            // ImportButton
            // 
            this.ImportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ImportButton.AutoSize = true;
            this.ImportButton.Location = new System.Drawing.Point(548, 336);
            this.ImportButton.Margin = new System.Windows.Forms.Padding(4);
            this.ImportButton.Name = "ImportButton";
            this.ImportButton.Size = new System.Drawing.Size(157, 36);
            this.ImportButton.TabIndex = 12;
            this.ImportButton.Text = "Import...";
            this.ImportButton.UseVisualStyleBackColor = true;
            this.ImportButton.Click += new System.EventHandler(this.ImportButton_Click);
            // 
            // ExportButton
            // 
            this.ExportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ExportButton.AutoSize = true;
            this.ExportButton.Location = new System.Drawing.Point(383, 336);
            this.ExportButton.Margin = new System.Windows.Forms.Padding(4);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(157, 36);
            this.ExportButton.TabIndex = 11;
            this.ExportButton.Text = "Export...";
            this.ExportButton.UseVisualStyleBackColor = true;
            this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
            // 
            // HSEProtocolsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1147, 386);
            this.Controls.Add(this.ImportButton);
            this.Controls.Add(this.ExportButton);
            this.Controls.Add(this.FieldsDataGrid);
            this.Controls.Add(this.FieldsLabel);
            this.Controls.Add(this.SubsectionsDataGrid);
            this.Controls.Add(this.SubsectionsLabel);
            this.Controls.Add(this.SectionsLabel);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.SectionsDataGrid);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "HSEProtocolsForm";
            this.Text = "HSE Protocols";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HSEProtocolsForm_FormClosing);
            this.Load += new System.EventHandler(this.HSEProtocols_Load);
            ((System.ComponentModel.ISupportInitialize)(this.SectionsDataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubsectionsDataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FieldsDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
       
        private System.Windows.Forms.DataGridView SectionsDataGrid;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.Label SectionsLabel;
        private System.Windows.Forms.Label SubsectionsLabel; 
        private System.Windows.Forms.DataGridView SubsectionsDataGrid;
        private System.Windows.Forms.Label FieldsLabel; 
        private System.Windows.Forms.DataGridView FieldsDataGrid;
        private System.Windows.Forms.Button ImportButton;
        private System.Windows.Forms.Button ExportButton;
    }
}
