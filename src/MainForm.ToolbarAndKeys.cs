/*
 * Handles the main form's toolbar, menu and keyboard events. It gates the audit reports on an open
 * database and a selected tree node at level 3, and opens the help, about, attachment, comment,
 * language and activation dialogs. It also closes the database file after saving pending audit
 * edits, and shows or hides the tree panel. Header labels are kept aligned with the field grid
 * columns as panels scroll or resize. Tab and Shift+Tab are redirected between section boxes,
 * subsection boxes and grid cells. Edits are saved through UpdateAudit whenever auditChangesExist
 * is set and currentAuditId is above -1.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;

namespace SafetyAudit
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Opens the audit report only when a database is connected and the selected tree node sits
        /// at depth 3 (Level counts from 0 at the roots). Otherwise it shows message 146 for a
        /// missing or wrong node, or message 1 for no connection.
        /// </summary>
        private void PrintButton_ButtonClick(object sender, EventArgs e)
        {
            if (DBHandler.isConnectedToDB())
            {
                if (selectedNode != null && selectedNode.Level == 3)
                {
                    // Focus returns to the tree before the report call, which is placed 20 pixels
                    // right of and 100 pixels below the print button's top-left corner.
                    CompanyTree.Focus();
                    AuditReport(PrintButton.Bounds.X + 20, PrintButton.Bounds.Y + 100);
                }
                else
                {
                    MessageBox.Show(Utils.AppMessage("146"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
                }
            }
            else
            {
                MessageBox.Show(Utils.AppMessage("1"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
            }
        }

        /// <summary>
        /// Shows the audit trail as a modal dialog, with no connection or selection check.
        /// </summary>
        private void AuditTrailButton_Click(object sender, EventArgs e)
        {
            AuditTrailForm auditTrailForm = new AuditTrailForm();
            auditTrailForm.ShowDialog();
        }

        /// <summary>
        /// Uses the same connection and level-3 checks as the print button, but runs the CAR
        /// report. It also anchors to the print button's bounds, not to this menu item.
        /// </summary>
        private void CARToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (DBHandler.isConnectedToDB())
            {
                if (selectedNode != null && selectedNode.Level == 3)
                {
                    CompanyTree.Focus();
                    CARReport(PrintButton.Bounds.X + 20, PrintButton.Bounds.Y + 100);
                }
                else
                {
                    MessageBox.Show(Utils.AppMessage("146"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
                }
            }
            else
            {
                MessageBox.Show(Utils.AppMessage("1"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
            }
        }

        /// <summary>
        /// Does the same as PrintButton_ButtonClick, so the menu item and the toolbar button
        /// produce the same audit report.
        /// </summary>
        private void AuditReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (DBHandler.isConnectedToDB())
            {
                if (selectedNode != null && selectedNode.Level == 3)
                {
                    CompanyTree.Focus();
                    AuditReport(PrintButton.Bounds.X + 20, PrintButton.Bounds.Y + 100);
                }
                else
                {
                    MessageBox.Show(Utils.AppMessage("146"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
                }
            }
            else
            {
                MessageBox.Show(Utils.AppMessage("1"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
            }
        }

        /// <summary>
        /// Does the same as the audit report handlers, but calls C1AuditReport.
        /// </summary>
        private void C1AuditReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (DBHandler.isConnectedToDB())
            {
                if (selectedNode != null && selectedNode.Level == 3)
                {
                    CompanyTree.Focus();
                    C1AuditReport(PrintButton.Bounds.X + 20, PrintButton.Bounds.Y + 100);
                }
                else
                {
                    MessageBox.Show(Utils.AppMessage("146"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
                }
            }
            else
            {
                MessageBox.Show(Utils.AppMessage("1"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
            }
        }

        /// <summary>
        /// Shows message 1 when no database is connected; when one is connected, the handler does
        /// nothing further.
        /// </summary>
        private void printAllRAsInThisFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!DBHandler.isConnectedToDB())
            {
                MessageBox.Show(Utils.AppMessage("1"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
            }
        }

        private void DataMonitoringButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Entering the picker marks the audit as changed, even if no date is then altered, but
        /// only while registerAuditChanges is set.
        /// </summary>
        private void NextRevisionDateDateTimePicker_Enter(object sender, EventArgs e)
        {
            if (registerAuditChanges)
            {
                auditChangesExist = true;
            }
        }

        /// <summary>
        /// Opens the PDF help file from the executable's folder through the shell's file
        /// association.
        /// </summary>
        private void HelpButton_Click(object sender, EventArgs e)
        {
            try
            {
                String helpfile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "SafetyAudithelp.pdf");
                System.Diagnostics.Process.Start(helpfile);
            }
            catch (Exception)
            {
                MessageBox.Show(String.Format(Utils.AppMessage("141"), "SafetyAudithelp.pdf"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Saves pending audit edits first and stops without disconnecting if that save fails, so
        /// unsaved work is never dropped silently. The UI is reset only when disconnectFromDB
        /// reports success.
        /// </summary>
        private void CloseFile()
        {
            if (auditChangesExist && currentAuditId > -1)
            {
                if (!UpdateAudit()) return;
            }

            if (DBHandler.disconnectFromDB())
            {
                this.Text = applicationTitle;
                AuditTabControl.Visible = false;
                ToggleShowTreeButton.Visible = false;
                CompanyTree.Nodes.Clear();
                // Shows the startup logo when it exists beside the application; otherwise the
                // image is cleared. In both cases the logo is sent behind the other controls.
                if (File.Exists(Path.Combine(Application.StartupPath, "Resources\\Images\\mfg.jpg")))
                {
                    BackgroundLogo.Image = Image.FromFile(Path.Combine(Application.StartupPath, "Resources\\Images\\mfg.jpg"));
                    BackgroundLogo.SendToBack();
                }
                else
                {
                    BackgroundLogo.Image = null;
                    BackgroundLogo.SendToBack();
                }
                UserNameLabel.Text = "";
                // Clears the copied project, site and audit nodes so nothing from the closed file
                // can be pasted into another one.
                copyProjectNode = null;
                copySiteNode = null;
                copyAuditNode = null;

                FillLanguageButton();
            }
        }

        /// <summary>
        /// Closes the file only when connected; otherwise shows message 1.
        /// </summary>
        private void CloseFileButton_Click(object sender, EventArgs e)
        {
            if (DBHandler.isConnectedToDB())
            {
                CloseFile();
            }
            else
            {
                MessageBox.Show(Utils.AppMessage("1"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion);
            }
        }

        /// <summary>
        /// The button's Tag string, "Hide" or "Show", records the panel state. Hiding sets the
        /// splitter to 0; showing restores the width kept in splitterDistance.
        /// </summary>
        private void ToggleShowLeftPanel()
        {
            // Saves the stored width before the splitter moves. It is written back after
            // SplitterDistance is set to 0, so the field still holds the width to restore on the
            // next Show.
            Int32 sDistance = splitterDistance;

            if (ToggleShowTreeButton.Tag.ToString() == "Hide")
            {
                CompanyTree.Visible = false;
                splitContainer1.SplitterDistance = 0;
                // Image 1 and tooltip text 43 belong to the hidden state; image 0 and text 44
                // belong to the shown state.
                ToggleShowTreeButton.Image = ToggleTreeViewImageList.Images[1];
                Utils.SetText(ToolTip1, ToggleShowTreeButton, "", "43");
                ToggleShowTreeButton.Tag = "Show";
                splitterDistance = sDistance;
            }
            else
            {
                CompanyTree.Visible = true;
                splitContainer1.SplitterDistance = splitterDistance;
                ToggleShowTreeButton.Image = ToggleTreeViewImageList.Images[0];
                Utils.SetText(ToolTip1, ToggleShowTreeButton, "", "44");
                ToggleShowTreeButton.Tag = "Hide";
            }

            // The audit area's width changes with the splitter, so the column header labels must
            // be realigned.
            RepositionAuditTitles();
        }

        private void ToggleShowTreeButton_Click(object sender, EventArgs e)
        {
            ToggleShowLeftPanel();
        }

        /// <summary>
        /// Saves pending audit edits before opening the language dialog. Unlike CloseFile, it does
        /// not check the result, so the dialog opens either way.
        /// </summary>
        private void ApplicationLabelsButton_Click(object sender, EventArgs e)
        {
            if(auditChangesExist && currentAuditId > -1)
            {
                UpdateAudit();
            }
            
            LanguagesForm languagesForm = new LanguagesForm();

            // Labels and fonts are reapplied only when the dialog closes with OK.
            if (languagesForm.ShowDialog() == DialogResult.OK)
            {
                ChangeLanguage(false);
                SetFont();
            }
        }

        /// <summary>
        /// Widens a combo box while its list is open so the longest item fits. The width starts at
        /// the current width, takes the widest item text plus a vertical scrollbar's width, and is
        /// capped at 600.
        /// </summary>
        private void aComboBox_DropDown(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            Int32 originalWidth = comboBox.Width;
            Int32 maxWidth = 0;

            // Example: width 150, items measuring 180 and 90, scrollbar 17. The candidates are 197
            // and 107, so the box becomes 197 wide; a 700-pixel item would be cut to 600.
            for (int i = 0; i < comboBox.Items.Count; ++i)
            {
                maxWidth = TextRenderer.MeasureText(comboBox.Items[i].ToString(), comboBox.Font).Width + SystemInformation.VerticalScrollBarWidth;
                if (maxWidth > originalWidth)
                {
                    originalWidth = maxWidth;
                }
            }
            if (originalWidth > 600)
            {
                originalWidth = 600;
            }
            comboBox.Size = new Size(originalWidth, 80);
        }

        /// <summary>
        /// Returns the combo box to the width of its section text box. Its Tag holds the section
        /// index.
        /// </summary>
        private void aSectionComboBox_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            comboBox.Width = aSectionTextBox[Convert.ToInt32(comboBox.Tag)].Width;
        }

        /// <summary>
        /// Tag is "section|subsection"; the two indices pick the subsection text box whose width
        /// the combo box takes back.
        /// </summary>
        private void aSubsectionComboBox_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            String[] subsec = comboBox.Tag.ToString().Split('|');
            comboBox.Width = aSubsectionTextBox[Convert.ToInt32(subsec[0])][Convert.ToInt32(subsec[1])].Width;
        }

        /// <summary>
        /// Tag is "section|subsection"; the combo box shrinks back to the FieldName column width of
        /// that subsection's fields grid.
        /// </summary>
        private void aFieldsComboBox_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            String[] fsd = comboBox.Tag.ToString().Split('|');
            comboBox.Width = aFieldsDataGrid[Convert.ToInt32(fsd[0])][Convert.ToInt32(fsd[1])].Columns["FieldName"].Width;
        }

        /// <summary>
        /// Same Tag format as the other drop-down handlers, restoring the width of the Rating
        /// column.
        /// </summary>
        private void aRatingsComboBox_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            String[] fsd = comboBox.Tag.ToString().Split('|');
            comboBox.Width = aFieldsDataGrid[Convert.ToInt32(fsd[0])][Convert.ToInt32(fsd[1])].Columns["Rating"].Width;
        }

        /// <summary>
        /// Same Tag format, restoring the width of the C1Progress column.
        /// </summary>
        private void aC1ProgressComboBox_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            String[] fsd = comboBox.Tag.ToString().Split('|');
            comboBox.Width = aFieldsDataGrid[Convert.ToInt32(fsd[0])][Convert.ToInt32(fsd[1])].Columns["C1Progress"].Width;
        }

        /// <summary>
        /// Same Tag format, restoring the width of the C1Deadline column.
        /// </summary>
        private void aC1DeadlinesComboBox_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            String[] fsd = comboBox.Tag.ToString().Split('|');
            comboBox.Width = aFieldsDataGrid[Convert.ToInt32(fsd[0])][Convert.ToInt32(fsd[1])].Columns["C1Deadline"].Width;
        }

        /// <summary>
        /// Double-clicking a Comments cell opens a comment editor. Double-clicking an Attachments
        /// cell opens the attachments dialog for that field row. Header cells and the new-row
        /// placeholder are ignored.
        /// </summary>
        private void aFieldsDataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGrid = (DataGridView)sender;

            if (e.ColumnIndex == (-1) || e.RowIndex == (-1) || dataGrid.Rows[e.RowIndex].IsNewRow) return;

            // The grid's Tag holds "section|subsection". These indices locate the panel that
            // positions the dialogs.
            String[] secSub = dataGrid.Tag.ToString().Split('|');
            Int32 sectionListIndex = Convert.ToInt32(secSub[0]);
            Int32 subsectionListIndex = Convert.ToInt32(secSub[1]);

            if (dataGrid.Columns[e.ColumnIndex].Name == "Comments")
            {
                // Marking the cell dirty before the dialog puts an editable cell into edit mode so
                // the new text can be committed afterwards.
                if (!dataGrid.Columns[e.ColumnIndex].ReadOnly)
                {
                    dataGrid.NotifyCurrentCellDirty(true);
                }
                String commentsText = "";
                if (dataGrid.CurrentCell.Value != null)
                {
                    commentsText = dataGrid.CurrentCell.Value.ToString();
                }
                String fieldName = "";
                if (dataGrid.Rows[e.RowIndex].Cells["FieldName"].Value != null)
                {
                    fieldName = dataGrid.Rows[e.RowIndex].Cells["FieldName"].Value.ToString();
                }
                // The editor opens 10 pixels inside the top-left corner of the subsection's field
                // panel, in screen coordinates. The column's ReadOnly flag is passed on so the
                // editor can show the text without allowing changes.
                Point pointPoint = auditPanel[sectionListIndex][subsectionListIndex][1].PointToScreen(Point.Empty);
                UserInputForm userInputForm = new UserInputForm(commentsText, fieldName, pointPoint.X + 10, pointPoint.Y + 10, dataGrid.Columns[e.ColumnIndex].ReadOnly);
                userInputForm.ShowDialog();
                if (!dataGrid.Columns[e.ColumnIndex].ReadOnly)
                {
                    // Ends any open edit, writes the returned text, and then ends and commits
                    // again so the grid keeps the new value. Read-only columns skip this, so their
                    // values stay unchanged.
                    dataGrid.EndEdit();
                    dataGrid.CurrentCell.Value = userInputForm.CommentsText.Text;
                    dataGrid.NotifyCurrentCellDirty(true);
                    dataGrid.EndEdit();
                    dataGrid.NotifyCurrentCellDirty(false);
                    dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
            else if (dataGrid.Columns[e.ColumnIndex].Name == "Attachments" && dataGrid.Rows[e.RowIndex].Cells["SectionId"].Value != null)
            {
                // The dialog is placed 430 pixels left of and 20 pixels below the clicked cell's
                // screen position.
                Point pointPoint = auditPanel[sectionListIndex][subsectionListIndex][1].PointToScreen(dataGrid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false).Location);
                AttachmentsForm attachmentsForm = new AttachmentsForm(currentAuditId, Convert.ToInt32(dataGrid.Rows[e.RowIndex].Cells["SectionId"].Value),
                                                                        Convert.ToInt32(dataGrid.Rows[e.RowIndex].Cells["SubsectionId"].Value),
                                                                        Convert.ToInt32(dataGrid.Rows[e.RowIndex].Cells["FieldId"].Value),
                                                                        dataGrid.Rows[e.RowIndex].Cells["FieldName"].Value.ToString(),
                                                                        Convert.ToInt32(dataGrid.Rows[e.RowIndex].Cells["Id"].Value),
                                                                        pointPoint.X - 430, pointPoint.Y + 20);
                attachmentsForm.ShowDialog();
                // After the dialog closes, the cell is refreshed with a fresh count from the
                // database, so additions and removals made in the dialog show up.
                dataGrid.Rows[e.RowIndex].Cells["Attachments"].Value = DBHandler.countAuditFieldAttachments(currentAuditId,
                                                                                            Convert.ToInt32(dataGrid.Rows[e.RowIndex].Cells["SectionId"].Value),
                                                                                            Convert.ToInt32(dataGrid.Rows[e.RowIndex].Cells["SubsectionId"].Value),
                                                                                            Convert.ToInt32(dataGrid.Rows[e.RowIndex].Cells["FieldId"].Value),
                                                                                            Convert.ToInt32(dataGrid.Rows[e.RowIndex].Cells["Id"].Value),
                                                                                            Globals.CurrentLanguage);
            }
        }

        /// <summary>
        /// Lines up the section, subsection and field header labels with the first audit panels.
        /// Each field column title box is then placed over its grid column, shifted by the grid's
        /// horizontal scroll. It returns at once when no audit panels exist.
        /// </summary>
        private void RepositionAuditTitles()
        {
            if (auditSectionPanel == null)
            {
                return;
            }

            aSectionLabel.Left = auditSectionPanel[0].Left;
            aSectionLabel.Width = auditSectionPanel[0].Width;

            aSubsectionLabel.Left = auditPanel[0][0][0].Left;
            aSubsectionLabel.Width = auditPanel[0][0][0].Width;

            aFieldsLabel.Left = auditPanel[0][0][1].Left;
            aFieldsLabel.Width = auditPanel[0][0][1].Width;

            // Column titles depend on the first fields grid, so they are set only when at least
            // one grid exists.
            if (aFieldsDataGrid.Count > 0)
            {
                aFieldDescriptionLabel.Left = aFieldsLabel.Left;
                // The description header spans the description column plus the row header, less a
                // 2-pixel gap. FieldBackPanel takes the remaining width to its right.
                aFieldDescriptionLabel.Width = auditFieldDescriptionWidth + aFieldsDataGrid[0][0].RowHeadersWidth - 2;

                FieldBackPanel.Left = aFieldDescriptionLabel.Left + aFieldDescriptionLabel.Width + 2;
                FieldBackPanel.Width = auditPanel[0][0][1].Width - aFieldDescriptionLabel.Width - 2;

                // Builds an ordered list of title box names with their widths, each 2 pixels
                // narrower than its column. Entry 0 is the description label, which was placed
                // above, so the loop below starts at 1.
                tbType[] tbName = new tbType[50];
                Int32 tbIndex = 0;
                tbName[tbIndex++] = new tbType() { tbName = "aFieldDescriptionLabel", tbLeft = aFieldsLabel.Left, tbWidth = auditFieldDescriptionWidth + aFieldsDataGrid[0][0].RowHeadersWidth - 2 };

                // A negative offset equal to the horizontal scroll moves the first column title
                // left as the grid scrolls.
                Int32 offset = 0 - aFieldsDataGrid[0][0].HorizontalScrollingOffset;
                if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                {
                    tbName[tbIndex++] = new tbType() { tbName = "aFieldC1ComplianceLabel", tbLeft = offset, tbWidth = auditC1ComplianceWidth - 2 };
                    tbName[tbIndex++] = new tbType() { tbName = "aFieldFindingsLabel", tbLeft = 0, tbWidth = auditFindingsWidth - 2 };
                    tbName[tbIndex++] = new tbType() { tbName = "aFieldC1ProgressLabel", tbLeft = 0, tbWidth = auditC1ProgressWidth - 2 };
                }
                else
                {
                    tbName[tbIndex++] = new tbType() { tbName = "aFieldFindingsLabel", tbLeft = 0 - aFieldsDataGrid[0][0].HorizontalScrollingOffset, tbWidth = auditFindingsWidth - 2 };
                }
                tbName[tbIndex++] = new tbType() { tbName = "aFieldRatingsLabel", tbLeft = 0, tbWidth = auditRatingWidth - 2 };
                if(Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                {
                    tbName[tbIndex++] = new tbType() { tbName = "aFieldC1ResponsibleLabel", tbLeft = offset, tbWidth = auditC1ResponsibleWidth - 2 };
                    tbName[tbIndex++] = new tbType() { tbName = "aFieldC1DeadlineLabel", tbLeft = 0, tbWidth = auditC1DeadlineWidth - 2 };
                    tbName[tbIndex++] = new tbType() { tbName = "aFieldC1CompletionDateLabel", tbLeft = 0, tbWidth = auditC1CompletionDateWidth - 2 };
                }
                // With recommendations turned off in settings, this title gets width 0. The next
                // title is then placed with no gap, so it takes over that space.
                tbName[tbIndex++] = new tbType() { tbName = "aFieldRecommendationLabel", tbLeft = 0, tbWidth = Globals.Settings.Recommendations ? auditRecommendationWidth - 2 : 0 };
                tbName[tbIndex++] = new tbType() { tbName = "aFieldCommentsLabel", tbLeft = 0, tbWidth = auditCommentsWidth - 2 };
                tbName[tbIndex++] = new tbType() { tbName = "aFieldReferencesLabel", tbLeft = 0, tbWidth = auditReferencesWidth - 2 };
                tbName[tbIndex++] = new tbType() { tbName = "aAttachmentsNumLabel", tbLeft = 0, tbWidth = auditAttachmentsNumWidth - 2 };

                // The first title is placed at its scroll offset. Each later title starts at the
                // previous title's left plus its width plus a 2-pixel gap when that width is above
                // 0, replacing the tbLeft set in the list. Example: scroll 30, findings width 200,
                // no Custom1 customization; findings sits at -30 and is 198 wide, and ratings
                // starts at 170.
                for (Int32 i = 1; i < tbIndex; i++)
                {
                    // Title boxes are found by name anywhere among the form's child controls. A
                    // name with no match is skipped.
                    Control[] foundControls = this.Controls.Find(tbName[i].tbName, true);
                    if (foundControls.Length != 0)
                    {
                        TextBox tBox = foundControls[0] as TextBox;
                        tBox.Left = tbName[i].tbLeft;
                        tBox.Width = tbName[i].tbWidth;
                        if (i > 1)
                        {
                            tbName[i].tbLeft = tbName[i - 1].tbLeft + tbName[i - 1].tbWidth + ((tbName[i - 1].tbWidth > 0) ? 2 : 0);
                            if (tBox.Left > auditPanel[0][0][1].Width)
                            {
                                tBox.Width = 0;
                            }
                            else if (tBox.Left + tBox.Width > auditPanel[0][0][1].Width)
                            {
                                tBox.Width = auditPanel[0][0][1].Width - tBox.Left;
                            }
                        }
                        tBox.Left = tbName[i].tbLeft;
                    }
                }
            }
        }

        /// <summary>
        /// Scrolling the audit panel moves the grids, so the titles are realigned.
        /// </summary>
        private void AssessmentBackPanel_Scroll(object sender, ScrollEventArgs e)
        {
            RepositionAuditTitles();
        }

        /// <summary>
        /// Replaces the default Tab and Shift+Tab focus order around the audit sections and the
        /// grid editors. Returning true swallows the key; any case not handled here falls through
        /// to the base processing.
        /// </summary>
        protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Tab || keyData == (Keys.Tab | Keys.Shift))
            {
                if (aSectionTextBox != null)
                {
                    for (int i = 0; i < aSectionTextBox.Count; i++)
                    {
                        if (aSectionTextBox[i].Focused)
                        {
                            // Shift+Tab from a section box jumps to the fields grid of the
                            // previous section's last subsection. On the first section the key is
                            // swallowed and focus stays put.
                            if (keyData == (Keys.Tab | Keys.Shift))
                            {
                                if (i > 0)
                                {
                                    aFieldsDataGrid[i - 1][aSubsectionTextBox[i - 1].Count() - 1].Focus();
                                }
                                return true;
                            }
                            else if (keyData == Keys.Tab)
                            {
                                // Tab from a section box goes to that section's first subsection
                                // box.
                                aSubsectionTextBox[i][0].Focus();
                                return true;
                            }
                        }
                    }
                }

                // While the function combo box has focus, Shift+Tab moves the participants grid's
                // current cell to the Company column of the same row. In every case focus goes
                // back to the grid and the key is swallowed.
                if (AuditFunctionsComboBox.Focused)
                {
                    if (keyData == (Keys.Tab | Keys.Shift))
                    {
                        AuditParticipantsDataGrid.CurrentCell = AuditParticipantsDataGrid.CurrentRow.Cells["Company"];
                    }
                    else if (Keys.Tab == keyData)
                    {
                        // Tab only moves the cell when the current column is AuditFunction. If the
                        // row has no Id or is the last row, it stays on the same row's FirstName.
                        if (AuditParticipantsDataGrid.Columns[AuditParticipantsDataGrid.CurrentCell.ColumnIndex].Name == "AuditFunction")
                        {
                            int rIdx = AuditParticipantsDataGrid.CurrentRow.Index;
                            // When the current row has an Id value and a next row exists, Tab
                            // from the function column moves to the first name of the next row.
                            if (AuditParticipantsDataGrid.CurrentRow.Cells["Id"].Value != null && rIdx + 1 < AuditParticipantsDataGrid.Rows.Count)
                            {
                                ++rIdx;
                            }
                            AuditParticipantsDataGrid.CurrentCell = AuditParticipantsDataGrid.Rows[rIdx].Cells["FirstName"];
                        }
                    }
                    AuditParticipantsDataGrid.Focus();
                    return true;
                }

                // For the date picker over the participants grid, Tab and Shift+Tab move one
                // column right or left in the current row. Focus then returns to the grid.
                if (dateTimePicker1.Focused)
                {
                    if (keyData == (Keys.Tab | Keys.Shift))
                    {
                        AuditParticipantsDataGrid.CurrentCell = AuditParticipantsDataGrid.CurrentRow.Cells[(AuditParticipantsDataGrid.CurrentCell.ColumnIndex) - 1];
                    }
                    else if (Keys.Tab == keyData)
                    {
                        AuditParticipantsDataGrid.CurrentCell = AuditParticipantsDataGrid.CurrentRow.Cells[AuditParticipantsDataGrid.CurrentCell.ColumnIndex + 1];
                    }
                    AuditParticipantsDataGrid.Focus();
                    return true;
                }

                // The completion date picker's Tag gives "section|subsection" for the fields grid
                // it edits. Tab and Shift+Tab move that grid's current cell one column.
                if (C1CompletionDateTimePicker.Focused)
                {
                    String[] invokeTag = C1CompletionDateTimePicker.Tag.ToString().Split('|');
                    Int32 sectionListIndex = Convert.ToInt32(invokeTag[0]);
                    Int32 subsectionListIndex = Convert.ToInt32(invokeTag[1]);
                    if (keyData == (Keys.Tab | Keys.Shift))
                    {
                        aFieldsDataGrid[sectionListIndex][subsectionListIndex].CurrentCell = aFieldsDataGrid[sectionListIndex][subsectionListIndex].CurrentRow.Cells[(aFieldsDataGrid[sectionListIndex][subsectionListIndex].CurrentCell.ColumnIndex) - 1];
                    }
                    else if (Keys.Tab == keyData)
                    {
                        aFieldsDataGrid[sectionListIndex][subsectionListIndex].CurrentCell = aFieldsDataGrid[sectionListIndex][subsectionListIndex].CurrentRow.Cells[aFieldsDataGrid[sectionListIndex][subsectionListIndex].CurrentCell.ColumnIndex + 1];
                    }
                    aFieldsDataGrid[sectionListIndex][subsectionListIndex].Focus();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Acts only while the status label is shown as a link. Activation is forced when neither
        /// the current nor the older activation file exists.
        /// </summary>
        private void ActivationStatusLabel_Click(object sender, EventArgs e)
        {
            if (ActivationStatusLabel.IsLink)
            {
                Boolean forceActivation = !File.Exists(Globals.ActivationFile) && !File.Exists(Globals.OldActivationFile);
                ActivationForm activationForm = new ActivationForm(appDeactivationCode, forceActivation);
                // On OK the activation state is evaluated again. The success message is shown only
                // if the application is now activated, with text 23b for a trial and 23 otherwise.
                if (activationForm.ShowDialog() == DialogResult.OK)
                {
                    HandleActivationStatus();
                    if (applicationActivated)
                    {
                        MessageBox.Show(Utils.AppMessage(activationForm.isTrialStatus ? "23b" : "23"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        /// The grid's Tag "section|subsection" tells DeleteAFieldRow which field list the row
        /// belongs to. Deletion is cancelled when that call returns false.
        /// </summary>
        private void aFieldsDataGrid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            DataGridView dataGrid = (DataGridView)sender;
            String[] invokeTag = dataGrid.Tag.ToString().Split('|');
            Int32 sectionListIndex = Convert.ToInt32(invokeTag[0]);
            Int32 subsectionListIndex = Convert.ToInt32(invokeTag[1]);
            e.Cancel = !DeleteAFieldRow(sectionListIndex, subsectionListIndex);
        }

        private void AboutButton_Click(object sender, EventArgs e)
        {
            AboutForm aboutForm = new AboutForm();
            aboutForm.ShowDialog();
        }

        /// <summary>
        /// Changing the legislation marks the audit as changed only while registerAuditChanges is
        /// set.
        /// </summary>
        private void LegislationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (registerAuditChanges)
            {
                auditChangesExist = true;
            }
        }

        /// <summary>
        /// Saves pending audit edits before a tree branch collapses. The result is not checked, so
        /// the collapse goes ahead either way.
        /// </summary>
        private void CompanyTree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (selectedNode != null)
            {
                if (auditChangesExist && currentAuditId > -1)
                {
                    UpdateAudit();
                }
            }
        }

        /// <summary>
        /// Saves pending audit edits before a branch expands, the same way as on collapse.
        /// </summary>
        private void CompanyTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (selectedNode != null)
            {
                if (auditChangesExist && currentAuditId > -1)
                {
                    UpdateAudit();
                }
            }
        }
    }
}
