using System;
using System.Drawing;
using System.Windows.Forms;
namespace SafetyAudit
{
    partial class AttachmentsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DataGridView AttachmentsDataGrid;
        private Button CloseButton;
        private ImageList LinkedFileImageList;
        private Button SaveAllButton;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachmentsForm));
            this.AttachmentsDataGrid = new System.Windows.Forms.DataGridView();
            this.CloseButton = new System.Windows.Forms.Button();
            this.LinkedFileImageList = new System.Windows.Forms.ImageList(this.components);
            this.SaveAllButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.AttachmentsDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // AttachmentsDataGrid
            // 
            this.AttachmentsDataGrid.AllowUserToOrderColumns = true;
            this.AttachmentsDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AttachmentsDataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.AttachmentsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.AttachmentsDataGrid.Location = new System.Drawing.Point(3, 2);
            this.AttachmentsDataGrid.Name = "AttachmentsDataGrid";
            this.AttachmentsDataGrid.ReadOnly = true;
            this.AttachmentsDataGrid.Size = new System.Drawing.Size(406, 210);
            this.AttachmentsDataGrid.TabIndex = 0;
            this.AttachmentsDataGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.AttachmentsDataGrid_CellDoubleClick);
            this.AttachmentsDataGrid.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseDown);
            this.AttachmentsDataGrid.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.AttachmentsDataGrid_CellMouseMove);
            this.AttachmentsDataGrid.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseDown);
            this.AttachmentsDataGrid.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.DataGridView_UserDeletingRow);
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CloseButton.AutoSize = true;
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(55, 220);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(118, 29);
            this.CloseButton.TabIndex = 5;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            // 
            // LinkedFileImageList
            // 
            this.LinkedFileImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("LinkedFileImageList.ImageStream")));
            this.LinkedFileImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.LinkedFileImageList.Images.SetKeyName(0, "OpenLinkedFile.png");
            this.LinkedFileImageList.Images.SetKeyName(1, "attachfile.ico");
            this.LinkedFileImageList.Images.SetKeyName(2, "SaveFile.png");
            this.LinkedFileImageList.Images.SetKeyName(3, "removeLinkdFile.png");
            // 
            // SaveAllButton
            // 
            this.SaveAllButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.SaveAllButton.AutoSize = true;
            this.SaveAllButton.Location = new System.Drawing.Point(243, 220);
            this.SaveAllButton.Name = "SaveAllButton";
            this.SaveAllButton.Size = new System.Drawing.Size(118, 29);
            this.SaveAllButton.TabIndex = 6;
            this.SaveAllButton.Text = "Save All...";
            this.SaveAllButton.UseVisualStyleBackColor = true;
            this.SaveAllButton.Click += new EventHandler(this.SaveAllButton_ButtonClick);
            // 
            // AttachmentsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(412, 261);
            this.Controls.Add(this.SaveAllButton);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.AttachmentsDataGrid);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AttachmentsForm";
            this.Text = "Attachments";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AttachmentsForm_FormClosing);
            this.Load += new System.EventHandler(this.Attachments_Load);
            ((System.ComponentModel.ISupportInitialize)(this.AttachmentsDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
