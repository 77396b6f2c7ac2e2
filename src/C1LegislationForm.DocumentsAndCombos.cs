/*
 * Handles the per-language document buttons on the legislation grid and the pop-up section and
 * subsection pickers on the fields grid. Each document button carries a string array Tag of row
 * index and language code. The code uses it to find the cell named code plus "Document", whose
 * Value is the file name and whose Tag is the document id passed to DBHandler. Attach and remove
 * write through updateLegislationDocument and then commit the cell edit, while open and save read
 * the bytes back with readC1LegislationDocument. A click on a section or subsection cell fills and
 * positions a combo box over that cell, and picking an entry writes the id and name back into the
 * current row and hides the combo.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Object = System.Object;
using static SafetyAudit.SafetyAuditTypes;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SafetyAudit
{
    public partial class C1LegislationForm : Form
    {
        #region Delegates, Callback Functions and Events

        /// <summary>
        /// Reads the document records for the id held in the Tag of the language's Document cell,
        /// writes every record that has bytes to a temporary file and opens it with the file type's
        /// associated application. Nothing happens when the row has no LegislationId or the read
        /// returns null. Several records with bytes open several files, one after another.
        /// </summary>
        private void OpenAttachedFile(int currRow, string langCode)
        {
            System.Windows.Forms.DataGridViewRow dr = LegislationDataGrid.Rows[currRow];
            if (dr.Cells["LegislationId"].Value != null)
            {
                //everything okay - view the attached file;
                Collection<SafetyAuditTypes.C1LegislationType> C1Legislations = DBHandler.readC1LegislationDocument(Convert.ToInt32(dr.Cells[langCode + "Document"].Tag));
                if (C1Legislations == null)
                    return;
                for (int i = 0; i < C1Legislations.Count; i++)
                {
                    // A record whose temporary path comes back empty, or which has no bytes, is
                    // skipped.
                    string tempPath = Utils.TempFileName(C1Legislations[i].AttachedFileName);
                    if ((tempPath != "") && (C1Legislations[i].AttachedFile != null))
                    {
                        //save in file
                        FileStream fileStream = new FileStream(tempPath, FileMode.Create);
                        fileStream.Write(C1Legislations[i].AttachedFile, 0, C1Legislations[i].AttachedFile.Length);
                        fileStream.Close();
                        // Starting a process from a file path relies on the shell association. A
                        // failure is caught and reported as an information message, and the
                        // written file stays on disk.
                        try
                        {
                            //open with the associated application
                            System.Diagnostics.Process.Start(tempPath);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(Utils.AppMessage("116"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// The Tag holds element 0, the row index as text, and element 1, the column prefix. For
        /// example, {"3","ENG"} opens the ENGDocument attachment of row 3.
        /// </summary>
        private void aAttachedFileOpenButton_ButtonClick(object sender, EventArgs e)
        {
            string[] arguments = (string[]) ((Button)sender).Tag;
            int currRow = Convert.ToInt32(arguments[0].ToString());
            OpenAttachedFile(currRow, arguments[1]);
        }

        /// <summary>
        /// Lets the user pick a file, stores its name and full contents for the document id in the
        /// Document cell Tag, and then shows the file name in that cell. The dialog title joins a
        /// message with the row's Name cell for the same language, and ?. keeps a null name from
        /// throwing.
        /// </summary>
        private void aAttachedFileAttachButton_ButtonClick(object sender, EventArgs e)
        {
            string[] arguments = (string[])((Button)sender).Tag;
            int currRow = Convert.ToInt32(arguments[0].ToString());
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = Utils.AppMessage("C1-26") + " " + this.LegislationDataGrid.Rows[currRow].Cells[arguments[1]+"Name"].Value?.ToString();
            // Starts in the directory of the last attached file, or else in the executable's
            // folder.
            if (Globals.LastLinkFileDir != "")
                fileDialog.InitialDirectory = Globals.LastLinkFileDir;
            else
                fileDialog.InitialDirectory = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            // The dialog result is not tested. A cancelled dialog leaves FileName empty, and the
            // next check treats that as no choice.
            fileDialog.ShowDialog();
            string attachedFilePath = fileDialog.FileName;
            if (attachedFilePath != "")
            {
                if (File.Exists(attachedFilePath))
                {
                    //everything fine - update the reference
                    Globals.LastLinkFileDir = Path.GetDirectoryName(attachedFilePath); //last ref. directory
                    try
                    {
                        // Only the document id, the language code, the file name and the bytes
                        // carry data here, and the other constructor arguments are zeros, empty
                        // strings, MinDate and false. File.ReadAllBytes loads the whole file into
                        // memory. If this call throws, the grid below is left untouched.
                        DBHandler.updateLegislationDocument(new C1LegislationType(Convert.ToInt32(LegislationDataGrid.Rows[currRow].Cells[arguments[1] + "Document"].Tag), 0, arguments[1],0, Globals.MinDate, "", 0, 0, false, Path.GetFileName(attachedFilePath), File.ReadAllBytes(attachedFilePath)), true);
                        string tempPath = Utils.TempFileName(Path.GetFileName(attachedFilePath));

                        //change current row values
                        LegislationDataGrid.CurrentCell = LegislationDataGrid.Rows[currRow].Cells[arguments[1] + "Document"];
                        LegislationDataGrid.Rows[currRow].Cells[arguments[1]+"Document"].Value = Path.GetFileName(attachedFilePath);
                        // The new value is passed through the grid's edit cycle, and the cell is
                        // no longer flagged dirty once the commit finishes.
                        LegislationDataGrid.NotifyCurrentCellDirty(true);
                        LegislationDataGrid.EndEdit();
                        LegislationDataGrid.NotifyCurrentCellDirty(false);
                        LegislationDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);

                        //change button display
                        aAttachedFileAttachButton.Visible = false;
                        aAttachedFileOpenButton.Visible = true;
                        aAttachedFileSaveButton.Visible = true;
                        aAttachedFileRemoveButton.Visible = true;
                    }
                    catch (Exception ex)
                    {
                        // Any failure while reading or storing is shown with the path and the
                        // exception text.
                        MessageBox.Show(string.Format(Utils.AppMessage("118"), attachedFilePath) + "\r\n(" + ex.Message + ")",
                                        Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    // Reached when the typed path does not exist. Nothing is stored.
                    MessageBox.Show(string.Format(Utils.AppMessage("91"), attachedFilePath), Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

        }

        /// <summary>
        /// Writes the stored attachment to a path the user chooses. The dialog's default name is
        /// the Document cell's value, so that cell must hold a file name. If several records with
        /// bytes come back, each one is written to the same path with FileMode.Create, so the last
        /// one is what remains.
        /// </summary>
        private void aAttachedFileSaveButton_ButtonClick(object sender, EventArgs e)
        {
            string[] arguments = (string[])((Button)sender).Tag;
            int currRow = Convert.ToInt32(arguments[0].ToString());
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Title = Utils.AppLabel("Save attachment:", "C1-29") + " " +
                                this.LegislationDataGrid.Rows[currRow].Cells[arguments[1]+"Document"].Value.ToString();
            fileDialog.FileName = this.LegislationDataGrid.Rows[currRow].Cells[arguments[1]+"Document"].Value.ToString();
            fileDialog.OverwritePrompt = true;
            if (Globals.LastLinkFileDir != "")
                fileDialog.InitialDirectory = Globals.LastLinkFileDir;
            else
                fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // A cancelled dialog returns before the database is read.
            if (fileDialog.ShowDialog() != DialogResult.OK)
                return;
            string savedFilePath = fileDialog.FileName;
            if (savedFilePath != "")
            {
                //everything okay - save the attached file;
                Collection<SafetyAuditTypes.C1LegislationType> C1Legislations = DBHandler.readC1LegislationDocument(Convert.ToInt32(LegislationDataGrid.Rows[currRow].Cells[arguments[1] + "Document"].Tag));
                if (C1Legislations == null)
                    return;
                for (int i = 0; i < C1Legislations.Count; i++)
                {
                    if ((savedFilePath != "") && (C1Legislations[i].AttachedFile != null))
                    {
                        //save in file
                        FileStream fileStream = new FileStream(savedFilePath, FileMode.Create);
                        fileStream.Write(C1Legislations[i].AttachedFile, 0, C1Legislations[i].AttachedFile.Length);
                        fileStream.Close();
                    }
                }
            }

        }

        /// <summary>
        /// Runs only while registerChanges is set. For a column named with a language prefix plus
        /// "Citation", such as DEUCitation, the prefix DEU is taken. If that row's DEUDescription
        /// is empty, the current cell moves to DEUDescription so the description is filled in
        /// first. IndexOf greater than 0 requires text before the suffix, so a column named just
        /// "Description" or "Citation" yields no prefix.
        /// </summary>
        private void FieldsDataGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (registerChanges)
            {
                DataGridView senderGrid = (DataGridView)sender;

                //make sure that every legislation record has a description in the edited language that we can refer to.
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    //record the original value in case the user backs out of edit operation
                    string langCode = "";
                    if (senderGrid.Columns[e.ColumnIndex].Name.IndexOf("Description") > 0)
                    {
                        langCode = senderGrid.Columns[e.ColumnIndex].Name.Replace("Description", "");
                    }
                    else if (senderGrid.Columns[e.ColumnIndex].Name.IndexOf("Citation") > 0)
                    {
                        langCode = senderGrid.Columns[e.ColumnIndex].Name.Replace("Citation", "");
                    }
                    // ENG columns are exempt. The Description test means only Citation columns
                    // reach the redirect.
                    if (langCode != "" && langCode != "ENG" && senderGrid.Columns[e.ColumnIndex].Name.IndexOf("Description") == -1)
                    {
                        if (senderGrid.CurrentRow.Cells[langCode + "Description"].Value == null || senderGrid.CurrentRow.Cells[langCode + "Description"].Value.ToString() == "")
                        {
                            senderGrid.CurrentCell = senderGrid.CurrentRow.Cells[langCode + "Description"];
                        }
                    }
                }
                // The value as it stood before editing is stored in origCellValue, with null
                // stored as "", so an untouched empty cell compares equal to an empty result.
                if (senderGrid[e.ColumnIndex, e.RowIndex].Value == null) //many row entries are initially null e.g. the last row
                    origCellValue = "";
                else
                    origCellValue = senderGrid[e.ColumnIndex, e.RowIndex].Value.ToString();
            }
        }

        /// <summary>
        /// After a Yes answer, stores the same document id with an empty file name and null bytes,
        /// then blanks the Document cell through the same commit sequence used by attach. The
        /// buttons are then set the same way as after attaching.
        /// </summary>
        private void aAttachedFileRemoveButton_ButtonClick(object sender, EventArgs e)
        {
            string[] arguments = (string[])((Button)sender).Tag;
            int currRow = Convert.ToInt32(arguments[0]);
            // Answering No leaves both the database and the grid unchanged.
            if (MessageBox.Show(Utils.AppMessage("C1-28"), Utils.AppMessage("SafetyAudit"),
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {

                try
                {
                    C1LegislationType budgetline = new C1LegislationType(Convert.ToInt32(LegislationDataGrid.Rows[currRow].Cells[arguments[1] + "Document"].Tag), 0, arguments[1], 0, Globals.MinDate, "", 0, 0, false, "", null);
                    DBHandler.updateLegislationDocument(budgetline, true);

                    //change current row values
                    LegislationDataGrid.CurrentCell = LegislationDataGrid.Rows[currRow].Cells[arguments[1] + "Document"];
                    LegislationDataGrid.Rows[currRow].Cells[arguments[1] + "Document"].Value = "";
                    LegislationDataGrid.NotifyCurrentCellDirty(true);
                    LegislationDataGrid.EndEdit();
                    LegislationDataGrid.NotifyCurrentCellDirty(false);
                    LegislationDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);

                    //change button display
                    aAttachedFileAttachButton.Visible = false;
                    aAttachedFileOpenButton.Visible = true;
                    aAttachedFileSaveButton.Visible = true;
                    aAttachedFileRemoveButton.Visible = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Utils.AppMessage("C1-27") + "\r\n(" + ex.Message + ")",
                                    Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #region Journal

        /// <summary>
        /// Builds a name-to-id list of sections in the current language, places the combo over the
        /// clicked SectionName cell and preselects the row's SectionId, using -1 when that cell is
        /// null. The entry "" mapped to 0 comes first so a section can be cleared. Names are
        /// dictionary keys, so for a duplicate name the first id is kept and the ArgumentException
        /// from Add is swallowed.
        /// </summary>
        private void displayASectionsCombo(int rowIndex, int columnIndex)
        {
            if (rowIndex >= 0 && FieldsDataGrid.Columns[columnIndex].Name == "SectionName")
            {
                Dictionary<string, int> optionsList = new Dictionary<string, int>();
                optionsList.Add("", 0);
                // sectionsComboAct is held false while the list is rebound and the selection is
                // set, and becomes true only after the combo is shown and focused.
                sectionsComboAct = false;

                int sectionId = -1;
                if (FieldsDataGrid.Rows[rowIndex].Cells["SectionId"].Value != null)
                {
                    sectionId = Convert.ToInt32(FieldsDataGrid.Rows[rowIndex].Cells["SectionId"].Value);
                }

                Collection<SafetyAuditTypes.SectionType> sections = DBHandler.readSections(Globals.CurrentLanguage, "");
                for (int i = 0; i < sections.Count; i++)
                {
                    if (sections[i].Name != "")
                    {
                        try { optionsList.Add(sections[i].Name, sections[i].SectionId); } catch { } //ignore if element exist already
                    }
                }

                // Binding a dictionary makes each item a KeyValuePair. The names come from Key and
                // the ids from Value, and the selection handler casts SelectedItem back to
                // KeyValuePair<string,int>.
                this.SectionsComboBox.DataSource = new BindingSource(optionsList, null);
                this.SectionsComboBox.DisplayMember = "Key";
                this.SectionsComboBox.ValueMember = "Value";

                // Display combobox directly over the cell.
                Rectangle cellDisplay = FieldsDataGrid.GetCellDisplayRectangle(columnIndex, rowIndex, true);
                SectionsComboBox.Left = this.FieldsDataGrid.Left + cellDisplay.Left;
                SectionsComboBox.Top = this.FieldsDataGrid.Top + cellDisplay.Top;
                SectionsComboBox.Width = cellDisplay.Width;
                SectionsComboBox.Height = cellDisplay.Height;

                // The saved value is already false from above, so the flag stays false across the
                // programmatic selection.
                bool sectAct = this.sectionsComboAct;
                this.sectionsComboAct = false;
                SectionsComboBox.SelectedValue = sectionId;
                this.sectionsComboAct = sectAct;

                // BringToFront lifts the combo above the grid. Focus is needed so that leaving the
                // combo raises Leave, which hides it.
                SectionsComboBox.Visible = true;
                SectionsComboBox.BringToFront();
                SectionsComboBox.Focus();

                this.sectionsComboAct = true;
            }
        }

        /// <summary>
        /// Works like the section picker, but lists only subsections of the row's SectionId (-1
        /// when null) and preselects the row's SubsectionId.
        /// </summary>
        private void displayASubsectionsCombo(int rowIndex, int columnIndex)
        {
            if (rowIndex >= 0 && FieldsDataGrid.Columns[columnIndex].Name == "SubsectionName")
            {
                Dictionary<string, int> optionsList = new Dictionary<string, int>();
                optionsList.Add("", 0);
                subsectionsComboAct = false;

                int sectionId = -1;
                if (FieldsDataGrid.Rows[rowIndex].Cells["SectionId"].Value != null)
                {
                    sectionId = Convert.ToInt32(FieldsDataGrid.Rows[rowIndex].Cells["SectionId"].Value);
                }
                int subsectionId = -1;
                if (FieldsDataGrid.Rows[rowIndex].Cells["SubsectionId"].Value != null)
                {
                    subsectionId = Convert.ToInt32(FieldsDataGrid.Rows[rowIndex].Cells["SubsectionId"].Value);
                }

                Collection<SafetyAuditTypes.SubsectionType> subsections = DBHandler.readSubsections(sectionId, Globals.CurrentLanguage, "");
                for (int i = 0; i < subsections.Count; i++)
                {
                    if (subsections[i].Name != "")
                    {
                        try { optionsList.Add(subsections[i].Name, subsections[i].SubsectionId); } catch { } //ignore if element exist already
                    }
                }

                SubsectionsComboBox.DataSource = new BindingSource(optionsList, null);
                SubsectionsComboBox.DisplayMember = "Key";
                SubsectionsComboBox.ValueMember = "Value";

                // Display combobox directly over the cell.
                Rectangle cellDisplay = FieldsDataGrid.GetCellDisplayRectangle(columnIndex, rowIndex, true);
                SubsectionsComboBox.Left = this.FieldsDataGrid.Left + cellDisplay.Left;
                SubsectionsComboBox.Top = this.FieldsDataGrid.Top + cellDisplay.Top;
                SubsectionsComboBox.Width = cellDisplay.Width;
                SubsectionsComboBox.Height = cellDisplay.Height;

                bool subAct = this.subsectionsComboAct;
                this.subsectionsComboAct = false;
                SubsectionsComboBox.SelectedValue = subsectionId;
                this.subsectionsComboAct = subAct;

                SubsectionsComboBox.Visible = true;
                SubsectionsComboBox.BringToFront();
                SubsectionsComboBox.Focus();

                this.subsectionsComboAct = true;
            }
        }

        /// <summary>
        /// Acts only when the legislation grid has a current row and a real data cell was clicked.
        /// The column name decides which picker opens.
        /// </summary>
        private void FieldsDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (this.LegislationDataGrid.CurrentRow.Index > -1 && e.ColumnIndex > -1 && e.RowIndex >= 0)
            {
                if (FieldsDataGrid.Columns[e.ColumnIndex].Name == "SectionName")
                {
                    displayASectionsCombo(e.RowIndex, e.ColumnIndex);
                }
                else if (FieldsDataGrid.Columns[e.ColumnIndex].Name == "SubsectionName")
                {
                    displayASubsectionsCombo(e.RowIndex, e.ColumnIndex);
                }
            }
        }

        /// <summary>
        /// Writes a pick only while the combo is visible. The display method sets the selection
        /// before making the combo visible, so that preselection is not written back.
        /// </summary>
        private void SectionsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SectionsComboBox.Visible)
            {
                // Convert.ToInt32(null) returns 0, so reading before the null test does not throw.
                int oldSectionId = Convert.ToInt32(FieldsDataGrid.CurrentRow.Cells["SectionId"].Value);
                if (FieldsDataGrid.CurrentRow.Cells["SectionId"].Value != null)
                {
                    KeyValuePair<string, int> value = (KeyValuePair<string, int>)this.SectionsComboBox.SelectedItem;
                    FieldsDataGrid.CurrentRow.Cells["SectionId"].Value = value.Value; //tag
                    FieldsDataGrid.CurrentRow.Cells["SectionName"].Value = value.Key;
                    // A different section clears the subsection. For example, going from 5 to 7
                    // sets SubsectionId to 0 and the name to "", while picking 5 again keeps the
                    // subsection.
                    if (oldSectionId != value.Value)
                    {
                        //section changed - clear subsection
                        FieldsDataGrid.CurrentRow.Cells["SubsectionId"].Value = 0;
                        FieldsDataGrid.CurrentRow.Cells["SubsectionName"].Value = "";
                    }
                    FieldsDataGrid.NotifyCurrentCellDirty(true);
                    FieldsDataGrid.NotifyCurrentCellDirty(false);
                }
            }
            // Any pick closes the combo and returns focus to the grid.
            if (SectionsComboBox.Visible) //focus moved to somewhere else?
            {
                SectionsComboBox.Visible = false;
                FieldsDataGrid.Focus(); //loose focus
            }
        }

        /// <summary>
        /// Hides the combo when focus leaves it without a pick.
        /// </summary>
        private void SectionsComboBox_Leave(object sender, EventArgs e)
        {
            SectionsComboBox.Visible = false;
            FieldsDataGrid.Focus(); //loose focus
        }

        /// <summary>
        /// Shrinks the combo back to the column width after DropDown widened it.
        /// </summary>
        private void SectionsComboBox_DropDownClosed(object sender, EventArgs e)
        {
            ((System.Windows.Forms.ComboBox)sender).Width = FieldsDataGrid.Columns["SectionName"].Width;
        }

        /// <summary>
        /// Widens the combo to its widest item plus a scrollbar width, and never narrows it. Items
        /// are KeyValuePair values, whose ToString gives "[name, id]", so that is the text
        /// measured. For example, a width of 160 with the widest item at 190 and a scrollbar of 17
        /// becomes 207.
        /// </summary>
        private void SectionsComboBox_DropDown(object sender, EventArgs e)
        {
            System.Windows.Forms.ComboBox senderComboBox = (System.Windows.Forms.ComboBox)sender;
            int width = senderComboBox.Width;
            int width2 = 0;
            for (int i = 0; i < senderComboBox.Items.Count; i++)
            {
                width2 = (TextRenderer.MeasureText(senderComboBox.Items[i].ToString(), senderComboBox.Font)).Width
                        + SystemInformation.VerticalScrollBarWidth;
                if (width2 > width)
                {
                    width = width2;
                }
            }
            senderComboBox.Size = new Size(width, 80); //ensure choices also visible
        }

        /// <summary>
        /// Same as the section handler, except that a change here clears nothing else.
        /// </summary>
        private void SubsectionsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SubsectionsComboBox.Visible)
            {
                if (FieldsDataGrid.CurrentRow.Cells["SubsectionId"].Value != null)
                {
                    KeyValuePair<string, int> value = (KeyValuePair<string, int>)this.SubsectionsComboBox.SelectedItem;
                    FieldsDataGrid.CurrentRow.Cells["SubsectionId"].Value = value.Value; //tag
                    FieldsDataGrid.CurrentRow.Cells["SubsectionName"].Value = value.Key;
                    FieldsDataGrid.NotifyCurrentCellDirty(true);
                    FieldsDataGrid.NotifyCurrentCellDirty(false);
                }
            }
            // Any pick closes the combo and returns focus to the grid.
            if (SubsectionsComboBox.Visible) //focus moved to somewhere else?
            {
                SubsectionsComboBox.Visible = false;
                FieldsDataGrid.Focus(); //loose focus
            }
        }

        /// <summary>
        /// Hides the combo when focus leaves it without a pick.
        /// </summary>
        private void SubsectionsComboBox_Leave(object sender, EventArgs e)
        {
            SubsectionsComboBox.Visible = false;
            FieldsDataGrid.Focus(); //loose focus
        }

        /// <summary>
        /// Shrinks the combo back to the SubsectionName column width.
        /// </summary>
        private void SubsectionsComboBox_DropDownClosed(object sender, EventArgs e)
        {
            ((System.Windows.Forms.ComboBox)sender).Width = FieldsDataGrid.Columns["SubsectionName"].Width;
        }

        /// <summary>
        /// delConfirmed returns to 0 whenever any row's Selected state flips, either on or off.
        /// </summary>
        private void LegislationDataGrid_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            if (e.StateChanged == DataGridViewElementStates.Selected)
                delConfirmed = 0;
        }

        /// <summary>
        /// Same reset for the fields grid, sharing the one delConfirmed field.
        /// </summary>
        private void FieldsDataGrid_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            if (e.StateChanged == DataGridViewElementStates.Selected)
                delConfirmed = 0;
        }

        #endregion

        /// <summary>
        /// Identical widening rule to the section combo, applied to the subsection list.
        /// </summary>
        private void SubsectionsComboBox_DropDown(object sender, EventArgs e)
        {
            System.Windows.Forms.ComboBox senderComboBox = (System.Windows.Forms.ComboBox)sender;
            int width = senderComboBox.Width;
            int width2 = 0;
            for (int i = 0; i < senderComboBox.Items.Count; i++)
            {
                width2 = (TextRenderer.MeasureText(senderComboBox.Items[i].ToString(), senderComboBox.Font)).Width
                        + SystemInformation.VerticalScrollBarWidth;
                if (width2 > width)
                {
                    width = width2;
                }
            }
            senderComboBox.Size = new Size(width, 80); //ensure choices also visible
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the image list created with it in InitializeComponent, so disposing
            // it releases those images.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(C1LegislationForm));
            this.CloseButton = new System.Windows.Forms.Button();
            this.LegislationDataGrid = new System.Windows.Forms.DataGridView();
            this.ImportButton = new System.Windows.Forms.Button();
            this.ExportButton = new System.Windows.Forms.Button();
            this.LinkedFileImageList = new System.Windows.Forms.ImageList(this.components);
            this.FieldsDataGrid = new System.Windows.Forms.DataGridView();
            this.FieldsLabel = new System.Windows.Forms.Label();
            this.SectionsComboBox = new System.Windows.Forms.ComboBox();
            this.SubsectionsComboBox = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.LegislationDataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FieldsDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.CloseButton.AutoSize = true;
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(713, 389);
            this.CloseButton.Margin = new System.Windows.Forms.Padding(4);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(157, 36);
            this.CloseButton.TabIndex = 13;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            // 
            // LegislationDataGrid
            // 
            this.LegislationDataGrid.AllowUserToOrderColumns = true;
            this.LegislationDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.LegislationDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.LegislationDataGrid.Location = new System.Drawing.Point(4, 7);
            this.LegislationDataGrid.Margin = new System.Windows.Forms.Padding(4);
            this.LegislationDataGrid.Name = "LegislationDataGrid";
            this.LegislationDataGrid.RowHeadersWidth = 25;
            this.LegislationDataGrid.Size = new System.Drawing.Size(1139, 217);
            this.LegislationDataGrid.TabIndex = 10;
            this.LegislationDataGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.LegislationDataGrid_CellBeginEdit);
            this.LegislationDataGrid.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.LegislationDataGrid_CellMouseDown);
            this.LegislationDataGrid.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.LegislationDataGrid_CellMouseMove);
            this.LegislationDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.LegislationDataGrid_CellValueChanged);
            this.LegislationDataGrid.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.LegislationDataGrid_DataGrid_RowEnter);
            this.LegislationDataGrid.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.LegislationDataGrid_RowStateChanged);
            this.LegislationDataGrid.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.LegislationDataGrid_UserDeletingRow);
            // 
            // ImportButton
            // 
            this.ImportButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.ImportButton.AutoSize = true;
            this.ImportButton.Location = new System.Drawing.Point(548, 389);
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
            this.ExportButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.ExportButton.AutoSize = true;
            this.ExportButton.Location = new System.Drawing.Point(383, 389);
            this.ExportButton.Margin = new System.Windows.Forms.Padding(4);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(157, 36);
            this.ExportButton.TabIndex = 11;
            this.ExportButton.Text = "Export...";
            this.ExportButton.UseVisualStyleBackColor = true;
            this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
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
            // FieldsDataGrid
            // 
            this.FieldsDataGrid.AllowUserToOrderColumns = true;
            this.FieldsDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FieldsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.FieldsDataGrid.Location = new System.Drawing.Point(4, 244);
            this.FieldsDataGrid.Margin = new System.Windows.Forms.Padding(4);
            this.FieldsDataGrid.Name = "FieldsDataGrid";
            this.FieldsDataGrid.RowHeadersWidth = 25;
            this.FieldsDataGrid.Size = new System.Drawing.Size(1139, 127);
            this.FieldsDataGrid.TabIndex = 15;
            this.FieldsDataGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.FieldsDataGrid_CellBeginEdit);
            this.FieldsDataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.FieldsDataGrid_CellClick);
            this.FieldsDataGrid.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.FieldsDataGrid_CellMouseDown);
            this.FieldsDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.FieldsDataGrid_CellValueChanged);
            this.FieldsDataGrid.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.FieldsDataGrid_RowEnter);
            this.FieldsDataGrid.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.FieldsDataGrid_RowStateChanged);
            this.FieldsDataGrid.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.FieldsDataGrid_UserDeletingRow);
            // 
            // FieldsLabel
            // 
            this.FieldsLabel.AutoSize = true;
            this.FieldsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.FieldsLabel.ForeColor = System.Drawing.SystemColors.WindowText;
            this.FieldsLabel.Location = new System.Drawing.Point(0, 244);
            this.FieldsLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.FieldsLabel.Name = "FieldsLabel";
            this.FieldsLabel.Size = new System.Drawing.Size(51, 17);
            this.FieldsLabel.TabIndex = 14;
            this.FieldsLabel.Text = "Fields";
            this.FieldsLabel.Visible = false;
            // 
            // SectionsComboBox
            // 
            this.SectionsComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.SectionsComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.SectionsComboBox.FormattingEnabled = true;
            this.SectionsComboBox.Location = new System.Drawing.Point(493, 207);
            this.SectionsComboBox.Margin = new System.Windows.Forms.Padding(4);
            this.SectionsComboBox.Name = "SectionsComboBox";
            this.SectionsComboBox.Size = new System.Drawing.Size(160, 24);
            this.SectionsComboBox.TabIndex = 16;
            this.SectionsComboBox.Visible = false;
            this.SectionsComboBox.DropDown += new System.EventHandler(this.SectionsComboBox_DropDown);
            this.SectionsComboBox.SelectedIndexChanged += new System.EventHandler(this.SectionsComboBox_SelectedIndexChanged);
            this.SectionsComboBox.DropDownClosed += new System.EventHandler(this.SectionsComboBox_DropDownClosed);
            this.SectionsComboBox.Leave += new System.EventHandler(this.SectionsComboBox_Leave);
            // 
            // SubsectionsComboBox
            // 
            this.SubsectionsComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.SubsectionsComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.SubsectionsComboBox.FormattingEnabled = true;
            this.SubsectionsComboBox.Location = new System.Drawing.Point(692, 207);
            this.SubsectionsComboBox.Margin = new System.Windows.Forms.Padding(4);
            this.SubsectionsComboBox.Name = "SubsectionsComboBox";
            this.SubsectionsComboBox.Size = new System.Drawing.Size(160, 24);
            this.SubsectionsComboBox.TabIndex = 17;
            this.SubsectionsComboBox.Visible = false;
            this.SubsectionsComboBox.DropDown += new System.EventHandler(this.SubsectionsComboBox_DropDown);
            this.SubsectionsComboBox.SelectedIndexChanged += new System.EventHandler(this.SubsectionsComboBox_SelectedIndexChanged);
            this.SubsectionsComboBox.DropDownClosed += new System.EventHandler(this.SubsectionsComboBox_DropDownClosed);
            this.SubsectionsComboBox.Leave += new System.EventHandler(this.SubsectionsComboBox_Leave);
            // 
            // C1LegislationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1147, 439);
            this.Controls.Add(this.SubsectionsComboBox);
            this.Controls.Add(this.SectionsComboBox);
            this.Controls.Add(this.FieldsDataGrid);
            this.Controls.Add(this.FieldsLabel);
            this.Controls.Add(this.ImportButton);
            this.Controls.Add(this.ExportButton);
            this.Controls.Add(this.LegislationDataGrid);
            this.Controls.Add(this.CloseButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "C1LegislationForm";
            this.Text = "Legislation";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.C1LegislationForm_FormClosing);
            this.Load += new System.EventHandler(this.C1Legislation_Load);
            ((System.ComponentModel.ISupportInitialize)(this.LegislationDataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FieldsDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }

}
