/*
 * Lists recent audit trail entries from the database in a read-only grid and lets the user empty
 * the log. If DBHandler reports no connection, Load shows a message and closes the form. Otherwise
 * it creates the two named columns, sets labels and font, and fills the grid. The initial load and
 * Clear both fill through FillGrid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class AuditTrailForm : Form
    {
        public AuditTrailForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The last Globals.LogRecordsDisplayed user actions, newest first (readAuditTrail orders
        /// them).
        /// </summary>
        private void FillGrid()
        {
            // Rows are cleared first, so refilling after Clear does not add the old rows a second
            // time.
            AuditTrailDataGrid.Rows.Clear();
            foreach (AuditTrailType record in DBHandler.readAuditTrail(Globals.LogRecordsDisplayed))
            {
                // Date and time are joined with a space in the current culture's short-date and
                // long-time formats.
                AuditTrailDataGrid.Rows.Add(record.ActionDateTime.ToShortDateString() + " " + record.ActionDateTime.ToLongTimeString(),
                    record.Description);
            }
        }

        private void SetFont()
        {
            Utils.SetFont(this);
        }

        private void SetLabels()
        {
            this.Text = Utils.AppLabel("Audit Trail", "35");
            AuditTrailDataGrid.Columns["ActionDateTime"].HeaderText = Utils.AppLabel("Date/Time", "261");
            AuditTrailDataGrid.Columns["Description"].HeaderText = Utils.AppLabel("Action", "262");
            ClearButton.Text = Utils.AppLabel("Clear", "263");
            CloseButton.Text = Utils.AppLabel("Close", "104");
        }

        private void AuditTrailForm_Load(object sender, EventArgs e)
        {
            if (!DBHandler.isConnectedToDB())
            {
                MessageBox.Show(Utils.AppMessage("1"), Properties.Resources.ApplicationTitle + " v" + Properties.Resources.ApplicationVersion);
                // The return stops the column setup and the fill from running on a form that is
                // already closing.
                Close();
                return;
            }
            // The columns must exist before SetLabels, which looks them up by these names; a
            // missing name would give a null column.
            AuditTrailDataGrid.Columns.Add("ActionDateTime", "");
            AuditTrailDataGrid.Columns.Add("Description", "");
            AuditTrailDataGrid.Columns["ActionDateTime"].Width = 150;
            AuditTrailDataGrid.Columns["Description"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            SetLabels();
            SetFont();
            FillGrid();
        }

        /// <summary>
        /// After confirmation the log is emptied; clearAuditTrail records the clearing itself as
        /// the first new entry.
        /// </summary>
        private void ClearButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Utils.AppMessage("250"), Utils.AppMessage("SafetyAudit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                DBHandler.clearAuditTrail();
                // The grid is refilled so it shows the log as it is after clearing.
                FillGrid();
            }
        }
    }
}
