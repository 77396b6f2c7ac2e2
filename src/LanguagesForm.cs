/*
 * A dialog for viewing and editing one language's texts beside the English ones, all kept in .lng
 * text files in the Lang folder under the public documents directory. Load reads the English file,
 * fills the language combo from Globals.AllLangs and calls selectionChanged, which saves pending
 * edits, reads the chosen language's file and rebuilds the grid. The grid holds the marker rows
 * [LANGUAGES], [LABELS] and [MESSAGES], each followed by its entries, and SaveLangFile walks those
 * rows to write the file back in the same layout. Inserting or deleting a language updates
 * Globals.AllLangs, the combo and the [LANGUAGES] section of each language file. The changesExist
 * and registerChanges flags make sure that only user edits, not grid refills, count as unsaved
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
	public partial class LanguagesForm : Form
	{
		/// <summary>
		/// ReadLangFile replaces these static collections through its out parameters. ENG* hold the
		/// English file and OTH* hold the selected language's file. FillGrid pairs label and
		/// message entries by position, not by id.
		/// </summary>
		public static Collection<LanguageType> ENGLangs = new Collection<LanguageType>();
		public static Collection<string> ENGApplicationLabels = new Collection<string>();
		public static Collection<string> ENGApplicationMessages = new Collection<string>();
		public static Collection<LanguageType> OTHLangs = new Collection<LanguageType>();
		public static Collection<string> OTHApplicationLabels = new Collection<string>();
		public static Collection<string> OTHApplicationMessages = new Collection<string>();

		/// <summary>
		/// Row where the next Find Next starts. It is reset to 0 whenever the search text changes.
		/// </summary>
		public static int currSearchRow = 0;

		/// <summary>
		/// Set by cell edits once registerChanges is true. FillGrid and SaveLangFile clear it.
		/// </summary>
		private bool changesExist;
		/// <summary>
		/// Kept false while FillGrid writes cells, so that its own writes do not mark the grid as
		/// changed.
		/// </summary>
		private bool registerChanges;
		/// <summary>
		/// Code of the language whose file the grid was loaded from, and the file that SaveLangFile
		/// writes to.
		/// </summary>
		private string currLang = Globals.CurrentLanguage;
		/// <summary>
		/// Flag file name for each language row in the grid, in grid order. Grid row k uses
		/// flagFiles[k - 1], because row 0 is the [LANGUAGES] marker.
		/// </summary>
		private Collection<string> flagFiles = new Collection<string>();

		/// <summary>
		/// Flag file name per combo item. selectionChanged reads it with the combo's SelectedIndex,
		/// so it must stay aligned with the combo items.
		/// </summary>
		private Collection<string> cbFlagFiles = new Collection<string>();
		/// <summary>
		/// One entry per combo item, holding that item's position. UpdateLangsInFiles uses it to
		/// reorder language lines and then resets it to 0, 1, 2 and so on.
		/// </summary>
		private Collection<int> prevLangOrder = new Collection<int>();
		/// <summary>
		/// SelectedIndexChanged is ignored until Load sets this flag. This stops the DataSource
		/// assignment in FillLanguagesComboBox from saving or reloading before the form is ready.
		/// </summary>
		private bool comboActive;

		public LanguagesForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returns true when &lt;lang&gt;.lng is missing and ENG.lng was read in its place. In that
		/// case the out collections hold English content.
		/// </summary>
		private bool ReadLangFile(string lang, out Collection<LanguageType> langs, out Collection<string> labels, out Collection<string> messages)
		{
			langs = new Collection<LanguageType>();
			labels = new Collection<string>();
			messages = new Collection<string>();
			bool fileAbsent = false;

			string langFname = Path.Combine(Globals.PublicAppDocumentsDir, "Lang", (lang + ".lng"));
			if (!File.Exists(langFname))
			{
				langFname = Path.Combine(Globals.PublicAppDocumentsDir, "Lang", "ENG.lng");
				fileAbsent = true;
			}

			string content = "";
			// FileMode.Open throws if ENG.lng is missing as well.
			using (FileStream fs = File.Open(langFname, FileMode.Open))
			{
				using (StreamReader st = new StreamReader(fs))
				{
					content = st.ReadToEnd();
				}
			}

			if (content.Length > 0)
			{
				bool langs_section = false;
				int lang_count = 0;
				bool labels_section = false;
				// Splitting on '\n' leaves a trailing '\r' on CRLF files, which the Trim below
				// removes.
				foreach (string line in content.Split('\n'))
				{
					string item = line.Trim();
					if (item.StartsWith("*"))
						continue;
					if (item == "")
						continue;
					// The section tags must appear in this order. Entries before any tag, or after
					// [MESSAGES], go into messages because neither flag is set.
					if (item == "[LANGUAGES]")
						langs_section = true;
					else if (item == "[LABELS]")
					{
						langs_section = false;
						labels_section = true;
					}
					else if (item == "[MESSAGES]")
						labels_section = false;
					else
					{
						// A line without '=' is skipped. Label and message lines are stored whole,
						// so an '=' inside the text survives in the collection. For languages,
						// only the text between the first and second '=' is used.
						string[] parms = item.Split('=');
						if (parms.Length >= 2)
						{
							if (langs_section == true)
							{
								// The value is the name, then an optional flag file. For example,
								// "FRA=Francais, fr.png" gives code FRA, name Francais, flag
								// fr.png and order lang_count, counted from 1.
								string[] itemVal = parms[1].Trim().Split(',');
								string itemVal2 = "";
								if (itemVal.Length > 1)
									itemVal2 = itemVal[1].Trim();
								lang_count++;
                                            langs.Add(new LanguageType(parms[0].Trim(), Globals.CurrentLanguage,
                                                                        itemVal[0].Trim(), lang_count, itemVal2, 0));
                                        }
							else if (labels_section == true)
								labels.Add(item.Trim());
							else
								messages.Add(item.Trim());
						}
					}
				}
			}
			return fileAbsent;
		}

		/// <summary>
		/// Rebuilds the grid from the OTH* collections, with the matching English text in a
		/// read-only column. Seq records the insertion order, so sorting by Seq restores the file
		/// order after the user sorts by a column header.
		/// </summary>
		private void FillGrid()
		{
			registerChanges = false;

			LabelsDataGrid.Rows.Clear();
			LabelsDataGrid.Columns.Clear();
			LabelsDataGrid.Refresh();
			flagFiles.Clear();

			// The combo's DataSource is a BindingSource over a Dictionary, so each item is a
			// KeyValuePair. The Key (the language name) goes into the translation column header.
			KeyValuePair<string, string> oitem = (KeyValuePair<string, string>)LanguageSelectionComboBox.SelectedItem;
			LabelsDataGrid.Columns.Add("Seq", "Seq");
			LabelsDataGrid.Columns.Add("Id", "Id");
			LabelsDataGrid.Columns.Add("EnglishLabel", Utils.AppLabel("English Label", "181"));
			LabelsDataGrid.Columns.Add("OtherLangLabel", Utils.AppLabel("English Label", "182") +
															" (" + oitem.Key + ")");
			LabelsDataGrid.Columns["Seq"].Visible = false;
			LabelsDataGrid.Columns["Id"].Visible = false;
			LabelsDataGrid.Columns["EnglishLabel"].ReadOnly = true;

			// Marker rows have no Id and a read-only translation cell. SaveLangFile relies on
			// their EnglishLabel text to find where each section ends.
			int row = 0;
			LabelsDataGrid.Rows.Add();
			LabelsDataGrid.Rows[row].Cells["Seq"].Value = row;
			LabelsDataGrid.Rows[row].Cells["EnglishLabel"].Value = "[LANGUAGES]";
			LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value = "";
			LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].ReadOnly = true;

			// An English name is filled in only if ENGLangs has the same code; otherwise that cell
			// stays empty. flagFiles grows in step with these rows.
			for (int i = 0; i < OTHLangs.Count; i++)
			{
				row++;
				LabelsDataGrid.Rows.Add();
				LabelsDataGrid.Rows[row].Cells["Seq"].Value = row;
				LabelsDataGrid.Rows[row].Cells["Id"].Value = OTHLangs[i].Code;
				foreach (LanguageType eng_lang in ENGLangs)
				{
					if (eng_lang.Code == OTHLangs[i].Code)
						LabelsDataGrid.Rows[row].Cells["EnglishLabel"].Value = eng_lang.Name;
				}
				LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value = OTHLangs[i].Name;
				flagFiles.Add(OTHLangs[i].FlagFile);
			}
			row++;
			LabelsDataGrid.Rows.Add();
			LabelsDataGrid.Rows[row].Cells["Seq"].Value = row;
			LabelsDataGrid.Rows[row].Cells["EnglishLabel"].Value = "[LABELS]";
			LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value = "";
			LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].ReadOnly = true;
			// The Id and English text come from English entry i, and the translation comes from
			// entry i of the other file, whose own id is ignored. For example, "12=Save" and
			// "12=Guardar" give Id 12, English Save, translation Guardar. An empty translation
			// leaves the cell null.
			for (int i = 0; i < OTHApplicationLabels.Count; i++)
			{
				string[] eng_parms = ENGApplicationLabels[i].Split('=');
				if (eng_parms.Length > 0 && eng_parms[0] != "")
				{
					row++;
					LabelsDataGrid.Rows.Add();
					LabelsDataGrid.Rows[row].Cells["Seq"].Value = row;
					LabelsDataGrid.Rows[row].Cells["Id"].Value = eng_parms[0];
					if (eng_parms.Length > 1 && eng_parms[1] != "")
						LabelsDataGrid.Rows[row].Cells["EnglishLabel"].Value = eng_parms[1];

					string[] oth_parms = OTHApplicationLabels[i].Split('=');
					if (oth_parms.Length > 1 && oth_parms[1] != "")
						LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value = oth_parms[1];
				}
			}
			row++;
			LabelsDataGrid.Rows.Add();
			LabelsDataGrid.Rows[row].Cells["Seq"].Value = row;
			LabelsDataGrid.Rows[row].Cells["EnglishLabel"].Value = "[MESSAGES]";
			LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value = "";
			LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].ReadOnly = true;
			for (int i = 0; i < OTHApplicationMessages.Count; i++)
			{
				string[] eng_parms = ENGApplicationMessages[i].Split('=');
				if (eng_parms.Length > 0 && eng_parms[0] != "")
				{
					row++;
					LabelsDataGrid.Rows.Add();
					LabelsDataGrid.Rows[row].Cells["Seq"].Value = row;
					LabelsDataGrid.Rows[row].Cells["Id"].Value = eng_parms[0];
					if (eng_parms.Length > 1 && eng_parms[1] != "")
						LabelsDataGrid.Rows[row].Cells["EnglishLabel"].Value = eng_parms[1];

					string[] oth_parms = OTHApplicationMessages[i].Split('=');
					if (oth_parms.Length > 1 && oth_parms[1] != "")
						LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value = oth_parms[1];
				}
			}
			// Seq holds ints, so this numeric sort puts the rows back in insertion order.
			LabelsDataGrid.Sort(LabelsDataGrid.Columns["Seq"], ListSortDirection.Ascending);
			// Changes are registered again only after every cell has been written. changesExist is
			// false because the grid now matches the collections.
			registerChanges = true;
			changesExist = false;
		}

		/// <summary>
		/// Maps names to codes for the languages whose DisplayLang is the current language. A
		/// duplicate name makes Dictionary.Add throw; that entry is skipped before anything is
		/// appended, so cbFlagFiles and prevLangOrder stay one-for-one with the combo items.
		/// </summary>
		private void FillLanguagesComboBox()
		{
			Dictionary<string, string> comboBoxLanguageData = new Dictionary<string, string>();
			int row = 0;
			foreach (LanguageType lang in Globals.AllLangs)
			{
				if (lang.DisplayLang == Globals.CurrentLanguage)
				{
					try
					{
						comboBoxLanguageData.Add(lang.Name, lang.Code);
					}
					catch
					{
						continue;
					}
					cbFlagFiles.Add(lang.FlagFile);
					prevLangOrder.Add(row);
					row++;
				}
			}
			// Items show names, and values are codes. Assigning DataSource raises
			// SelectedIndexChanged.
			LanguageSelectionComboBox.DisplayMember = "Key";
			LanguageSelectionComboBox.ValueMember = "Value";
			LanguageSelectionComboBox.DataSource = new BindingSource(comboBoxLanguageData, null);
		}

		/// <summary>
		/// Lays out the controls relative to one another after applying the app font, then sizes
		/// the form around them.
		/// </summary>
		private void SetFont()
		{
			Utils.SetFont(this);

			Utils.PlaceUnder(LanguageSelectionComboBox, LanguageSelectionLabel, 3, false, false);
			Utils.PlaceRight(FlagImage, LanguageSelectionComboBox, 10, true, false);
			Utils.PlaceRight(InsertLanguageButton, FlagImage, 10, true, false);
			Utils.PlaceRight(DeleteLanguageButton, InsertLanguageButton, 10, true, false);
			Utils.PlaceRight(ExportLabelsButton, DeleteLanguageButton, 10, true, false);

			Utils.PlaceUnder(SearchLabel, LanguageSelectionComboBox, 15, false, false);
			Utils.PlaceRight(SearchText, SearchLabel, 10, true, false);
			Utils.PlaceRight(FindNextButton, SearchText, 10, true, true);

			Utils.PlaceUnder(LabelsDataGrid, SearchLabel, 20, false, false);
			LabelsDataGrid.EnableHeadersVisualStyles = false;
			LabelsDataGrid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Blue;
			LabelsDataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(LabelsDataGrid.Font, FontStyle.Bold);
			// A column narrower than its bold header becomes header width + 10. For example, a
			// header 80 px wide in a 60 px column gives a column 90 px wide.
			foreach (DataGridViewColumn col in LabelsDataGrid.Columns)
			{
				int width = TextRenderer.MeasureText(col.HeaderText, LabelsDataGrid.ColumnHeadersDefaultCellStyle.Font).Width;
				if (col.Width < width)
					col.Width = width + 10;
			}

			Utils.PlaceUnder(LanguagesCloseButton, LabelsDataGrid, 15, false, false);

			// Leaves 70 px below the Close button for the window frame. The anchors are changed
			// only after this, and from then on the grid stretches with the form.
			this.Height = LanguagesCloseButton.Top + LanguagesCloseButton.Height + 70;
			LabelsDataGrid.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) |
									  AnchorStyles.Left | AnchorStyles.Right);
			LanguagesCloseButton.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left));
			this.Width = ExportLabelsButton.Left + ExportLabelsButton.Width + 30;
		}

		/// <summary>
		/// Writes the grid back to currLang's file only when there are unsaved edits. It re-sorts
		/// by Seq first, because the sections are found by walking the rows in order. The header
		/// lines begin with '*', so ReadLangFile skips them.
		/// </summary>
		private bool SaveLangFile()
		{
			if (changesExist)
			{
				if (LabelsDataGrid.SortedColumn != LabelsDataGrid.Columns["Seq"])
					LabelsDataGrid.Sort(LabelsDataGrid.Columns["Seq"], ListSortDirection.Ascending);
				// Writes 8 header lines, a blank line and [LANGUAGES], so language entries start
				// at file line index 10. UpdateLangsInFiles and the insert and delete handlers
				// depend on this.
				using (StreamWriter writer = new StreamWriter(Path.Combine(Globals.PublicAppDocumentsDir, "Lang", (currLang + ".lng"))))
				{
					writer.WriteLine("****************************************************************************************************************************************");
					writer.WriteLine("****************************************************************************************************************************************");
					writer.WriteLine("* This file contains important language information.");
					writer.WriteLine("* If you need to change language settings do so within the application.");
					writer.WriteLine("*");
					writer.WriteLine("* PLEASE DO NOT MODIFY THE CONTENTS OF THIS FILE.");
					writer.WriteLine("****************************************************************************************************************************************");
					writer.WriteLine("****************************************************************************************************************************************");
					writer.WriteLine("");
					writer.WriteLine("[LANGUAGES]");
					int row = 1;			// Avoid the header row.
					string Id;
					string Label;
					while (row < LabelsDataGrid.RowCount && LabelsDataGrid.Rows[row].Cells["EnglishLabel"].Value.ToString() != "[LABELS]")
					{
						writer.WriteLine(LabelsDataGrid.Rows[row].Cells["Id"].Value.ToString() + "=" +
										 LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value.ToString() + "," +
										 flagFiles[row - 1]);
						row++;
					}
					writer.WriteLine("");
					writer.WriteLine("[LABELS]");
					row++;			// Skip the [LABELS] tag row.
					while (row < LabelsDataGrid.RowCount && LabelsDataGrid.Rows[row].Cells["EnglishLabel"].Value.ToString() != "[MESSAGES]")
					{
						Id = LabelsDataGrid.Rows[row].Cells["Id"].Value.ToString();
						// An empty translation is written as the English text. For example, Id 12
						// with English "Save" and a blank translation gives "12=Save".
						if (LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value != null && LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value.ToString() != "")
							Label = LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value.ToString();
						else
							Label = LabelsDataGrid.Rows[row].Cells["EnglishLabel"].Value.ToString();
						writer.WriteLine(Id + "=" + Label);
						row++;
					}
					writer.WriteLine("");
					writer.WriteLine("[MESSAGES]");
					row++;			// Skip the [MESSAGES] tag row.
					while (row < LabelsDataGrid.RowCount)
					{
						Id = LabelsDataGrid.Rows[row].Cells["Id"].Value.ToString();
						if (LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value != null &&  LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value.ToString() != "")
							Label = LabelsDataGrid.Rows[row].Cells["OtherLangLabel"].Value.ToString();
						else
							Label = LabelsDataGrid.Rows[row].Cells["EnglishLabel"].Value.ToString();
						writer.WriteLine(Id + "=" + Label);
						row++;
					}
				}
				// Keeps a copy named <code>chg.lng, overwriting any earlier copy.
				File.Copy(Path.Combine(Globals.PublicAppDocumentsDir, "Lang", (currLang + ".lng")),
						  Path.Combine(Globals.PublicAppDocumentsDir, "Lang", (currLang + "chg.lng")), true);

				// Need to re-read the English language file if it has changed in case the English 
				// messages are used later as defaults.
				if (currLang == "ENG")
					ReadLangFile("ENG", out ENGLangs, out ENGApplicationLabels, out ENGApplicationMessages);
			}
			// Cleared even when nothing was written. The result is true in every case.
			changesExist = false;
			return true;
		}

		private void UpdateLangsInFiles(string langDeleted = "")
		{
			// Go through each of the language files and update the [LANGUAGES} section with one additional language.
			foreach (LanguageType langtype in Globals.AllLangs)
			{
				string fileName = Path.Combine(Globals.PublicAppDocumentsDir, "Lang", (langtype.Code + ".lng"));
				List<string> lines = File.ReadAllLines(fileName).ToList();
				int pos = 10;
				while (lines[pos] != "[LABELS]")
					pos++;
				pos--;  // Check the last blank line and go backwards.
				// There are three cases: with fewer entries than AllLangs, the last AllLangs
				// language is inserted before the blank line; with more entries and a code given,
				// that code's line is removed; otherwise the lines are reordered.
				if ((pos - 10) < Globals.AllLangs.Count)
					lines.Insert(pos, Globals.AllLangs[Globals.AllLangs.Count - 1].Code + "=" +
								      Globals.AllLangs[Globals.AllLangs.Count - 1].Name + "," +
									  Globals.AllLangs[Globals.AllLangs.Count - 1].FlagFile);
				else if ((pos - 10) > Globals.AllLangs.Count && langDeleted != "")
				{
					for (int i = 10; i < pos; i++)
					{
						if (lines[i].Split('=')[0] == langDeleted)
						{
							lines.RemoveAt(i);
							break;
						}
					}
				}
				else
				{   // Rearrange the language lines in the previous order.
					// Moves the entries by prevLangOrder. For example, {1, 0, 2} swaps the first
					// two language lines.
					string[] tempParms = new string[prevLangOrder.Count];
					for (int i = 0; i < prevLangOrder.Count; i++)
						tempParms[i] = lines[10 + i];
					for (int i = 0; i < prevLangOrder.Count; i++)
						lines[i + 10] = tempParms[prevLangOrder[i]];
				}
				File.WriteAllLines(fileName, lines.ToArray());
			}
			for (int i = 0; i < prevLangOrder.Count; i++)
				prevLangOrder[i] = i;
		}
		/// <summary>
		/// The Close button carries DialogResult.OK, so closing through it saves without asking.
		/// Any other close with unsaved edits asks first: Yes saves, No discards, and Cancel keeps
		/// the form open.
		/// </summary>
		private void LanguagesForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
				SaveLangFile();
			else if (changesExist)
			{
				DialogResult result = MessageBox.Show(Utils.AppMessage("11"), Utils.AppMessage("SafetyAudit"),
														MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (result == DialogResult.Yes)
					SaveLangFile();
				else if (result == DialogResult.Cancel)
				{
					e.Cancel = true;
					LabelsDataGrid.Focus();
					return;
				}
			}
		}
		/// <summary>
		/// Saves pending edits into the file of the language being left, before currLang changes.
		/// </summary>
		private void selectionChanged()
		{
			SaveLangFile();
			// Needs a selected item; a SelectedIndex of -1 would throw here.
			KeyValuePair<string, string> item = (KeyValuePair<string, string>)LanguageSelectionComboBox.Items[LanguageSelectionComboBox.SelectedIndex];
			string prevLang = currLang;
			currLang = item.Value;
			try
			{
				// The flag comes from the Resources/Lang/Flags folder under the application's
				// startup path. A missing flag file throws and is handled by the catch below.
				FlagImage.Image = Image.FromFile(Path.Combine(new string[] {Application.StartupPath, "Resources", "Lang", "Flags", cbFlagFiles[LanguageSelectionComboBox.SelectedIndex]}));
				// ENG can't be deleted, and neither can the legislation language while a database
				// is connected.
				if (item.Value == "ENG" || (DBHandler.isConnectedToDB() && item.Value == Globals.Settings.LegislationLang))
					DeleteLanguageButton.Enabled = false;
				else
					DeleteLanguageButton.Enabled = true;

				// True means the file was missing and the OTH* collections now hold English
				// content.
				if (ReadLangFile(item.Value, out OTHLangs, out OTHApplicationLabels, out OTHApplicationMessages))
				{
					changesExist = true;
					SaveLangFile();
				}

				// SetFont runs after FillGrid because it measures the header texts of the new
				// columns.
				FillGrid();
				SetFont();
			}
			catch (Exception ex)
			{
				// The grid still holds the previous language, so its saves stay in that file.
				currLang = prevLang;
				MessageBox.Show(ex.Message, Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Ignored until Load has filled the combo.
		/// </summary>
		private void LanguageSelectionComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!comboActive)
				return;

			selectionChanged();
		}

		/// <summary>
		/// After confirmation, removes the language from the database when connected. A failure
		/// there stops the handler before any list or file changes. It then removes the first
		/// matching entry from AllLangs and AllFileLangs.
		/// </summary>
		private void DeleteLanguageButton_Click(object sender, EventArgs e)
		{
			KeyValuePair<string, string> item = (KeyValuePair<string, string>)LanguageSelectionComboBox.SelectedItem;

			if (MessageBox.Show(string.Format(Utils.AppMessage("12"), item.Key), Utils.AppMessage("SafetyAudit"),
								MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				if (DBHandler.isConnectedToDB())
				{
					if (DBHandler.deleteLanguage(item.Value) != RecordUpdateStateType.Successful)
					{
						MessageBox.Show(DBHandler.getLastErrorMessage(), Utils.AppMessage("SafetyAudit"),
										MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}
				for (int i = 0; i < Globals.AllLangs.Count; i++)
				{
					if (Globals.AllLangs[i].Code == item.Value)
					{
						Globals.AllLangs.RemoveAt(i);
						break;
					}
				}
				for (int i = 0; i < Globals.AllFileLangs.Count; i++)
				{
					if (Globals.AllFileLangs[i].Code == item.Value)
					{
						Globals.AllFileLangs.RemoveAt(i);
						break;
					}
				}
				// Removes the code's line from the [LANGUAGES] section of each remaining
				// language's file. Only files that contained the line are rewritten; the deleted
				// language's own .lng file is left in place.
				foreach (LanguageType langtype in Globals.AllLangs)
				{
					bool foundIt = false;
					string fileName = Path.Combine(Globals.PublicAppDocumentsDir, "Lang", (langtype.Code + ".lng"));
					List<string> lines = File.ReadAllLines(fileName).ToList();
					int pos = 10;
					while (lines[pos] != "[LABELS]")
						pos++;
					pos--;  // Check the last blank line and go backwards.
					// The search stops before the blank line, so only language entries are
					// checked.
					for (int i = 10; i < pos; i++)
					{
						if (lines[i].Split('=')[0] == item.Value)
						{
							lines.RemoveAt(i);
							foundIt = true;
							break;
						}
					}
					if (foundIt)
						File.WriteAllLines(fileName, lines.ToArray());
				}

				// Reread because ENG.lng's own language list has just changed.
				ReadLangFile("ENG", out ENGLangs, out ENGApplicationLabels, out ENGApplicationMessages);
				// The combo is filled again as Load fills it, so the flags and orders follow its items.
				cbFlagFiles.Clear();
				prevLangOrder.Clear();
				FillLanguagesComboBox();
			}
		}

		/// <summary>
		/// Takes the name, code, flag and optional labels file from the insert dialog. It registers
		/// the language in the database first, when connected.
		/// </summary>
		private void InsertLanguageButton_Click(object sender, EventArgs e)
		{
			LanguageInsertForm form = new LanguageInsertForm();
			if (form.ShowDialog() == DialogResult.OK)
			{
				string insertName = form.LanguageInsertNameText.Text;			// This is the full language name.
				string insertAbbrev = form.LanguageInsertAbbreviationText.Text;	// This is the country abbreviation.
				string flagFile = form.LanguageInsertFlagFileText.Text;			// This is the country flag icon file name.
				string popLabelFile = form.LanguageInsertLabelsText.Text;		// This is the file with populated labels or blank.
				bool success = true;

				if (DBHandler.isConnectedToDB())
					success = (DBHandler.insertLanguage(insertAbbrev, insertName, LanguageSelectionComboBox.Items.Count) == RecordUpdateStateType.Successful);
				if (success && (popLabelFile != ""))
				{
					// A failed copy stops the insert before any list or file is changed, and takes
					// the language out of the database again.
					try { File.Copy(popLabelFile, Path.Combine(Globals.PublicAppDocumentsDir, "Lang", (insertAbbrev + ".lng")), true); }
					catch (Exception ex)
					{
						success = false;
						if (DBHandler.isConnectedToDB())
							DBHandler.deleteLanguage(insertAbbrev);
						MessageBox.Show(string.Format(Utils.AppMessage("124"), insertAbbrev + ".lng") + "\r\n(" + ex.Message + ")", Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				if (success)
				{
					// The order is computed before Add. With 5 languages it is 6.
					LanguageType newLangType = new LanguageType(insertAbbrev, Globals.CurrentLanguage, insertName, (Globals.AllLangs.Count + 1), flagFile, 0);
					Globals.AllLangs.Add(newLangType);

					foreach (LanguageType langtype in Globals.AllLangs)
					{
						string fileName = Path.Combine(Globals.PublicAppDocumentsDir, "Lang", (langtype.Code + ".lng"));
						// Without a labels file the new language has no file yet; it is written
						// from the English texts when it is selected below.
						if (!File.Exists(fileName))
							continue;
						List<string> lines = File.ReadAllLines(fileName).ToList();
						int pos = 10;
						bool foundIt = false;
						// Scans the [LANGUAGES] entries from line index 10 for the new code. The
						// code is inserted before the blank line only if it is not already there,
						// so a copied labels file that lists it is not given a duplicate.
						while (lines[pos] != "[LABELS]")
						{
							if (lines[pos] != "" && lines[pos].Split('=')[0] == insertAbbrev)
								foundIt = true;
							pos++;
						}
						pos--;  // Check the last blank line and go backwards.
						if (!foundIt)
						{
							lines.Insert(pos, insertAbbrev	+ "=" +
											  insertName	+ "," +
											  flagFile);
							File.WriteAllLines(fileName, lines.ToArray());
						}
					}

					ReadLangFile("ENG", out ENGLangs, out ENGApplicationLabels, out ENGApplicationMessages);
					ReadLangFile(insertAbbrev, out OTHLangs, out OTHApplicationLabels, out OTHApplicationMessages);
					FillGrid();
					// FillGrid has just rebuilt flagFiles from OTHLangs. The new flag is then
					// appended to it and to cbFlagFiles.
					flagFiles.Add(flagFile);
					cbFlagFiles.Add(flagFile);
					Dictionary<string, string> comboBoxLanguageData = new Dictionary<string, string>();
					foreach (LanguageType lang in Globals.AllLangs)
					{
						if (lang.DisplayLang == Globals.CurrentLanguage)
							comboBoxLanguageData.Add(lang.Name, lang.Code);
					}
					// Uses the same DisplayLang filter as FillLanguagesComboBox. Because
					// comboActive is already true, this assignment raises SelectedIndexChanged and
					// runs selectionChanged.
					LanguageSelectionComboBox.DataSource = new BindingSource(comboBoxLanguageData, null);
					LanguageSelectionComboBox.DisplayMember = "Key";
					LanguageSelectionComboBox.ValueMember = "Value";

					// Selecting the new code runs selectionChanged for it, which loads its flag
					// and file into the grid.
					LanguageSelectionComboBox.SelectedValue = insertAbbrev;
				}
			}
		}

		private void ChangeOrderButton_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Each text comes from Utils.AppLabel, given an English default and a label id.
		/// </summary>
		private void SetLabels()
		{
			this.Text = Utils.AppLabel("Application Labels", "167");
			LanguagesCloseButton.Text = Utils.AppLabel("Close", "173");
			InsertLanguageButton.Text = Utils.AppLabel("Insert Language...", "169");
			DeleteLanguageButton.Text = Utils.AppLabel("Delete Language", "170");
			ExportLabelsButton.Text = Utils.AppLabel("Export Labels...", "171");

			Utils.SetText(LanguageSelectionLabel, "168");
			Utils.SetText(SearchLabel, "172");
		}

		/// <summary>
		/// The English file is read first, because FillGrid and selectionChanged compare against
		/// it. comboActive is set before SelectedValue, so selecting the current language already
		/// goes through selectionChanged.
		/// </summary>
		private void LanguagesForm_Load(object sender, EventArgs e)
		{
			ReadLangFile("ENG", out ENGLangs, out ENGApplicationLabels, out ENGApplicationMessages);
			FillLanguagesComboBox();
			comboActive = true;
			for (int i = 0; i < LanguageSelectionComboBox.Items.Count; i++)
			{
				if (((KeyValuePair<string, string>)LanguageSelectionComboBox.Items[i]).Value == Globals.CurrentLanguage)
				{
					LanguageSelectionComboBox.SelectedValue = Globals.CurrentLanguage;
				}
			}
			SetLabels();
			// Called again explicitly, so the grid is filled even when no index change fired, for
			// example when the current language was already selected.
			selectionChanged();

			registerChanges = true;
		}

		/// <summary>
		/// Closing is driven by the button's DialogResult, and the save happens in FormClosing.
		/// </summary>
		private void LanguagesOKButton_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Grid writes made by FillGrid are ignored because registerChanges is false during them.
		/// </summary>
		private void LabelsDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (registerChanges)
				changesExist = true;
		}

		/// <summary>
		/// A new search term starts again from the top row.
		/// </summary>
		private void SearchText_TextChanged(object sender, EventArgs e)
		{
			currSearchRow = 0;
		}

		/// <summary>
		/// Looks for a case-insensitive substring in the English or translated text, starting at
		/// currSearchRow. On a match it selects the translation cell and leaves currSearchRow one
		/// row past the match. With matches at rows 3 and 7, clicks select 3, then 7, then nothing
		/// (the scan runs to the end), then 3 again.
		/// </summary>
		private void FindNextButton_Click(object sender, EventArgs e)
		{
			if (SearchText.Text == "")
				return;
			// A failed scan leaves currSearchRow at RowCount, so the next click starts again from
			// the top.
			if (currSearchRow == LabelsDataGrid.RowCount)
				currSearchRow = 0;
			while (currSearchRow < LabelsDataGrid.RowCount)
			{
				if ((LabelsDataGrid.Rows[currSearchRow].Cells["EnglishLabel"].Value != null &&
					 LabelsDataGrid.Rows[currSearchRow].Cells["EnglishLabel"].Value.ToString().IndexOf(SearchText.Text, 0, StringComparison.CurrentCultureIgnoreCase) != -1) ||
					(LabelsDataGrid.Rows[currSearchRow].Cells["OtherLangLabel"].Value != null &&
					 LabelsDataGrid.Rows[currSearchRow].Cells["OtherLangLabel"].Value.ToString().IndexOf(SearchText.Text, 0, StringComparison.CurrentCultureIgnoreCase) != -1))
				{
					LabelsDataGrid.CurrentCell = LabelsDataGrid.Rows[currSearchRow].Cells["OtherLangLabel"];
					currSearchRow++;
					break;
				}
				currSearchRow++;
			}
		}

		/// <summary>
		/// Exports the saved file of currLang, so edits not yet saved are not included. The dialog
		/// doesn't prompt about overwriting, and File.Copy without an overwrite flag throws if the
		/// target file already exists.
		/// </summary>
		private void ExportLabelsButton_Click(object sender, EventArgs e)
		{
			SaveFileDialog exportFileDialog = new SaveFileDialog();
			exportFileDialog.OverwritePrompt = false;
			exportFileDialog.Filter = Utils.AppLabel("Labels files", "171b") + "|*.lng";
			exportFileDialog.Title = Utils.AppLabel("Specify labels file", "171a");
			if (Globals.LastExportDir != "")
				exportFileDialog.InitialDirectory = Globals.LastExportDir;
			else
				exportFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			// The suggested file name is the selected language's code plus ".lng".
			KeyValuePair<string, string> item = (KeyValuePair<string, string>)LanguageSelectionComboBox.Items[LanguageSelectionComboBox.SelectedIndex];
			exportFileDialog.FileName = (item.Value + ".lng");
			exportFileDialog.ShowDialog();

			// If a folder was chosen, export the file.
			string exportDir = Path.GetDirectoryName(exportFileDialog.FileName);
			// If the dialog is cancelled, FileName stays the bare default name, whose directory
			// part is "", so nothing is copied.
			if (exportDir != "" && Directory.Exists(exportDir))
				File.Copy(Path.Combine(Globals.PublicAppDocumentsDir, "Lang", currLang + ".lng"), exportFileDialog.FileName);
		}
	}
}
