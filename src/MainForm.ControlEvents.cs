/*
 * Event handlers of the main form keep grid column widths, audit dates, the activation state and
 * floating editors in step with what the user does. Column-width changes are copied into fields
 * and into configManager's app settings. Date pickers write their values back into grid cells or
 * the audit's tree node and mark the audit as changed. The deactivation handler reads the
 * activation and deactivation files, asks for confirmation, rewrites the deactivation file and
 * opens a prefilled mail. Several handlers are gated by shared boolean flags (gridWidthChangeAct,
 * registerAuditChanges, c1CompletionDateChangeAct) that switch their reaction off while other code
 * sets values.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Management;
using System.IO;
using System.Media;
using System.Collections.Generic;

namespace SafetyAudit
{
	public partial class MainForm : Form
	{
        /// <summary>
        /// Saves a participant column's new width and copies it into configManager's app settings
        /// (it is not saved to disk here). Column names not listed in the switch still pass through
        /// the width assignment at the end.
        /// </summary>
        private void AuditParticipantsDataGrid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			if (gridWidthChangeAct)
			{
				// The flag is cleared while the handler runs so the width assignment below cannot
				// re-enter it; it is set back to true afterwards.
				gridWidthChangeAct = false;
				switch (e.Column.Name)
				{
					case "FirstName":
						auditParticipantFirstNameWidth = e.Column.Width;
						configManager.AppSettings.Settings["AuditParticipantFirstNameWidth"].Value = auditParticipantFirstNameWidth.ToString();
						break;
					case "LastName":
						auditParticipantLastNameWidth = e.Column.Width;
						configManager.AppSettings.Settings["AuditParticipantLastNameWidth"].Value = auditParticipantLastNameWidth.ToString();
						break;
					case "ParticipantTitle":
						auditParticipantTitleWidth = e.Column.Width;
						configManager.AppSettings.Settings["AuditParticipantTitleWidth"].Value = auditParticipantTitleWidth.ToString();
						break;
					case "FromDate":
						auditParticipantFromDateWidth = e.Column.Width;
						configManager.AppSettings.Settings["AuditParticipantFromDateWidth"].Value = auditParticipantFromDateWidth.ToString();
						// If the shared date picker is open over a cell of this column, it is
						// resized to match the column.
						if (AuditParticipantsDataGrid.CurrentCell != null && AuditParticipantsDataGrid.CurrentCell.ColumnIndex == e.Column.Index && dateTimePicker1.Visible)
						{
							dateTimePicker1.Width = e.Column.Width;
						}
						break;
					case "ToDate":
						auditParticipantToDateWidth = e.Column.Width;
						configManager.AppSettings.Settings["AuditParticipantToDateWidth"].Value = auditParticipantToDateWidth.ToString();
						if (AuditParticipantsDataGrid.CurrentCell != null && AuditParticipantsDataGrid.CurrentCell.ColumnIndex == e.Column.Index && dateTimePicker1.Visible)
						{
							dateTimePicker1.Width = e.Column.Width;
						}
						break;
					case "Company":
						auditParticipantCompanyWidth = e.Column.Width;
						configManager.AppSettings.Settings["AuditParticipantCompanyWidth"].Value = auditParticipantCompanyWidth.ToString();
						break;
					case "AuditFunction":
						auditParticipantFunctionWidth = e.Column.Width;
						configManager.AppSettings.Settings["AuditParticipantFunctionWidth"].Value = auditParticipantFunctionWidth.ToString();
						break;
				}
				AuditParticipantsDataGrid.Columns[e.Column.Name].Width = e.Column.Width;
				gridWidthChangeAct = true;
			}
		}

        /// <summary>
        /// Writes the shared picker's date into the current participant cell and closes the picker
        /// once a day is chosen in the same month. CurrentCell is read without a null check, so a
        /// cell must be selected.
        /// </summary>
        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            DateTimePicker theSender = (DateTimePicker)sender;
            DateTime cellDate = Globals.MinDate;
            // An empty or unparsable cell falls back to the audit's start date for FromDate or its
            // end date for ToDate. For any other column no fallback is applied.
            if (AuditParticipantsDataGrid.CurrentCell.Value == null || !DateTime.TryParse(AuditParticipantsDataGrid.CurrentCell.Value.ToString(), out cellDate))
            {
                if (AuditParticipantsDataGrid.Columns[AuditParticipantsDataGrid.CurrentCell.ColumnIndex].Name == "FromDate")
                {
                    cellDate = StartDateDateTimePicker.Value;
                }
                else if (AuditParticipantsDataGrid.Columns[AuditParticipantsDataGrid.CurrentCell.ColumnIndex].Name == "ToDate")
                {
                    cellDate = EndDateDateTimePicker.Value;
                }
            }
            // The new value is written before the comparison, so the cell is updated even when the
            // picker stays open.
            AuditParticipantsDataGrid.CurrentCell.Value = theSender.Value.ToShortDateString();
            if (cellDate != Globals.MinDate)
            {
                // Only the year and month are compared. With an old cell date in March and a new
                // pick also in March, the picker hides. If the month differs, for example after
                // paging to April, the picker stays open.
                if ((cellDate.ToString("yyyyMM") == theSender.Value.ToString("yyyyMM")))
                {
                    theSender.Visible = false;
                    AuditParticipantsDataGrid.Focus();
                }
            }
        }

        /// <summary>
        /// Keeps the start date no later than the end date, refreshes the tree node label and marks
        /// the audit as changed. It does nothing while registerAuditChanges is false.
        /// </summary>
        private void StartDateDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            if (registerAuditChanges)
            {
                if (StartDateDateTimePicker.Value > EndDateDateTimePicker.Value)
                {
                    MessageBox.Show(Utils.AppMessage("60"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    // Clamping re-raises this handler, but then start equals end, so the warning
                    // is not shown a second time.
                    StartDateDateTimePicker.Value = EndDateDateTimePicker.Value;
                }
                // An id of -1 skips relabelling the selected tree node. Otherwise the label
                // becomes the audit number followed by "[start - end]" in short date format.
                if (currentAuditId != -1)
                {
                    selectedNode.Text = AuditNumberText.Text + " [" + StartDateDateTimePicker.Value.ToShortDateString() + " - " + EndDateDateTimePicker.Value.ToShortDateString() + "]";
                }
                auditChangesExist = true;
            }
        }

        /// <summary>
        /// Mirrors the start-date handler, but here the end date is clamped up to the start date.
        /// </summary>
        private void EndDateDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            if (registerAuditChanges)
            {
                if (StartDateDateTimePicker.Value > EndDateDateTimePicker.Value)
                {
                    MessageBox.Show(Utils.AppMessage("60"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    EndDateDateTimePicker.Value = StartDateDateTimePicker.Value;
                }
                if (currentAuditId != -1)
                {
                    selectedNode.Text = AuditNumberText.Text + " [" + StartDateDateTimePicker.Value.ToShortDateString() + " - " + EndDateDateTimePicker.Value.ToShortDateString() + "]";
                }
                auditChangesExist = true;
            }
        }

        /// <summary>
        /// Resets the first audit grid's column widths to fractions of AuditBackPanel's width. When
        /// recommendations are turned off, their share is spread over the other columns through
        /// recommendationsFactor.
        /// </summary>
        private void RestoreItemSizeButton_Click(object sender, EventArgs e)
        {
            double recommendationsFactor = 0;
            // Example: with a back panel 1000 pixels wide and recommendations off, the factor is
            // 0.01, so Rating gets 1000 * (0.020 + 0.01) = 30 pixels; with recommendations on it
            // gets 20.
            if (!Globals.Settings.Recommendations) { recommendationsFactor = 0.01; }
            // Held true only while the widths below are being set.
            forceResizeRows = true;
            auditSectionPanel[0].Width = (int)(AuditBackPanel.Width * 0.08);
            auditPanel[0][0][0].Width = (int)(AuditBackPanel.Width * 0.08);
            auditPanel[0][0][1].Width = (int)(AuditBackPanel.Width * defaultRelativeAuditFieldsPanelWidth);
            aFieldsDataGrid[0][0].Columns["FieldName"].Width = (int)(AuditBackPanel.Width * (defaultRelativeAuditFieldDescriptionWidth + (recommendationsFactor * 3)));
            aFieldsDataGrid[0][0].Columns["Findings"].Width = (int)(AuditBackPanel.Width * (defaultRelativeAuditFindingsWidth + (recommendationsFactor * 4)));
            aFieldsDataGrid[0][0].Columns["Rating"].Width = (int)(AuditBackPanel.Width * (0.020 + recommendationsFactor));
            if (Globals.Settings.Recommendations)
            {
                aFieldsDataGrid[0][0].Columns["Recommendation"].Width = (int)(AuditBackPanel.Width * (defaultRelativeAuditRecommendationWidth + recommendationsFactor));
            }
            aFieldsDataGrid[0][0].Columns["Comments"].Width = (int)(AuditBackPanel.Width * (defaultRelativeAuditCommentsWidth + (recommendationsFactor * 3)));
            aFieldsDataGrid[0][0].Columns["References"].Width = (int)(AuditBackPanel.Width * (0.080 + recommendationsFactor));
            aFieldsDataGrid[0][0].Columns["Attachments"].Width = (int)(AuditBackPanel.Width * (0.020 + recommendationsFactor));
            // check due to integer roundings or when the available space is too small
            if (aFieldsDataGrid[0][0].Width > auditPanel[0][0][1].Width - 5)
            {
                // Example: a grid 1010 pixels wide in a 1000-pixel panel shrinks References by
                // 1010 - 1000 + 5 = 15 pixels.
                aFieldsDataGrid[0][0].Columns["References"].Width -= (aFieldsDataGrid[0][0].Width - auditPanel[0][0][1].Width + 5);
            }
            else if (aFieldsDataGrid[0][0].Width < auditPanel[0][0][1].Width)
            {
                // A grid narrower than the panel gets the gap added to References.
                aFieldsDataGrid[0][0].Columns["References"].Width += (auditPanel[0][0][1].Width - aFieldsDataGrid[0][0].Width);
            }
            // The Custom1 columns are sized after the References adjustment, so they are not part
            // of that correction.
            if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
            {
                aFieldsDataGrid[0][0].Columns["C1Compliance"].Width = (int)(AuditBackPanel.Width * (defaultRelativeAuditC1ComplianceWidth + recommendationsFactor));
                aFieldsDataGrid[0][0].Columns["C1Progress"].Width = (int)(AuditBackPanel.Width * (0.060 + recommendationsFactor));
                aFieldsDataGrid[0][0].Columns["C1Responsible"].Width = (int)(AuditBackPanel.Width * (0.06 + recommendationsFactor));
                aFieldsDataGrid[0][0].Columns["C1Deadline"].Width = (int)(AuditBackPanel.Width * (0.06 + recommendationsFactor));
                aFieldsDataGrid[0][0].Columns["C1CompletionDate"].Width = (int)(AuditBackPanel.Width * (0.060 + recommendationsFactor));
            }
            forceResizeRows = false;
        }

        /// <summary>
        /// Runs only when the activation file exists.
        /// </summary>
        private void ApplicationDeactivationLabel_Click(object sender, EventArgs e)
        {
            if (File.Exists(Globals.ActivationFile))
            {
                string name = "";
                string dCode = "";
                string cCode = "";
                string deactivationCode = "";
                // usage code is on MACHINE file - relation between usage code and complementary code is on DEACTIVATION file
                // read DEACTIVATION file
                List<string> dContent = new List<string>();
                // The deactivation file's first line is read into cCode, and any further lines are
                // kept in dContent after a placeholder first entry. If the file is missing, only
                // an empty placeholder is kept.
                if (File.Exists(Globals.DeactivationFile))
                {
                    StreamReader dFIle = new StreamReader(Globals.DeactivationFile);
                    dContent.Add(cCode);
                    string aux = "";
                    cCode = dFIle.ReadLine();
                    if (cCode != null)
                    {
                        aux = dFIle.ReadLine();
                        while (aux != null)
                        {
                            dContent.Add(aux);
                            aux = dFIle.ReadLine();
                        }
                    }
                    dFIle.Close();
                }
                else
                {
                    dContent.Add("");
                }
                // read MACHINE file for current machine name and usage code
                StreamReader factFile = new StreamReader(Globals.ActivationFile);
                string fCode = "";
                string usageCode = "";
                name = "";
                fCode = factFile.ReadLine();
                // The activation file must hold three non-empty lines in order: fCode, usageCode
                // and name. If any is missing, dCode stays empty and no dialog is shown.
                if (fCode != null && fCode.Length > 0)
                {
                    usageCode = factFile.ReadLine();
                    if (usageCode != null && usageCode.Length > 0)
                    {
                        name = factFile.ReadLine();
                        if (name != null && name.Length > 0)
                        {
                            // compute DEACTIVATION code
                            dCode = name;
                            // The deactivation code is built from the name, fCode and the
                            // complementary code read above.
                            deactivationCode = Utils.ProduceDeactivationCode(name, fCode, cCode);
                        }
                    }
                }
                factFile.Close();

                if (dCode != "")
                {
                    DeactivationForm factDeactivation = new DeactivationForm(dCode, deactivationCode);
                    if (factDeactivation.ShowDialog() == DialogResult.OK)
                    {
                        // The activation file is checked again because it is read a second time by
                        // the code after the dialog.
                        if (File.Exists(Globals.ActivationFile))
                        {
                            // store the deactivation code as the first line
                            dContent[0] = deactivationCode;
                            // add the usage code (the last deactivation file line)
                            dContent.Add(usageCode);
                            // write the DEACTIVATION file
                            Utils.WriteDeactivationFile(Globals.DeactivationFile, dContent.ToArray());
                            // send mail
                            string strUri = "mailto:{0}?subject={1}&body={2}";
                            string to = Utils.AppLabel("contact@vendor.example", "205");
                            string subj = Utils.AppLabel("Application Deactivation", "207");
                            string body = Utils.AppLabel("Name: <parameter>, Usage Code: <parameter>, Complementary Code: <parameter>, Deactivation Code: <parameter>", "191e");
                            // The mail body is filled with the name, fCode, the complementary code
                            // and the deactivation code, in that order.
                            body = string.Format(body, dCode, fCode, cCode, deactivationCode);
                            System.Diagnostics.Process.Start(string.Format(strUri, to, subj, body));
                            MessageBox.Show(Utils.AppMessage("23a"), SafetyAudit.Properties.Resources.ApplicationTitle + " v" + SafetyAudit.Properties.Resources.ApplicationVersion, MessageBoxButtons.OK);
                            // This runs only after the file has been written, the mail client
                            // launched and the message shown.
                            HandleActivationStatus();
                        }
                    }
                }
            }
        }

        private void ApplicationDeactivationLabel_MouseHover(object sender, EventArgs e)
        {
            // The tooltip is placed 10 pixels above the label's top-right corner. The point is
            // converted from status-strip coordinates to screen coordinates.
            ToolTip1.Show(Utils.AppLabel("Click to deactivate the application", "204b"), this, statusStrip.PointToScreen(new Point(ApplicationDeactivationLabel.Bounds.Right, ApplicationDeactivationLabel.Bounds.Top - 10)));
        }

        private void ApplicationDeactivationLabel_MouseLeave(object sender, EventArgs e)
        {
            ToolTip1.Hide(this);
        }

        private void C1ProgressButton_Click(object sender, EventArgs e)
        {
            C1ProgressForm p = new C1ProgressForm();
            p.ShowDialog();
        }

        private void C1LegislationButton_Click(object sender, EventArgs e)
        {
            C1LegislationForm p = new C1LegislationForm();
            p.ShowDialog();
        }

        /// <summary>
        /// Writes the picker's date into the C1CompletionDate cell of the row it was opened for,
        /// marks that row as changed and hides the picker. This is skipped while
        /// c1CompletionDateChangeAct is false.
        /// </summary>
        private void C1CompletionDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            if (c1CompletionDateChangeAct)
            {
                DateTimePicker theSender = (DateTimePicker)sender;
                if (theSender.Tag != null)
                {
                    // Tag holds "section|subsection|row". Example: "2|0|5" targets row 5 of grid
                    // [2][0].
                    string[] auditPath = theSender.Tag.ToString().Split('|');
                    // "||" splits into three empty parts, which Convert.ToInt32 could not parse,
                    // so it is rejected first.
                    if (theSender.Tag.ToString() != "||" && auditPath.Length == 3)
                    {
                        int sectionIndex = Convert.ToInt32(auditPath[0]);
                        int subsectionIndex = Convert.ToInt32(auditPath[1]);
                        int rowIndex = Convert.ToInt32(auditPath[2]);
                        // An unchecked picker clears the cell instead of storing a date.
                        aFieldsDataGrid[sectionIndex][subsectionIndex].Rows[rowIndex].Cells["C1CompletionDate"].Value = (theSender.Checked ? theSender.Value.ToShortDateString() : "");
                        aFieldsDataGrid[sectionIndex][subsectionIndex].Rows[rowIndex].Cells["RowChanged"].Value = "True";
                        // hide the picker
                        theSender.Visible = false;
                        aFieldsDataGrid[sectionIndex][subsectionIndex].Focus();
                        // grid to focus
                    }
                }
            }
        }

        /// <summary>
        /// Any checked-state change of an auditee marks the audit as changed.
        /// </summary>
        private void C1AuditeesListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            auditChangesExist = true;
        }

        /// <summary>
        /// Clicking the panel's empty area hides whichever floating section, subsection or field
        /// combo box is showing.
        /// </summary>
        private void AuditBackPanel_Click(object sender, EventArgs e)
        {
            if (aSectionComboBox.Visible) { aSectionComboBox.Visible = false; }
            if (aSubsectionComboBox.Visible) { aSubsectionComboBox.Visible = false; }
            if (aFieldsComboBox.Visible) { aFieldsComboBox.Visible = false; }
        }

        /// <summary>
        /// Disposes the designer's components container on explicit disposal, then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
