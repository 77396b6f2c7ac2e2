using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class MainForm : Form
    {
        #region Audit general data

        /// <summary>
        /// Readies the General data tab for a new audit: no audit is current (currentAuditId -1,
        /// so the Questionnaire tab stays closed), the controls are emptied and the Insert and
        /// Cancel buttons are shown. Change tracking is off while the values are set.
        /// </summary>
        private void InitializeAuditFields(bool controlsEnabled)
        {
            registerAuditChanges = false;
            currentAuditId = -1;
            currentAuditLastModified = 0;

            AuditNumberText.Text = "";
            StartDateDateTimePicker.Value = DateTime.Today;
            EndDateDateTimePicker.Value = DateTime.Today;
            // The items are the LegislationUsedType values, so the item index is the stored value.
            LegislationComboBox.Items.Clear();
            foreach (LegislationUsedType legislation in Enum.GetValues(typeof(LegislationUsedType)))
            {
                LegislationComboBox.Items.Add(legislation);
            }
            LegislationComboBox.SelectedIndex = (int)LegislationUsedType.National;
            AuditeeTextBox.Text = "";
            WeatherConditionsTextBox.Text = "";
            OtherTextBox.Text = "";

            // A new audit has no participants; the grid gets its columns once the audit is stored.
            AuditParticipantsDataGrid.Columns.Clear();
            dateTimePicker1.Visible = false;
            AuditFunctionsComboBox.Visible = false;

            EnableAuditFields(controlsEnabled);
            AuditInsertButton.Visible = true;
            NewAuditCancelButton.Visible = true;
            // Mono leaves hidden controls out of their tab's layout, so the buttons may stand where an
            // earlier size of the tab put them; they are put under the participants grid again.
            Utils.PlaceUnder(AuditInsertButton, AuditParticipantsPanel, 9);
            Utils.PlaceUnder(NewAuditCancelButton, AuditParticipantsPanel, 9);

            auditChangesExist = false;
            registerAuditChanges = true;
        }

        /// <summary>
        /// Shows the general data of a stored audit and makes it the current audit.
        /// </summary>
        private void FillAuditFields(AuditType audit, bool controlsEnabled)
        {
            registerAuditChanges = false;
            currentAuditId = audit.Id;
            currentAuditLastModified = audit.LastModified;

            AuditNumberText.Text = audit.AuditNum.ToString();
            StartDateDateTimePicker.Value = audit.StartDate;
            EndDateDateTimePicker.Value = audit.EndDate;
            LegislationComboBox.SelectedIndex = (int)audit.LegislationUsed;
            AuditeeTextBox.Text = audit.Auditee;
            WeatherConditionsTextBox.Text = audit.WeatherConditions;
            OtherTextBox.Text = audit.Other;

            EnableAuditFields(controlsEnabled);
            AuditInsertButton.Visible = false;
            NewAuditCancelButton.Visible = false;

            auditChangesExist = false;
            registerAuditChanges = true;
        }

        private void EnableAuditFields(bool controlsEnabled)
        {
            foreach (Control control in new Control[] { StartDateDateTimePicker, EndDateDateTimePicker, LegislationComboBox,
                                                         AuditeeTextBox, WeatherConditionsTextBox, OtherTextBox, AuditParticipantsDataGrid })
            {
                control.Enabled = controlsEnabled;
            }
        }

        /// <summary>
        /// Saves the general data of the current audit. The stored LastModified must still be the
        /// one that was shown, otherwise another user changed the audit: the user is told, the
        /// stored data are shown again and false is returned. Any other failure also returns false.
        /// </summary>
        private bool UpdateAudit()
        {
            // NodeId and AuditNum are not shown in editable controls, so they come from the stored audit.
            AuditType audit = DBHandler.getAudit(currentAuditId, Globals.CurrentLanguage);
            RecordUpdateStateType updateState = RecordUpdateStateType.UpdatedByOtherUser;
            int lastModified = 0;
            if (audit != null)
            {
                audit.StartDate = StartDateDateTimePicker.Value;
                audit.EndDate = EndDateDateTimePicker.Value;
                audit.LegislationUsed = (LegislationUsedType)LegislationComboBox.SelectedIndex;
                audit.Auditee = AuditeeTextBox.Text;
                audit.WeatherConditions = WeatherConditionsTextBox.Text;
                audit.Other = OtherTextBox.Text;
                audit.LastModified = currentAuditLastModified;
                updateState = DBHandler.updateAudit(audit, out lastModified, true);
            }

            switch (updateState)
            {
                case RecordUpdateStateType.Successful:
                    currentAuditLastModified = lastModified;
                    auditChangesExist = false;
                    return true;
                case RecordUpdateStateType.UpdatedByOtherUser:
                    MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    auditChangesExist = false;
                    if (audit != null)
                    {
                        FillAuditFields(DBHandler.getAudit(currentAuditId, Globals.CurrentLanguage), true);
                    }
                    return false;
                default:
                    MessageBox.Show(Utils.AppMessage("4"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
            }
        }

        /// <summary>
        /// Stores the new audit under the selected site and selects its new tree node, which shows
        /// the stored audit. The first audit of a site gets number 1, insertAudit numbers the others.
        /// </summary>
        private void AuditInsertButton_Click(object sender, EventArgs e)
        {
            AuditType audit = new AuditType(0, Utils.GetTreeNodeId(selectedNode), Globals.CurrentLanguage, 1,
                                            StartDateDateTimePicker.Value, EndDateDateTimePicker.Value,
                                            (LegislationUsedType)LegislationComboBox.SelectedIndex, AuditeeTextBox.Text,
                                            WeatherConditionsTextBox.Text, OtherTextBox.Text, 0);
            if (DBHandler.insertAudit(ref audit, true) != RecordUpdateStateType.Successful)
            {
                MessageBox.Show(Utils.AppMessage("4"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            auditChangesExist = false;

            // The node is built as BuildCompanyTree builds audit nodes.
            TreeNode auditNode = new TreeNode(audit.AuditNum.ToString() + " [" + audit.StartDate.ToShortDateString() + " - " + audit.EndDate.ToShortDateString() + "]");
            auditNode.Tag = new string[] { audit.Id.ToString(), audit.LastModified.ToString() };
            auditNode.ContextMenuStrip = AddAuditMenu(audit.Id.ToString());
            auditNode.ImageIndex = 4;
            auditNode.SelectedImageIndex = auditNode.ImageIndex;
            selectedNode.Nodes.Add(auditNode);
            CompanyTree.SelectedNode = auditNode;
        }

        private void NewAuditCancelButton_Click(object sender, EventArgs e)
        {
            auditChangesExist = false;
            AuditTabControl.Visible = false;
            ToggleShowTreeButton.Visible = false;
        }

        #endregion

        #region Questionnaire sections and subsections

        /// <summary>
        /// Opens the section picker over the section box of row sectionIndex. It lists the
        /// sections that the audit does not use yet, plus the row's own section.
        /// </summary>
        private void FillSectionsComboBox(int sectionIndex, int auditId, int sectionId)
        {
            sectionsComboAct = false;
            Collection<AuditSectionType> usedSections = DBHandler.readAuditSections(auditId, Globals.CurrentLanguage);
            sectionsComboAct = ShowPicker(aSectionComboBox, auditSectionPanel[sectionIndex], aSectionTextBox[sectionIndex], sectionIndex.ToString(), sectionId,
                DBHandler.readSections(Globals.CurrentLanguage)
                    .Where(section => section.SectionId == sectionId || !usedSections.Any(o => o.SectionId == section.SectionId))
                    .Select(section => new KeyValuePair<string, int>(section.Name, section.SectionId)));
        }

        /// <summary>
        /// Opens the subsection picker over the subsection box of row sectionIndex|subsectionIndex,
        /// listing the subsections of sectionId that the audit section does not use yet, plus the
        /// row's own subsection.
        /// </summary>
        private void FillSubsectionsComboBox(int sectionIndex, int subsectionIndex, int auditId, int sectionId, int subsectionId)
        {
            subsectionsComboAct = false;
            Collection<AuditSubsectionType> usedSubsections = DBHandler.readAuditSubsections(auditId, sectionId, Globals.CurrentLanguage);
            subsectionsComboAct = ShowPicker(aSubsectionComboBox, auditPanel[sectionIndex][subsectionIndex][0], aSubsectionTextBox[sectionIndex][subsectionIndex],
                sectionIndex.ToString() + "|" + subsectionIndex.ToString(), subsectionId,
                DBHandler.readSubsections(sectionId, Globals.CurrentLanguage)
                    .Where(subsection => subsection.SubsectionId == subsectionId || !usedSubsections.Any(o => o.SubsectionId == subsection.SubsectionId))
                    .Select(subsection => new KeyValuePair<string, int>(subsection.Name, subsection.SubsectionId)));
        }

        /// <summary>
        /// Shows picker over textBox on panel, listing the given names and ids, with selectedId
        /// chosen (nothing chosen for -1, so any item is a change). Repeated names are padded with
        /// spaces, as in the fields picker. Returns false, showing nothing, when there is nothing to
        /// list.
        /// </summary>
        private static bool ShowPicker(ComboBox picker, Control panel, TextBox textBox, string tag, int selectedId, IEnumerable<KeyValuePair<string, int>> items)
        {
            Dictionary<string, int> list = new Dictionary<string, int>();
            foreach (KeyValuePair<string, int> item in items)
            {
                string tmpValue = item.Key;
                while (list.ContainsKey(tmpValue))
                {
                    tmpValue += " ";
                }
                list.Add(tmpValue, item.Value);
            }
            if (list.Count == 0)
            {
                return false;
            }
            panel.Controls.Add(picker);
            picker.DataSource = new BindingSource(list, null);
            picker.DisplayMember = "Key";
            picker.ValueMember = "Value";
            picker.SelectedIndex = -1;
            if (selectedId > -1)
            {
                picker.SelectedValue = selectedId;
            }
            picker.Tag = tag;
            picker.Left = textBox.Left;
            picker.Top = textBox.Top;
            picker.Width = textBox.Width;

            picker.Visible = true;
            picker.BringToFront();
            picker.Focus();
            return true;
        }

        /// <summary>
        /// Stores the picked section: a row without a section gets a new audit section, a row
        /// with another section is changed to it (which drops its subsections and fields). The
        /// questionnaire is then built again from the database.
        /// </summary>
        private void aSectionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox vSectionComboBox = (ComboBox)sender;
            if (sectionsComboAct && vSectionComboBox.SelectedItem != null)
            {
                sectionsComboAct = false;
                int vSectionRow = Convert.ToInt32(vSectionComboBox.Tag);
                KeyValuePair<string, int> item = (KeyValuePair<string, int>)vSectionComboBox.SelectedItem;
                RecordUpdateStateType vResult = RecordUpdateStateType.Successful;
                if (aAuditSections.Count > vSectionRow)
                {
                    AuditSectionType vAuditSection = aAuditSections[vSectionRow];
                    if (vAuditSection.SectionId != item.Value)
                    {
                        vResult = DBHandler.updateAuditSection(ref vAuditSection, item.Value, true);
                    }
                }
                else
                {
                    int vLastModified = 0;
                    vResult = DBHandler.insertAuditSection(currentAuditId, item.Value, ref vLastModified, true);
                }
                vSectionComboBox.Visible = false;
                ShowQuestionnaireChangeResult(vResult, "44");
            }
        }

        private void aSubsectionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox vSubsectionComboBox = (ComboBox)sender;
            if (subsectionsComboAct && vSubsectionComboBox.SelectedItem != null)
            {
                subsectionsComboAct = false;
                string[] tag = vSubsectionComboBox.Tag.ToString().Split('|');
                int vSectionRow = Convert.ToInt32(tag[0]);
                int vSubsectionRow = Convert.ToInt32(tag[1]);
                KeyValuePair<string, int> item = (KeyValuePair<string, int>)vSubsectionComboBox.SelectedItem;
                RecordUpdateStateType vResult = RecordUpdateStateType.Successful;
                if (aAuditSubsections[vSectionRow].Count > vSubsectionRow)
                {
                    AuditSubsectionType vAuditSubsection = aAuditSubsections[vSectionRow][vSubsectionRow];
                    if (vAuditSubsection.SubsectionId != item.Value)
                    {
                        vResult = DBHandler.updateAuditSubsection(ref vAuditSubsection, item.Value, true);
                    }
                }
                else
                {
                    int vLastModified = 0;
                    vResult = DBHandler.insertAuditSubsection(currentAuditId, aAuditSections[vSectionRow].SectionId, item.Value, ref vLastModified, true);
                }
                vSubsectionComboBox.Visible = false;
                ShowQuestionnaireChangeResult(vResult, "49");
            }
        }

        /// <summary>
        /// After a questionnaire change: a failure gives failedMessageId and leaves the rows as
        /// they are; otherwise (a change by another user is told first) the questionnaire is built
        /// again from the database.
        /// </summary>
        private void ShowQuestionnaireChangeResult(RecordUpdateStateType result, string failedMessageId)
        {
            if (result == RecordUpdateStateType.UpdatedByOtherUser)
            {
                MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (result != RecordUpdateStateType.Successful)
            {
                MessageBox.Show(Utils.AppMessage(failedMessageId), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            FillAuditData(currentAuditId, true);
        }

        /// <summary>
        /// Deletes a section of the audit with its subsections and fields, after the user agrees.
        /// A row that has no stored section yet is simply dropped.
        /// </summary>
        private void deleteAuditSection(int sectionIndex)
        {
            RecordUpdateStateType vResult = RecordUpdateStateType.Successful;
            if (aAuditSections.Count > sectionIndex)
            {
                if (MessageBox.Show(Utils.AppMessage("40"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
                vResult = DBHandler.deleteAuditSections(aAuditSections[sectionIndex], true);
            }
            ShowQuestionnaireChangeResult(vResult, "41");
        }

        private void deleteAuditSubsection(int sectionIndex, int subsectionIndex)
        {
            RecordUpdateStateType vResult = RecordUpdateStateType.Successful;
            if (aAuditSubsections[sectionIndex].Count > subsectionIndex)
            {
                if (MessageBox.Show(Utils.AppMessage("45"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
                vResult = DBHandler.deleteAuditSubsections(aAuditSubsections[sectionIndex][subsectionIndex], true);
            }
            ShowQuestionnaireChangeResult(vResult, "46");
        }

        #endregion

        #region Questionnaire fields

        /// <summary>
        /// Deletes the current row of the fields grid sectionIndex|subsectionIndex from the audit,
        /// after the user agrees. Returns true when the grid may drop the row: a stored row that
        /// was deleted, or a row that was never stored (but not the grid's new-row placeholder).
        /// </summary>
        private bool DeleteAFieldRow(int sectionIndex, int subsectionIndex)
        {
            DataGridViewRow row = aFieldsDataGrid[sectionIndex][subsectionIndex].CurrentRow;
            if (row.Cells["Id"].Value == null)
            {
                return !row.IsNewRow;
            }
            if (MessageBox.Show(string.Format(Utils.AppMessage("111"), row.Cells["FieldName"].Value), Utils.AppMessage("SafetyAudit"),
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return false;
            }
            AuditFieldType auditField = new AuditFieldType(Convert.ToInt32(row.Cells["Id"].Value), currentAuditId,
                                                           Convert.ToInt32(row.Cells["SectionId"].Value), Convert.ToInt32(row.Cells["SubsectionId"].Value),
                                                           Convert.ToInt32(row.Cells["FieldId"].Value), 0, "", 0, "", 0, Globals.CurrentLanguage,
                                                           "", "", "", "", Convert.ToInt32(row.Cells["LastModified"].Value), 0, "");
            RecordUpdateStateType vResult = DBHandler.deleteAuditFields(auditField, true);
            if (vResult != RecordUpdateStateType.Successful)
            {
                ShowQuestionnaireChangeResult(vResult, "51");
            }
            return vResult == RecordUpdateStateType.Successful;
        }

        #endregion
    }
}
