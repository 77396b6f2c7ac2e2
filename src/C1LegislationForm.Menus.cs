/*
 * Handles the right-click menus, row deletion and activation, the hover buttons for attachments,
 * the zip export and the start of cell edits for the legislation and fields grids. A right-click
 * builds a new menu for the clicked row. It offers Delete only for rows whose SystemId is "0", and
 * Activate or Deactivate depending on the SystemId cell's Tag. The menu handlers work on the
 * selected rows, call the database through ActivateLegislationRow, ActivateFieldRow and the
 * Delete…Row methods, and then update each row's Tag and colour. The SystemId Tag as active flag,
 * delConfirmed, origCellValue and registerChanges are shared with the rest of the form.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;

using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;

using System.Windows.Forms;

#endregion

namespace SafetyAudit
{
    public partial class C1LegislationForm : Form
    {
        // Summary:
        //  Activate/De-activate selected field  
        private bool ActivateFieldRow(DataGridView dg, int curRow, bool activate)
        {
            // Sends one field row's new enabled state to the database and reports any failure. It
            // returns true only when the row has a FieldId and updateFieldEnabled answers
            // Successful.
            bool result = true;
            // A row with an empty FieldId cell, such as the grid's new row, is not sent and yields
            // false.
            if (dg.Rows[curRow].Cells["FieldId"].Value != null)
            {
                int secId = Convert.ToInt32(dg.Rows[curRow].Cells["SectionId"].Value);
                int sectId = Convert.ToInt32(dg.Rows[curRow].Cells["SubsectionId"].Value);
                int legId = Convert.ToInt32(dg.Rows[curRow].Cells["LegislationId"].Value);
                int fieldId = Convert.ToInt32(dg.Rows[curRow].Cells["FieldId"].Value);          // 0 if new row

                int ssFieldOrder = 0;
                // Only section, subsection, field id and the activate flag carry data. The other
                // SSFieldType arguments are empty strings, zeros and Globals.MinDate.
                switch (DBHandler.updateFieldEnabled(
                              new SafetyAuditTypes.SSFieldType(secId, sectId, fieldId, "", 0, Globals.MinDate
                                                                       , "", "", "", "", 0, 0, 0
                                                                       , activate, "", ""), out ssFieldOrder, true))
                {
                    case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
                        // The message key depends on direction: C1-34 when an activation failed,
                        // C1-33 when a deactivation failed.
                        MessageBox.Show(Utils.AppMessage((activate)?"C1-34":"C1-33"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        result = false;
                        break;
                    case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
                        // Shows the database layer's own last error text instead of a fixed
                        // message.
                        MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        result = false;
                        break;
                    case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
                        MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        result = false;
                        // Reloads the fields grid for this row's legislation, so the user sees the
                        // other user's change instead of stale values.
                        FillFieldsGrid(legId);
                        break;
                    case SafetyAuditTypes.RecordUpdateStateType.Successful:
                        // Do Nothing
                        break;
                }
                if (!result) return false;
                result = true;
            } else {
                result = false;
            }
            return result;
        }

        void LegislationDataGrid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            // A false result from DeleteLegislationRow cancels the grid's own removal, so the row
            // stays when the database delete is refused or fails.
            e.Cancel = !DeleteLegislationRow(dg, e.Row.Index);
        }

        void FieldsDataGrid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            // Same rule as for legislation rows: the row is kept on screen unless DeleteFieldRow
            // succeeds.
            e.Cancel = !DeleteFieldRow(dg, e.Row.Index);
        }

        #region Context Menu Handling

        /* Context Menu Items' Addes/Toggles */

        private void MenuDeleteLegislationHandler(Object sender, EventArgs e)
        {
            DataGridView dg = LegislationDataGrid;
            // With nothing selected, the current row is selected, so a single right-clicked row is
            // still handled. A row without a LegislationId, such as the new row, is not selected.
            if (dg.SelectedRows.Count == 0 && (dg.CurrentRow != null && dg.CurrentRow.Cells["LegislationId"].Value != null)) dg.CurrentRow.Selected = true;
            if (dg.SelectedRows.Count > 0)
            {
                DataGridViewSelectedRowCollection dgsr = dg.SelectedRows;
                for (int i = 0; i < dgsr.Count; i++)
                {
                    // The Index and id checks skip the uncommitted new row. A grid row is removed
                    // only after DeleteLegislationRow reports success.
                    if (dgsr[i].Index > -1 && dgsr[i].Cells["LegislationId"].Value != null)
                        if (DeleteLegislationRow(dg, dgsr[i].Index))
                            dg.Rows.Remove(dg.Rows[dgsr[i].Index]);
                }
                // Resets delConfirmed once the whole selection has been processed, so its value
                // does not carry over to the next menu action.
                delConfirmed = 0;
            }
        }

        private void MenuActivateLegislationHandler(Object sender, EventArgs e)
        {
            DataGridView dg = LegislationDataGrid;
            // activate holds the state being toggled away from. It stays true, so only active rows
            // are affected, unless nothing was selected and the current row's Tag is read.
            bool activate = true;
            if (dg.SelectedRows.Count == 0 && dg.CurrentRow != null)
            {
                if (dg.CurrentRow.Cells["LegislationId"].Value != null) dg.CurrentRow.Selected = true;
                // The Tag of the SystemId cell holds the row's active flag; only rows in the same
                // state as the current row are toggled, so a mixed selection is never flipped both
                // ways. The new row has no Tag and toggles nothing.
                if (dg.CurrentRow.Cells["SystemId"].Tag != null) activate = (bool)dg.CurrentRow.Cells["SystemId"].Tag;
            }
            if (dg.SelectedRows.Count > 0)
            {
                DataGridViewSelectedRowCollection dgsr = dg.SelectedRows;
                for (int i = 0; i < dgsr.Count; i++)
                {
                    // Each qualifying row is switched to the opposite of activate. Example: with
                    // an existing selection whose Tags are true, false, true, activate stays true,
                    // so the first and third rows are deactivated and the second is skipped.
                    if (dgsr[i].Index > -1 && dgsr[i].Cells["LegislationId"].Value != null && ((bool)dgsr[i].Cells["SystemId"].Tag == activate))
                        if (ActivateLegislationRow(dg, dgsr[i].Index, !activate))
                        {
                            // The Tag is flipped only after the database call succeeds, so the
                            // flag stays in step with the stored state.
                            dg.Rows[dgsr[i].Index].Cells["SystemId"].Tag = !activate;
                            // Deactivated rows turn LightGray. Reactivated rows turn LightBlue
                            // when SystemId is not "0", and White when it is "0".
                            dg.Rows[dgsr[i].Index].DefaultCellStyle.BackColor = (activate ? Color.LightGray : (dgsr[i].Cells["SystemId"].Value.ToString() != "0" ? Color.LightBlue : Color.White));
                        }
                }
            }
        }

        private void MenuDeleteFieldHandler(Object sender, EventArgs e)
        {
            DataGridView dg = FieldsDataGrid;
            // Same single-row fallback as for legislation, keyed on FieldId instead of
            // LegislationId.
            if (dg.SelectedRows.Count == 0 && dg.CurrentRow != null && dg.CurrentRow.Cells["FieldId"].Value != null) dg.CurrentRow.Selected = true;
            if (dg.SelectedRows.Count > 0)
            {
                DataGridViewSelectedRowCollection dgsr = dg.SelectedRows;
                for (int i = 0; i < dgsr.Count; i++)
                {
                    // The grid row is removed only after DeleteFieldRow reports success. Rows with
                    // no FieldId are skipped.
                    if (dgsr[i].Index > -1 && dgsr[i].Cells["FieldId"].Value != null)
                        if (DeleteFieldRow(dg, dgsr[i].Index))
                            dg.Rows.Remove(dg.Rows[dgsr[i].Index]);
                }
                // Resets the shared delConfirmed after the batch, as the legislation handler does.
                delConfirmed = 0;
            }
        }

        private void MenuActivateFieldHandler(Object sender, EventArgs e)
        {
            DataGridView dg = FieldsDataGrid;
            // Same toggle rule as the legislation handler: with an existing selection only active
            // rows (Tag true) are deactivated.
            bool activate = true;
            if (dg.SelectedRows.Count == 0)
            {
                if (dg.CurrentRow != null && dg.CurrentRow.Cells["FieldId"].Value != null) dg.CurrentRow.Selected = true;
                // The new row has no Tag and toggles nothing.
                if (dg.CurrentRow != null && dg.CurrentRow.Cells["SystemId"].Tag != null) activate = (bool)dg.CurrentRow.Cells["SystemId"].Tag;
            }
            if (dg.SelectedRows.Count > 0)
            {
                DataGridViewSelectedRowCollection dgsr = dg.SelectedRows;
                for (int i = 0; i < dgsr.Count; i++)
                {
                    // Rows whose Tag differs from activate are left unchanged, so a mixed
                    // selection only moves in one direction.
                    if (dgsr[i].Index > -1 && dgsr[i].Cells["FieldId"].Value != null && ((bool)dgsr[i].Cells["SystemId"].Tag == activate))
                        if (ActivateFieldRow(dg, dgsr[i].Index, !activate))
                        {
                            dg.Rows[dgsr[i].Index].Cells["SystemId"].Tag = !activate;
                            dg.Rows[dgsr[i].Index].DefaultCellStyle.BackColor = (activate ? Color.LightGray : (dgsr[i].Cells["SystemId"].Value.ToString() != "0" ? Color.LightBlue : Color.White));
                        }
                }
                // This field handler also resets delConfirmed after toggling, which the
                // legislation toggle handler does not do.
                delConfirmed = 0;
            }
        }

        
        void FieldsDataGrid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;

            if (e.RowIndex == -1) return;   // clicked on header?
            if (e.Button == MouseButtons.Right)
            {
                int cellIdx = (e.ColumnIndex == -1)?0:e.ColumnIndex;   // In case click was outside of columns
                // An existing selection is kept, so the menu acts on it. Otherwise the clicked
                // cell becomes current, and the handlers then pick it up through CurrentRow.
                if (dg.SelectedRows.Count == 0)
                {
                    dg.CurrentCell = dg.Rows[e.RowIndex].Cells[cellIdx];
                }

                // Converts the screen cursor position to grid coordinates, because menu.Show
                // places the menu relative to the grid.
                Point clickedPoint = dg.PointToClient(Cursor.Position);

                // A new menu is built on each right-click, so its items always match the row under
                // the mouse.
                ContextMenuStrip menu = new ContextMenuStrip();

                // If it is a new record (not in database) then deleting is allowed
                if (dg.Rows[e.RowIndex].Cells["SystemId"].Value != null && dg.Rows[e.RowIndex].Cells["SystemId"].Value.ToString() == "0")
                {
                    // The grid's Name is passed as the menu item's name.
                    menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Delete", "136"), null, new EventHandler(MenuDeleteFieldHandler), dg.Name));
                }

                // if Active then add option to Deactivate
                if (dg.Rows[e.RowIndex].Cells["SystemId"].Value != null && (bool)dg.Rows[e.RowIndex].Cells["SystemId"].Tag)
                {
                    // The Tag holds the row's active flag. When the SystemId Value is null, the
                    // else branch offers Activate.
                    menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Deactivate", "C1-39"), null, new EventHandler(MenuActivateFieldHandler), dg.Name));
                }
                else
                {
                    menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Activate", "C1-40"), null, new EventHandler(MenuActivateFieldHandler), dg.Name));
                }
                menu.Show(dg, clickedPoint);
            }
        }

        void LegislationDataGrid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;

            if (e.RowIndex == -1) return;   // clicked on header?
            if (e.Button == MouseButtons.Right)
            {
                // A click in the row header reports column -1, so column 0 is used to set the
                // current cell.
                int cellIdx = (e.ColumnIndex == -1) ? 0 : e.ColumnIndex;   // In case click was outside of columns
                if (dg.SelectedRows.Count == 0)
                {
                    // Making the clicked cell current lets MenuDeleteLegislationHandler and
                    // MenuActivateLegislationHandler find the row through CurrentRow.
                    dg.CurrentCell = dg.Rows[e.RowIndex].Cells[cellIdx];
                }

                Point clickedPoint = dg.PointToClient(Cursor.Position);

                ContextMenuStrip menu = new ContextMenuStrip();

                // If it is a new record (not in database) then deleting is allowed
                if (dg.Rows[e.RowIndex].Cells["SystemId"].Value != null && dg.Rows[e.RowIndex].Cells["SystemId"].Value.ToString() == "0")
                {
                    menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Delete", "136"), null, new EventHandler(MenuDeleteLegislationHandler), dg.Name));
                }

                // if Active then add option to Deactivate
                if (dg.Rows[e.RowIndex].Cells["SystemId"].Tag != null && (bool)dg.Rows[e.RowIndex].Cells["SystemId"].Tag)
                {
                    menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Deactivate", "C1-39"), null, new EventHandler(MenuActivateLegislationHandler), dg.Name));
                }
                else
                {
                    menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Activate", "C1-40"), null, new EventHandler(MenuActivateLegislationHandler), dg.Name));
                }
                menu.Show(dg, clickedPoint);
            }
        }


        #endregion

        void LegislationDataGrid_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;

            // Only body cells of columns whose name has a non-empty prefix before "Document"
            // qualify. IndexOf must be greater than 0, so a name that starts with Document is
            // excluded.
            if (e.RowIndex > -1 && e.ColumnIndex > -1 &&
                dg.Columns[e.ColumnIndex].Name.IndexOf("Document") > 0)
            {
                // The prefix is the language code shared by that language's Name and Document
                // columns.
                string langCode = dg.Columns[e.ColumnIndex].Name.Replace("Document", "");
                Rectangle rect = dg.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                // The buttons are square, with sides equal to the cell height.
                int smSize = rect.Height;

                // A non-empty Document cell means a file is attached, so open, save and remove are
                // shown and attach is hidden.
                if (dg.Rows[e.RowIndex].Cells[langCode + "Document"].Value != null &&
                    dg.Rows[e.RowIndex].Cells[langCode + "Document"].Value.ToString() != "")
                {
                    // Coordinates are in the grid's parent, hence the dg.Left and dg.Top offsets.
                    // Example: cell X 200, width 150, height 20, grid Left 10 puts open at 297,
                    // save at 318 and remove at 339. This leaves 1-pixel gaps, and remove ends at
                    // 359, just inside the cell's right edge at 360.
                    aAttachedFileOpenButton.Location = new Point(rect.X + rect.Width - (smSize * 3) - 3 + dg.Left, rect.Y + dg.Top);
                    aAttachedFileOpenButton.Size = new System.Drawing.Size(smSize, smSize);
                    // Each button's Tag records the row index (as text) and the language prefix of
                    // the cell it sits over.
                    aAttachedFileOpenButton.Tag = new string[] { e.RowIndex.ToString(), langCode };
                    // The buttons are siblings of the grid, so they must be brought to the front
                    // to be drawn over it.
                    aAttachedFileOpenButton.BringToFront();
                    aAttachedFileOpenButton.Visible = true;

                    aAttachedFileSaveButton.Location = new Point(rect.X + rect.Width - (smSize * 2) - 2 + dg.Left, rect.Y + dg.Top);
                    aAttachedFileSaveButton.Size = new System.Drawing.Size(smSize, smSize);
                    aAttachedFileSaveButton.Tag = new string[] { e.RowIndex.ToString(), langCode };
                    aAttachedFileSaveButton.BringToFront();
                    aAttachedFileSaveButton.Visible = true;

                    aAttachedFileRemoveButton.Location = new Point(rect.X + rect.Width - (smSize) - 1 + dg.Left, rect.Y + dg.Top);
                    aAttachedFileRemoveButton.Size = new System.Drawing.Size(smSize, smSize);
                    aAttachedFileRemoveButton.Tag = new string[] { e.RowIndex.ToString(), langCode };
                    aAttachedFileRemoveButton.BringToFront();
                    aAttachedFileRemoveButton.Visible = true;

                    aAttachedFileAttachButton.Visible = false;
                    return;
                }
                else
                {
                    aAttachedFileOpenButton.Visible = false;
                    aAttachedFileSaveButton.Visible = false;
                    aAttachedFileRemoveButton.Visible = false;

                    // Attach is offered only once the same language's Name cell has text.
                    if (dg.Rows[e.RowIndex].Cells[langCode + "Name"].Value != null &&
                        dg.Rows[e.RowIndex].Cells[langCode + "Name"].Value.ToString() != "")
                    {
                        // Attach takes the rightmost slot, the one remove uses when a file exists.
                        aAttachedFileAttachButton.Location = new Point(rect.X + rect.Width - (smSize) - 1 + dg.Left, rect.Y + dg.Top);
                        aAttachedFileAttachButton.Size = new System.Drawing.Size(smSize, smSize);
                        aAttachedFileAttachButton.Tag = new string[] { e.RowIndex.ToString(), langCode };
                        aAttachedFileAttachButton.BringToFront();
                        aAttachedFileAttachButton.Visible = true;
                        toolTip1.SetToolTip(aAttachedFileAttachButton, Utils.AppLabel("Attach file...", "C1-28"));
                        return;
                    }
                }
            }
            else
            {
                // Moving onto the header or any non-Document column hides all four buttons.
                aAttachedFileOpenButton.Visible = false;
                aAttachedFileAttachButton.Visible = false;
                aAttachedFileSaveButton.Visible = false;
                aAttachedFileRemoveButton.Visible = false;
            }
        }

        void ExportButton_Click(object sender, EventArgs e)
        {
            // Open File Dialog to specify the name and location of the file
            SaveFileDialog dlg = new SaveFileDialog();

            // There is no overwrite prompt. An existing file with the chosen name is deleted
            // later, before writing.
            dlg.OverwritePrompt = false;
            dlg.Filter = Utils.AppLabel("zip files", "C1-34") + "|*.zip";
            dlg.Title = Utils.AppLabel("Specify zip file", "C1-37");
            // Starts in the last export folder, or in the user's Personal folder on the first
            // export.
            if (Globals.LastExportDir != "") dlg.InitialDirectory = Globals.LastExportDir;
            else dlg.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dlg.FileName = "Legislation.zip";

            // Show Save File Dialog
            dlg.ShowDialog();

            // The dialog result is not checked. On cancel, FileName keeps "Legislation.zip", whose
            // directory part is "", so nothing is exported.
            string path = Path.GetDirectoryName(dlg.FileName);
            if (path != "" && System.IO.Directory.Exists(path))
            {
                Cursor.Current = Cursors.WaitCursor;
                // Remembers the folder for the next export's dialog.
                Globals.LastExportDir = path;
                string fileName = dlg.FileName;

                try
                {

                    List<string> expQry = new List<string>();

                    // Read All Legislation Translation
                    string p3lang = Globals.Settings.LegislationLang;
                    // Header lines start with #. Columns are tab-separated, and the second
                    // language comes from Globals.Settings.LegislationLang.
                    expQry.Add("#Id\tENGName\tENGDocument\t" + p3lang + "Name\t" + p3lang + "Document\tSysId\t");  // Main Header

                    // If this returns no rows, First() throws and control passes to the catch,
                    // which shows the failure message.
                    Collection<SafetyAuditTypes.C1LegislationType> dtl = DBHandler.readAllC1Legislation("");

                    var firstL = dtl.First(); var lastL = dtl.Last();
                    int tmpLegislationId = firstL.LegislationId;
                    string leg_Id = "", engName = "", tranName = "", engDoc = "", tranDoc = "", sysId = "";

                    foreach (var l in dtl)
                    {
                        // The buffered values belong to the previous legislation here, so they are
                        // flushed before the current row overwrites them. Names and documents are
                        // reset, so a language missing for the next legislation stays empty; SysId
                        // is overwritten below.
                        if (l.LegislationId != tmpLegislationId)
                        {
                            expQry.Add(leg_Id + "\t" + engName + "\t" + engDoc + "\t" + tranName + "\t" + tranDoc + "\t" + sysId);
                            engName = ""; tranName = ""; engDoc = ""; tranDoc = "";
                        }

                        // The last element writes its own line, since no later row will flush it.
                        // Example: for rows (1,ENG), (1,other), (2,ENG), the third row flushes
                        // legislation 1 and, being last, writes legislation 2.
                        if (l.Equals(lastL))
                        {
                            leg_Id = l.LegislationId.ToString();

                            if (l.LangCode == "ENG")
                            {
                                // Line breaks become %%% so each record stays on a single line of
                                // the text file.
                                engName = l.Name.Replace("\r\n", "%%%");
                                engDoc = l.AttachedFileName.Replace("\r\n", "%%%");
                            }
                            else
                            {
                                tranName = l.Name.Replace("\r\n", "%%%");
                                tranDoc = l.AttachedFileName.Replace("\r\n", "%%%");
                            }
                            sysId = l.SystemId.ToString();
                            expQry.Add(leg_Id + "\t" + engName + "\t" + engDoc + "\t" + tranName + "\t" + tranDoc + "\t" + sysId);
                        }
                        else
                        {
                            tmpLegislationId = l.LegislationId;
                            leg_Id = tmpLegislationId.ToString();  // Shows Legislation Id when changes
                        }

                        // Runs for every row, including the last, where it only repeats values
                        // already written.
                        if (l.LangCode == "ENG")
                        {
                            engName = l.Name.Replace("\r\n", "%%%");
                            engDoc = l.AttachedFileName.Replace("\r\n", "%%%");
                        }
                        else
                        {
                            tranName = l.Name.Replace("\r\n", "%%%");
                            tranDoc = l.AttachedFileName.Replace("\r\n", "%%%");
                        }
                        sysId = l.SystemId.ToString();
                    }

                    // ---------------------------------------------
                    // Read all Sections/Subsections/Fields 
                    p3lang = Globals.Settings.LegislationLang;
                    // Second section of the same text file, with its own # header line.
                    expQry.Add("#LegislationId\tField Nr\tENGField\tENGCitation\t" + p3lang + "Field\t" + p3lang + "Citation\tSection\tSubsection\tSysId");  // Main Header

                    // Rows are grouped by the pair of legislation id and field id. A line is
                    // flushed whenever either changes, so the rows of one field must come one
                    // after another to end up on one line.
                    var qryFields = DBHandler.readC1AllSSFields(-1, "");
                    var firstField = qryFields.First(); var lastField = qryFields.Last();
                    tmpLegislationId = firstField.C1LegislationId;
                    int tmpFieldId = firstField.FieldId;

                    string section = "", subsection = "", fieldId = "";
                    engName = ""; engDoc = ""; tranName = ""; tranDoc = ""; sysId = "";

                    foreach (var f in qryFields)
                    {
                        if (f.C1LegislationId != tmpLegislationId || f.FieldId != tmpFieldId)
                        {
                            // The flushed line uses the buffered ids, which still belong to the
                            // previous field.
                            expQry.Add(tmpLegislationId.ToString() + "\t" + tmpFieldId.ToString() + "\t" + engName + "\t" + engDoc + "\t" + tranName + "\t" + tranDoc + "\t" + section + "\t" + subsection + "\t" + sysId);
                            engName = ""; tranName = ""; engDoc = ""; tranDoc = "";
                            section = ""; subsection = "";
                        }

                        // Section and subsection are taken from the current row after any flush
                        // (and before the last row's line is written), so the next flushed line
                        // carries the values of the last row in its group.
                        section = (f.SectionId > 99) ? f.SectionId.ToString() : f.SectionId.ToString().PadLeft(2, '0');
                        // Ids up to 99 are padded to two digits: 5 becomes "05", and 123 stays
                        // "123".
                        subsection = (f.SubsectionId > 99) ? f.SubsectionId.ToString() : f.SubsectionId.ToString().PadLeft(2, '0');

                        // As in the legislation loop, the last row writes its own line because
                        // nothing follows to flush it.
                        if (f.Equals(lastField))
                        {
                            tmpLegislationId = f.C1LegislationId;
                            fieldId = f.FieldId.ToString();

                            if (f.LangCode == "ENG")
                            {
                                engName = f.Description.Replace("\r\n", "%%%");
                                engDoc = f.Citation.Replace("\r\n", "%%%");
                            }
                            else
                            {
                                tranName = f.Description.Replace("\r\n", "%%%");
                                tranDoc = f.Citation.Replace("\r\n", "%%%");
                            }
                            sysId = f.C1SystemId.ToString();
                            expQry.Add(tmpLegislationId.ToString() + "\t" + fieldId + "\t" + engName + "\t" + engDoc + "\t" + tranName + "\t" + tranDoc + "\t" + section + "\t" + subsection + "\t" + sysId);
                        }
                        else
                        {
                            fieldId = (tmpFieldId>99)? tmpFieldId.ToString() : tmpFieldId.ToString().PadLeft(2, '0');
                        }

                        if (f.LangCode == "ENG")
                        {
                            engName = f.Description.Replace("\r\n", "%%%");
                            engDoc = f.Citation.Replace("\r\n", "%%%");
                        }
                        else
                        {
                            tranName = f.Description.Replace("\r\n", "%%%");
                            tranDoc = f.Citation.Replace("\r\n", "%%%");
                        }
                        sysId = f.C1SystemId.ToString();
                        // The buffered ids are updated at the end, so the next row is compared
                        // against this one.
                        tmpLegislationId = f.C1LegislationId;
                        tmpFieldId = f.FieldId;
                    }

                    // The file is deleted first because FileMode.CreateNew throws when the file
                    // already exists.
                    if (System.IO.File.Exists(fileName)) File.Delete(fileName);
                    using (FileStream fs = new FileStream(fileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
                    {
                        //Create the ZIP file using System.IO.Compression.ZipArchive
                        using (System.IO.Compression.ZipArchive archive = new ZipArchive(fs, ZipArchiveMode.Create, true))
                        {
                            // Add Legislation description file
                            using (Stream s = archive.CreateEntry("Legislation.txt", CompressionLevel.Fastest).Open())
                            {
                                // The writer is disposed before the next entry is created, which
                                // finishes this entry.
                                using (StreamWriter output = new StreamWriter(s))
                                {
                                    foreach (var r in expQry)
                                    {
                                        // Every line, including the last, ends with
                                        // Environment.NewLine.
                                        output.Write(r + Environment.NewLine);
                                    }
                                }
                            }

                            // add documents as well
                            foreach(var l in dtl)
                            {
                               // Dump attached Files If any
                                if (l.AttachedFileName != "")
                                {
                                    // Each language row with a file name triggers a read by that
                                    // row's Id. Every document returned becomes its own entry.
                                    Collection<SafetyAuditTypes.C1LegislationType> dt = DBHandler.readC1LegislationDocument(l.Id);
                                    // store all
                                    if (dt != null)
                                    {
                                        for (int i = 0; i < dt.Count; i++)
                                        {
                                            // Entry names join Id, LangCode and the stored file
                                            // name with hyphens.
                                            using (Stream s = archive.CreateEntry(dt[i].Id.ToString() + "-" + dt[i].LangCode + "-" + dt[i].AttachedFileName, CompressionLevel.Fastest).Open())
                                            {
                                                s.Write(dt[i].AttachedFile, 0, dt[i].AttachedFile.Length);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }

                    // The cursor is reset on both the success path and the failure path.
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(Utils.AppMessage("137"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception)
                {
                    Cursor.Current = Cursors.Default;
                    // Any exception in the export, whether from the database reads, the file or
                    // the zip, ends here with the generic failure message.
                    MessageBox.Show(Utils.AppMessage("138"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        void LegislationDataGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // The whole handler runs only while registerChanges is true. Edits made while it is
            // false record no original value.
            if (registerChanges)
            {
                DataGridView dg = (DataGridView)sender;
                // Move a current cell to a Translation Name column if edited on a Document and Name is missing (keeps all tables filled out)
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    // Editing ENGDocument while ENGName is empty moves the current cell to
                    // ENGName, so a document is never entered without its name.
                    if (dg.Columns[e.ColumnIndex].Name == "ENGDocument" &&
                        (dg.CurrentRow.Cells["ENGName"].Value == null || dg.CurrentRow.Cells["ENGName"].Value.ToString() == ""))
                    {
                        dg.CurrentCell = dg.CurrentRow.Cells["ENGName"];
                    }
                    else
                    {
                        string langCode = "";
                        // The prefix before Name or Document is taken as the language code. A
                        // column where neither appears after a prefix leaves langCode empty.
                        if (dg.Columns[e.ColumnIndex].Name.IndexOf("Name") > 0)
                            langCode = dg.Columns[e.ColumnIndex].Name.Replace("Name", "");
                        else if (dg.Columns[e.ColumnIndex].Name.IndexOf("Document") > 0)
                            langCode = dg.Columns[e.ColumnIndex].Name.Replace("Document", "");

                        // Only non-ENG Document columns redirect. For Name columns langCode is set
                        // but nothing moves.
                        if (langCode != "" && langCode != "ENG" && dg.Columns[e.ColumnIndex].Name.IndexOf("Document") != -1)
                        {
                            if (dg.CurrentRow.Cells[langCode + "Name"].Value == null || dg.CurrentRow.Cells[langCode + "Name"].Value.ToString() == "")
                                dg.CurrentCell = dg.CurrentRow.Cells[langCode + "Name"];
                        }
                    }
                }

                // Reads the cell the edit started in, even if CurrentCell was just moved. A null
                // value, as in a new row, stores "".
                if (dg[e.ColumnIndex, e.RowIndex].Value == null)  // New Row
                {
                    origCellValue = "";
                    return;
                }

                // Keeps the text before editing, so the end-of-edit code can compare against it.
                origCellValue = dg[e.ColumnIndex, e.RowIndex].Value.ToString();
            }
        }
    }
}
