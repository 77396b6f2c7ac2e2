/*
 * Shows the progress change history of one audit field, whose id the constructor stores for Load
 * to use. Load adds two named columns, which SetLabels then titles. FillGrid pairs each history
 * record with a progress name read for the current language.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class C1ProgressHistoryForm : Form
    {
        public C1ProgressHistoryForm(int auditFieldId1)
        {
            InitializeComponent();
            auditFieldId = auditFieldId1;
        }

        private int auditFieldId;

        /// <summary>
        /// One row per progress change of the audit field, in the order they were made, with the
        /// progress name in the current language (empty for progress 0, none).
        /// </summary>
        private void FillGrid()
        {
            // The indexer assignment means a repeated TypeId keeps the last name instead of
            // throwing, as Add would.
            Dictionary<int, string> progressNames = new Dictionary<int, string>();
            foreach (C1ProgressType progress in DBHandler.readC1Progress(Globals.CurrentLanguage, ""))
                progressNames[progress.TypeId] = progress.Name;

            ProgressHistoryDataGrid.Rows.Clear();
            foreach (C1AuditFieldProgressHistoryType record in DBHandler.readC1AuditFieldsProgressHistory(auditFieldId))
            {
                // A ProgressId that has no entry in the dictionary gives an empty cell rather than
                // a KeyNotFoundException.
                ProgressHistoryDataGrid.Rows.Add(record.ProgressDate.ToShortDateString() + " " + record.ProgressDate.ToLongTimeString(),
                    progressNames.ContainsKey(record.ProgressId) ? progressNames[record.ProgressId] : "");
            }
        }

        private void SetFont()
        {
            Utils.SetFont(this);
        }

        private void SetLabels()
        {
            this.Text = Utils.AppLabel("Progress Change History", "C1-13a");
            ProgressHistoryDataGrid.Columns["ProgressDate"].HeaderText = Utils.AppLabel("Date/Time", "261");
            ProgressHistoryDataGrid.Columns["Progress"].HeaderText = Utils.AppLabel("Progress", "C1-13");
            CloseButton.Text = Utils.AppLabel("Close", "104");
        }

        private void C1ProgressHistoryForm_Load(object sender, EventArgs e)
        {
            // These names are the keys that SetLabels uses, so the columns must be added before it
            // runs.
            ProgressHistoryDataGrid.Columns.Add("ProgressDate", "");
            ProgressHistoryDataGrid.Columns.Add("Progress", "");
            ProgressHistoryDataGrid.Columns["ProgressDate"].Width = 150;
            ProgressHistoryDataGrid.Columns["Progress"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            SetLabels();
            SetFont();
            FillGrid();
        }
    }
}
