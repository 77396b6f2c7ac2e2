/*
 * Imports legislation into the database from a file the user picks: either a zip holding
 * Legislation.txt, or an .xlsm workbook. The zip path reads tab-delimited text in two sections,
 * separated by a line starting with "#". Legislation rows come first; the field rows after them
 * refer to legislation by the file's own ids, and a map from file ids to database ids is carried
 * from the first section into the second. Each import runs in one collective transaction that is
 * committed at the end or rolled back on failure; a committed import refreshes the form's grids
 * and labels.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Management;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using WindowsInput;
using Excel = Microsoft.Office.Interop.Excel;

using static SafetyAudit.SafetyAuditTypes;
#endregion

namespace SafetyAudit
{
	public partial class C1LegislationForm : Form
	{
		#region Event Handlers
		private void ImportButton_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();

			dlg.Filter = Utils.AppLabel("Legislation files", "C1-34") + "|" + "*.zip;*.xlsm";
			dlg.Title = Utils.AppLabel("Select Legislation file", "C1-38");

			if (Globals.LastExportDir != "")
				dlg.InitialDirectory = Globals.LastExportDir;
			else
				dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			// The dialog result is not checked; a cancelled dialog leaves FileName empty, so path
			// stays "" and the method does nothing.
			dlg.ShowDialog();
			string path = "";
			string filename = "";
			if (dlg.FileName != "")
			{
				filename = dlg.FileName;
				path = Path.GetDirectoryName(filename);
			}

			if (path != "" && Directory.Exists(path))
			{
				if (filename.Substring(filename.Length - 4).ToLower() == ".zip")
				{
					string[] lines = new string[0];
					List<string> tmpLines = new List<string>();
					using (ZipArchive archive = ZipFile.Open(filename, ZipArchiveMode.Read))
					{
						// Every entry named Legislation.txt, in any folder of the archive, is read
						// into tmpLines; blank lines are dropped so that the Substring(0, 1)
						// checks below always have a character.
						foreach (ZipArchiveEntry entry in archive.Entries)
						{
							if (entry.Name == "Legislation.txt")
							{
								using (Stream stream = entry.Open())
								{
									using (StreamReader reader = new StreamReader(stream))
									{
										while (!reader.EndOfStream)
										{
											string line = reader.ReadLine();
											if (line != "")
												tmpLines.Add(line);
										}
										lines = tmpLines.ToArray();
									}
								}
							}
						}
					}
					if (File.Exists(filename) && lines.Count() > 0)
					{
						// The remembered directory is updated only once a zip with at least one
						// non-blank line has been read.
						Globals.LastExportDir = path;
						//Converting Data
						try
						{
							#region check to see if file is tab-delimited
							int legId = 0;
							int ctr = 1;
							// Index 0 is skipped as a header line. This pass checks that every
							// line of the first section starts with an integer before its first
							// tab, and it rejects the file before any transaction is opened.
							while (ctr < lines.Length && lines[ctr].Substring(0, 1) != "#")
							{
								if (!int.TryParse(lines[ctr].Split(new char[] { '\t' })[0], out legId))
								{
									MessageBox.Show(Utils.AppMessage("C1-29"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
									return;
								}
								ctr++;
							}
							#endregion

							Collection<C1LegislationType> legs = DBHandler.readAllC1Legislation("");

							// Existing legislation makes the import ask for confirmation;
							// answering No leaves the database untouched.
							if (legs.Count > 0 && MessageBox.Show(Utils.AppMessage("C1-25"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
								return;
							ctr = 1;
							DBHandler.beginCollectiveTransaction();

							// legIds maps each file id to a database LegislationId, with 0 meaning
							// not yet assigned. legNames maps name plus language code to the id
							// recorded for a name met earlier in the file. A repeated file id
							// makes Add throw, and the catch rolls back the whole import.
							Dictionary<int,int> legIds = new Dictionary<int,int>();
							Dictionary<string,int> legNames = new Dictionary<string,int>();
							while (ctr < lines.Length && lines[ctr].Substring(0, 1) != "#")
							{
								string[] items = lines[ctr].Split(new char[] { '\t' });
								legId = Convert.ToInt32(items[0]);
								legIds.Add(legId, 0);
								int systemId = 0;
								// The system id comes from column 5 when present, and an empty
								// column gives 0. A five-column line uses the file id itself as
								// the system id.
								if (items.Length > 5)
								{
									if (items[5] != "")
										systemId = Convert.ToInt32(items[5]);
								}
								else
									systemId = legId;
								// Runs for i = 1 (English name in column 1) and i = 3 (name in the
								// configured legislation language in column 3); each name's
								// citation is in the next column.
								for (int i = 1; i < 5; i += 2)
								{
									string langCode = i == 1 ? "ENG" : Globals.Settings.LegislationLang;
									if (items[i].Length > 0)
									{
										C1LegislationType thisLeg = legs.Where(l => l.Name == items[i] && l.LangCode == langCode).FirstOrDefault();
										if (thisLeg != null)
										{
											// An existing name in the same language is reused only
											// if its system id agrees. Otherwise the import stops
											// and rolls back, naming the clashing legislation.
											if (systemId == thisLeg.SystemId)
											{
												legIds[legId] = thisLeg.LegislationId;
												continue;
											}
											else
											{
												MessageBox.Show(string.Format(Utils.AppMessage("C1-30"), items[i]), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
												DBHandler.rollbackCollectiveTransaction();
												return;
											}
										}

										if (legNames.ContainsKey(items[i] + langCode))
											legIds[legId] = legNames[items[i] + langCode];
										else if (systemId > 0)
										{
											// When the name is new but the row carries a system
											// id, an existing legislation with that system id
											// supplies the database id.
											thisLeg = legs.Where(l => l.SystemId == systemId).FirstOrDefault();
											if (thisLeg != null)
												legIds[legId] = thisLeg.LegislationId;
										}
										else
											legNames.Add(items[i] + langCode, legId);
									}
								}

								// This second pass writes each language's name and citation under
								// the id resolved above.
								for (int i = 1; i < 5; i += 2)
								{
									string langCode = i == 1 ? "ENG" : Globals.Settings.LegislationLang;
									if (items[i].Length > 0)
									{
										int tmpBookmarkId;
										int tmpBookmarkStart = 0;
										string itemCitation = items[i + 1].Replace("%%%", "\r\n");
										// An id still 0 is unassigned: it must not match the standard product's LegislationId 0 row.
										C1LegislationType thisLeg = legs.Where(l => legIds[legId] != 0 && l.LegislationId == legIds[legId] && l.LangCode == langCode).FirstOrDefault();
										if (thisLeg == null)
										{
											// An unassigned id gets max + 1: with a current
											// maximum of 41 the row gets 42, and the second
											// language of the same row then reuses 42 because the
											// id is no longer 0.
											if (legIds[legId] == 0)
											{
												legIds[legId] = DBHandler.getMaxC1LegislationId() + 1;
											}
										}
										else if (thisLeg.Name == items[i] && thisLeg.AttachedFileName == items[i + 1])
										{
											continue;
										}
										RecordUpdateStateType result = DBHandler.insertC1Legislation(legIds[legId], langCode, items[i].Replace("%%%", "\r\n"), itemCitation, systemId, out tmpBookmarkId, out tmpBookmarkStart, false);
										// NotApplicable is accepted as a no-op; only Unsuccessful
										// aborts and rolls back.
										if (result != RecordUpdateStateType.NotApplicable)
										{
											if (result == RecordUpdateStateType.Unsuccessful)
											{
												MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
												DBHandler.rollbackCollectiveTransaction();
												return;
											}
										}
									}
								}

								ctr++;
							}
							// Steps over the "#" separator line. Without one, ctr is already past
							// the end and no fields are imported.
							ctr++;

							// Field rows use column 0 for the file's legislation id and column 1
							// for the field id. Columns 2 to 5 hold description and citation pairs
							// for English and the legislation language, column 6 the subheading,
							// column 7 the sequence and column 8 an optional system field id.
							Collection<SSFieldType> fields = DBHandler.readC1AllSSFields(-1, "");

							int newFldId = 0;

							while (ctr < lines.Length && lines[ctr].Substring(0, 1) != "#")
							{
								string[] items = lines[ctr].Split(new char[] { '\t' });
								legId = Convert.ToInt32(items[0]);
								int subHeadingId = items[6] != "" ? Convert.ToInt32(items[6]) : 0;
								int seq = items[7] != "" ? Convert.ToInt32(items[7]) : 0;
								int fldId = items[1] != "" ? Convert.ToInt32(items[1]) : 0;
								int sysFldId = 0;
								if (items.Length > 8)
								{
									if (items[8] != "")
										sysFldId = Convert.ToInt32(items[8]);
								}
								else
									sysFldId = fldId;
								for (int i = 2; i < 5; i += 2)
								{
									string langCode = i == 2 ? "ENG" : Globals.Settings.LegislationLang;
									if (items[i].Length > 0)
									{
										// A legislation id that the first section never listed
										// becomes -1 here. legIds[legId] in the insert below then
										// throws, and the catch rolls the import back.
										SSFieldType thisField = fields.Where(p => p.C1LegislationId == (legIds.ContainsKey(legId) ? legIds[legId] : -1) && p.FieldId == fldId && p.LangCode == langCode).FirstOrDefault();
										// A field is written only when it is missing or its
										// description or citation differs after "%%%" is turned
										// back into line breaks.
										if (thisField == null || thisField.Description != items[i].Replace("%%%", "\r\n") || thisField.Citation != items[i + 1].Replace("%%%", "\r\n"))
										{
											int tmpBookmarkId;
											if (thisField == null)
											{
												if (fldId == 0)
												{
													// New field ids are fetched from the database once
													// and then counted up locally: with a maximum of
													// 100, the first blank-id row gets 101 and the next
													// gets 102. The reassigned fldId keeps both
													// languages of one row under the same id.
													if (newFldId == 0)
													{
														newFldId = DBHandler.getMaxFieldId(0, 0) + 1;
													}
													else
														newFldId++;
													fldId = newFldId;
												}
											}
											RecordUpdateStateType result = DBHandler.insertSSField(new SSFieldType(subHeadingId, seq, fldId, langCode, 0, DateTime.Now, items[i].Replace("%%%", "\r\n"), "", items[i + 1].Replace("%%%", "\r\n"), "", 0, legIds[legId], sysFldId, true, "", ""), out tmpBookmarkId, false);
											if (result != RecordUpdateStateType.NotApplicable)
											{
												if (result == RecordUpdateStateType.Unsuccessful)
												{
													MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
													DBHandler.rollbackCollectiveTransaction();
													return;
												}
											}
										}
									}
								}
								ctr++;
							}
							DBHandler.commitCollectiveTransaction();
							FillGrids();
							SetLabels();
							MessageBox.Show(Utils.AppMessage("140"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						catch (Exception ex)
						{
							// Any parse or indexing error ends up here; the lines imported
							// before it are rolled back.
							DBHandler.rollbackCollectiveTransaction();
							MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
				}
				else if (filename.Substring(filename.Length - 5) == ".xlsm")
				{
					if (filename != "")
					{
						// The language code is the three characters before ".xlsm"; for example,
						// Laws_XYZ.xlsm gives "XYZ".
						string lang = filename.Substring(filename.Length - 8, 3);
						var excel = new Excel.Application();
						bool visible = excel.DisplayAlerts;
						var workbook = excel.Workbooks.Open(filename);
						Excel.Worksheet ws = workbook.Worksheets[1];
						int i = 1;
						bool startMerging = false;
						int mergeStart = 0;
						int mergeEnd = 0;
						int colSpan = 0;
						int rowSpan = 0;
						List<int> colSpans = new List<int>();
						List<int> bookmarkStarts = new List<int>();
						DBHandler.beginCollectiveTransaction();
						try
						{
							while (i <= ws.UsedRange.Rows.Count)
							{
								// A row is taken only when column A and column B both hold values,
								// column B is not the excluded heading text, and its fill colour
								// equals 0xFFFFFF. Further merged rows are skipped while a merged
								// block is open.
								if (excel.Cells[i, 1].Value != null && excel.Cells[i, 1].Value.ToString() != "" && excel.Cells[i, 2].Value != null && excel.Cells[i, 2].Value != "" && excel.Cells[i, 2].Value != "ΠΕΔΙΟ" && (double)excel.Cells[i, 2].Interior.Color == 0xFFFFFF && !(startMerging && excel.Cells[i, 2].MergeCells))
								{
									// The first row of a merged block in column B opens the block
									// and imports that block's text under the id in column A, with
									// the running count of blocks passed as colSpan.
									if (!startMerging && excel.Cells[i, 2].MergeCells)
									{
										startMerging = true;
										colSpan++;
										rowSpan = 0;
										colSpans.Add(int.Parse(excel.Cells[i, 1].Value.ToString()));
										DBHandler.importC1LegislationFromXlsm(int.Parse(excel.Cells[i, 1].Value.ToString()), lang, excel.Cells[i, 2].Value, colSpan, out mergeStart, out mergeEnd, false);
									}
									else
									{
										// A non-merged row closes any open merged block.
										if (startMerging && !excel.Cells[i, 2].MergeCells)
											startMerging = false;
										rowSpan++;
										colSpans.Add(int.Parse(excel.Cells[i, 1].Value.ToString()));
									}
								}
								i++;
							}
						}
						catch (Exception)
						{
							// A row whose id is not a whole number, or a cell that cannot be
							// read, imports nothing: the rows before it are rolled back and Excel
							// is closed.
							DBHandler.rollbackCollectiveTransaction();
							// Close(0) closes the workbook without saving it.
							workbook.Close(0);
							excel.Quit();
							MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
						
						DBHandler.commitCollectiveTransaction();
						FillGrids();
						SetLabels();
						workbook.Close(0);
						// Release failures are ignored so that Excel is still told to quit and the
						// success message is shown.
						try
						{
							Marshal.ReleaseComObject(workbook);
						}
						catch
						{
						}
						excel.Application.Quit();
						excel.Quit();
						try
						{
							Marshal.ReleaseComObject(excel);
						}
						catch
						{
						}

						MessageBox.Show(Utils.AppMessage("140"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				else
					MessageBox.Show(Utils.AppMessage("139"), Utils.AppMessage("SIR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion
	}
}
