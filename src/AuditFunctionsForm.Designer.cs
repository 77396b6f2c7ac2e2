namespace SafetyAudit
{
    partial class AuditFunctionsForm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuditFunctionsForm));
            this.AuditFunctionsDataGrid = new System.Windows.Forms.DataGridView();
            this.CloseButton = new System.Windows.Forms.Button();
            this.ImportButton = new System.Windows.Forms.Button();
            this.ExportButton = new System.Windows.Forms.Button();
            this.ApprovalHierarchyComboBox = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.AuditFunctionsDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // AuditFunctionsDataGrid
            // 
            this.AuditFunctionsDataGrid.AllowUserToOrderColumns = true;
            this.AuditFunctionsDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AuditFunctionsDataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.AuditFunctionsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.AuditFunctionsDataGrid.Location = new System.Drawing.Point(3, 2);
            this.AuditFunctionsDataGrid.Name = "AuditFunctionsDataGrid";
            this.AuditFunctionsDataGrid.Size = new System.Drawing.Size(638, 210);
            this.AuditFunctionsDataGrid.TabIndex = 0;
            this.AuditFunctionsDataGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridView_CellBeginEdit);
            this.AuditFunctionsDataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.AuditFunctionsDataGrid_CellClick);
            this.AuditFunctionsDataGrid.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.AuditFunctionsDataGrid_CellEnter);
            this.AuditFunctionsDataGrid.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseDown);
            this.AuditFunctionsDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellValueChanged);
            this.AuditFunctionsDataGrid.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.DataGridView_UserDeletingRow);
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CloseButton.AutoSize = true;
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(393, 220);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(118, 29);
            this.CloseButton.TabIndex = 8;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            // 
            // ImportButton
            // 
            this.ImportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ImportButton.AutoSize = true;
            this.ImportButton.Location = new System.Drawing.Point(269, 220);
            this.ImportButton.Name = "ImportButton";
            this.ImportButton.Size = new System.Drawing.Size(118, 29);
            this.ImportButton.TabIndex = 7;
            this.ImportButton.Text = "Import...";
            this.ImportButton.UseVisualStyleBackColor = true;
            this.ImportButton.Click += new System.EventHandler(this.ImportButton_Click);
            // 
            // ExportButton
            // 
            this.ExportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ExportButton.AutoSize = true;
            this.ExportButton.Location = new System.Drawing.Point(145, 220);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(118, 29);
            this.ExportButton.TabIndex = 6;
            this.ExportButton.Text = "Export...";
            this.ExportButton.UseVisualStyleBackColor = true;
            this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
            // 
            // ApprovalHierarchyComboBox
            // 
            this.ApprovalHierarchyComboBox.BackColor = System.Drawing.Color.White;
            this.ApprovalHierarchyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ApprovalHierarchyComboBox.FormattingEnabled = true;
            this.ApprovalHierarchyComboBox.Location = new System.Drawing.Point(12, 218);
            this.ApprovalHierarchyComboBox.Name = "ApprovalHierarchyComboBox";
            this.ApprovalHierarchyComboBox.Size = new System.Drawing.Size(121, 21);
            this.ApprovalHierarchyComboBox.TabIndex = 1;
            this.ApprovalHierarchyComboBox.Visible = false;
            this.ApprovalHierarchyComboBox.SelectedIndexChanged += new System.EventHandler(this.ApprovalHierarchyComboBox_SelectedIndexChanged);
            // 
            // AuditFunctionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(644, 261);
            this.Controls.Add(this.ApprovalHierarchyComboBox);
            this.Controls.Add(this.ImportButton);
            this.Controls.Add(this.ExportButton);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.AuditFunctionsDataGrid);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AuditFunctionsForm";
            this.Text = "Audit Functions";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AuditFunctionsForm_FormClosing);
            this.Load += new System.EventHandler(this.AuditFunctions_Load);
            ((System.ComponentModel.ISupportInitialize)(this.AuditFunctionsDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView AuditFunctionsDataGrid;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.Button ImportButton;
        private System.Windows.Forms.Button ExportButton;
        private System.Windows.Forms.ComboBox ApprovalHierarchyComboBox;
    }
}
