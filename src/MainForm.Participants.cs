/*
 * Edits the audit participants grid and saves each row change to the database. A row saves through
 * UpdateAuditParticipant, which cell edits trigger via CellValueChanged and function picks trigger
 * via the combo handler. Row deletes go through DeleteAuditParticipantRow, from the grid's own
 * delete or from a right-click menu. Floating editors are laid over grid cells: dateTimePicker1
 * for the From/To columns and AuditFunctionsComboBox for the function column. Their state is
 * shared through three things: the picker's "row|column" Tag, origCellValue (the value to roll
 * back to), and the registerAuditChanges and auditFunctionsComboAct flags, which mute handlers
 * while code writes to the grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SafetyAudit
{
	public partial class MainForm : Form
	{
		#region Audit management

		/// <summary>
		/// Builds a participant record from the current row, checks its date range and inserts it
		/// (no Id yet) or updates it. It writes the saved Id, AuditId and LastModified back into
		/// the hidden columns. CurrentRow must be non-null.
		/// </summary>
		private void UpdateAuditParticipant()
		{
			// Saves only when both name cells are set, except under the Custom1 customization,
			// where a row saves with no names at all.
			if ((AuditParticipantsDataGrid.CurrentRow.Cells["FirstName"].Value != null && AuditParticipantsDataGrid.CurrentRow.Cells["LastName"].Value != null)
					|| Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
			{
				// The function id comes from the cell's Tag, not its Value: the Value holds the
				// displayed function name (see the combo handler and FillAuditParticipantsGrid). 0
				// means no function.
				int functionId = 0;
				if (AuditParticipantsDataGrid.CurrentRow.Cells["AuditFunction"].Tag != null)
					functionId = Convert.ToInt32(AuditParticipantsDataGrid.CurrentRow.Cells["AuditFunction"].Tag);

				// An Id of 0 marks a row that has never been saved and sends the record down the
				// insert branch below.
				int participantId = 0;
				if (AuditParticipantsDataGrid.CurrentRow.Cells["Id"].Value != null)
					participantId = Convert.ToInt32(AuditParticipantsDataGrid.CurrentRow.Cells["Id"].Value);

				// Globals.MinDate stands for "no date". FillAuditParticipantsGrid leaves the cell
				// blank when it reads this value back.
				DateTime participantFromDate = Globals.MinDate;
				if (AuditParticipantsDataGrid.CurrentRow.Cells["FromDate"].Value != null)
				{
					try 
					{
						participantFromDate = Convert.ToDateTime(AuditParticipantsDataGrid.CurrentRow.Cells["FromDate"].Value);
					}
					catch(Exception e) 
					{
						// A value that cannot be converted is cleared and the date stays MinDate.
						// When called from CellValueChanged, registerAuditChanges is already off,
						// so this write does not start another save.
						AuditParticipantsDataGrid.CurrentRow.Cells["FromDate"].Value = null;
					}
				}
				
				DateTime participantToDate = Globals.MinDate;
				if (AuditParticipantsDataGrid.CurrentRow.Cells["ToDate"].Value != null)
				{
					try 
					{
						participantToDate = Convert.ToDateTime(AuditParticipantsDataGrid.CurrentRow.Cells["ToDate"].Value);
					}
					catch(Exception e) 
					{
						AuditParticipantsDataGrid.CurrentRow.Cells["ToDate"].Value = null;
					}
				}

				// The range is checked only when both dates are set. For example, From 10 May and
				// To 1 May is refused and nothing is saved.
				if(participantFromDate!=Globals.MinDate && participantToDate!=Globals.MinDate && participantFromDate > participantToDate)
				{
					// The picker is hidden first, so it is no longer showing the rejected date
					// while the message is up.
					dateTimePicker1.Visible=false;
					MessageBox.Show(Utils.AppMessage("60"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					
					// The edited column (found from CurrentCell) takes the other date, so the
					// range shrinks to one day. If the current cell is neither date column, both
					// cells are left as they are.
					if(AuditParticipantsDataGrid.Columns[AuditParticipantsDataGrid.CurrentCell.ColumnIndex].Name == "FromDate")
						AuditParticipantsDataGrid.CurrentRow.Cells["FromDate"].Value = AuditParticipantsDataGrid.CurrentRow.Cells["ToDate"].Value;
					else if(AuditParticipantsDataGrid.Columns[AuditParticipantsDataGrid.CurrentCell.ColumnIndex].Name == "ToDate")
						AuditParticipantsDataGrid.CurrentRow.Cells["ToDate"].Value = AuditParticipantsDataGrid.CurrentRow.Cells["FromDate"].Value;
					
					return;
				}
		
				// Missing text cells become empty strings, so the record never carries null text.
				string participantName = "";
				if (AuditParticipantsDataGrid.CurrentRow.Cells["FirstName"].Value != null)
					participantName = AuditParticipantsDataGrid.CurrentRow.Cells["FirstName"].Value.ToString();
				
				string participantSurname = "";
				if (AuditParticipantsDataGrid.CurrentRow.Cells["LastName"].Value != null)
					participantSurname = AuditParticipantsDataGrid.CurrentRow.Cells["LastName"].Value.ToString();
				
				string participantTitle = "";
				if (AuditParticipantsDataGrid.CurrentRow.Cells["ParticipantTitle"].Value != null)
					participantTitle = AuditParticipantsDataGrid.CurrentRow.Cells["ParticipantTitle"].Value.ToString();
				
				string participantCompany = "";
				if (AuditParticipantsDataGrid.CurrentRow.Cells["Company"].Value != null)
					participantCompany = AuditParticipantsDataGrid.CurrentRow.Cells["Company"].Value.ToString();
				
				// LastModified goes to the database with the record and is refreshed from the
				// returned record after each successful save.
				int lastModified = 0;
				if (AuditParticipantsDataGrid.CurrentRow.Cells["LastModified"].Value != null)
					lastModified = Convert.ToInt32(AuditParticipantsDataGrid.CurrentRow.Cells["LastModified"].Value);
				
				SafetyAuditTypes.AuditParticipantType aSafetyAuditParticipant =
					new SafetyAuditTypes.AuditParticipantType(participantId, currentAuditId, Globals.CurrentLanguage,
					participantFromDate, participantToDate, functionId, participantName,
				    participantSurname, participantTitle, participantCompany, lastModified);
				
				// The insert takes the record by ref, so the database-assigned Id, AuditId and
				// LastModified can be copied into the hidden cells. Later edits of this row then
				// take the update branch.
				if (participantId == 0)
				{
					switch(DBHandler.insertAuditParticipant(ref aSafetyAuditParticipant, true))
					{
						case SafetyAuditTypes.RecordUpdateStateType.Successful:
							AuditParticipantsDataGrid.CurrentRow.Cells["Id"].Value = aSafetyAuditParticipant.Id;
							AuditParticipantsDataGrid.CurrentRow.Cells["AuditId"].Value = aSafetyAuditParticipant.AuditId;
							AuditParticipantsDataGrid.CurrentRow.Cells["LastModified"].Value = aSafetyAuditParticipant.LastModified;
							break;
						case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
							MessageBox.Show(Utils.AppMessage("58"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
							// origCellValue was captured when editing began (CellBeginEdit or
							// displayAuditFunctionsCombo) and restores the edited cell after a
							// failed save.
							AuditParticipantsDataGrid.CurrentCell.Value = origCellValue;
							break;
					}
				}
				else
				{
					// A result not matched by any case leaves the grid unchanged.
					switch(DBHandler.updateAuditParticipant(ref aSafetyAuditParticipant, true))
					{
						case SafetyAuditTypes.RecordUpdateStateType.Successful:
							AuditParticipantsDataGrid.CurrentRow.Cells["LastModified"].Value = aSafetyAuditParticipant.LastModified;
							break;
						case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
							MessageBox.Show(Utils.AppMessage("58"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
							AuditParticipantsDataGrid.CurrentCell.Value = origCellValue;
							break;
						// The row was changed elsewhere since it was loaded. The grid is rebuilt
						// from the database, which discards the local edit.
						case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
							MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							FillAuditParticipantsGrid();
							break;
					}
				}
			}
		}

		/// <summary>
		/// Handles a pick in the floating function combo. auditFunctionsComboAct is false while
		/// displayAuditFunctionsCombo binds and preselects the list, so those changes made in code
		/// are not saved as user picks.
		/// </summary>
		private void AuditFunctionsComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox cb = (ComboBox)sender;
			if(auditFunctionsComboAct && cb.Visible)
			{
                // Index 0 is the blank entry ("" mapped to 0), and -1 means no selection. Both
                // clear the function, so the saved functionId becomes 0.
                if (AuditFunctionsComboBox.SelectedIndex >= 1)
                {
                    var aSafetyAuditFunction = (KeyValuePair<string, int>) AuditFunctionsComboBox.SelectedItem;
                    AuditParticipantsDataGrid.CurrentCell.Value = aSafetyAuditFunction.Key;
                    AuditParticipantsDataGrid.CurrentCell.Tag = aSafetyAuditFunction.Value;
                }
                else
                {
                    AuditParticipantsDataGrid.CurrentCell.Value = null;
                    AuditParticipantsDataGrid.CurrentCell.Tag = null;
                }
				UpdateAuditParticipant();
			}
			// The combo hides after every change made while it is visible, and focus goes back to
			// the grid.
			if (cb.Visible)
			{
				cb.Visible = false;
				AuditParticipantsDataGrid.Focus();
			}
		}

		/// <summary>
		/// Lays dateTimePicker1 exactly over the cell. Grid Left/Top are added because the cell
		/// rectangle is relative to the grid, while the picker is placed in the grid's parent.
		/// </summary>
		private void ShowDateTimePicker1(int row, int col)
		{
			Rectangle rectangle = AuditParticipantsDataGrid.GetCellDisplayRectangle(col, row, true);
			dateTimePicker1.Left = AuditParticipantsDataGrid.Left + rectangle.Left;
			dateTimePicker1.Top = AuditParticipantsDataGrid.Top + rectangle.Top;
			dateTimePicker1.Width = rectangle.Width;
			dateTimePicker1.Height = rectangle.Height;
			
			// Starts from the cell's date if it parses. An empty From cell starts at the audit
			// start date and an empty To cell at the audit end date.
			DateTime participantDate = Globals.MinDate;
			if(AuditParticipantsDataGrid.CurrentCell.Value!=null && DateTime.TryParse(AuditParticipantsDataGrid.CurrentCell.Value.ToString(), out participantDate))
				dateTimePicker1.Value = participantDate;
			else if (AuditParticipantsDataGrid.Columns[col].Name == "FromDate")
				dateTimePicker1.Value = StartDateDateTimePicker.Value;
			else if (AuditParticipantsDataGrid.Columns[col].Name == "ToDate")
				dateTimePicker1.Value = EndDateDateTimePicker.Value;
			
			dateTimePicker1.Visible = true;
			// The Tag records which cell the picker edits, e.g. "3|ToDate". The click and enter
			// handlers split it on '|' to decide where the chosen date is committed.
			dateTimePicker1.Tag = row + "|" + AuditParticipantsDataGrid.Columns[col].Name;
			dateTimePicker1.BringToFront();
			dateTimePicker1.Focus(); //to ease entry while scrolling
		}
		
		/// <summary>
		/// Same overlay idea for a completion date cell in one of the section/subsection field
		/// grids. The picker is moved into that subsection's panel, and its Tag
		/// "section|subsection|row" names the target cell.
		/// </summary>
		private void ShowC1CompletionDateTimePicker(int currentSectionRow, int currentSubsectionRow, int row, int col)
		{
			Rectangle rectangle = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].GetCellDisplayRectangle(col, row, true);
			C1CompletionDateTimePicker.Left = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Left + rectangle.Left;
			C1CompletionDateTimePicker.Top = aFieldsDataGrid[currentSectionRow][currentSubsectionRow].Top + rectangle.Top;
			C1CompletionDateTimePicker.Width = rectangle.Width;
			C1CompletionDateTimePicker.Height = rectangle.Height;
			
			DateTime C1CompletionSelectedDate = Globals.MinDate;
			if(aFieldsDataGrid[currentSectionRow][currentSubsectionRow].CurrentCell.Value!=null &&
               DateTime.TryParse(aFieldsDataGrid[currentSectionRow][currentSubsectionRow].CurrentCell.Value.ToString(), out C1CompletionSelectedDate))
			{
				// c1CompletionDateChangeAct is switched off while the value is set in code, so the
				// picker's change handling ignores this setup. An empty or unparseable cell leaves
				// the picker at its previous value.
				c1CompletionDateChangeAct = false;
				C1CompletionDateTimePicker.Value = C1CompletionSelectedDate;
				c1CompletionDateChangeAct = true;
			}
			
			C1CompletionDateTimePicker.Visible = true;
			C1CompletionDateTimePicker.Tag = currentSectionRow + "|" + currentSubsectionRow + "|" + row;

		    // Adding the picker to this panel's Controls moves it out of any panel it was in
		    // before, so one picker serves every field grid.
		    auditPanel[currentSectionRow][currentSubsectionRow][1].Controls.Add(C1CompletionDateTimePicker);
			
			C1CompletionDateTimePicker.BringToFront();
			C1CompletionDateTimePicker.Focus(); //to ease entry while scrolling
		}
		
		/// <summary>
		/// Runs before a cell edit starts. It steers input to the name cells first, opens the date
		/// picker or function combo for those columns, and records the pre-edit value for rollback.
		/// </summary>
		private void AuditParticipantsDataGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			if (registerAuditChanges) //to avoid this handled when it is caused by a programmed event
			{
				DataGridView myCurrentDataGridView = (DataGridView)sender;
				
				if(e.RowIndex>=0 && e.ColumnIndex>=0 && myCurrentDataGridView.Columns[e.ColumnIndex].Name != "FirstName" && myCurrentDataGridView.Columns[e.ColumnIndex].Name != "LastName")
				{
					// Outside Custom1 the first name, then the last name, must be filled before
					// other columns. The current cell is moved to the first empty one.
					if (Globals.productCustomization != SafetyAuditTypes.ProductCustomizationType.Custom1)
					{
						if (myCurrentDataGridView.CurrentRow.Cells["FirstName"].Value == null || myCurrentDataGridView.CurrentRow.Cells["FirstName"].Value.ToString() == "")
							myCurrentDataGridView.CurrentCell = myCurrentDataGridView.CurrentRow.Cells["FirstName"];
						else if (myCurrentDataGridView.CurrentRow.Cells["LastName"].Value == null || myCurrentDataGridView.CurrentRow.Cells["LastName"].Value.ToString() == "")
							myCurrentDataGridView.CurrentCell = myCurrentDataGridView.CurrentRow.Cells["LastName"];
					}

					if (myCurrentDataGridView.Columns[e.ColumnIndex].Name == "FromDate" || myCurrentDataGridView.Columns[e.ColumnIndex].Name == "ToDate")
					{
						// A second begin-edit on the same cell while its picker is open commits
						// the picker's date as a short date string and closes it.
						if (this.dateTimePicker1.Visible && this.dateTimePicker1.Tag != null
							&& this.dateTimePicker1.Tag.ToString().Split('|')[0] == e.RowIndex.ToString() && this.dateTimePicker1.Tag.ToString().Split('|')[1] == myCurrentDataGridView.Columns[e.ColumnIndex].Name)
						{
                            AuditParticipantsDataGrid.CurrentCell.Value = dateTimePicker1.Value.ToShortDateString();
							this.dateTimePicker1.Visible = false;
                            AuditParticipantsDataGrid.Focus();
						}
						else
							if (myCurrentDataGridView.CurrentRow.Cells["Id"].Value != null && myCurrentDataGridView.CurrentRow.Cells["Id"].Value.ToString() != "")
								ShowDateTimePicker1(e.RowIndex, e.ColumnIndex);
					}
					else if(myCurrentDataGridView.Columns[e.ColumnIndex].Name == "AuditFunction")
						displayAuditFunctionsCombo(e.RowIndex, e.ColumnIndex);
				}
				
				// Recorded for every edited cell, not only the columns above. An empty cell is
				// stored as "".
				if (myCurrentDataGridView[e.ColumnIndex, e.RowIndex].Value == null)
					origCellValue = "";
				else
					origCellValue = myCurrentDataGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
			}
		}

		/// <summary>
		/// Rebuilds the participants grid from scratch for currentAuditId: columns, hidden
		/// Id/AuditId/LastModified columns, widths, then one row per stored participant.
		/// </summary>
		private void FillAuditParticipantsGrid()
		{
			AuditParticipantsDataGrid.Rows.Clear();
			AuditParticipantsDataGrid.Columns.Clear();
			AuditParticipantsDataGrid.Refresh();
			
			AuditParticipantsDataGrid.Columns.Add("FirstName", Utils.AppLabel("Name", "81"));
			AuditParticipantsDataGrid.Columns.Add("LastName", Utils.AppLabel("Surname", "82"));
			AuditParticipantsDataGrid.Columns.Add("ParticipantTitle", Utils.AppLabel("Title", "83"));
			AuditParticipantsDataGrid.Columns.Add("FromDate", Utils.AppLabel("From", "84"));
			AuditParticipantsDataGrid.Columns.Add("ToDate", Utils.AppLabel("To", "84a"));
			AuditParticipantsDataGrid.Columns.Add("Company", Utils.AppLabel("Company", "84b"));
			AuditParticipantsDataGrid.Columns.Add("AuditFunction", Utils.AppLabel("Function", "84c"));
			
			AuditParticipantsDataGrid.Columns.Add("Id", "Id");
			AuditParticipantsDataGrid.Columns["Id"].Visible=false;
			AuditParticipantsDataGrid.Columns.Add("AuditId", "AuditId");
			AuditParticipantsDataGrid.Columns["AuditId"].Visible=false;
			// The date columns are read-only, so their values only arrive through dateTimePicker1
			// commits.
			AuditParticipantsDataGrid.Columns["FromDate"].ReadOnly = true;
			AuditParticipantsDataGrid.Columns["ToDate"].ReadOnly = true;
			AuditParticipantsDataGrid.Columns.Add("LastModified", "LastModified");
			AuditParticipantsDataGrid.Columns["LastModified"].Visible=false;
			
			AuditParticipantsDataGrid.Columns["FirstName"].Width = auditParticipantFirstNameWidth;
			AuditParticipantsDataGrid.Columns["LastName"].Width = auditParticipantLastNameWidth;
			AuditParticipantsDataGrid.Columns["ParticipantTitle"].Width = auditParticipantTitleWidth;
			AuditParticipantsDataGrid.Columns["FromDate"].Width = auditParticipantFromDateWidth;
			AuditParticipantsDataGrid.Columns["ToDate"].Width = auditParticipantToDateWidth;
			AuditParticipantsDataGrid.Columns["Company"].Width = auditParticipantCompanyWidth;
			AuditParticipantsDataGrid.Columns["AuditFunction"].Width = auditParticipantFunctionWidth;
			
			// Turned off so that filling cells below does not fire CellValueChanged saves for data
			// just read from the database.
			registerAuditChanges = false;
			
			Collection<SafetyAuditTypes.AuditParticipantType> currentSafetyAuditParticipants = DBHandler.readAuditParticipants(currentAuditId,Globals.CurrentLanguage,"");
			
			int rows = -1;
			
			foreach(SafetyAuditTypes.AuditParticipantType aSafetyAuditParticipant in currentSafetyAuditParticipants)
			{
				AuditParticipantsDataGrid.Rows.Add();
				// Count minus 2 addresses the row just added when the grid keeps its blank
				// new-entry row last. For example, after the first Add, Count is 2 and the new row
				// is index 0.
				rows = AuditParticipantsDataGrid.Rows.Count - 2;
				
				AuditParticipantsDataGrid.Rows[rows].Cells["FirstName"].Value = aSafetyAuditParticipant.FirstName;
				AuditParticipantsDataGrid.Rows[rows].Cells["LastName"].Value = aSafetyAuditParticipant.LastName;
				AuditParticipantsDataGrid.Rows[rows].Cells["ParticipantTitle"].Value = aSafetyAuditParticipant.ParticipantTitle;
				
				if(aSafetyAuditParticipant.FromDate != Globals.MinDate)
					AuditParticipantsDataGrid.Rows[rows].Cells["FromDate"].Value = aSafetyAuditParticipant.FromDate.ToShortDateString();
				if(aSafetyAuditParticipant.ToDate != Globals.MinDate)
					AuditParticipantsDataGrid.Rows[rows].Cells["ToDate"].Value = aSafetyAuditParticipant.ToDate.ToShortDateString();
				
				AuditParticipantsDataGrid.Rows[rows].Cells["Company"].Value = aSafetyAuditParticipant.Company;
				
				// The function name is looked up once per participant. The Tag keeps the id for
				// saving, and if the lookup returns null the cell stays empty.
				if(aSafetyAuditParticipant.FunctionId > 0)
				{
					SafetyAuditTypes.AuditFunctionType aSafetyAuditFunction = DBHandler.getAuditFunction(Globals.CurrentLanguage, aSafetyAuditParticipant.FunctionId, "");
					
					if(aSafetyAuditFunction != null)
					{
						AuditParticipantsDataGrid.Rows[rows].Cells["AuditFunction"].Value = aSafetyAuditFunction.Name;
						AuditParticipantsDataGrid.Rows[rows].Cells["AuditFunction"].Tag = aSafetyAuditFunction.FunctionId;
					}
				}
				
				AuditParticipantsDataGrid.Rows[rows].Cells["Id"].Value = aSafetyAuditParticipant.Id;
				AuditParticipantsDataGrid.Rows[rows].Cells["AuditId"].Value = aSafetyAuditParticipant.AuditId;
				AuditParticipantsDataGrid.Rows[rows].Cells["LastModified"].Value = aSafetyAuditParticipant.LastModified;
			}
			
			AuditParticipantsDataGrid.EnableHeadersVisualStyles = false;
			AuditParticipantsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
			AuditParticipantsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(AuditParticipantsDataGrid.Font, FontStyle.Bold);
			
			registerAuditChanges = true;
		}

		/// <summary>
		/// Returns true only for a saved row (Id set) that the user confirms and that the database
		/// deletes without one of the three failures below. Unsaved rows and a "No" answer return
		/// false.
		/// </summary>
		private bool DeleteAuditParticipantRow(DataGridView dg, int curRow)
		{
		    bool resDelete = true;
			DataGridViewRow aRow = dg.Rows[curRow];
			if(aRow.Cells["Id"].Value!=null)
			{
				// The direct casts expect the hidden cells to hold boxed ints, as written by
				// FillAuditParticipantsGrid and the insert branch.
				int partId = (int)aRow.Cells["Id"].Value;
				
				DialogResult dr = MessageBox.Show(Utils.AppMessage("59a"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if(dr == DialogResult.Yes)
				{
					// Only the row's Id, AuditId and LastModified carry meaning in this record.
					// The other fields are empty or minimum values.
					switch(DBHandler.deleteAuditParticipant(new SafetyAuditTypes.AuditParticipantType(partId, (int)aRow.Cells["AuditId"].Value, "", DateTime.MinValue, DateTime.MinValue, -1, "", "", "", "", (int)aRow.Cells["LastModified"].Value), true))
					{
						case SafetyAuditTypes.RecordUpdateStateType.Unsuccessful:
							MessageBox.Show(Utils.AppMessage("59b"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
							resDelete = false;
							break;
						case SafetyAuditTypes.RecordUpdateStateType.CannotDelete:
							// CannotDelete shows the database handler's own last error text rather
							// than a fixed message.
							MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
							resDelete = false;
							break;
						case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
							MessageBox.Show(Utils.AppMessage("24"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							resDelete = false;
							// As with updates, a row changed elsewhere triggers a full reload, so
							// the grid shows current data.
							FillAuditParticipantsGrid();
							break;
					}
					
					return resDelete;
				}
				else
					resDelete = false;
			}
			else
				resDelete = false;

		    return resDelete;
		}

		/// <summary>
		/// Shows the function combo over the cell, but only for saved rows. It binds the list,
		/// preselects the row's current function, and keeps auditFunctionsComboAct off meanwhile so
		/// the binding triggers no save.
		/// </summary>
		private void displayAuditFunctionsCombo(int rowIndex, int columnIndex)
		{
			if(rowIndex >= 0 && AuditParticipantsDataGrid.Rows[rowIndex].Cells["Id"].Value != null) //don't show the combo if this is a new record (i.e. no Id)
			{
				this.auditFunctionsComboAct = false;
				Dictionary<String, int> aDictionary = new Dictionary<string, int>();
				// Convert.ToInt32 turns a null Tag into 0. origCellValue therefore holds the
				// function id as text here.
				int functionId = Convert.ToInt32(AuditParticipantsDataGrid.Rows[rowIndex].Cells["AuditFunction"].Tag);
				origCellValue = functionId.ToString();
				
				Collection<SafetyAuditTypes.AuditFunctionType> aSafetyAuditFunctions = null;
				aSafetyAuditFunctions = DBHandler.readAuditFunctions(Globals.CurrentLanguage, "");
				// With no functions defined, the combo is not shown, though the flag is still
				// restored below.
				if(aSafetyAuditFunctions.Count > 0)
				{
					// The leading "" -> 0 entry lets the user clear the function. Function names
					// must be distinct, because Dictionary.Add throws on a repeated key.
					aDictionary.Add("", 0);
					for(int i = 0; i < aSafetyAuditFunctions.Count; i++)
					{
						aDictionary.Add(aSafetyAuditFunctions[i].Name, aSafetyAuditFunctions[i].FunctionId);
					}
					
					AuditFunctionsComboBox.DataSource = new BindingSource(aDictionary,null);
					AuditFunctionsComboBox.DisplayMember = "Key";
					AuditFunctionsComboBox.ValueMember = "Value";
					
					Rectangle rectangle = AuditParticipantsDataGrid.GetCellDisplayRectangle(columnIndex, rowIndex, true);
					AuditFunctionsComboBox.Left = AuditParticipantsDataGrid.Left + rectangle.Left;
					AuditFunctionsComboBox.Top = AuditParticipantsDataGrid.Top + rectangle.Top;
					AuditFunctionsComboBox.Width = rectangle.Width;
					AuditFunctionsComboBox.Height = rectangle.Height;
					
					// SelectedValue matches by function id through ValueMember "Value". With no
					// Tag, nothing is preselected.
					if (AuditParticipantsDataGrid.Rows[rowIndex].Cells["AuditFunction"].Tag != null)
						AuditFunctionsComboBox.SelectedValue = Convert.ToInt32(AuditParticipantsDataGrid.Rows[rowIndex].Cells["AuditFunction"].Tag);
					else
						AuditFunctionsComboBox.SelectedIndex = -1;
	
					AuditFunctionsComboBox.Visible = true;
					AuditFunctionsComboBox.BringToFront();
					AuditFunctionsComboBox.Focus();
				}
				this.auditFunctionsComboAct = true;
			}
		}

		/// <summary>
		/// Cancels the grid's own row removal unless the database delete succeeded, so the grid and
		/// the database stay in step.
		/// </summary>
		private void AuditParticipantsDataGrid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			DataGridView dg = (DataGridView)sender;
			e.Cancel = !DeleteAuditParticipantRow(dg, e.Row.Index);
		}
		
		private void AuditParticipantsDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// The flag is held off during the save. The writes UpdateAuditParticipant makes to Id,
			// AuditId, LastModified or rollback values then do not start nested saves.
			if(registerAuditChanges) //To avoid this handled when it is not caused by an user event
			{
				registerAuditChanges = false;
				UpdateAuditParticipant();
				registerAuditChanges = true;
			}
		}
		
		/// <summary>
		/// Context-menu delete. If nothing is selected, the current saved row is selected first.
		/// Each selected saved row is then deleted after its own confirmation.
		/// </summary>
		private void MenuDeleteAuditParticipantHandler (object sender, EventArgs e)
		{
			DataGridView dg = AuditParticipantsDataGrid;
			
			if(dg.SelectedRows.Count==0 && dg.CurrentRow!=null && dg.CurrentRow.Cells["Id"].Value!=null)
				dg.CurrentRow.Selected = true;
            
			if(dg.SelectedRows.Count>0)
			{
				DataGridViewSelectedRowCollection current_selected = dg.SelectedRows;
				for (int i = 0; i < current_selected.Count; i++) //in order to delete more than one row at the same time
				{
					if (current_selected[i].Index > -1 && current_selected[i].Cells["Id"].Value != null)
						if(DeleteAuditParticipantRow(dg, current_selected[i].Index))
							dg.Rows.Remove(dg.Rows[current_selected[i].Index]);
				}
			}
		}

		/// <summary>
		/// A right-click on a row (not the header row) opens a new one-item Delete menu at the
		/// cursor. A click on the row header (column -1) uses column 0.
		/// </summary>
		private void AuditParticipantsDataGrid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			DataGridView dg = (DataGridView)sender;
			
			if (e.RowIndex != -1 && e.Button == MouseButtons.Right)
			{
				int columnIndex = e.ColumnIndex == -1 ? 0 : e.ColumnIndex;
				
				// With no rows selected, the current cell moves to the clicked row, so the delete
				// handler falls back to that row.
				if(dg.SelectedRows.Count == 0)
					dg.CurrentCell = dg.Rows[e.RowIndex].Cells[columnIndex];
				
				Point p = dg.PointToClient(System.Windows.Forms.Cursor.Position);
				
				ContextMenuStrip cms = new ContextMenuStrip();
				ToolStripMenuItem deleteMenu = new ToolStripMenuItem(Utils.AppLabel("Delete", "136"));
				deleteMenu.Click += new EventHandler(MenuDeleteAuditParticipantHandler);
				cms.Items.Add(deleteMenu);
				
				cms.Show(dg, p);
			}
		}
		
		/// <summary>
		/// Click handling matches CellBeginEdit, so a single click on a date or function cell opens
		/// its editor without waiting for an edit to begin.
		/// </summary>
		private void AuditParticipantsDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			DataGridView myCurrentDataGridView = (DataGridView)sender;
			
			if(e.RowIndex>=0 && e.ColumnIndex>=0)
			{
				if(myCurrentDataGridView.Columns[e.ColumnIndex].Name != "FirstName" && myCurrentDataGridView.Columns[e.ColumnIndex].Name != "LastName")
				{
					if (Globals.productCustomization != SafetyAuditTypes.ProductCustomizationType.Custom1)
					{
						if (myCurrentDataGridView.CurrentRow.Cells["FirstName"].Value == null || myCurrentDataGridView.CurrentRow.Cells["FirstName"].Value.ToString() == "")
							myCurrentDataGridView.CurrentCell = myCurrentDataGridView.CurrentRow.Cells["FirstName"];
						else if (myCurrentDataGridView.CurrentRow.Cells["LastName"].Value == null || myCurrentDataGridView.CurrentRow.Cells["LastName"].Value.ToString() == "")
							myCurrentDataGridView.CurrentCell = myCurrentDataGridView.CurrentRow.Cells["LastName"];
					}

					if(myCurrentDataGridView.Columns[e.ColumnIndex].Name == "AuditFunction")
						displayAuditFunctionsCombo(e.RowIndex, e.ColumnIndex);
					else if (myCurrentDataGridView.Columns[e.ColumnIndex].Name == "FromDate" || myCurrentDataGridView.Columns[e.ColumnIndex].Name == "ToDate") {
						if (this.dateTimePicker1.Visible && this.dateTimePicker1.Tag != null
							&& this.dateTimePicker1.Tag.ToString().Split('|')[0] == e.RowIndex.ToString() && this.dateTimePicker1.Tag.ToString().Split('|')[1] == myCurrentDataGridView.Columns[e.ColumnIndex].Name)
						{
                            AuditParticipantsDataGrid.CurrentCell.Value = dateTimePicker1.Value.ToShortDateString();
							this.dateTimePicker1.Visible = false;
                            AuditParticipantsDataGrid.Focus();
						}
						else
							if (myCurrentDataGridView.CurrentRow.Cells["Id"].Value != null && myCurrentDataGridView.CurrentRow.Cells["Id"].Value.ToString() != "")
								ShowDateTimePicker1(e.RowIndex, e.ColumnIndex);
					}
				}
				
				// A click in another column while the picker is open commits the picker's date to
				// the cell named in its Tag and closes the picker.
				if(this.dateTimePicker1.Visible && this.dateTimePicker1.Tag != null)
				{
					int prevCurrentRow = Convert.ToInt32(this.dateTimePicker1.Tag.ToString().Split('|')[0]);
					string prevCurrentColumn = this.dateTimePicker1.Tag.ToString().Split('|')[1];
					
					if(myCurrentDataGridView.Columns[e.ColumnIndex].Name != prevCurrentColumn)
					{
						this.AuditParticipantsDataGrid.Rows[prevCurrentRow].Cells[prevCurrentColumn].Value = this.dateTimePicker1.Value.ToShortDateString();
						myCurrentDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = this.dateTimePicker1.Value.ToShortDateString();
						this.dateTimePicker1.Visible = false;
                        // Focus stays away from the grid when the AuditFunction column is clicked,
                        // because that combo has just taken focus.
                        if(myCurrentDataGridView.Columns[e.ColumnIndex].Name != "AuditFunction")
                            AuditParticipantsDataGrid.Focus();
					}
				}
			}
		}
		
		/// <summary>
		/// Keyboard or mouse entry into a cell shows or hides the function combo and the date
		/// picker to match the entered column.
		/// </summary>
		private void AuditParticipantsDataGrid_CellEnter(object sender, DataGridViewCellEventArgs e)
		{
			if (AuditParticipantsDataGrid.Columns[e.ColumnIndex].Name == "AuditFunction")
				displayAuditFunctionsCombo(e.RowIndex, e.ColumnIndex);
			else if (AuditFunctionsComboBox.Visible)
			{
				AuditFunctionsComboBox.Visible = false;
				AuditParticipantsDataGrid.Focus();
			}
				
			// Leaving the picker's column commits its current date to the cell recorded in its
			// Tag, before the picker is moved or hidden below.
			if(this.dateTimePicker1.Visible && this.dateTimePicker1.Tag != null)
			{
				int prevCurrentRow = Convert.ToInt32(this.dateTimePicker1.Tag.ToString().Split('|')[0]);
				string prevCurrentColumn = this.dateTimePicker1.Tag.ToString().Split('|')[1];
				
				if(AuditParticipantsDataGrid.Columns[e.ColumnIndex].Name != prevCurrentColumn)
                    AuditParticipantsDataGrid.Rows[prevCurrentRow].Cells[prevCurrentColumn].Value = dateTimePicker1.Value.ToShortDateString();
			}
			
			if (AuditParticipantsDataGrid.Columns[e.ColumnIndex].Name == "FromDate" || AuditParticipantsDataGrid.Columns[e.ColumnIndex].Name == "ToDate")
            {
                // As elsewhere, the picker opens only on saved rows. Entering a non-date column
                // hides it.
                if (AuditParticipantsDataGrid.CurrentRow.Cells["Id"].Value != null && AuditParticipantsDataGrid.CurrentRow.Cells["Id"].Value.ToString() != "")
                    ShowDateTimePicker1(e.RowIndex, e.ColumnIndex);
            }
			else
			{
				dateTimePicker1.Visible=false;
                if (AuditParticipantsDataGrid.Columns[e.ColumnIndex].Name != "AuditFunction")
                    AuditParticipantsDataGrid.Focus();
			}
		}
		
		/// <summary>
		/// Clicking content in any non-date column closes an open picker without committing its
		/// date here.
		/// </summary>
		private void AuditParticipantsDataGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			if (AuditParticipantsDataGrid.Columns[e.ColumnIndex].Name != "FromDate" && AuditParticipantsDataGrid.Columns[e.ColumnIndex].Name != "ToDate" && this.dateTimePicker1.Visible)
			{
				dateTimePicker1.Visible=false;
                if (AuditParticipantsDataGrid.Columns[e.ColumnIndex].Name != "AuditFunction")
                    AuditParticipantsDataGrid.Focus();
			}
		}

        #endregion
	}
}
