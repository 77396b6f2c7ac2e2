/*
 * Shows the attachments stored for one audit field in a grid and lets the user open, attach, save,
 * save all and delete them. The constructor keeps the audit, section, subsection, field and
 * audit-field ids, and Load places the form on screen, adds four small image buttons to the form
 * and calls FillGrid, which reads the attachment records through DBHandler and writes one row per
 * record with hidden key columns. Moving the mouse over an Attachment cell places the buttons over
 * that cell and stores the row index in each button's Tag, which the click handlers read back to
 * find their row. Open, Save and Save All fetch the file bytes again by the row's hidden Id, and
 * the Remove button, the context menu and the grid's own row deletion all delete through
 * DeleteRow.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class AttachmentsForm : Form
    {
        /// <summary>
        /// Requested screen position from the caller; Attachments_Load may pull it back so the form
        /// stays inside the virtual screen before it is applied.
        /// </summary>
        private int leftPos = 0;
        private int topPos = 0;
        /// <summary>
        /// False while FillGrid writes rows and set to true once the grid is filled.
        /// </summary>
        private bool registerChanges = false;
        /// <summary>
        /// These ids select which attachment records FillGrid reads, and they are copied into every
        /// new record and every new row.
        /// </summary>
        private int auditId = 0;
        private int sectionId = 0;
        private int subsectionId = 0;
        private int fieldId = 0;
        private int auditFieldId = 0;
        /// <summary>
        /// These four buttons are children of the form rather than the grid. They stay hidden until
        /// the mouse moves over an Attachment cell, and each one's Tag then holds that row's index
        /// as a string.
        /// </summary>
        private Button aAttachedFileOpenButton = new Button();
        private Button aAttachedFileAttachButton = new Button();
        private Button aAttachedFileSaveButton = new Button();
        private Button aAttachedFileRemoveButton = new Button();
        private ToolTip toolTip1 = new ToolTip();
        /// <summary>
        /// Appended to the open-file dialog title when attaching a file.
        /// </summary>
        private string fieldName = "";
        public AttachmentsForm(int auditId1, int sectionId1, int subsectionId1, int fieldId1, string fieldName1, int auditFieldId1, int left, int top)
        {
            // InitializeComponent must run first, because the grid and LinkedFileImageList the
            // later lines use are created there.
            InitializeComponent();
            // The grid has no CellValueChanged handler of its own.
            MonoGrid.Attach(AttachmentsDataGrid, null);
            // MonoGrid is handed the grid right after it is created and before any columns exist;
            // FillGrid adds the columns later in Load.
            MonoGrid.AttachUserEvents(AttachmentsDataGrid);
            this.auditId = auditId1;
            this.sectionId = sectionId1;
            this.subsectionId = subsectionId1;
            this.fieldId = fieldId1;
            this.fieldName = fieldName1;
            this.auditFieldId = auditFieldId1;
            // Kept unchanged here; Attachments_Load clamps these values against the screen size
            // before setting Left and Top.
            this.leftPos = left; 
            this.topPos = top;
            //
            // aAttachedFileOpenButton
            //
            this.aAttachedFileOpenButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // Image indexes follow the designer's ImageList order: 0 open, 1 attach, 2 save, 3
            // remove.
            this.aAttachedFileOpenButton.BackgroundImage = this.LinkedFileImageList.Images[0];
            this.aAttachedFileOpenButton.BackgroundImageLayout = ImageLayout.Stretch;
            this.aAttachedFileOpenButton.FlatStyle = FlatStyle.Flat;
            this.aAttachedFileOpenButton.FlatAppearance.BorderColor = Color.Gray;
            // The location, the 20x20 size and the tab index are placeholders shared by all four
            // buttons; AttachmentsDataGrid_CellMouseMove moves and resizes each button to fit the
            // hovered cell.
            this.aAttachedFileOpenButton.Location = new System.Drawing.Point(52, 71);
            this.aAttachedFileOpenButton.Size = new System.Drawing.Size(20, 20);
            this.aAttachedFileOpenButton.TabIndex = 15;
            this.aAttachedFileOpenButton.UseVisualStyleBackColor = true;
            this.aAttachedFileOpenButton.Click += new EventHandler(aAttachedFileOpenButton_ButtonClick);
            this.toolTip1.SetToolTip(this.aAttachedFileOpenButton, Utils.AppLabel("Open attachment", "202a"));
            // All four buttons start hidden and are not added to Controls until Attachments_Load.
            this.aAttachedFileOpenButton.Visible = false;
            //
            // aAttachedFileAttachButton
            //
            this.aAttachedFileAttachButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.aAttachedFileAttachButton.BackgroundImage = this.LinkedFileImageList.Images[1];
            this.aAttachedFileAttachButton.BackgroundImageLayout = ImageLayout.Stretch;
            this.aAttachedFileAttachButton.FlatStyle = FlatStyle.Flat;
            this.aAttachedFileAttachButton.FlatAppearance.BorderColor = Color.Gray;
            this.aAttachedFileAttachButton.Location = new System.Drawing.Point(52, 71);
            this.aAttachedFileAttachButton.Size = new System.Drawing.Size(20, 20);
            this.aAttachedFileAttachButton.TabIndex = 15;
            this.aAttachedFileAttachButton.UseVisualStyleBackColor = true;
            this.aAttachedFileAttachButton.Click += new EventHandler(aAttachedFileAttachButton_ButtonClick);
            this.toolTip1.SetToolTip(this.aAttachedFileAttachButton, Utils.AppLabel("Attach file...", "200"));
            this.aAttachedFileAttachButton.Visible = false;
            //
            // aAttachedFileSaveButton
            //
            this.aAttachedFileSaveButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.aAttachedFileSaveButton.BackgroundImage = this.LinkedFileImageList.Images[2];
            this.aAttachedFileSaveButton.BackgroundImageLayout = ImageLayout.Stretch;
            this.aAttachedFileSaveButton.FlatStyle = FlatStyle.Flat;
            this.aAttachedFileSaveButton.FlatAppearance.BorderColor = Color.Gray;
            this.aAttachedFileSaveButton.Location = new System.Drawing.Point(52, 71);
            this.aAttachedFileSaveButton.Size = new System.Drawing.Size(20, 20);
            this.aAttachedFileSaveButton.TabIndex = 15;
            this.aAttachedFileSaveButton.UseVisualStyleBackColor = true;
            this.aAttachedFileSaveButton.Click += new EventHandler(aAttachedFileSaveButton_ButtonClick);
            this.toolTip1.SetToolTip(this.aAttachedFileSaveButton, Utils.AppLabel("Save attachment...", "201a"));
            this.aAttachedFileSaveButton.Visible = false;
            //
            // aAttachedFileRemoveButton
            //
            this.aAttachedFileRemoveButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.aAttachedFileRemoveButton.BackgroundImage = this.LinkedFileImageList.Images[3];
            this.aAttachedFileRemoveButton.BackgroundImageLayout = ImageLayout.Stretch;
            this.aAttachedFileRemoveButton.FlatStyle = FlatStyle.Flat;
            this.aAttachedFileRemoveButton.FlatAppearance.BorderColor = Color.Gray;
            this.aAttachedFileRemoveButton.Location = new System.Drawing.Point(52, 71);
            this.aAttachedFileRemoveButton.Size = new System.Drawing.Size(20, 20);
            this.aAttachedFileRemoveButton.TabIndex = 15;
            this.aAttachedFileRemoveButton.UseVisualStyleBackColor = true;
            this.aAttachedFileRemoveButton.Click += new EventHandler(aAttachedFileRemoveButton_ButtonClick);
            this.toolTip1.SetToolTip(this.aAttachedFileRemoveButton, Utils.AppLabel("Remove attachment", "202b"));
            this.aAttachedFileRemoveButton.Visible = false;
        }
        //
        // metodos
        //
        // fillGrid
        private void FillGrid()
        {
            //
            // AttachmentsDataGrid
            //
            this.AttachmentsDataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.AttachmentsDataGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            // The grid is anchored only to top, left and right here, so from this point it no
            // longer stretches with the form's height as the designer set it.
            this.AttachmentsDataGrid.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.AttachmentsDataGrid.RowHeadersWidth = 25;
            this.AttachmentsDataGrid.TabIndex = 0;
            this.AttachmentsDataGrid.StandardTab = false;
            //
            // AttachmentsDataGrid
            //            
            this.AttachmentsDataGrid.BackgroundColor = Globals.ABackColor;
            this.AttachmentsDataGrid.BorderStyle = BorderStyle.None;
            // With AllowUserToAddRows on, the grid keeps a blank trailing row whose cells are all
            // null; hovering it shows the Attach button, and attaching a file fills that row.
            this.AttachmentsDataGrid.AllowUserToAddRows = true;
            this.AttachmentsDataGrid.AllowUserToDeleteRows = true;
            // Rows are cleared before columns so the grid is empty before its columns are rebuilt,
            // which also lets FillGrid be called again without duplicating columns.
            this.AttachmentsDataGrid.Rows.Clear();
            this.AttachmentsDataGrid.Columns.Clear();
            this.AttachmentsDataGrid.Refresh();
            this.AttachmentsDataGrid.EnableHeadersVisualStyles = false;
            this.AttachmentsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.Color.Blue;
            // The header font is built in two steps: first a bold copy of the grid font, then a
            // font of Globals.CurrentFontSize that keeps the bold style. The grid font itself
            // becomes the regular-style version of that same size. For example, with a size of 10
            // the headers get a 10-point bold font and the cells a 10-point regular one.
            this.AttachmentsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(this.AttachmentsDataGrid.Font, FontStyle.Bold);
            this.AttachmentsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(this.AttachmentsDataGrid.ColumnHeadersDefaultCellStyle.Font.FontFamily, Globals.CurrentFontSize, this.AttachmentsDataGrid.ColumnHeadersDefaultCellStyle.Font.Style);
            this.AttachmentsDataGrid.Font = new Font(this.AttachmentsDataGrid.ColumnHeadersDefaultCellStyle.Font, FontStyle.Regular);
            //
            // AttachmentsDataGrid
            //
            this.AttachmentsDataGrid.Columns.Add("Attachment", Utils.AppLabel("Attachment", "96"));
            this.AttachmentsDataGrid.Columns.Add("Id", "Id");
            this.AttachmentsDataGrid.Columns["Id"].Visible = false;
            this.AttachmentsDataGrid.Columns.Add("AuditId", "AuditId");
            this.AttachmentsDataGrid.Columns["AuditId"].Visible = false;
            this.AttachmentsDataGrid.Columns.Add("SectionId", "SectionId");
            this.AttachmentsDataGrid.Columns["SectionId"].Visible = false;
            this.AttachmentsDataGrid.Columns.Add("SubsectionId", "SubsectionId");
            this.AttachmentsDataGrid.Columns["SubsectionId"].Visible = false;
            this.AttachmentsDataGrid.Columns.Add("FieldId", "FieldId");
            this.AttachmentsDataGrid.Columns["FieldId"].Visible = false;
            this.AttachmentsDataGrid.Columns.Add("AuditFieldId", "FieldId");
            this.AttachmentsDataGrid.Columns["AuditFieldId"].Visible = false;
            this.AttachmentsDataGrid.Columns["Attachment"].ReadOnly = true;
            // The visible column fills the grid beside the row headers; for a 406-pixel grid with
            // 25-pixel row headers it is 381 pixels wide.
            this.AttachmentsDataGrid.Columns["Attachment"].Width = this.AttachmentsDataGrid.Width - this.AttachmentsDataGrid.RowHeadersWidth;
            this.AttachmentsDataGrid.ColumnHeadersVisible = false;
           
            this.registerChanges = false;
            // Passing 0 as the fifth argument and the stored ids for the rest asks for every
            // attachment of this audit field in the current language.
            Collection<AuditFieldAttachmentType> attachments = DBHandler.readAuditFieldAttachments(this.auditId, this.sectionId, this.subsectionId, this.fieldId, 0, this.auditFieldId, Globals.CurrentLanguage);
            this.AttachmentsDataGrid.Rows.Clear();
            this.AttachmentsDataGrid.Visible = true;
            // i starts at -1 and is raised right after each Rows.Add, so it always points at the
            // row just added; with two records it becomes 0 and then 1.
            int i = -1;
            foreach (AuditFieldAttachmentType attachment in attachments)
            {
                // Rows.Add puts the new row before the blank trailing row, so index i matches the
                // order of the records.
                this.AttachmentsDataGrid.Rows.Add();
                ++i;
                this.AttachmentsDataGrid.Rows[i].Cells["Id"].Value = attachment.Id;
                this.AttachmentsDataGrid.Rows[i].Cells["AuditId"].Value = attachment.AuditId;
                this.AttachmentsDataGrid.Rows[i].Cells["SectionId"].Value = attachment.SectionId;
                this.AttachmentsDataGrid.Rows[i].Cells["SubsectionId"].Value = attachment.SubsectionId;
                this.AttachmentsDataGrid.Rows[i].Cells["FieldId"].Value = attachment.FieldId;
                this.AttachmentsDataGrid.Rows[i].Cells["AuditFieldId"].Value = attachment.AuditFieldId;
                this.AttachmentsDataGrid.Rows[i].Cells["Attachment"].Value = attachment.AttachedFileName;
            }
            this.registerChanges = true;
        }

        // SetFont - sets the font
        private void SetFont()
        {
            // The blue bold header style is set again after Utils.SetFont has run over the whole
            // form.
            Utils.SetFont(this);
            this.AttachmentsDataGrid.EnableHeadersVisualStyles = false;
            this.AttachmentsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.Color.Blue;
            this.AttachmentsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(this.AttachmentsDataGrid.Font, FontStyle.Bold);
        }

        // SetLabel
        private void SetLabels()
        {
            // Each label has a default text and a code passed to Utils.AppLabel; the designer
            // texts are replaced here on Load.
            this.Text = Utils.AppLabel("Attachments","69");
            this.CloseButton.Text = Utils.AppLabel("Close","104");
            this.SaveAllButton.Text = Utils.AppLabel("Save All...","202");
        }
        //
        // eventos
        //
        // Load
        private void Attachments_Load(object sender, EventArgs e)
        {
            // Without a database connection nothing is filled: the form shows message 1 with the
            // application title and version, then closes.
            if (DBHandler.isConnectedToDB())
            {
                // Only the right and bottom edges are checked. For example, on a 1920-pixel-wide
                // virtual screen with a 430-pixel form asked at left 1700, 1700 + 430 = 2130
                // exceeds 1920, so left becomes 1920 - 430 = 1490.
                if ((this.leftPos + this.Width) > SystemInformation.VirtualScreen.Width)
                {
                    this.leftPos = SystemInformation.VirtualScreen.Width - this.Width;
                    // If the form is wider than the screen the subtraction goes to zero or below,
                    // so the position is held at 1.
                    if (this.leftPos < 1)
                    {
                        this.leftPos = 1;
                    }
                }
                if ((this.topPos + this.Height) > SystemInformation.VirtualScreen.Height)
                {
                    this.topPos = SystemInformation.VirtualScreen.Height - this.Height;
                    if (this.topPos < 1)
                    {
                        this.topPos = 1;
                    }
                }
                this.Left = leftPos;
                this.Top = topPos;
                
                // The buttons are added to the form's Controls, which is why the mouse-move
                // handler adds the grid's Left and Top to the cell rectangle when placing them.
                this.Controls.Add(this.aAttachedFileOpenButton);
                this.Controls.Add(this.aAttachedFileAttachButton);
                this.Controls.Add(this.aAttachedFileSaveButton);
                this.Controls.Add(this.aAttachedFileRemoveButton);
                
                // FillGrid runs before SetLabels and SetFont, so the rebuilt columns exist when
                // the form's fonts are set.
                this.FillGrid();
                this.SetLabels();
                this.SetFont();
            }
            else
            {
                MessageBox.Show(Utils.AppMessage("1"), Properties.Resources.ApplicationTitle + " v" + Properties.Resources.ApplicationVersion);
                this.Close();
            }
        }

        // Closing
        private void AttachmentsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Focus moves to the Close button, away from the grid, as the form closes.
            this.CloseButton.Focus();
        }

        // Delete Row (user)
        private bool DeleteRow(DataGridView dg, int curRow)
        {
            // Returns true only when the record was deleted and its row removed here. A row
            // without an Id, or a declined or failed delete, returns false.
            bool result = false;
            // The row must have a non-null Id, meaning it holds a stored record; the blank
            // trailing row is left alone and false is returned.
            DataGridViewRow dr = dg.Rows[curRow];
            if (dr.Cells["Id"].Value != null)
            {
                // The user confirms with message 112, formatted with the attachment's file name;
                // answering No deletes nothing and returns false.
                if (MessageBox.Show(string.Format(Utils.AppMessage("112"),dr.Cells["Attachment"].Value.ToString()), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    try
                    {
                        // Only the Id and the form's context ids are filled; the file name is
                        // empty and the file bytes are null because only the key is needed to
                        // delete.
                        AuditFieldAttachmentType attachment = new AuditFieldAttachmentType(Convert.ToInt32(dr.Cells["Id"].Value), this.auditId, this.sectionId, this.subsectionId, this.fieldId, Globals.CurrentLanguage, "", null, this.auditFieldId);
                        DBHandler.deleteAuditFieldAttachments(attachment,true);
                        // The row is removed from the grid only after the database delete call
                        // returns; if that call throws, the catch shows message 120 and the row
                        // stays.
                        AttachmentsDataGrid.Rows.RemoveAt(dr.Index);
                        if (dr == null) { AttachmentsDataGrid.Rows.Add(); }
                        result = true;
                        AttachmentsDataGrid.Focus();
                        // After removal, the row under the mouse is treated as empty, so only the
                        // Attach button is shown until the next mouse move redraws the buttons.
                        aAttachedFileAttachButton.Visible = true;
                        aAttachedFileOpenButton.Visible = false;
                        aAttachedFileSaveButton.Visible = false;
                        aAttachedFileRemoveButton.Visible = false;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format(Utils.AppMessage("120"),dr.Cells["Attachment"].Value.ToString()) + "\r\n(" + ex.Message + ")", Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    // The current cell is then set to the Attachment cell at the same index, which
                    // after a removal is the row that moved up into that place.
                    dg.CurrentCell = dg.Rows[curRow].Cells["Attachment"];
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        // UserDeletingRow
        private void DataGridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            // This handler runs for the grid's own row deletion, the Delete key for example, and
            // DeleteRow asks the user before anything is removed.
            DataGridView dg = (DataGridView)sender;
            // The grid's own removal is always cancelled, since DeleteRow removes the row
            // itself once the record is deleted.
            DeleteRow(dg, e.Row.Index);
            // Cancelling stops the grid from removing the row a second time, and keeps rows that
            // were not deleted in place.
            e.Cancel = true;
        }

        // Delete menu
        private void MenuDeleteHandler(object sender, EventArgs e)
        {
            // Used by the context menu that DataGridView_CellMouseDown builds on a right click.
            DataGridView dg = (DataGridView)this.AttachmentsDataGrid;
            // If no row is selected, the current row is selected, but only when it has an Id, so
            // the blank trailing row is never offered for deletion.
            if ((dg.SelectedRows.Count == 0) && (dg.CurrentRow != null))
            {
                if (dg.CurrentRow.Cells["Id"].Value != null)
                {
                    dg.CurrentRow.Selected = true;
                }
            }
            if (dg.SelectedRows.Count > 0)
            {
                DataGridViewSelectedRowCollection rows = dg.SelectedRows;
                // Each selected row with an Id goes through DeleteRow, which asks about every row
                // on its own; rows with index -1 or no Id are skipped.
                for (int i = 0; i <= rows.Count - 1; i++)
                {
                    if (rows[i].Index > -1)
                    {
                        if (rows[i].Cells["Id"].Value != null)
                        {
                            this.DeleteRow(dg, rows[i].Index);
                        }
                    }
                }
            }
        }

        //
        // CellMouseDown for dataGrids
        //
        private void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dataGrid = (DataGridView)sender;
            // Clicks on the column header row, index -1, are ignored; the same handler is also
            // wired to RowHeaderMouseClick.
            if (e.RowIndex != -1)
            {
                if (e.Button == MouseButtons.Right)
                {
                    // A click on the row header gives column -1, which is replaced by column 0 so
                    // a real cell can become current.
                    int column = (e.ColumnIndex == -1 ? 0 : e.ColumnIndex);
                    // The current cell is moved only when no rows are selected, so a right click
                    // keeps an existing multi-row selection for the Delete menu item.
                    if (dataGrid.SelectedRows.Count == 0)
                    {
                        dataGrid.CurrentCell = dataGrid.Rows[e.RowIndex].Cells[column];
                    }
                    Point loc = dataGrid.PointToClient(Cursor.Position);
                    // A new context menu with a single Delete item is built and shown at the
                    // cursor on every right click.
                    ContextMenuStrip cms = new ContextMenuStrip();
                    cms.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Delete","136"), null, this.MenuDeleteHandler));
                    cms.Show(dataGrid, loc);
                }
            }
        }

        // MouseMove
        private void AttachmentsDataGrid_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dataGrid = (DataGridView)sender;
            // Buttons are shown only for the Attachment column, which is column 0; moving over
            // hidden columns, the row headers or the header row hides them all.
            if ((e.RowIndex > -1) && (e.ColumnIndex == 0))
            {
                Rectangle columnCellDisplay = dataGrid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                // Every button is a square as tall as the cell.
                int size = columnCellDisplay.Height;
                // A cell with a file name gets Open, Save and Remove; an empty or null cell, such
                // as the blank trailing row, gets Attach instead.
                if ((dataGrid.Rows[e.RowIndex].Cells["Attachment"].Value != null) && (dataGrid.Rows[e.RowIndex].Cells["Attachment"].Value.ToString() != ""))
                {
                    // The buttons sit at the cell's right side, converted to form coordinates by
                    // adding the grid's Left and Top. With a 381-wide cell and size 22, Open
                    // starts at X + 381 - 88 - 3 = X + 290, Save at X + 313 and Remove at X + 335.
                    this.aAttachedFileOpenButton.Location = new System.Drawing.Point(columnCellDisplay.X + (columnCellDisplay.Width - size * 4 - 3) + dataGrid.Left, columnCellDisplay.Y + dataGrid.Top);
                    this.aAttachedFileOpenButton.Size = new System.Drawing.Size(size, size);
                    // The row index is stored as a string and parsed back with Convert.ToInt32 by
                    // the click handlers.
                    this.aAttachedFileOpenButton.Tag = e.RowIndex.ToString();
                    this.aAttachedFileOpenButton.BringToFront();
                    this.aAttachedFileOpenButton.Visible = true;
                    this.aAttachedFileSaveButton.Location = new System.Drawing.Point(columnCellDisplay.X + (columnCellDisplay.Width - size * 3 - 2) + dataGrid.Left, columnCellDisplay.Y + dataGrid.Top);
                    this.aAttachedFileSaveButton.Size = new System.Drawing.Size(size, size);
                    this.aAttachedFileSaveButton.Tag = e.RowIndex.ToString();
                    this.aAttachedFileSaveButton.BringToFront();
                    this.aAttachedFileSaveButton.Visible = true;
                    this.aAttachedFileRemoveButton.Location = new System.Drawing.Point(columnCellDisplay.X + (columnCellDisplay.Width - size * 2 - 2) + dataGrid.Left, columnCellDisplay.Y + dataGrid.Top);
                    this.aAttachedFileRemoveButton.Size = new System.Drawing.Size(size, size);
                    this.aAttachedFileRemoveButton.Tag = e.RowIndex.ToString();
                    this.aAttachedFileRemoveButton.BringToFront();
                    this.aAttachedFileRemoveButton.Visible = true;
                }
                else
                {
                    this.aAttachedFileOpenButton.Visible = false;
                    this.aAttachedFileSaveButton.Visible = false;
                    this.aAttachedFileRemoveButton.Visible = false;
                    // Attach takes the rightmost slot: with a 381-wide cell and size 22 it starts
                    // at X + 381 - 22 - 1 = X + 358.
                    this.aAttachedFileAttachButton.Location = new System.Drawing.Point(columnCellDisplay.X + (columnCellDisplay.Width - size - 1) + dataGrid.Left, columnCellDisplay.Y + dataGrid.Top);
                    this.aAttachedFileAttachButton.Size = new System.Drawing.Size(size, size);
                    this.aAttachedFileAttachButton.Tag = e.RowIndex.ToString();
                    this.aAttachedFileAttachButton.BringToFront();
                    this.aAttachedFileAttachButton.Visible = true;
                    this.toolTip1.SetToolTip(this.aAttachedFileAttachButton, Utils.AppLabel("Attach file...", "200"));
                }
            }
            else
            {
                this.aAttachedFileOpenButton.Visible = false;
                this.aAttachedFileAttachButton.Visible = false;
                this.aAttachedFileSaveButton.Visible = false;
                this.aAttachedFileRemoveButton.Visible = false;
            }
        }

        //
        // open attachment
        //
        private void OpenAttachedFile(int currRow)
        {
            // The record is looked up by the row's Id alone, with the other filters set to 0 and
            // the language empty; a null result ends the method.
            Collection<AuditFieldAttachmentType> attachments = DBHandler.readAuditFieldAttachments(this.auditId, 0, 0, 0, Convert.ToInt32(this.AttachmentsDataGrid.Rows[currRow].Cells["Id"].Value), 0, "");
            if (attachments == null)
            {
                return;
            }
            for (int i = 0; i < attachments.Count; ++i)
            {
                // Each returned record with file bytes is written to a temporary file named by
                // Utils.TempFileName; an empty name or null bytes skips that record.
                string tmpSaveFileName = Utils.TempFileName(attachments[i].AttachedFileName);
                if ((tmpSaveFileName != "") && (!(attachments[i].AttachedFile == null)))
                {
                    // FileMode.Create replaces any file already at that temporary path before the
                    // bytes are written.
                    FileStream FS = new FileStream(tmpSaveFileName, FileMode.Create);
                    FS.Write(attachments[i].AttachedFile, 0, attachments[i].AttachedFile.Length);

                    FS.Close();
                    try
                    {
                        // Process.Start is given the file path, so the file opens in whatever
                        // program is set for its type; if it cannot start, message 116 is shown.
                        Process.Start(tmpSaveFileName);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(Utils.AppMessage("116"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        private void aAttachedFileOpenButton_ButtonClick(Object sender, EventArgs e)
        {
            // The Tag set by the last mouse move tells which row was clicked.
            int currRow = Convert.ToInt32(((Button)sender).Tag.ToString());
            this.OpenAttachedFile(currRow);
        }
        private void aAttachedFileAttachButton_ButtonClick(Object sender, EventArgs e)
        {
            int currRow = Convert.ToInt32(((Button)sender).Tag.ToString());
            // open file
            OpenFileDialog openFileD = new OpenFileDialog();
            openFileD.Title = Utils.AppMessage("117") + " " + this.fieldName;
            // The dialog opens in the last folder a file was attached from, or in the
            // application's own folder when none is known yet.
            openFileD.InitialDirectory = (Globals.LastLinkFileDir != "" ? Globals.LastLinkFileDir : Path.GetDirectoryName(Application.ExecutablePath));
            // The dialog's result is not read; a cancelled dialog leaves FileName empty, which the
            // check below stops on.
            openFileD.ShowDialog();
            string fn = openFileD.FileName;
            if (fn != "")
            {
                if (File.Exists(fn))
                {
                    // The folder is remembered before the insert, so it is kept even if reading or
                    // storing the file then fails.
                    Globals.LastLinkFileDir = Path.GetDirectoryName(fn);
                    try
                    {
                        // A new record has Id 0 and carries the whole file's bytes read with
                        // File.ReadAllBytes; insertAuditFieldAttachment hands back the id it
                        // stores in newId.
                        AuditFieldAttachmentType attachm = new AuditFieldAttachmentType(0, this.auditId, this.sectionId, this.subsectionId, this.fieldId, Globals.CurrentLanguage, Path.GetFileName(fn), File.ReadAllBytes(fn), auditFieldId);
                        int newId = 0;
                        DBHandler.insertAuditFieldAttachment(attachm, true, out newId);
                        string newTmpFileName = Utils.TempFileName(Path.GetFileName(fn));

                        // The clicked row becomes current and gets the new Id and the form's keys,
                        // so Open, Save and Delete can find the new record without reloading the
                        // grid.
                        AttachmentsDataGrid.CurrentCell = AttachmentsDataGrid.Rows[currRow].Cells["Attachment"];
                        AttachmentsDataGrid.Rows[currRow].Cells["Id"].Value = newId;
                        AttachmentsDataGrid.Rows[currRow].Cells["AuditId"].Value = this.auditId;
                        AttachmentsDataGrid.Rows[currRow].Cells["SectionId"].Value = this.sectionId;
                        AttachmentsDataGrid.Rows[currRow].Cells["SubsectionId"].Value = this.subsectionId;
                        AttachmentsDataGrid.Rows[currRow].Cells["FieldId"].Value = this.fieldId;
                        AttachmentsDataGrid.Rows[currRow].Cells["AuditFieldId"].Value = this.auditFieldId;
                        AttachmentsDataGrid.Rows[currRow].Cells["Attachment"].Value = Path.GetFileName(fn);
                        // Marking the current cell dirty, then ending and committing the edit,
                        // makes the grid take the written values as a finished edit of that row.
                        AttachmentsDataGrid.NotifyCurrentCellDirty(true);
                        AttachmentsDataGrid.EndEdit();
                        AttachmentsDataGrid.NotifyCurrentCellDirty(false);
                        AttachmentsDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                        // The row now holds a file, so the buttons switch from Attach to Open,
                        // Save and Remove.
                        aAttachedFileAttachButton.Visible = false;
                        aAttachedFileOpenButton.Visible = true;
                        aAttachedFileSaveButton.Visible = true;
                        aAttachedFileRemoveButton.Visible = true;
                    }
                    catch (Exception ex)
                    {
                        // A read or insert failure shows message 118 with the file path and the
                        // error text, and the row is left unchanged.
                        MessageBox.Show(string.Format(Utils.AppMessage("118"),fn) + "\r\n(" + ex.Message + ")", Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    // A name that does not exist as a file shows message 91 and nothing is stored.
                    MessageBox.Show(string.Format(Utils.AppMessage("91"), fn), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        private void aAttachedFileSaveButton_ButtonClick(Object sender, EventArgs e)
        {
            int currRow = Convert.ToInt32(((Button)sender).Tag.ToString());
            SaveFileDialog saveFileD = new SaveFileDialog();
            // The row's file name goes into the dialog title and is offered as the default file
            // name.
            saveFileD.Title = Utils.AppLabel("Save attachment:","201") + " " + AttachmentsDataGrid.Rows[currRow].Cells["Attachment"].Value.ToString();
            saveFileD.FileName = AttachmentsDataGrid.Rows[currRow].Cells["Attachment"].Value.ToString();
            saveFileD.OverwritePrompt = true;
            // The dialog opens in the last folder used for attachments, or in the user's Personal
            // folder when none is known; this handler does not update that folder.
            saveFileD.InitialDirectory = (Globals.LastLinkFileDir != "" ? Globals.LastLinkFileDir : Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            // Cancelling the dialog ends the method before the database is read.
            if (saveFileD.ShowDialog() != DialogResult.OK) { return; }
            string fn = saveFileD.FileName;
            if (fn != "")
            {
                Collection<AuditFieldAttachmentType> attachments = DBHandler.readAuditFieldAttachments(this.auditId, 0, 0, 0, Convert.ToInt32(AttachmentsDataGrid.Rows[currRow].Cells["Id"].Value), 0, "");
                if (attachments == null)
                {
                    return;
                }
                // Every returned record with bytes is written to the same chosen path with
                // FileMode.Create, so if several come back only the last one remains.
                for (int i = 0; i < attachments.Count; ++i)
                {
                    if ((fn != "") && (!(attachments[i].AttachedFile == null)))
                    {
                        FileStream FS = new FileStream(fn, FileMode.Create);
                        FS.Write(attachments[i].AttachedFile, 0, attachments[i].AttachedFile.Length);
                        FS.Close();
                    }
                }
            }
        }
        private void aAttachedFileRemoveButton_ButtonClick(Object sender, EventArgs e)
        {
            Button b = (Button)sender;
            // The row index comes from the Tag, and DeleteRow asks for confirmation before
            // anything is deleted.
            this.DeleteRow(this.AttachmentsDataGrid, Convert.ToInt32(b.Tag.ToString()));
        }
        private void AttachmentsDataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click opens the file stored for the clicked row, the same way the Open
            // button does.
            this.OpenAttachedFile(e.RowIndex);
        }

        private void SaveAllButton_ButtonClick(Object sender, EventArgs e)
        {
            FolderBrowserDialog fbD = new FolderBrowserDialog();
            // The dialog result is not read; when no folder is chosen SelectedPath stays empty and
            // nothing is written.
            fbD.ShowDialog();
            string folder = fbD.SelectedPath;
            if (folder != "")
            {
                // RowCount includes the blank trailing row; its null Id converts to 0 and is
                // passed to the lookup like any other id.
                for (int rowNr = 0; rowNr < AttachmentsDataGrid.RowCount; rowNr++)
                {
                    Collection<AuditFieldAttachmentType> attachments = DBHandler.readAuditFieldAttachments(this.auditId, 0, 0, 0, Convert.ToInt32(AttachmentsDataGrid.Rows[rowNr].Cells["Id"].Value), 0, "");
                    // A null result for any row ends the whole save, so later rows are not
                    // written.
                    if (attachments == null)
                    {
                        return;
                    }
                    for (int i = 0; i < attachments.Count; ++i)
                    {
                        if (!(attachments[i].AttachedFile == null))
                        {
                            // Each file is written under its stored name inside the chosen folder;
                            // a name that does not resolve to a file inside that folder is
                            // skipped.
                            string target = AttachmentPathInFolder(folder, attachments[i].AttachedFileName);
                            if (target == null)
                            {
                                continue;
                            }
                            // Two attachments with the same name go to the same path, and
                            // FileMode.Create makes the later one replace the earlier.
                            FileStream FS = new FileStream(target, FileMode.Create);
                            FS.Write(attachments[i].AttachedFile, 0, attachments[i].AttachedFile.Length);
                            FS.Close();
                        }
                    }
                }
            }
        }

        // full path of an attachment name inside the given folder, or null if it would resolve elsewhere
        private static string AttachmentPathInFolder(string folder, string fileName)
        {
            // baseDir is the full folder path with exactly one trailing separator, so "C:\Out" and
            // "C:\Out\" both become "C:\Out\" and a sibling folder such as "C:\Outer" cannot match
            // the prefix test below.
            string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Path.GetFileName drops any directory part of the stored name, so "..\x.txt" becomes
            // "x.txt" and resolves to "C:\Out\x.txt".
            string target = Path.GetFullPath(Path.Combine(baseDir, Path.GetFileName(fileName)));
            // The target must be longer than baseDir and start with it, ignoring case. An empty
            // stored name resolves to "C:\Out\" itself, has the same length as baseDir, and so
            // returns null.
            if (target.Length > baseDir.Length && target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                return target;
            }
            return null;
        }
    }
}
