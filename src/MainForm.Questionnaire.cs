/*
 * Builds and maintains the questionnaire area of the main form, where each audit section is a
 * panel on AuditBackPanel and each of its subsections is a row of two panels: one for the
 * subsection name and one for the fields grid. FillAuditData clears the area and calls
 * CreateAuditSectionRecord once per section, which calls CreateAuditSubsectionRecord once per
 * subsection. Those calls append to parallel collections indexed by section and subsection, so
 * they must run in ascending index order. auditPanel_Resize keeps column widths and row heights
 * aligned across all panels when one is resized. The tree, tab and closing handlers save pending
 * changes tracked by auditChangesExist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Drawing.Printing;
using System.Collections.ObjectModel;

namespace SafetyAudit
{
    public partial class MainForm : Form
    {

        /// <summary>
        /// Appends one section at index sectionInd, with its name box, its Add button and all its
        /// subsection rows; a null section gives one blank section with one blank row.
        /// </summary>
        private void CreateAuditSectionRecord(int auditId, int sectionInd, SafetyAuditTypes.AuditSectionType section, bool enabled) {
            // Cleared while the section's controls are built and set back to true at the end; each
            // CreateAuditSubsectionRecord call also sets it back to true when it finishes.
            gridWidthChangeAct = false;

            // Every per-section collection gets a new entry here and is then read at [sectionInd],
            // so sectionInd must equal the count before this call.
            auditSectionPanel.Add(new Panel());
            auditPanel.Add(new Collection<Collection<Panel>>());
            rcSectionPanel.Add(new ResizeableControl(auditSectionPanel[sectionInd]));

            rcPanel.Add(new Collection<Collection<ResizeableControl>>());
            aAuditSubsections.Add(new List<SafetyAuditTypes.AuditSubsectionType>());
            int locationX = 2;
            int locationY = 1;
            // Later sections sit 2 px below the previous one; for example, a previous panel at Top
            // 1 with Height 200 puts this one at Top 203.
            if (sectionInd > 0) {
                locationY = auditSectionPanel[sectionInd - 1].Top +
                    auditSectionPanel[sectionInd - 1].Height + 2;
            }
            // The first section uses the stored name width and a height of 200; later sections
            // copy the previous panel's size, so all sections stay the same width.
            int auditSectionPanelWidth = auditSectionNameWidth;
            if (sectionInd > 0) {
                auditSectionPanelWidth = auditSectionPanel[sectionInd - 1].Width;
            }
            int auditSectionPanelHeight = 200;
            if (sectionInd > 0) {
                auditSectionPanelHeight = auditSectionPanel[sectionInd - 1].Height;
            }
            auditSectionPanel[sectionInd].Location = new Point(locationX, locationY);
            auditSectionPanel[sectionInd].Size =
                new Size(auditSectionPanelWidth, auditSectionPanelHeight);
            auditSectionPanel[sectionInd].BackColor = Globals.ABackColor;
            auditSectionPanel[sectionInd].TabIndex = 0;
            auditSectionPanel[sectionInd].TabStop = false;
            auditSectionPanel[sectionInd].BorderStyle = BorderStyle.None;
            // A plain index with no '|' is how auditPanel_Resize tells a section panel from a
            // subsection panel.
            auditSectionPanel[sectionInd].Tag = sectionInd.ToString();
            auditSectionPanel[sectionInd].Resize += new EventHandler(auditPanel_Resize);
            auditSectionPanel[sectionInd].Click += new EventHandler(AuditBackPanel_Click);
            AuditBackPanel.Controls.Add(auditSectionPanel[sectionInd]);

            TextBox auditSectionTextBox = new TextBox();
            auditSectionTextBox.Anchor =
                ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            auditSectionTextBox.Location = new Point(3, 0);
            auditSectionTextBox.Multiline = true;
            auditSectionTextBox.Size = new Size(auditSectionPanel[sectionInd].Width - 4, 60);
            auditSectionTextBox.TabIndex = 0;
            auditSectionTextBox.ReadOnly = true;
            auditSectionTextBox.BackColor = Color.White;
            auditSectionTextBox.Font = new Font("Microsoft Sans Serif", Globals.CurrentFontSize,
                FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
            // This tag is an int, unlike the string tags on the panels and the subsection boxes.
            auditSectionTextBox.Tag = sectionInd;
            // When enabled is false, the box gets no click or enter handlers and no Delete menu.
            if (enabled) {
                auditSectionTextBox.Click += new EventHandler(aSectionTextBox_Click);
                auditSectionTextBox.Enter += new EventHandler(aSectionTextBox_Enter);
                // Mono's TextBox keeps its own edit menu, which would be shown instead of the strip.
                auditSectionTextBox.ContextMenu = null;
                auditSectionTextBox.ContextMenuStrip = new ContextMenuStrip();
                // The menu item's Name carries the section index as a string.
                auditSectionTextBox.ContextMenuStrip.Items.Add(new System.Windows.Forms.ToolStripMenuItem(
                        Utils.AppLabel("Delete", "136"), null, MenuDeleteASectionHandler, sectionInd.ToString()));
            }
            aSectionTextBox.Add(auditSectionTextBox);
            auditSectionPanel[sectionInd].Controls.Add(auditSectionTextBox);

            string sectionName = "";
            // A null section leaves the name box empty.
            if (section != null) {
                int aSectionId = section.SectionId;
                sectionName = section.SectionName;
            }
            aSectionTextBox[sectionInd].Text = sectionName;
            aSectionComboBox.Visible = false;

            // Per-section lists for subsection boxes, grids and current grid rows;
            // CreateAuditSubsectionRecord appends to them, so they must exist before it runs.
            aSubsectionTextBox.Add(new Collection<TextBox>());
            aFieldsDataGrid.Add(new Collection<DataGridView>());
            currentFieldRow.Add(new Collection<int>());
            // The button is only created and styled here; CreateAuditSubsectionRecord places it in
            // a row's name panel when its addButton argument is true.
            AddSubsectionButton.Add(new Button());
            AddSubsectionButton[sectionInd].AutoSize = true;
            AddSubsectionButton[sectionInd].Cursor = Cursors.Default;
            AddSubsectionButton[sectionInd].FlatAppearance.BorderSize = 0;
            AddSubsectionButton[sectionInd].FlatAppearance.MouseDownBackColor = Color.Silver;
            AddSubsectionButton[sectionInd].FlatAppearance.MouseOverBackColor = Color.Silver;
            AddSubsectionButton[sectionInd].FlatStyle = FlatStyle.Flat;
            AddSubsectionButton[sectionInd].Image = AddSectionButton.Image;
            AddSubsectionButton[sectionInd].Size = new Size(125, 20);
            AddSubsectionButton[sectionInd].TabIndex = 28;
            AddSubsectionButton[sectionInd].Text = "Add";
            AddSubsectionButton[sectionInd].TextImageRelation = TextImageRelation.ImageBeforeText;
            AddSubsectionButton[sectionInd].UseVisualStyleBackColor = true;
            AddSubsectionButton[sectionInd].Tag = sectionInd.ToString();
            AddSubsectionButton[sectionInd].Font = new Font(AddSubsectionButton[sectionInd].Font, FontStyle.Regular);
            Utils.SetText(ToolTip1, AddSubsectionButton[sectionInd], "90", "90");
            AddSubsectionButton[sectionInd].Click += new EventHandler(AddSubsectionButton_Click);

            // A new section, or a stored one with no subsections, still gets one blank row that
            // carries the Add button.
            if (section == null) {
                CreateAuditSubsectionRecord(auditId, sectionInd, 0, null, true, true);
            }
            else {
                // Rows are ordered by SubsectionId, so list position, row index and panel tags all
                // follow id order.
                aAuditSubsections[sectionInd] = DBHandler.readAuditSubsections(auditId, section.SectionId,
                    Globals.CurrentLanguage, "").OrderBy(o => o.SubsectionId).ToList();
                if (aAuditSubsections[sectionInd].Count == 0) {
                    CreateAuditSubsectionRecord(auditId, sectionInd, 0, null, true, true);
                }
                else {
                    bool lastRecord;
                    // Only the last row passes addButton as true, so the Add button ends up under
                    // the last subsection.
                    for (int subsectionInd = 0; subsectionInd < aAuditSubsections[sectionInd].Count; subsectionInd++) {
                        lastRecord = false;
                        if (subsectionInd == aAuditSubsections[sectionInd].Count - 1) {
                            lastRecord = true;
                        }
                        CreateAuditSubsectionRecord(auditId, sectionInd, subsectionInd,
                            aAuditSubsections[sectionInd][subsectionInd], lastRecord, true);
                    }
                }
            }
            gridWidthChangeAct = true;
        }

        /// <summary>
        /// Appends row subsectionInd to section sectionInd: a name panel with a text box, and a
        /// fields panel with a grid filled by FillAFieldsGrid. When addButton is true, the
        /// section's Add button is moved under this row.
        /// </summary>
        private void CreateAuditSubsectionRecord(int auditId, int sectionInd, int subsectionInd,
            SafetyAuditTypes.AuditSubsectionType subsection, bool addButton, bool enabled) {

            gridWidthChangeAct = false;

            // Index 0 is the name panel and index 1 the fields panel; both stay hidden until the
            // row is fully laid out.
            Collection<Panel> auditSubsectionPanels = new Collection<Panel>();
            for (int ind = 0; ind < 2; ind++) {
                auditSubsectionPanels.Add(new Panel());
                auditSubsectionPanels[ind].Visible = false;
                auditSubsectionPanels[ind].Click += new EventHandler(AuditBackPanel_Click);
            }

            // The row is appended and then read back at [subsectionInd], so rows must be created
            // in order starting at 0.
            auditPanel[sectionInd].Add(auditSubsectionPanels);
            Collection<ResizeableControl> rcAuditSubsectionPanel = new Collection<ResizeableControl>();
            for (int ind = 0; ind < 2; ind++) {
                // One ResizeableControl per panel, kept in rcPanel in the same order as the
                // panels.
                rcAuditSubsectionPanel.Add(new ResizeableControl(auditPanel[sectionInd][subsectionInd][ind]));
            }
            rcPanel[sectionInd].Add(rcAuditSubsectionPanel);

            // The first row starts 2 px right of the section panel; for example, Left 2 with Width
            // 150 gives 154. Later rows copy the previous row's Left and sit 2 px below it.
            int locationX = auditSectionPanel[sectionInd].Left + auditSectionPanel[sectionInd].Width + 2;
            if (subsectionInd > 0) {
                locationX = auditPanel[sectionInd][subsectionInd - 1][0].Left;
            }
            int locationY = auditSectionPanel[sectionInd].Top;
            if (subsectionInd > 0) {
                locationY = auditPanel[sectionInd][subsectionInd - 1][0].Top +
                    auditPanel[sectionInd][subsectionInd - 1][0].Height + 2;
            }
            // The first row uses the stored name width and a height of 100; later rows copy the
            // previous row's name panel.
            int auditSubsectionNamePanelWidth = auditSubsectionNameWidth;
            if (subsectionInd > 0) {
                auditSubsectionNamePanelWidth = auditPanel[sectionInd][subsectionInd - 1][0].Width;
            }
            int auditSubsectionNamePanelHeight = 100;
            if (subsectionInd > 0) {
                auditSubsectionNamePanelHeight = auditPanel[sectionInd][subsectionInd - 1][0].Height;
            }
            auditPanel[sectionInd][subsectionInd][0].Location = new Point(locationX, locationY);
            auditPanel[sectionInd][subsectionInd][0].Size =
                new Size(auditSubsectionNamePanelWidth, auditSubsectionNamePanelHeight);
            auditPanel[sectionInd][subsectionInd][0].BackColor = Globals.ABackColor;
            auditPanel[sectionInd][subsectionInd][0].TabIndex = 0;
            auditPanel[sectionInd][subsectionInd][0].TabStop = false;
            auditPanel[sectionInd][subsectionInd][0].BorderStyle = BorderStyle.None;
            // The "section|subsection|panel" tag is split by auditPanel_Resize to find this panel
            // in auditPanel.
            auditPanel[sectionInd][subsectionInd][0].Tag = sectionInd.ToString() + "|" + subsectionInd.ToString() + "|0";
            auditPanel[sectionInd][subsectionInd][0].Resize += new EventHandler(auditPanel_Resize);
            AuditBackPanel.Controls.Add(auditPanel[sectionInd][subsectionInd][0]);

            TextBox auditSubsectionTextBox = new TextBox();
            auditSubsectionTextBox.Anchor =
                ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            auditSubsectionTextBox.Location = new Point(3, 0);
            auditSubsectionTextBox.Multiline = true;
            auditSubsectionTextBox.Size = new Size(auditPanel[sectionInd][subsectionInd][0].Width - 4, 60);
            auditSubsectionTextBox.TabIndex = 0;
            auditSubsectionTextBox.ReadOnly = true;
            auditSubsectionTextBox.BackColor = Color.White;
            auditSubsectionTextBox.Font = new Font("Microsoft Sans Serif", Globals.CurrentFontSize,
                FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
            // The tag here is a "section|subsection" string; the Delete menu item's Name below
            // uses the same form.
            auditSubsectionTextBox.Tag = sectionInd.ToString() + "|" + subsectionInd.ToString();
            if (enabled) {
                auditSubsectionTextBox.Click += new EventHandler(aSubsectionTextBox_Click);
                auditSubsectionTextBox.Enter += new EventHandler(aSubsectionTextBox_Enter);
                auditSubsectionTextBox.ContextMenu = null;
                auditSubsectionTextBox.ContextMenuStrip = new ContextMenuStrip();
                auditSubsectionTextBox.ContextMenuStrip.Items.Add(new System.Windows.Forms.ToolStripMenuItem(
                        Utils.AppLabel("Delete", "136"), null, MenuDeleteASubsectionHandler,
                        sectionInd.ToString() + "|" + subsectionInd.ToString()));
            }
            aSubsectionTextBox[sectionInd].Add(auditSubsectionTextBox);
            auditPanel[sectionInd][subsectionInd][0].Controls.Add(auditSubsectionTextBox);

            // Ids stay -1 when there is no subsection record.
            int currSectionId = -1; int currSubsectionId = -1; string subsectionName = "";
            if (subsection != null) {
                currSectionId = subsection.SectionId;
                currSubsectionId = subsection.SubsectionId;
                subsectionName = subsection.SubsectionName;
            }
            // Only the first row of the first section gets ids 0 and 0 instead of -1; every other
            // blank row keeps -1 when the grid is filled.
            if (currSubsectionId == -1 && sectionInd == 0 && subsectionInd == 0) {
                currSectionId = 0;
                currSubsectionId = 0;
            }
            aSubsectionTextBox[sectionInd][subsectionInd].Text = subsectionName;
            aSubsectionComboBox.Visible = false;

            // Each grid starts 60 px high and has a current-row entry of 0, appended in step with
            // the grid list.
            DataGridView auditFieldsDataGrid = new DataGridView();
            auditFieldsDataGrid.Height = 60;
            aFieldsDataGrid[sectionInd].Add(auditFieldsDataGrid);
            currentFieldRow[sectionInd].Add(0);
            auditPanel[sectionInd][subsectionInd][1].Controls.Add(auditFieldsDataGrid);
            // The grid is filled while the fields panel is still hidden, unpositioned and at its
            // default size.
            FillAFieldsGrid(auditId, currSectionId, currSubsectionId, sectionInd, subsectionInd, enabled);

            // The fields panel sits 2 px right of the name panel; later rows copy the previous
            // row's fields panel Left.
            locationX = auditPanel[sectionInd][subsectionInd][0].Left +
                auditPanel[sectionInd][subsectionInd][0].Width + 2;
            if (subsectionInd > 0) {
                locationX = auditPanel[sectionInd][subsectionInd - 1][1].Left;
            }
            // For the first row, locationY is still the section panel's Top.
            if (subsectionInd > 0) {
                locationY = auditPanel[sectionInd][subsectionInd][0].Top;
            }
            int auditFieldsPanelWidthWidth = auditFieldsPanelWidth;
            if (subsectionInd > 0) {
                auditFieldsPanelWidthWidth = auditPanel[sectionInd][subsectionInd - 1][1].Width;
            }
            // The first row's fields panel reuses the name panel height of 100; later rows copy
            // the previous fields panel's height.
            if (subsectionInd > 0) {
                auditSubsectionNamePanelHeight = auditPanel[sectionInd][subsectionInd - 1][1].Height;
            }
            auditPanel[sectionInd][subsectionInd][1].Location = new Point(locationX, locationY);
            auditPanel[sectionInd][subsectionInd][1].Size =
                new Size(auditFieldsPanelWidthWidth, auditSubsectionNamePanelHeight);
            auditPanel[sectionInd][subsectionInd][1].BackColor = Globals.ABackColor;
            auditPanel[sectionInd][subsectionInd][1].TabIndex = 0;
            auditPanel[sectionInd][subsectionInd][1].TabStop = false;
            auditPanel[sectionInd][subsectionInd][1].BorderStyle = BorderStyle.None;
            auditPanel[sectionInd][subsectionInd][1].Resize += new EventHandler(auditPanel_Resize);
            auditPanel[sectionInd][subsectionInd][1].Tag = sectionInd.ToString() + "|" + subsectionInd.ToString() + "|1";
            AuditBackPanel.Controls.Add(auditPanel[sectionInd][subsectionInd][1]);

            // Removes the button from the previous row's name panel, then puts it 1 px below this
            // row's text box, in line with the first row's box.
            if (addButton) {
                if (subsectionInd > 0) {
                    auditPanel[sectionInd][subsectionInd - 1][0].Controls.Remove(AddSubsectionButton[sectionInd]);
                }
                AddSubsectionButton[sectionInd].Location = new Point(aSubsectionTextBox[sectionInd][0].Left,
                    aSubsectionTextBox[sectionInd][subsectionInd].Top +
                    aSubsectionTextBox[sectionInd][subsectionInd].Height + 1);
                auditPanel[sectionInd][subsectionInd][0].Controls.Add(AddSubsectionButton[sectionInd]);
            }

            // Runs after both panels and the grid exist and before the row is shown.
            AdjustRowHeight(sectionInd, subsectionInd, true);

            for (int ind = 0; ind < auditPanel[sectionInd][subsectionInd].Count; ind++) {
                auditPanel[sectionInd][subsectionInd][ind].Visible = true;
            }
            var vscroll = aFieldsDataGrid[sectionInd][subsectionInd].Controls.OfType<VScrollBar>().First();
            bool visibleVert = vscroll.Visible;

            C1CompletionDateTimePicker.Visible = false;
            C1CompletionDateTimePicker.Tag = "||";

            gridWidthChangeAct = true;
        }

        /// <summary>
        /// Rebuilds the whole questionnaire area for one audit from the stored sections, with
        /// change tracking off while it runs.
        /// </summary>
        private void FillAuditData(int auditId, bool enabled) {
            // Off while loading, so the change handlers don't mark the audit as changed.
            registerAuditChanges = false;
            dateTimePicker1.Visible = false;

            // Sections ordered by SectionId; list position becomes sectionInd.
            aAuditSections = DBHandler.readAuditSections(auditId, Globals.CurrentLanguage, "").OrderBy(
                o => o.SectionId).ToList();
            
            // Emptied because CreateAuditSectionRecord appends one list per section.
            if (aAuditSubsections != null) {
                aAuditSubsections.Clear();
            }
            else {
                aAuditSubsections = new List<List<SafetyAuditTypes.AuditSubsectionType>>();
            }
            int ind = 0;
            // Removes every child except Labels and Buttons; the index only advances when a
            // control is kept, because RemoveAt shifts the later ones down.
            while (ind < AuditBackPanel.Controls.Count) {
                if (!(AuditBackPanel.Controls[ind] is Label) && !(AuditBackPanel.Controls[ind] is Button)) {
                    AuditBackPanel.Controls.RemoveAt(ind);
                }
                else {
                    ind++;
                }
            }
            // All parallel collections start empty, so section and row indexes restart at 0 for
            // the new audit.
            auditSectionPanel = null;
            rcSectionPanel = null;
            auditPanel = null;
            rcPanel = null;
            aSectionTextBox = null;
            AddSubsectionButton = null;
            aSubsectionTextBox = null;
            aFieldsDataGrid = null;
            auditSectionPanel = new Collection<Panel>();
            rcSectionPanel = new Collection<ResizeableControl>();
            auditPanel = new Collection<Collection<Collection<Panel>>>();
            rcPanel = new Collection<Collection<Collection<ResizeableControl>>>();
            aSectionTextBox = new Collection<TextBox>();
            AddSubsectionButton = new Collection<Button>();
            aSubsectionTextBox = new Collection<Collection<TextBox>>();
            aFieldsDataGrid = new Collection<Collection<DataGridView>>();
            currentFieldRow = new Collection<Collection<int>>();
            // Scrolling back to the origin first means the Locations set for new panels are not
            // offset by an earlier scroll position.
            AuditBackPanel.AutoScrollPosition = new Point(0, 0);
            
            // An audit with no sections still shows one blank section with one blank row.
            if (aAuditSections.Count == 0) {
                CreateAuditSectionRecord(auditId, 0, null, enabled);
            }
            else {
                int aSectionInd = 0;
                foreach (SafetyAuditTypes.AuditSectionType section in aAuditSections) {
                    CreateAuditSectionRecord(auditId, aSectionInd, section, enabled);
                    aSectionInd++;
                }
            }
            // Resumes layout logic without forcing an immediate layout pass; RepositionAuditTitles
            // then places the titles.
            QuestionnaireTabPage.ResumeLayout(false);
            RepositionAuditTitles();

            registerAuditChanges = true;
        }

        private void RATabControl_Selecting(System.Object sender, System.Windows.Forms.TabControlCancelEventArgs e) {
            // Every tab past the first is blocked until an audit is loaded (currentAuditId of -1
            // means none).
            if (e.TabPageIndex > 0 && currentAuditId == -1) {
                MessageBox.Show(Utils.AppMessage("113"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                e.Cancel = true;
            }
            // The toggle button sits 8 px above the split container's bottom on tab index 3 and 4
            // px above it on the others.
            if (e.TabPageIndex == 3) {
                ToggleShowTreeButton.Top = splitContainer1.Height - ToggleShowTreeButton.Height - 8;
            } else {
                ToggleShowTreeButton.Top = splitContainer1.Height - ToggleShowTreeButton.Height - 4;
            }
        }

        /// <summary>
        /// Saves pending changes to the previous audit before switching; if the save fails, the
        /// tree goes back to the previous node.
        /// </summary>
        private void CompanyTree_AfterSelect(object sender, TreeViewEventArgs e) {
            // Setting SelectedNode inside this handler raises AfterSelect again; this check ends
            // those repeated calls.
            if (CompanyTree.SelectedNode == selectedNode) {
                return;
            }
            if (CompanyTree.SelectedNode != e.Node) {
                CompanyTree.SelectedNode = e.Node;
            }
            // A failed save sets auditUpdateOK to false and restores the previous selection, so
            // the unsaved audit stays on screen.
            if (auditChangesExist && currentAuditId > -1) {
                if (!UpdateAudit()) {
                    auditUpdateOK = false;
                    if (CompanyTree.SelectedNode != selectedNode) {
                        CompanyTree.SelectedNode = selectedNode;
                    }
                    return;
                }
                else {
                    auditUpdateOK = true;
                }
            }
            bool toHide = true; bool controlsEnabled = true;
            selectedNode = CompanyTree.SelectedNode;
            // Detached first so that the later attach leaves at most one subscription from this
            // path; removing a handler that is not attached does nothing.
            this.KeyDown -= new KeyEventHandler(MainForm_KeyDown);
            // Only nodes at depth 3 show the audit tabs, and only those with a Tag load an audit.
            // If getAudit returns null, the tabs stay visible with the fields as
            // InitializeAuditFields left them.
            if (selectedNode.Level == 3) {
                InitializeAuditFields(true);
                AuditTabControl.Visible = true;
                ToggleShowTreeButton.Visible = true;
                ToggleShowTreeButton.BringToFront();

                if (selectedNode.Tag != null) {
                    toHide = false;
                    SafetyAuditTypes.AuditType audit = DBHandler.getAudit(Utils.GetTreeNodeId(selectedNode), Globals.CurrentLanguage);
                    if (audit != null) {
                        FillAuditFields(audit, controlsEnabled);
                        FillAuditParticipantsGrid();
                        FillAuditData(audit.Id, controlsEnabled);
                        if (controlsEnabled) {
                            this.KeyDown += new KeyEventHandler(MainForm_KeyDown);
                        }
                    }
                }
            }
            // Nodes at other depths, and depth-3 nodes with no Tag, hide the audit tabs after any
            // pending changes are saved.
            if (toHide) {
                if (controlsEnabled) {
                    if (auditChangesExist && currentAuditId > -1) {
                        UpdateAudit();
                    }
                }
                AuditTabControl.Visible = false;
                ToggleShowTreeButton.Visible = false;
            }
        }

        /// <summary>
        /// Asks for confirmation to close. Message "902" is shown instead of "901" when there are
        /// unsaved changes and saving them fails.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
            e.Cancel = false;
            string messageText = "901";
            if (auditChangesExist && currentAuditId > -1 && !UpdateAudit()) {
                e.Cancel = true;
                messageText = "902";
            }
            // Yes closes even after a failed save. No always cancels.
            if (MessageBox.Show(Utils.AppMessage(messageText), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo) == DialogResult.Yes) {
                e.Cancel = false;
                // Selecting the first root node runs CompanyTree_AfterSelect before the settings
                // are written.
                if (CompanyTree.Nodes.Count > 0) {
                    CompanyTree.SelectedNode = CompanyTree.Nodes[0];
                }
                // Widths, splitter and options changed in this session are kept for the next start
                // (Full: under Mono, a second Modified save with no new change drops appSettings).
                configManager.Save(System.Configuration.ConfigurationSaveMode.Full);
            }
            else {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Both handlers mark the audit as changed only while registerAuditChanges is true, so
        /// changes made while loading are not counted.
        /// </summary>
        public void AuditFieldTextChanged(System.Object sender, System.EventArgs e) {
            if (registerAuditChanges) {
                auditChangesExist = true;
            }
        }

        public void AuditFieldValueChanged(System.Object sender, System.EventArgs e) {
            if (registerAuditChanges) {
                auditChangesExist = true;
            }
        }

        /// <summary>
        /// Only the header fields' TextChanged events are wired here; AuditFieldValueChanged is not
        /// attached in this method.
        /// </summary>
        private void AddEventHandlers() {
            this.AuditNumberText.TextChanged += new System.EventHandler(this.AuditFieldTextChanged);
            this.StartDateDateTimePicker.TextChanged += new System.EventHandler(this.AuditFieldTextChanged);
            this.EndDateDateTimePicker.TextChanged += new System.EventHandler(this.AuditFieldTextChanged);
            this.AuditeeTextBox.TextChanged += new System.EventHandler(this.AuditFieldTextChanged);
            this.WeatherConditionsTextBox.TextChanged += new System.EventHandler(this.AuditFieldTextChanged);
            this.OtherTextBox.TextChanged += new System.EventHandler(this.AuditFieldTextChanged);
        }

        /// <summary>
        /// Keeps the grid aligned after any panel resize: same width per column everywhere, equal
        /// heights within a row, and rows and sections stacked with 2 px gaps. The widths are then
        /// stored in the settings.
        /// </summary>
        private void auditPanel_Resize(object sender, EventArgs e) {
            // Cleared during the work because the size and position changes below raise Resize on
            // other panels, which would otherwise run this handler again.
            if (panelResizeAct) {
                Panel resizedPanel = (Panel)sender;
                if (resizedPanel.Tag != null) {
                    panelResizeAct = false;
                    // A section panel's tag has one part and a row panel's has three
                    // ("section|subsection|panel"); subsectionInd and panelInd stay -1 for a
                    // section panel.
                    string[] indices = resizedPanel.Tag.ToString().Split('|');
                    int sectionInd = Convert.ToInt32(indices[0]);
                    int subsectionInd = -1;
                    int panelInd = -1;
                    // No panel is allowed to be narrower than 20 px.
                    if (auditSectionPanel[sectionInd].Width < 20) {
                        auditSectionPanel[sectionInd].Width = 20;
                    }
                    if (indices.Length > 1) {
                        subsectionInd = Convert.ToInt32(indices[1]);
                        panelInd = Convert.ToInt32(indices[2]);
                        if (this.auditPanel[sectionInd][subsectionInd][panelInd].Width < 20) {
                            this.auditPanel[sectionInd][subsectionInd][panelInd].Width = 20;
                        }
                    }
                    // All section panels take the resized section's width. A row-panel resize
                    // gives the same column in every row that width, then moves the panels to its
                    // right so each starts 2 px after the one before.
                    for (int sectionIndCnt = 0; sectionIndCnt < auditSectionPanel.Count(); sectionIndCnt++) {
                        if (sectionIndCnt != sectionInd) {
                            auditSectionPanel[sectionIndCnt].Width = auditSectionPanel[sectionInd].Width;
                        }
                        for (int ssCnt = 0; ssCnt < this.auditPanel[sectionIndCnt].Count(); ssCnt++) {
                            if (panelInd > -1) {
                                if (sectionIndCnt != sectionInd || ssCnt != subsectionInd) {
                                    this.auditPanel[sectionIndCnt][ssCnt][panelInd].Width =
                                        this.auditPanel[sectionInd][subsectionInd][panelInd].Width;
                                }
                                for(int panelIndCnt = panelInd + 1; panelIndCnt < this.auditPanel[sectionIndCnt][ssCnt].Count(); panelIndCnt++) {
                                    this.auditPanel[sectionIndCnt][ssCnt][panelIndCnt].Left =
                                        this.auditPanel[sectionIndCnt][ssCnt][panelIndCnt - 1].Left +
                                        this.auditPanel[sectionIndCnt][ssCnt][panelIndCnt - 1].Width + 2;
                                }
                            }
                            else {
                                this.auditPanel[sectionIndCnt][ssCnt][0].Left = auditSectionPanel[sectionIndCnt].Left + 
                                    auditSectionPanel[sectionIndCnt].Width + 2;
                                for (int panelIndCnt = 1; panelIndCnt < this.auditPanel[sectionIndCnt][ssCnt].Count(); panelIndCnt++) {
                                    this.auditPanel[sectionIndCnt][ssCnt][panelIndCnt].Left = this.auditPanel[sectionIndCnt][ssCnt][panelIndCnt - 1].Left +
                                        this.auditPanel[sectionIndCnt][ssCnt][panelIndCnt - 1].Width + 2; ;
                                }
                            }
                        }
                    }
                    RepositionAuditTitles();

                    // Widths are read from section 0 and row 0, which match all others after the
                    // sync above; the keys must already exist in appSettings.
                    auditSectionNameWidth = auditSectionPanel[0].Width;
                    configManager.AppSettings.Settings["AuditSectionNameWidth"].Value = auditSectionNameWidth.ToString();
                    auditSubsectionNameWidth = auditPanel[0][0][0].Width;
                    configManager.AppSettings.Settings["AuditSubsectionNameWidth"].Value = auditSubsectionNameWidth.ToString();
                    auditFieldsPanelWidth = auditPanel[0][0][1].Width;
                    configManager.AppSettings.Settings["AuditFieldsPanelWidth"].Value = auditFieldsPanelWidth.ToString();

                    // After a row-panel resize, the row's other panels take its height and the
                    // grid is set 5 px shorter than the fields panel.
                    if (subsectionInd > -1) {
                        for (int panelIndCnt = 0; panelIndCnt < this.auditPanel[sectionInd][subsectionInd].Count(); panelIndCnt++) {
                            if (panelIndCnt != panelInd) {
                                this.auditPanel[sectionInd][subsectionInd][panelIndCnt].Height =
                                    this.auditPanel[sectionInd][subsectionInd][panelInd].Height;
                            }
                            aFieldsDataGrid[sectionInd][subsectionInd].Height = this.auditPanel[sectionInd][subsectionInd][1].Height - 5;
                        }
                        // Later rows of the same section move down so each sits 2 px below the one
                        // above.
                        for (int ssCnt = subsectionInd + 1; ssCnt < this.auditPanel[sectionInd].Count(); ssCnt++) {
                            for (int panelIndCnt = 0; panelIndCnt < this.auditPanel[sectionInd][ssCnt].Count(); panelIndCnt++) {
                                this.auditPanel[sectionInd][ssCnt][panelIndCnt].Top = this.auditPanel[sectionInd][ssCnt - 1][panelIndCnt].Top +
                                    this.auditPanel[sectionInd][ssCnt - 1][panelIndCnt].Height + 2;
                            }
                        }
                        if (auditSectionPanel[sectionInd].Height < auditPanel[sectionInd][auditPanel[sectionInd].Count() - 1][0].Top +
                            auditPanel[sectionInd][auditPanel[sectionInd].Count() - 1][0].Height) {
                            auditSectionPanel[sectionInd].Height = auditPanel[sectionInd][auditPanel[sectionInd].Count() - 1][0].Top +
                                auditPanel[sectionInd][auditPanel[sectionInd].Count() - 1][0].Height;
                        }
                        // The section's minimum height becomes the span of its rows. For example,
                        // rows at Top 1 and 103, each 100 high, give 203 - 1 = 202, and the
                        // section takes that height.
                        auditSectionPanel[sectionInd].MinimumSize = new Size(0, auditPanel[sectionInd][auditPanel[sectionInd].Count() - 1][0].Top +
                            auditPanel[sectionInd][auditPanel[sectionInd].Count() - 1][0].Height - auditPanel[sectionInd][0][0].Top);
                        auditSectionPanel[sectionInd].Height = auditSectionPanel[sectionInd].MinimumSize.Height;
                    }
                    else {
                        // After a section panel resize, a single row takes the full section
                        // height; with more rows, only the last row stretches or shrinks to match
                        // the section's bottom.
                        if (auditPanel[sectionInd].Count() == 1) {
                            auditPanel[sectionInd][0][0].Height = auditSectionPanel[sectionInd].Height;
                        }
                        else {
                            // Sets the last row's height so that its bottom lines up with the
                            // bottom of the section panel.
                            auditPanel[sectionInd][auditPanel[sectionInd].Count() - 1][0].Height =
                                auditSectionPanel[sectionInd].Top + auditSectionPanel[sectionInd].Height - auditPanel[sectionInd][auditPanel[sectionInd].Count() - 1][0].Top;
                        }
                        // The last row's other panels match its name panel's height.
                        for(int panelIndCnt = 1; panelIndCnt < this.auditPanel[sectionInd][auditPanel[sectionInd].Count() - 1].Count(); panelIndCnt++) {
                            this.auditPanel[sectionInd][auditPanel[sectionInd].Count() - 1][panelIndCnt].Height =
                                this.auditPanel[sectionInd][auditPanel[sectionInd].Count() - 1][0].Height;
                        }
                    }

                    // Each later section moves to 2 px below the one above. Its first row aligns
                    // with its top and the rest stack below with 2 px gaps.
                    for(int sectionIndCnt = sectionInd + 1; sectionIndCnt < auditSectionPanel.Count(); sectionIndCnt++) {
                        auditSectionPanel[sectionIndCnt].Top = auditSectionPanel[sectionIndCnt - 1].Top +
                            auditSectionPanel[sectionIndCnt - 1].Height + 2;
                        for(int panelIndCnt = 0; panelIndCnt < this.auditPanel[sectionIndCnt][0].Count(); panelIndCnt++) {
                            this.auditPanel[sectionIndCnt][0][panelIndCnt].Top = this.auditSectionPanel[sectionIndCnt].Top;
                        }
                        for (int ssCnt = 1; ssCnt < this.auditPanel[sectionIndCnt].Count(); ssCnt++) {
                            for (int panelIndCnt = 0; panelIndCnt < this.auditPanel[sectionIndCnt][ssCnt].Count(); panelIndCnt++) {
                                this.auditPanel[sectionIndCnt][ssCnt][panelIndCnt].Top = this.auditPanel[sectionIndCnt][ssCnt - 1][panelIndCnt].Top +
                                    this.auditPanel[sectionIndCnt][ssCnt - 1][panelIndCnt].Height + 2;
                            }
                        }
                    }
                    // Turned back on only after every dependent size and position has been set.
                    panelResizeAct = true;
                }
            }        
        }
    }
}
