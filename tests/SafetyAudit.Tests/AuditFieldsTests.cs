// Audit fields, participants, the comment dialog and attachments, tried
// through the handlers the main window joins to its grids, on an audit file made behind the
// licence check with DBHandler.CreateDB.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit.Tests
{
    public class AuditFieldsTests
    {
        static readonly string Out = Path.GetDirectoryName(typeof(AuditFieldsTests).Assembly.Location);
        string dir, file;
        int auditId;

        /// <summary>
        /// The main window started as the program starts it, with an audit file holding the
        /// section Fire safety, its subsection Exits with the fields Exit signs and Exit doors,
        /// the ratings Good and Poor, the audit function Auditor, and an audit that uses Exits
        /// (with the field Exit signs when withField); the audit's node is selected.
        /// </summary>
        MainForm Open(bool withField)
        {
            dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);

            file = Path.Combine(dir, "test.mfsa");
            File.Copy(Path.Combine(Out, "Resources", "SATemplateDB.mfsa"), file);
            Assert.True(DBHandler.CreateDB(file, "ENG", new SettingsType("ENG", "ENG", "Owner", "Contract", Utils.Enc("admin"), Utils.Enc("user"), true, null, 0)));
            int lm, contractId = DBHandler.getMaxNodeId();
            DBHandler.insertCompanyNode(new StructureNodeType(contractId + 1, "ENG", "Project", "", "", "", "", contractId, StructureLevelType.Project, 0), out lm);
            DBHandler.insertCompanyNode(new StructureNodeType(contractId + 2, "ENG", "Site", "", "", "", "", contractId + 1, StructureLevelType.Site, 0), out lm);
            DBHandler.insertAuditFunction(1, "ENG", "Auditor", true, 1, out lm, true);
            DBHandler.insertSection(1, "ENG", "Fire safety", out lm);
            DBHandler.insertSubsection(1, 1, "ENG", "Exits", out lm);
            DBHandler.insertSSField(new SSFieldType(1, 1, 1, "ENG", 0, DateTime.Today, "Exit signs", "", "", "", 0, 0, 0, true, ""), out lm);
            DBHandler.insertSSField(new SSFieldType(1, 1, 2, "ENG", 0, DateTime.Today, "Exit doors", "", "", "", 0, 0, 0, true, ""), out lm);
            DBHandler.insertRating(1, "ENG", "Good", "Good", 0, false, 0, 0, 1, out lm, true);
            DBHandler.insertRating(2, "ENG", "Poor", "Poor", 0, true, 0, 0, 2, out lm, true);
            var audit = new AuditType(0, contractId + 2, "ENG", 1, DateTime.Today, DateTime.Today, LegislationUsedType.National, "", "", "", 0);
            DBHandler.insertAudit(ref audit, true);
            auditId = audit.Id;
            DBHandler.insertAuditSection(auditId, 1, ref lm, true);
            DBHandler.insertAuditSubsection(auditId, 1, 1, ref lm, true);
            if (withField)
            {
                var field = new AuditFieldType(0, auditId, 1, 1, 1, 0, "", 0, "", 0, "ENG", "Blocked", "", "", "", 0, 0, "");
                DBHandler.insertAuditField(ref field, true);
            }
            DBHandler.disconnectFromDB();
            OpenFile(form);
            return form;
        }

        void OpenFile(MainForm form)
        {
            Ui.Open(form, file, "user");
            TreeView tree = Ui.Field<TreeView>(form, "CompanyTree");
            tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0].Nodes[0];
        }

        static DataGridView FieldsGrid(MainForm form)
        {
            return Ui.Field<Collection<Collection<DataGridView>>>(form, "aFieldsDataGrid")[0][0];
        }

        // A click on a cell, as the grid raises it.
        static void Click(DataGridView grid, int row, string column)
        {
            grid.CurrentCell = grid.Rows[row].Cells[column];
            Ui.Call(grid, "OnCellClick", new DataGridViewCellEventArgs(grid.Columns[column].Index, row));
        }

        // On the blank row, a field and a rating are picked and findings and a recommendation
        // typed; leaving the row stores it, and it is shown again after the file is reopened.
        [Fact]
        public void FieldRow_PickedTypedAndLeft_IsStoredAndReread()
        {
            MainForm form = Open(false);
            DataGridView grid = FieldsGrid(form);
            Click(grid, 0, "FieldName");
            ComboBox fields = Ui.Field<ComboBox>(form, "aFieldsComboBox");
            Assert.Equal(new[] { "Exit signs", "Exit doors" }, fields.Items.Cast<System.Collections.Generic.KeyValuePair<string, int>>().Select(i => i.Key));
            fields.SelectedIndex = 1;
            grid.Rows[0].Cells["Findings"].Value = "Door blocked";
            Click(grid, 0, "Rating");
            ComboBox ratings = Ui.Field<ComboBox>(form, "aRatingsComboBox");
            ratings.SelectedIndex = ratings.FindStringExact("Poor");
            grid.Rows[0].Cells["Recommendation"].Value = "Clear the door";
            grid.CurrentCell = grid.Rows[1].Cells["Findings"];

            AuditFieldType stored = DBHandler.readAuditFields(auditId, 1, 1, "ENG").Single();
            Assert.Equal(new object[] { 2, 2, "Door blocked", "Clear the door" }, new object[] { stored.FieldId, stored.RatingId, stored.Findings, stored.Recommendation });
            Assert.Equal(2, grid.Rows.Count);

            Ui.Call(form, "CloseFile");
            OpenFile(form);
            DataGridViewRow row = FieldsGrid(form).Rows[0];
            Assert.Equal(new object[] { 2, "Door blocked", "Poor", "Clear the door" },
                new[] { "FieldId", "Findings", "Rating", "Recommendation" }.Select(c => row.Cells[c].Value));
            Ui.Close(form);
        }

        // A stored row given another field takes its attachment along; after reopening the
        // row shows the new field and the attachment is counted.
        [Fact]
        public void FieldRow_GivenAnotherField_KeepsItsAttachment()
        {
            MainForm form = Open(true);
            AuditFieldType stored = DBHandler.readAuditFields(auditId, 1, 1, "ENG").Single();
            DBHandler.updateAuditFieldAttachments(new AuditFieldAttachmentType(0, auditId, 1, 1, 1, "ENG", "door.txt", new byte[] { 1 }, stored.Id), true);
            DataGridView grid = FieldsGrid(form);
            Click(grid, 0, "FieldName");
            Ui.Field<ComboBox>(form, "aFieldsComboBox").SelectedIndex = 1;
            grid.CurrentCell = grid.Rows[1].Cells["Findings"];

            Ui.Call(form, "CloseFile");
            OpenFile(form);
            DataGridViewRow row = FieldsGrid(form).Rows[0];
            Assert.Equal(new object[] { 2, 1 }, new[] { "FieldId", "Attachments" }.Select(c => row.Cells[c].Value));
            Ui.Close(form);
        }

        // A row rated Poor, then a row left without a rating; each is stored, and shown
        // after reopening, with its own rating.
        [Fact]
        public void FieldRows_RatedAndNotRated_KeepTheirOwnRatings()
        {
            MainForm form = Open(false);
            DataGridView grid = FieldsGrid(form);
            ComboBox fields = Ui.Field<ComboBox>(form, "aFieldsComboBox");
            Click(grid, 0, "FieldName");
            fields.SelectedIndex = 0;
            grid.Rows[0].Cells["Findings"].Value = "Sign missing";
            Click(grid, 0, "Rating");
            ComboBox ratings = Ui.Field<ComboBox>(form, "aRatingsComboBox");
            ratings.SelectedIndex = ratings.FindStringExact("Poor");
            grid.CurrentCell = grid.Rows[1].Cells["Findings"];
            Click(grid, 1, "FieldName");
            fields.SelectedIndex = 0;
            grid.Rows[1].Cells["Findings"].Value = "Door checked";
            grid.CurrentCell = grid.Rows[0].Cells["Findings"];

            var stored = DBHandler.readAuditFields(auditId, 1, 1, "ENG").OrderBy(f => f.FieldId).Select(f => f.FieldId + ":" + f.RatingId);
            Assert.Equal(new[] { "1:2", "2:-1" }, stored);
            Ui.Call(form, "CloseFile");
            OpenFile(form);
            Assert.Equal(new object[] { "Poor", "" }, FieldsGrid(form).Rows.Cast<DataGridViewRow>().Take(2).Select(r => r.Cells["Rating"].Value ?? ""));
            Ui.Close(form);
        }

        // Custom1: a progress picked on one row stays on that row; the next row, left without a
        // progress, is stored without one.
        [Fact]
        public void C1FieldRows_ProgressStaysOnItsRow()
        {
            Ui.SetGlobal("productCustomization", ProductCustomizationType.Custom1);
            try
            {
                MainForm form = Open(false);
                int lm;
                DBHandler.insertC1Progress(1, "ENG", "Open", 0xFFFFFF, 0, 1, out lm, true);
                DataGridView grid = FieldsGrid(form);
                ComboBox fields = Ui.Field<ComboBox>(form, "aFieldsComboBox");
                for (int row = 0; row < 2; row++)
                {
                    Click(grid, row, "FieldName");
                    fields.SelectedIndex = 0;
                    grid.Rows[row].Cells["Findings"].Value = "Finding " + row;
                    if (row == 0)
                    {
                        Click(grid, 0, "C1Progress");
                        ComboBox progress = Ui.Field<ComboBox>(form, "aC1ProgressComboBox");
                        progress.SelectedIndex = progress.FindStringExact("Open");
                    }
                    grid.CurrentCell = grid.Rows[1 - row].Cells["Findings"];
                }

                var stored = DBHandler.readAuditFields(auditId, 1, 1, "ENG").OrderBy(f => f.FieldId).Select(f => f.FieldId + ":" + f.C1ProgressId);
                Assert.Equal(new[] { "1:1", "2:-1" }, stored);
                Ui.Close(form);
            }
            finally
            {
                Ui.SetGlobal("productCustomization", ProductCustomizationType.None);
            }
        }

        // Custom1: a second click on the compliance box unchecks it; the completion date picker,
        // left open by a click on a header or on another row, puts its date into its own row,
        // which is then stored.
        [Fact]
        public void C1FieldRow_ComplianceUncheckedAndDateKeptOnItsRow()
        {
            Ui.SetGlobal("productCustomization", ProductCustomizationType.Custom1);
            try
            {
                MainForm form = Open(false);
                DataGridView grid = FieldsGrid(form);
                for (int row = 0; row < 2; row++)
                {
                    Click(grid, row, "FieldName");
                    Ui.Field<ComboBox>(form, "aFieldsComboBox").SelectedIndex = 0;
                    grid.Rows[row].Cells["Findings"].Value = "Finding " + row;
                    grid.CurrentCell = grid.Rows[1 - row].Cells["Findings"];
                }
                Click(grid, 0, "C1Compliance");
                Click(grid, 0, "C1Compliance");
                Ui.Field<TabControl>(form, "AuditTabControl").SelectedIndex = 1;
                Click(grid, 0, "C1CompletionDate");
                // A header click, as .NET raises it (Mono raises no CellClick for headers).
                Ui.Call(form, "aFieldsDataGrid_CellClick", grid, new DataGridViewCellEventArgs(grid.Columns["Findings"].Index, -1));
                Click(grid, 0, "C1CompletionDate");
                Click(grid, 1, "Findings");

                Assert.Null(grid.Rows[1].Cells["C1CompletionDate"].Value);
                AuditFieldType stored = DBHandler.readAuditFields(auditId, 1, 1, "ENG").Single(f => f.FieldId == 1);
                Assert.Equal(new object[] { false, DateTime.Today }, new object[] { stored.C1Compliance, stored.C1CompletionDate.Date });
                Ui.Close(form);
            }
            finally
            {
                Ui.SetGlobal("productCustomization", ProductCustomizationType.None);
            }
        }

        // A participant is typed into the blank row, given a From date through the date
        // picker and a function through the functions box, and deleted with Del.
        [Fact]
        public void Participant_AddedEditedAndDeleted()
        {
            MainForm form = Open(false);
            DataGridView grid = Ui.Field<DataGridView>(form, "AuditParticipantsDataGrid");
            grid.CurrentCell = grid.Rows[0].Cells["FirstName"];
            grid.CurrentCell.Value = "Anna";
            grid.CurrentCell = grid.Rows[0].Cells["LastName"];
            grid.CurrentCell.Value = "Berg";
            grid.CurrentCell = grid.Rows[0].Cells["FromDate"];
            Ui.Field<DateTimePicker>(form, "dateTimePicker1").Value = new DateTime(2026, 3, 2);
            grid.CurrentCell = grid.Rows[0].Cells["AuditFunction"];
            Ui.Field<ComboBox>(form, "AuditFunctionsComboBox").SelectedIndex = 1;

            AuditParticipantType stored = DBHandler.readAuditParticipants(auditId, "ENG", "").Single();
            Assert.Equal(new object[] { "Anna", "Berg", new DateTime(2026, 3, 2), 1 }, new object[] { stored.FirstName, stored.LastName, stored.FromDate, stored.FunctionId });
            Assert.Equal("Auditor", grid.Rows[0].Cells["AuditFunction"].Value);

            grid.ClearSelection();
            grid.Rows[0].Selected = true;
            var dialogs = Ui.Run(() => Ui.Call(grid, "OnKeyDown", new KeyEventArgs(Keys.Delete)), f => DialogResult.Yes);
            Assert.Equal(new[] { "Safety Audit: " + Utils.AppMessage("59a") }, dialogs);
            Assert.Empty(DBHandler.readAuditParticipants(auditId, "ENG", ""));
            Assert.Equal(1, grid.Rows.Count);
            Ui.Close(form);
        }

        // After a click in the participants' new row, the site and the audit again show the
        // audit's participant with the new row under it, in which another participant is added.
        [Fact]
        public void Participants_ShownAgainAfterTheNewRowWasCurrent()
        {
            MainForm form = Open(false);
            DataGridView grid = Ui.Field<DataGridView>(form, "AuditParticipantsDataGrid");
            TreeView tree = Ui.Field<TreeView>(form, "CompanyTree");
            TreeNode audit = tree.SelectedNode;
            foreach (string[] names in new[] { new[] { "Anna", "Berg" }, new[] { "Carl", "Dahl" } })
            {
                int row = grid.NewRowIndex;
                grid.CurrentCell = grid.Rows[row].Cells["FirstName"];
                grid.CurrentCell.Value = names[0];
                grid.CurrentCell = grid.Rows[row].Cells["LastName"];
                grid.CurrentCell.Value = names[1];
                grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells["FirstName"];
                tree.SelectedNode = audit.Parent;
                tree.SelectedNode = audit;
                Assert.Equal(row + 1, grid.NewRowIndex);
            }
            Ui.Call(form, "CloseFile");
            OpenFile(form);
            Assert.Equal(new object[] { "Anna", "Carl", null }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["FirstName"].Value));
            Ui.Close(form);
        }

        // A double click on a Comments cell (its first press opens the cell's editor, the
        // second lands on it) opens the comment dialog; its text goes into the cell and is stored
        // when the row is left.
        [Fact]
        public void Comment_EditedInTheDialog_IsStored()
        {
            MainForm form = Open(true);
            DataGridView grid = FieldsGrid(form);
            int comments = grid.Columns["Comments"].Index;
            var press = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
            Ui.Call(grid, "OnCellMouseDown", new DataGridViewCellMouseEventArgs(comments, 0, 5, 5, press));
            Click(grid, 0, "Comments");
            Ui.Run(() => Ui.Call(grid.EditingControl, "OnMouseDown", press), f =>
            {
                ((UserInputForm)f).CommentsText.Text = "Checked with the site manager";
                return DialogResult.OK;
            });
            grid.CurrentCell = grid.Rows[1].Cells["Findings"];

            Assert.Equal("Checked with the site manager", DBHandler.readAuditFields(auditId, 1, 1, "ENG").Single().Comments);
            Ui.Close(form);
        }

        // A double click on the Attachments cell opens the attachments; a file attached
        // there is stored and counted in the grid, and removed again.
        [Fact]
        public void Attachment_AttachedCountedAndRemoved()
        {
            MainForm form = Open(true);
            string photo = Path.Combine(dir, "door.txt");
            File.WriteAllText(photo, "photo of the door");
            DataGridView grid = FieldsGrid(form);

            InAttachments(grid, f => RowButton(f, "aAttachedFileAttachButton_ButtonClick", 0, photo));
            Assert.Equal("door.txt", DBHandler.readAuditFieldAttachments(auditId, 1, 1, 1, 0, 0, "ENG").Single().AttachedFileName);
            Assert.Equal(1, grid.Rows[0].Cells["Attachments"].Value);

            InAttachments(grid, f => RowButton(f, "aAttachedFileRemoveButton_ButtonClick", 0, photo));
            Assert.Empty(DBHandler.readAuditFieldAttachments(auditId, 1, 1, 1, 0, 0, "ENG"));
            Assert.Equal(0, grid.Rows[0].Cells["Attachments"].Value);
            Ui.Close(form);
        }

        // Del on an attachment's row asks first: No keeps the row, Yes removes that
        // attachment alone, from the window and from the file.
        [Fact]
        public void Attachment_DeletedWithDel_OnlyThatOneAndOnlyWhenConfirmed()
        {
            MainForm form = Open(true);
            DataGridView grid = FieldsGrid(form);
            var shown = new System.Collections.Generic.List<string>();
            InAttachments(grid, f =>
            {
                foreach (string name in new[] { "plan.txt", "door.txt" })
                {
                    File.WriteAllText(Path.Combine(dir, name), name);
                    RowButton(f, "aAttachedFileAttachButton_ButtonClick", shown.Count, Path.Combine(dir, name));
                    shown.Add(name);
                }
                DataGridView attachments = Ui.Field<DataGridView>(f, "AttachmentsDataGrid");
                foreach (DialogResult answer in new[] { DialogResult.No, DialogResult.Yes })
                {
                    attachments.CurrentCell = attachments.Rows[0].Cells["Attachment"];
                    attachments.ClearSelection();
                    attachments.Rows[0].Selected = true;
                    Ui.Run(() => Ui.Call(attachments, "OnKeyDown", new KeyEventArgs(Keys.Delete)), d => d == f ? DialogResult.None : answer);
                    shown.Add(string.Join(",", attachments.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["Attachment"].Value)));
                }
            });
            Assert.Equal(new[] { "plan.txt", "door.txt", "plan.txt,door.txt", "door.txt" }, shown);
            Assert.Equal("door.txt", DBHandler.readAuditFieldAttachments(auditId, 1, 1, 1, 0, 0, "ENG").Single().AttachedFileName);
            Ui.Close(form);
        }

        // Two files attached to one item are two attachments; replacing one (by its id) leaves
        // the other as it was.
        [Fact]
        public void Attachment_ReplacedById_LeavesTheOther()
        {
            MainForm form = Open(true);
            int id = DBHandler.readAuditFields(auditId, 1, 1, "ENG").Single().Id;
            foreach (string name in new[] { "plan.txt", "door.txt" })
                DBHandler.updateAuditFieldAttachments(new AuditFieldAttachmentType(0, auditId, 1, 1, 1, "ENG", name, new byte[] { 1 }, id), true);
            AuditFieldAttachmentType plan = DBHandler.readAuditFieldAttachments(auditId, 1, 1, 1, 0, 0, "ENG").First(a => a.AttachedFileName == "plan.txt");
            DBHandler.updateAuditFieldAttachments(new AuditFieldAttachmentType(plan.Id, auditId, 1, 1, 1, "ENG", "plan2.txt", new byte[] { 2 }, id), true);

            Assert.Equal(new[] { "door.txt", "plan2.txt" }, DBHandler.readAuditFieldAttachments(auditId, 1, 1, 1, 0, 0, "ENG").Select(a => a.AttachedFileName).OrderBy(n => n));
            Ui.Close(form);
        }

        // The attachments window of the first fields row, opened by a double click on its
        // Attachments cell; work is done in it before it is closed.
        static void InAttachments(DataGridView grid, Action<Form> work)
        {
            Ui.Run(() => Ui.Call(grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(grid.Columns["Attachments"].Index, 0)), f =>
            {
                work(f);
                return DialogResult.Cancel;
            });
        }

        // A row button of the attachments window clicked; the dialogs this opens are answered by
        // a nested Run (the file dialog with file, the question with Yes).
        static void RowButton(Form f, string button, int row, string file)
        {
            Ui.Run(() => Ui.Call(f, button, new Button { Tag = row.ToString() }, EventArgs.Empty), d =>
            {
                if (d == f)
                    return DialogResult.None;
                if (d.GetType().Name != "MessageBoxForm")
                {
                    Ui.AllControls(d).OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = file;
                    Ui.AllControls(d).OfType<Button>().First(b => b.Text == "Open").PerformClick();
                }
                return DialogResult.Yes;
            });
        }
    }
}
