/*
 * Runs the questionnaire editor on the main form. Each section is a panel, and each subsection row
 * below it holds a group of panels plus its own DataGridView of fields; AdjustRowHeight stacks all
 * of these vertically with 2-pixel gaps. The grid handlers keep column widths and horizontal
 * scroll equal across every grid, saving widths into AppSettings. They also show overlay combo
 * boxes and a date picker for editing and save a changed row when the user leaves it. Grids, combo
 * boxes, text boxes and menu items find their position through a "section|subsection" string in
 * Tag or Name. The flags registerAuditChanges, gridWidthChangeAct and
 * registerQuestionnaireNavigation switch whole handlers off while the code itself changes
 * controls.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using System.Windows.Input;
using WindowsInput;
using Word = Microsoft.Office.Interop.Word;

namespace SafetyAudit
{
    #region Form Events

    public partial class MainForm : Form
    {
        /// <summary>
        /// Recomputes the height of one subsection row and then moves every later row and section
        /// so they stack without overlap. Worked example: the section text box has Top 3 and Height
        /// 20, so the minimum starts at 23. A subsection text box 40 high raises minRecHeight to
        /// 40. A grid 60 high gives minPanelHeight 65. The row panels then get a minimum height of
        /// 45 and an actual height of 65, and the grid is set to 60. A subsectionIndex of -1 skips
        /// every per-row step and only refits the section panel and restacks the later sections.
        /// </summary>
        private void AdjustRowHeight(int sectionIndex, int subsectionIndex, bool changeThePanelsSize = true)
        {
            int sectRecIndex = sectionIndex;
            int subRecIndex = subsectionIndex;

            // The flag stays false for the whole relayout and is set back to true only at the end.
            panelResizeAct = false;

            // Mimimum heights
            int minRecHeight = aSectionTextBox[sectRecIndex].Top + aSectionTextBox[sectRecIndex].Height;
            int minPanelHeight = minRecHeight;
            // The subsection box is compared by its Height alone, while the section box counts its
            // Top as well.
            if (subRecIndex > -1 && aSubsectionTextBox[sectRecIndex][subRecIndex].Height > minRecHeight)
            {
                minRecHeight = aSubsectionTextBox[sectRecIndex][subRecIndex].Height;
            }
            // The grid needs 5 more pixels than its own height, and the grid is later sized back
            // to minPanelHeight - 5.
            if (subRecIndex > -1 && aFieldsDataGrid[sectRecIndex][subRecIndex].Height > minPanelHeight)
            {
                minPanelHeight = aFieldsDataGrid[sectRecIndex][subRecIndex].Height + 5;
            }
            // The add-subsection button lives in the first panel of whichever row currently holds
            // it, and that row must be tall enough to show the button's bottom edge.
            if (subRecIndex > -1 && auditPanel[sectRecIndex][subRecIndex][0].Contains(AddSubsectionButton[sectRecIndex]))
            {
                if (AddSubsectionButton[sectRecIndex].Top + AddSubsectionButton[sectRecIndex].Height > minRecHeight)
                {
                    minRecHeight = AddSubsectionButton[sectRecIndex].Top + AddSubsectionButton[sectRecIndex].Height;
                }
            }

            // Every panel in the row gets the same minimum height, so the columns of one row stay
            // level.
            for (int j = 0; subRecIndex > -1 && j < auditPanel[sectRecIndex][subRecIndex].Count; j++)
            {
                auditPanel[sectRecIndex][subRecIndex][j].MinimumSize = new Size(0, minRecHeight + 5);
            }
            // The panel height never falls below the record height, so the text boxes and button
            // always fit.
            if (minPanelHeight < minRecHeight)
            {
                minPanelHeight = minRecHeight;
            }

            if (changeThePanelsSize)
            {
                if (subRecIndex > -1)
                {
                    for (int i = 0; i < auditPanel[sectRecIndex][subRecIndex].Count(); i++)
                    {
                        auditPanel[sectRecIndex][subRecIndex][i].Height = minPanelHeight;
                    }
                    // The grid is kept 5 pixels shorter than its panels, which balances the +5
                    // added when the grid set the panel height.
                    aFieldsDataGrid[sectRecIndex][subRecIndex].Height = minPanelHeight - 5;

                    // Each later row in this section is placed 2 pixels under the row above it,
                    // column by column, so a taller row pushes everything below it down.
                    for (int j = subRecIndex + 1; j < auditPanel[sectRecIndex].Count(); j++)
                    {
                        for (int i = 0; i < auditPanel[sectRecIndex][j].Count(); i++)
                        {
                            auditPanel[sectRecIndex][j][i].Top = auditPanel[sectRecIndex][j - 1][i].Top + auditPanel[sectRecIndex][j - 1][i].Height + 2;
                        }
                    }
                    // The section panel grows to reach the bottom of its last row. The next
                    // statements then set the height to the exact span regardless.
                    if (auditSectionPanel[sectRecIndex].Height < auditPanel[sectRecIndex][auditPanel[sectRecIndex].Count - 1][0].Top + auditPanel[sectRecIndex][auditPanel[sectRecIndex].Count - 1][0].Height)
                    {
                        auditSectionPanel[sectRecIndex].Height = auditPanel[sectRecIndex][auditPanel[sectRecIndex].Count - 1][0].Top + auditPanel[sectRecIndex][auditPanel[sectRecIndex].Count - 1][0].Height;
                    }
                }

                // The section's height is the distance from the top of its first row to the bottom
                // of its last row, measured on the first panel column. That makes this height both
                // the minimum and the actual height.
                auditSectionPanel[sectRecIndex].MinimumSize = new Size(0, auditPanel[sectRecIndex][auditPanel[sectRecIndex].Count() - 1][0].Top + auditPanel[sectRecIndex][auditPanel[sectRecIndex].Count - 1][0].Height - auditPanel[sectRecIndex][0][0].Top);
                auditSectionPanel[sectRecIndex].Height = auditSectionPanel[sectRecIndex].MinimumSize.Height;

                // Every later section is moved under the one above it. Its first row is aligned
                // with the section's top, and its remaining rows are stacked 2 pixels apart, the
                // same way as above.
                for (int j = sectRecIndex + 1; j < auditSectionPanel.Count(); j++)
                {
                    auditSectionPanel[j].Top = auditSectionPanel[j - 1].Top + auditSectionPanel[j - 1].Height + 2;
                    for (int i = 0; i < auditPanel[j][0].Count(); i++)
                    {
                        auditPanel[j][0][i].Top = auditSectionPanel[j].Top;
                    }
                    for (int k = 1; k < auditPanel[j].Count(); k++)
                    {
                        for (int i = 0; i < auditPanel[j][k].Count(); i++)
                        {
                            auditPanel[j][k][i].Top = auditPanel[j][k - 1][i].Top + auditPanel[j][k - 1][i].Height + 2;
                        }
                    }
                }
            }

            panelResizeAct = true;
        }

        /// <summary>
        /// Keeps the floating field-name combo box as wide as the FieldName column of the grid
        /// being resized, but only while that combo box is shown and fieldsComboAct is set.
        /// </summary>
        private void aFieldsDataGrid_Resize(object sender, EventArgs e)
        {
            if (fieldsComboAct)
            {
                if (this.aFieldsComboBox.Visible)
                {
                    DataGridView aFieldGrid = (DataGridView)sender;
                    aFieldsComboBox.Width = aFieldGrid.Columns["FieldName"].Width;
                }
            }
        }

        /// <summary>
        /// Runs when a user drags a column edge. It saves the new width and applies it to the same
        /// column in every grid, so all subsection grids line up with each other and with the
        /// titles.
        /// </summary>
        private void aFieldsDataGrid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (gridWidthChangeAct)
            {
                DataGridView aFieldGrid = (DataGridView)sender;
                string[] indexes = aFieldGrid.Tag.ToString().Split('|');
                int rowSectIndex = Convert.ToInt32(indexes[0]);
                int rowSubSectIndex = Convert.ToInt32(indexes[1]);

                // Setting widths on the other grids, including the sender, raises this event
                // again. Clearing the flag first stops those nested calls from running the handler
                // again.
                gridWidthChangeAct = false;
                string columnName = e.Column.Name;
                switch (columnName)
                {
                    case "FieldName":
                        auditFieldDescriptionWidth = e.Column.Width;
                        // Each column has its own AppSettings key, and that key must already
                        // exist: the indexer returns null for a missing key. Columns with other
                        // names skip this storage step but are still copied to all grids below.
                        configManager.AppSettings.Settings["AuditFieldDescriptionWidth"].Value = auditFieldDescriptionWidth.ToString();
                        break;
                    case "C1Compliance":
                        auditC1ComplianceWidth = e.Column.Width;
                        configManager.AppSettings.Settings["AuditC1ComplianceWidth"].Value = auditC1ComplianceWidth.ToString();
                        break;
                    case "Findings":
                        auditFindingsWidth = e.Column.Width;
                        configManager.AppSettings.Settings["AuditFindingsWidth"].Value = auditFindingsWidth.ToString();
                        break;
                    case "C1Progress":
                        auditC1ProgressWidth = e.Column.Width;
                        configManager.AppSettings.Settings["AuditC1ProgressWidth"].Value = auditC1ProgressWidth.ToString();
                        break;
                    case "Rating":
                        auditRatingWidth = e.Column.Width;
                        configManager.AppSettings.Settings["AuditRatingWidth"].Value = auditRatingWidth.ToString();
                        break;
                    case "C1Responsible":
                        auditC1ResponsibleWidth = e.Column.Width;
                        configManager.AppSettings.Settings["AuditC1ResponsibleWidth"].Value = auditC1ResponsibleWidth.ToString();
                        break;
                    case "C1Deadline":
                        auditC1DeadlineWidth = e.Column.Width;
                        configManager.AppSettings.Settings["AuditC1DeadlineWidth"].Value = auditC1DeadlineWidth.ToString();
                        break;
                    case "C1CompletionDate":
                        auditC1CompletionDateWidth = e.Column.Width;
                        configManager.AppSettings.Settings["AuditC1CompletionDateWidth"].Value = auditC1CompletionDateWidth.ToString();
                        break;
                    case "Recommendation":
                        auditRecommendationWidth = e.Column.Width;
                        configManager.AppSettings.Settings["AuditRecommendationWidth"].Value = auditRecommendationWidth.ToString();
                        break;
                    case "Comments":
                        auditCommentsWidth = e.Column.Width;
                        configManager.AppSettings.Settings["AuditCommentsWidth"].Value = auditCommentsWidth.ToString();
                        break;
                    case "References":
                        auditReferencesWidth = e.Column.Width;
                        configManager.AppSettings.Settings["AuditReferencesWidth"].Value = auditReferencesWidth.ToString();
                        break;
                    case "Attachments":
                        auditAttachmentsNumWidth = e.Column.Width;
                        configManager.AppSettings.Settings["AuditAttachmentsNumWidth"].Value = auditAttachmentsNumWidth.ToString();
                        break;
                }

                // The column is looked up by name in every grid, so every grid must have a column
                // with this name.
                for (int i = 0; i < aFieldsDataGrid.Count; i++)
                {
                    for (int j = 0; j < aFieldsDataGrid[i].Count; j++)
                    {
                        aFieldsDataGrid[i][j].Columns[e.Column.Name].Width = e.Column.Width;
                    }
                }
                RepositionAuditTitles();

                gridWidthChangeAct = true;
            }
        }

        /// <summary>
        /// Runs only while registerAuditChanges is set, so values filled in by code are not treated
        /// as user edits. For the field-name and rating columns, and for the Custom1 progress and
        /// deadline columns, it opens the matching overlay combo box for the edited cell.
        /// </summary>
        private void aFieldsDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if(registerAuditChanges)
            {
                DataGridView senderGrid = (DataGridView)sender;
                string[] indexes = senderGrid.Tag.ToString().Split('|');
                        int rowSectIndex = Convert.ToInt32(indexes[0]);
                int rowSubSectIndex = Convert.ToInt32(indexes[1]);

                if (aFieldsDataGrid[rowSectIndex][rowSubSectIndex].Columns[e.ColumnIndex].Name == "FieldName")
                {
                    displayAFieldsCombo(senderGrid, e.RowIndex, e.ColumnIndex);
                }
                if (aFieldsDataGrid[rowSectIndex][rowSubSectIndex].Columns[e.ColumnIndex].Name == "Rating")
                {
                    displayARatingsCombo(senderGrid, e.RowIndex, e.ColumnIndex);
                }
                // The progress and deadline columns only have combo boxes in the Custom1
                // customization.
                if(Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                {
                    if (aFieldsDataGrid[rowSectIndex][rowSubSectIndex].Columns[e.ColumnIndex].Name == "C1Progress")
                    {
                        displayAC1ProgressCombo(senderGrid, e.RowIndex, e.ColumnIndex);
                    }
                    if (aFieldsDataGrid[rowSectIndex][rowSubSectIndex].Columns[e.ColumnIndex].Name == "C1Deadline")
                    {
                        // deadlinesComboAct separately gates the deadline combo box.
                        if (deadlinesComboAct)
                        {
                            displayAC1DeadlinesCombo(senderGrid, e.RowIndex, e.ColumnIndex);
                        }
                    }
                }
                // Any edit marks the row as changed, and RowLeave later saves rows marked this
                // way. Writing RowChanged raises this event again for that column, and this check
                // keeps the second call from writing it once more.
                if (aFieldsDataGrid[rowSectIndex][rowSubSectIndex].Columns[e.ColumnIndex].Name != "RowChanged")
                {
                    senderGrid.Rows[e.RowIndex].Cells["RowChanged"].Value = "True";
                }
            }
        }

        /// <summary>
        /// On horizontal scroll, the rating, progress and deadline combo boxes and the
        /// completion-date picker are hidden. The field-name combo box is left alone.
        /// </summary>
        private void aFieldsDataGrid_Scroll(object sender, ScrollEventArgs e)
        {
            if(e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                if (aRatingsComboBox.Visible)
                {
                    aRatingsComboBox.Visible = false;
                }
                    if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                {
                    if (aC1ProgressComboBox.Visible)
                    {
                        aC1ProgressComboBox.Visible = false;
                    }
                    if (aC1DeadlinesComboBox.Visible)
                    {
                        aC1DeadlinesComboBox.Visible = false;
                    }
                    if(C1CompletionDateTimePicker.Visible)
                    {
                        C1CompletionDateTimePicker.Visible = false;
                    }
                }

                DataGridView aFieldGrid = (DataGridView)sender;
                string[] indexes = aFieldGrid.Tag.ToString().Split('|');
                int rowSectIndex = Convert.ToInt32(indexes[0]);
                int rowSubSectIndex = Convert.ToInt32(indexes[1]);
                // The sender's offset is copied to every other grid, so all rows scroll their
                // columns together and the column titles can be repositioned against a single
                // offset.
                int currentHorizontalScrollOff = aFieldsDataGrid[rowSectIndex][rowSubSectIndex].HorizontalScrollingOffset;
                // This walks auditPanel's shape to index aFieldsDataGrid, so both must have the
                // same number of sections and subsections.
                for (int i = 0; i < auditPanel.Count; i++)
                {
                    for (int j = 0; j < auditPanel[i].Count; j++)
                    {
                        if (i != rowSectIndex || j != rowSubSectIndex)
                        {
                            aFieldsDataGrid[i][j].HorizontalScrollingOffset = currentHorizontalScrollOff;
                        }
                    }
                }
                RepositionAuditTitles();
            }
        }

        /// <summary>
        /// Grows a grid to fit all its rows. For example, three rows of 22 pixels with a 25-pixel
        /// header need 66 + 25 + 2 = 93 pixels. Growing the grid then refits the row that holds it.
        /// </summary>
        private void aFieldsDataGrid_RowHeightChanged(object sender, DataGridViewRowEventArgs e)
        {
            DataGridView senderGrid = (DataGridView)sender;
            string[] indexes = senderGrid.Tag.ToString().Split('|');
            int rowSectIndex = Convert.ToInt32(indexes[0]);
            int rowSubSectIndex = Convert.ToInt32(indexes[1]);
            int gridHeight = 0;
            for(int i = 0; i < senderGrid.RowCount; i++)
            {
                gridHeight += senderGrid.Rows[i].Height;
            }
            // The grid is only made larger here unless forceResizeRows is set. With that flag it
            // is also shrunk to the exact fit.
            if(senderGrid.Height < gridHeight + senderGrid.ColumnHeadersHeight + 2 || forceResizeRows)
            {
                senderGrid.Height = gridHeight + senderGrid.ColumnHeadersHeight + 2;
                AdjustRowHeight(rowSectIndex, rowSubSectIndex);
            }
        }
        /// <summary>
        /// Saves the splitter position under the SplitDistance key each time the splitter moves.
        /// </summary>
        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            splitterDistance = e.SplitX;
            configManager.AppSettings.Settings["SplitDistance"].Value = splitterDistance.ToString();
        }

        /// <summary>
        /// Sizes a grid as the first row's height times the row count, plus 20. For example, 4 rows
        /// of 22 pixels give 108. This assumes all rows are the same height. With zero rows the
        /// height is left unchanged.
        /// </summary>
        private void aAuditDataGrid_RowsAddedOrRemoved(DataGridView dg)
        {
            if (dg.Rows.Count > 0)
            {
                dg.Height = (dg.Rows[0].Height * dg.Rows.Count) + 20;
            }
            // The row layout is refreshed only while changes are being registered. While sections
            // are being built, the outer code handles the layout.
            if (registerAuditChanges)
            {
                string[] indexes = dg.Tag.ToString().Split('|');
                int rowSectIndex = Convert.ToInt32(indexes[0]);
                int rowSubSectIndex = Convert.ToInt32(indexes[1]);
                AdjustRowHeight(rowSectIndex, rowSubSectIndex);
            }
        }

        private void aAuditDataGrid_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {

        }

        private void aAuditDataGrid_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {

        }

        /// <summary>
        /// Each overlay combo box's Tag holds "section|subsection". When the box loses focus it
        /// hides itself and hands focus back to the grid it was editing. The three handlers below
        /// work the same way.
        /// </summary>
        private void aFieldsComboBox_Leave(object sender, EventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            string[] indexes = cbo.Tag.ToString().Split('|');
            int rowSectIndex = Convert.ToInt32(indexes[0]);
            int rowSubSectIndex = Convert.ToInt32(indexes[1]);
            cbo.Visible = false;
            aFieldsDataGrid[rowSectIndex][rowSubSectIndex].Focus();
        }
        private void aRatingsComboBox_Leave(object sender, EventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            string[] indexes = cbo.Tag.ToString().Split('|');
            int rowSectIndex = Convert.ToInt32(indexes[0]);
            int rowSubSectIndex = Convert.ToInt32(indexes[1]);
            cbo.Visible = false;
            aFieldsDataGrid[rowSectIndex][rowSubSectIndex].Focus();
        }
        private void aC1ProgressComboBox_Leave(object sender, EventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            string[] indexes = cbo.Tag.ToString().Split('|');
            int rowSectIndex = Convert.ToInt32(indexes[0]);
            int rowSubSectIndex = Convert.ToInt32(indexes[1]);
            cbo.Visible = false;
            aFieldsDataGrid[rowSectIndex][rowSubSectIndex].Focus();
        }
        private void aC1DeadlinesComboBox_Leave(object sender, EventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            string[] indexes = cbo.Tag.ToString().Split('|');
            int rowSectIndex = Convert.ToInt32(indexes[0]);
            int rowSubSectIndex = Convert.ToInt32(indexes[1]);
            cbo.Visible = false;
            aFieldsDataGrid[rowSectIndex][rowSubSectIndex].Focus();
        }

        /// <summary>
        /// Replays a key press through InputSimulator. Keys values match Windows virtual-key codes,
        /// so the code can be cast straight to VirtualKeyCode.
        /// </summary>
        private void SendKeyDown(Keys keyCode)
        {
            Key key;
            try
            {
                // The WinForms key name is parsed as a WPF Key name. A name with no WPF
                // counterpart throws and becomes Key.None.
                key = (Key)Enum.Parse(typeof(Key), keyCode.ToString());
            }
            catch
            {
                key = Key.None;
            }
            // The WPF name is parsed back into Keys. A key that round-trips keeps its code, and
            // Key.None becomes Keys.None.
            VirtualKeyCode vkCode = (VirtualKeyCode)(int)(Keys)Enum.Parse(typeof(Keys), key.ToString());
            InputSimulator.SimulateKeyDown(vkCode);
        }

        /// <summary>
        /// While a section or subsection text box has focus, typing a key other than Tab, arrows or
        /// Shift opens that row's picker combo box instead of typing into the box. Only the first
        /// focused box is handled, and the handler returns right after it.
        /// </summary>
        private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (aSectionTextBox != null)
            {
                for(int i = 0; i < aSectionTextBox.Count; i++)
                {
                    if (aSectionTextBox[i].Focused)
                    {
                        // this for the navigation thru the questionnaire
                        if (e.KeyCode != Keys.Tab && e.KeyCode != Keys.Up && e.KeyCode != Keys.Down && e.KeyCode != Keys.Left && e.KeyCode != Keys.Right && e.KeyCode != Keys.ShiftKey)
                        {
                            // The key is swallowed here. It is then sent again after the combo box
                            // has been filled, so it reaches the control that has focus at that
                            // point.
                            e.Handled = true;
                            // A row with no entry in aAuditSections yet uses -1 as its section id.
                            int sectionId = -1;
                            if (aAuditSections != null && aAuditSections.Count > i)
                            {
                                sectionId = aAuditSections[i].SectionId;
                            }
                            FillSectionsComboBox(i, currentAuditId, sectionId);
                            SendKeyDown(e.KeyCode);
                        }
                        // Navigation keys fall through to this return without being handled, so
                        // they keep their normal behaviour.
                        return;
                    }
                }
            }
            if (aSubsectionTextBox != null)
            {
                for (int i = 0; i < aSubsectionTextBox.Count; i++)
                {
                    if (aSubsectionTextBox[i] != null)
                    {
                        for (int j = 0; j < aSubsectionTextBox[i].Count; j++)
                        {
                            if (aSubsectionTextBox[i][j].Focused)
                            {
                                // this for the navigation thru the questionnaire
                                if (e.KeyCode != Keys.Tab && e.KeyCode != Keys.Up && e.KeyCode != Keys.Down && e.KeyCode != Keys.Left && e.KeyCode != Keys.Right && e.KeyCode != Keys.ShiftKey)
                                {
                                    e.Handled = true;
                                    int sectionId = -1;
                                    int subsectionId = -1;
                                    // A subsection row with no saved record falls back to its
                                    // section's id and uses -1 as the subsection id. If no section
                                    // id is known, the combo box is not filled, but the key is
                                    // still replayed.
                                    if (aAuditSubsections != null && aAuditSubsections.Count > i && aAuditSubsections[i].Count > j)
                                    {
                                        sectionId = aAuditSubsections[i][j].SectionId;
                                        subsectionId = aAuditSubsections[i][j].SubsectionId;
                                    }
                                    else if (aAuditSections != null && aAuditSections.Count > i)
                                    {
                                        sectionId = aAuditSections[i].SectionId;
                                    }
                                    if (sectionId > -1)
                                    {
                                        FillSubsectionsComboBox(i, j, currentAuditId, sectionId, subsectionId);
                                    }
                                    SendKeyDown(e.KeyCode);
                                }
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The menu item's Name holds the grid's "section|subsection" tag. The row is removed from
        /// the grid only when DeleteAFieldRow returns true. The row used is the grid's current row,
        /// which CellMouseDown set to the row that was right-clicked.
        /// </summary>
        private void MenuDeleteAFieldHandler(object sender, EventArgs e)
        {
            string[] indexes = ((ToolStripMenuItem)sender).Name.ToString().Split('|');
            int sectionIndex = Convert.ToInt32(indexes[0]);
            int subsectionIndex = Convert.ToInt32(indexes[1]);

            if (DeleteAFieldRow(sectionIndex, subsectionIndex))
            {
                aFieldsDataGrid[sectionIndex][subsectionIndex].Rows.RemoveAt(aFieldsDataGrid[sectionIndex][subsectionIndex].CurrentRow.Index);
            }

        }

        /// <summary>
        /// Opens the progress history dialog modally for the Id of the current row.
        /// </summary>
        private void MenuC1ProgressHistoryHandler(object sender, EventArgs e)
        {
            string[] indexes = ((ToolStripMenuItem)sender).Name.ToString().Split('|');
            int sectionIndex = Convert.ToInt32(indexes[0]);
            int subsectionIndex = Convert.ToInt32(indexes[1]);
            C1ProgressHistoryForm frm = new C1ProgressHistoryForm(Convert.ToInt32(aFieldsDataGrid[sectionIndex][subsectionIndex].Rows[aFieldsDataGrid[sectionIndex][subsectionIndex].CurrentRow.Index].Cells["Id"].Value));
            frm.ShowDialog();

        }

        /// <summary>
        /// Right-clicking a data row makes the clicked cell current and shows a new context menu at
        /// the cursor. Clicks on the column header row (index -1) are ignored.
        /// </summary>
        private void aFieldsDataGrid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView senderGrid = (DataGridView)sender;

            if (e.RowIndex != -1 && e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                senderGrid.Focus();
                // A click on the row header has column -1, so the first cell is made current
                // instead.
                DataGridViewCell parentItem = senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex == -1 ? 0 : e.ColumnIndex];
                senderGrid.CurrentCell = parentItem;
                System.Drawing.Point cursor = senderGrid.PointToClient(System.Windows.Forms.Cursor.Position);
                ContextMenuStrip menu = new ContextMenuStrip();
                // The grid's Tag is passed as the item's Name. This is how the menu handlers find
                // the grid again.
                menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Delete", "136"), null, MenuDeleteAFieldHandler, senderGrid.Tag.ToString()));
                // The progress history entry appears only in Custom1, and only when the clicked
                // column is C1Progress.
                if(Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 && senderGrid.Columns[senderGrid.CurrentCell.ColumnIndex].Name == "C1Progress")
                {
                    menu.Items.Add(new ToolStripMenuItem(Utils.AppLabel("Progress Change History", "C1-13a") + "...", null, MenuC1ProgressHistoryHandler, senderGrid.Tag.ToString()));
                }
                menu.Show(senderGrid, cursor);
            }
        }

        /// <summary>
        /// In the C1CompletionDate column, starting an edit toggles the shared date picker, whose
        /// Tag holds "section|subsection|row". A second begin-edit on the row the picker is open
        /// for writes the picked date into the cell and closes the picker. Otherwise the picker is
        /// opened for this cell.
        /// </summary>
        private void aFieldsDataGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridView senderGrid = (DataGridView)sender;
            if(e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                if (senderGrid.Columns[e.ColumnIndex].Name == "C1CompletionDate")
                {
                    string[] indexes = senderGrid.Tag.ToString().Split('|');
                    int rowSectIndex = Convert.ToInt32(indexes[0]);
                    int rowSubSectIndex = Convert.ToInt32(indexes[1]);
                    // The picker must be visible and belong to this grid, which means the section
                    // and subsection parts of its Tag match.
                    if (C1CompletionDateTimePicker.Visible && C1CompletionDateTimePicker.Tag != null && C1CompletionDateTimePicker.Tag.ToString().Split('|')[0] == rowSectIndex.ToString() && C1CompletionDateTimePicker.Tag.ToString().Split('|')[1] == rowSubSectIndex.ToString())
                    {
                        if (C1CompletionDateTimePicker.Tag.ToString().Split('|')[2] == e.RowIndex.ToString())
                        {
                            aFieldsDataGrid[rowSectIndex][rowSubSectIndex].Rows[e.RowIndex].Cells[e.ColumnIndex].Value = C1CompletionDateTimePicker.Value.ToShortDateString();
                            C1CompletionDateTimePicker.Visible = false;
                            // Resetting the tag to "||" gives three empty parts, which never equal
                            // a row index, so the next edit opens the picker again instead of
                            // writing.
                            C1CompletionDateTimePicker.Tag = "||";
                            aFieldsDataGrid[rowSectIndex][rowSubSectIndex].Focus();
                            return;
                        }
                    }
                    // The picker is offered only for rows that have a non-empty Id.
                    if (senderGrid.CurrentRow.Cells["Id"].Value != null && senderGrid.CurrentRow.Cells["Id"].Value.ToString() != "")
                    {
                        ShowC1CompletionDateTimePicker(rowSectIndex, rowSubSectIndex, e.RowIndex, e.ColumnIndex);
                    }
                }
            }
        }
        /// <summary>
        /// Records which section, subsection and field row has focus. This runs only while
        /// navigation tracking is on, and the column titles are then realigned to that grid.
        /// </summary>
        private void aFieldsDataGrid_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (registerQuestionnaireNavigation)
            {
                DataGridView aFieldGrid = (DataGridView)sender;
                string[] indexes = aFieldGrid.Tag.ToString().Split('|');
                curSectionRow = Convert.ToInt32(indexes[0]);
                curSubsectionRow = Convert.ToInt32(indexes[1]);
                curFieldRow = e.RowIndex;
                RepositionAuditTitles();
            }
        }

        /// <summary>
        /// Saves the row being left, using its FieldId and FieldName, through updateAuditField.
        /// </summary>
        private void aFieldsDataGrid_RowLeave(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView senderGrid = (DataGridView)sender;
            string[] indexes = senderGrid.Tag.ToString().Split('|');
            int rowSectIndex = Convert.ToInt32(indexes[0]);
            int rowSubSectIndex = Convert.ToInt32(indexes[1]);
            // The pending edit is committed first so that the values read below, including
            // RowChanged, include the last keystrokes. Mono ends the edit before RowLeave and its
            // CommitEdit writes the cell's value again even outside edit mode, which would mark
            // every row left as changed.
            if (senderGrid.IsCurrentCellInEditMode)
                senderGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            // Only rows that have a FieldId other than -1 and are marked RowChanged "True" are
            // written. Rows that were never edited, or that have no field, are skipped.
            if (senderGrid.Rows[e.RowIndex].Cells["FieldId"].Value != null && Convert.ToInt32(senderGrid.Rows[e.RowIndex].Cells["FieldId"].Value) != -1 && senderGrid.Rows[e.RowIndex].Cells["RowChanged"].Value != null && senderGrid.Rows[e.RowIndex].Cells["RowChanged"].Value.ToString() == "True")
            {
                updateAuditField(rowSectIndex, rowSubSectIndex, Convert.ToInt32(senderGrid.Rows[e.RowIndex].Cells["FieldId"].Value), senderGrid.Rows[e.RowIndex].Cells["FieldName"].Value.ToString(), e.RowIndex);
            }
        }

        /// <summary>
        /// Adds an empty section row, but only while the number of panel rows equals the number of
        /// entries in aAuditSections.
        /// </summary>
        private void AddSectionButton_Click(object sender, EventArgs e)
        {
            if (auditPanel.Count == aAuditSections.Count)
            {
                // Change registration is off while the row is built, so the CellValueChanged and
                // RowsAddedOrRemoved handlers ignore the new controls.
                registerAuditChanges = false;
                CreateAuditSectionRecord(currentAuditId, aAuditSections.Count, null, true);
                // Layout is resumed without forcing an immediate layout pass.
                QuestionnaireTabPage.ResumeLayout(false);
                aSectionTextBox[auditPanel.Count - 1].Focus();
                // -1 means the new row has no section yet, and the combo box's Tag records which
                // row it belongs to for aSectionTextBox_Click.
                FillSectionsComboBox(auditPanel.Count - 1, currentAuditId, -1);
                aSectionComboBox.Tag = (auditPanel.Count - 1).ToString();
                aSectionComboBox.Focus();
                registerAuditChanges = true;
            }
        }

        /// <summary>
        /// Adds an empty subsection under the section named by the button's Tag, but only while
        /// that section's panel row count equals its saved subsection count.
        /// </summary>
        private void AddSubsectionButton_Click(object sender, EventArgs e)
        {
            int sectionIndex = Convert.ToInt32(((Button)sender).Tag);
            if (auditPanel[sectionIndex].Count == aAuditSubsections[sectionIndex].Count)
            {
                registerAuditChanges = false;
                CreateAuditSubsectionRecord(currentAuditId, sectionIndex, aAuditSubsections[sectionIndex].Count, null, true, true);
                // Both the previously last row and the new row are resized, because
                // AdjustRowHeight sizes a row partly by whether it holds AddSubsectionButton. When
                // the section had no rows before, Count - 2 is -1, and only the section-level
                // layout runs.
                AdjustRowHeight(sectionIndex, auditPanel[sectionIndex].Count - 2);
                AdjustRowHeight(sectionIndex, auditPanel[sectionIndex].Count - 1);
                QuestionnaireTabPage.ResumeLayout(false);
                aSubsectionTextBox[sectionIndex][auditPanel[sectionIndex].Count - 1].Focus();
                FillSubsectionsComboBox(sectionIndex, auditPanel[sectionIndex].Count - 1, currentAuditId, aAuditSections[sectionIndex].SectionId, -1);
                // The combo box's Tag uses the same "section|subsection" form as the text boxes,
                // so aSubsectionTextBox_Click can compare the two as strings.
                aSubsectionComboBox.Tag = sectionIndex + "|" + (auditPanel[sectionIndex].Count - 1).ToString();
                aSubsectionComboBox.Focus();
                registerAuditChanges = true;
            }
        }

        /// <summary>
        /// A click on the row the section combo box is already open for closes it. A click on any
        /// other row fills the combo box for that row, using -1 when the row has no saved section.
        /// </summary>
        private void aSectionTextBox_Click(object sender, EventArgs e)
        {
            int rowSectIndex = Convert.ToInt32(((System.Windows.Forms.TextBox)sender).Tag);
            int comboRowIndex = Convert.ToInt32(aSectionComboBox.Tag);
            if (aSectionComboBox.Visible && comboRowIndex == rowSectIndex)
            {
                aSectionComboBox.Visible = false;
                return;
            }
            int sectionId = -1;
            if (aAuditSections != null && aAuditSections.Count > rowSectIndex)
            {
                sectionId = aAuditSections[rowSectIndex].SectionId;
            }
            FillSectionsComboBox(rowSectIndex, currentAuditId, sectionId);
        }

        /// <summary>
        /// Entering a section box moves the navigation position to that section and clears the
        /// subsection and field rows to -1.
        /// </summary>
        private void aSectionTextBox_Enter(object sender, EventArgs e)
        {
            if (registerQuestionnaireNavigation)
            {
                TextBox textBox = (TextBox)sender;
                curSectionRow = Convert.ToInt32(textBox.Tag);
                curSubsectionRow = -1;
                curFieldRow = -1;
            }
        }

        /// <summary>
        /// The menu item's Name holds only the section index.
        /// </summary>
        private void MenuDeleteASectionHandler(object sender, EventArgs e)
        {
            int sectionIndex = Convert.ToInt32(((ToolStripMenuItem)sender).Name);
            deleteAuditSection(sectionIndex);
        }

        /// <summary>
        /// The section combo box simply hides itself when it loses focus.
        /// </summary>
        private void aSectionComboBox_Leave(object sender, EventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            cbo.Visible = false;
        }
        /// <summary>
        /// Works like the section version: clicking the row whose combo box is open closes it.
        /// Otherwise the combo box is filled with the row's saved ids, or with its section id and
        /// -1 for an unsaved row. If no section id is known, nothing happens.
        /// </summary>
        private void aSubsectionTextBox_Click(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            string[] indexes = textBox.Tag.ToString().Split('|');
            int rowSectIndex = Convert.ToInt32(indexes[0]);
            int rowSubSectIndex = Convert.ToInt32(indexes[1]);
            // The Tags are compared as whole strings, so "1|2" matches only the same section and
            // subsection.
            if (aSubsectionComboBox.Visible && aSubsectionComboBox.Tag.ToString() == textBox.Tag.ToString())
            {
                aSubsectionComboBox.Visible = false;
                return;
            }
            int sectionId = -1;
            int subsectionId = -1;
            if (aAuditSubsections[rowSectIndex] != null && aAuditSubsections[rowSectIndex].Count > rowSubSectIndex)
            {
                sectionId = aAuditSubsections[rowSectIndex][rowSubSectIndex].SectionId;
                subsectionId = aAuditSubsections[rowSectIndex][rowSubSectIndex].SubsectionId;
            }
            else if (aAuditSections != null && aAuditSections.Count > rowSectIndex)
            {
                sectionId = aAuditSections[rowSectIndex].SectionId;
            }
            if (sectionId > -1)
            {
                FillSubsectionsComboBox(rowSectIndex, rowSubSectIndex, currentAuditId, sectionId, subsectionId);
            }

        }
        /// <summary>
        /// Entering a subsection box sets the section and subsection positions and clears the field
        /// row to -1.
        /// </summary>
        private void aSubsectionTextBox_Enter(object sender, EventArgs e)
        {
            if (registerQuestionnaireNavigation)
            {
                TextBox textBox = (TextBox)sender;
                string[] indexes = textBox.Tag.ToString().Split('|');
                curSectionRow = Convert.ToInt32(indexes[0]);
                curSubsectionRow = Convert.ToInt32(indexes[1]);
                curFieldRow = -1;
            }
        }

        private void MenuDeleteASubsectionHandler(object sender, EventArgs e)
        {
            string[] indexes = ((ToolStripMenuItem)sender).Name.Split('|');
            int sectionIndex = Convert.ToInt32(indexes[0]);
            int subsectionIndex = Convert.ToInt32(indexes[1]);
            deleteAuditSubsection(sectionIndex, subsectionIndex);
        }

        private void aSubsectionComboBox_Leave(object sender, EventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            cbo.Visible = false;
        }
        /// <summary>
        /// The clicked item's text must be a whole number, because Convert.ToInt32 throws on text
        /// such as "9.5".
        /// </summary>
        private void FontSizeButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            Globals.CurrentFontSize = Convert.ToInt32(e.ClickedItem.Text);
            // Size 8 is replaced with 8.25, the usual default point size for WinForms fonts.
            if(Globals.CurrentFontSize == 8f)
            {
                Globals.CurrentFontSize = 8.25f;
            }
            SetFont();
            // The company tree is rebuilt only while a database connection is open.
            if(DBHandler.isConnectedToDB())
            {
                BuildCompanyTree(false);
            }
        }
        #endregion

        /// <summary>
        /// Writes a label into a Word range in the national language, followed by the English
        /// label. The English part gets no space before it, while the first part gets spaceBefore.
        /// If only one language has text, that text is written alone. If neither has text, the
        /// range is left untouched. extraStr is appended only when both labels exist.
        /// </summary>
        private void SetCellLabel2LinesById(Word.Range cellRng, String labelId, int spaceBefore, string extraStr = "")
        {
            if (NatApplicationLabels[labelId] == "" && ENGApplicationLabels[labelId] == "")
            {
                return;
            }
            // For example, a national "X" with English "Y" writes "X" and then appends "Y". An
            // empty national label with English "Y" writes "Y" alone.
            string label = "";
            string label2 = "";
            label = NatApplicationLabels[labelId];
            if (label == "")
            {
                label = ENGApplicationLabels[labelId];
            }
            else
            {
                label2 = ENGApplicationLabels[labelId];
            }

            cellRng.Text = label;
            // rng refers to the same Range object as cellRng, so SetRange below also narrows the
            // caller's range to the appended part.
            Word.Range rng = cellRng;
            rng.ParagraphFormat.SpaceBefore = spaceBefore;
            if (label2 != "")
            {
                // The end is saved before appending, so that the narrowed range covers only the
                // English text and only that text loses its space-before.
                int prevEnd = rng.End;
                cellRng.Text = cellRng.Text + label2 + extraStr;
                rng.SetRange(prevEnd, rng.End);
                rng.ParagraphFormat.SpaceBefore = 0;
            }
        }
        /// <summary>
        /// Works the same way as SetCellLabel2LinesById, except that the two labels are passed in
        /// directly and no extra text is appended.
        /// </summary>
        private void SetCellLabel2Lines(Word.Range cellRng, String natLabel, String ENGLabel, int spaceBefore)
        {
            if (natLabel == "" && ENGLabel == "")
            {
                return;
            }
            string label = "";
            string label2 = "";
            label = natLabel;
            if (label == "")
            {
                label = ENGLabel;
            }
            else
            {
                label2 = ENGLabel;
            }

            cellRng.Text = label;
            Word.Range rng = cellRng;
            rng.ParagraphFormat.SpaceBefore = spaceBefore;
            if (label2 != "")
            {
                int prevEnd = rng.End;
                cellRng.Text = cellRng.Text + label2;
                rng.SetRange(prevEnd, rng.End);
                rng.ParagraphFormat.SpaceBefore = 0;
            }
        }
        /// <summary>
        /// Counts saved rows in every grid that still lack findings or a rating, and shows a single
        /// warning with that count. It changes no data and returns nothing.
        /// </summary>
        private void CheckIncompleteFields()
        {
            int errorFields = 0;
            for (int i = 0; i < aFieldsDataGrid.Count; i++)
            {
                for (int j = 0; j < aFieldsDataGrid[i].Count; j++)
                {
                    for (int k = 0; k < aFieldsDataGrid[i][j].Rows.Count; k++)
                    {
                        bool compliance = false;
                        // Only Custom1 reads the compliance checkbox. In other customizations
                        // compliance stays false, so every saved row needs both findings and a
                        // rating.
                        if(Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                        {
                            DataGridViewCheckBoxCell complianceCell = aFieldsDataGrid[i][j].Rows[k].Cells["C1Compliance"] as DataGridViewCheckBoxCell;
                            if(complianceCell.Value != null)
                            {
                                compliance = Convert.ToBoolean(complianceCell.Value);
                            }
                        }
                        // Rows without an Id and rows checked as compliant are never counted.
                        if (aFieldsDataGrid[i][j].Rows[k].Cells["Id"].Value != null && !compliance)
                        {
                            if (aFieldsDataGrid[i][j].Rows[k].Cells["Findings"].Value == null || aFieldsDataGrid[i][j].Rows[k].Cells["Findings"].Value.ToString() == "" || aFieldsDataGrid[i][j].Rows[k].Cells["Rating"].Value == null || aFieldsDataGrid[i][j].Rows[k].Cells["Rating"].Value.ToString() == "")
                            {
                                errorFields += 1;
                            }
                        }
                    }
                }
            }
            // The count is inserted into message "130". When nothing is missing, no message is
            // shown.
            if (errorFields > 0)
            {
                System.Windows.Forms.MessageBox.Show(string.Format(Utils.AppMessage("130"), errorFields.ToString()), Utils.AppMessage("SafetyAudit"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
    }
}
