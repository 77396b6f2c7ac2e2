using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SafetyAudit
{
    /// <summary>
    /// Four differences of Mono's DataGridView from .NET that the master data and participants grids
    /// run into:
    /// - it counts its last row as the new row and reads the cells of that row as empty
    ///   (DefaultNewRowValue), also while a value typed or set there is being committed; .NET reads
    ///   the stored value and makes the row an ordinary one as soon as it is edited. The
    ///   CellValueChanged handlers, which save the first value of a new record, would see nothing;
    /// - its check box cell shows and toggles only bool values and ignores TrueValue/FalseValue,
    ///   while the grids store the strings "True" and "False" there;
    /// - it leaves a grid without a current cell, where .NET makes the first displayed cell current
    ///   (the new row's, in an empty grid) once the grid has columns and rows; the forms read
    ///   CurrentRow of a grid they have just filled;
    /// - its Columns.Clear leaves a grid whose new row was current without a new row once columns
    ///   are added again (the participants grid is cleared so when another audit is selected).
    /// Attach puts a handler ahead of the form's own CellValueChanged handler that, under Mono
    /// only, makes the new row an ordinary row the way Mono's EndEdit does afterwards once a
    /// non-empty value lands in it, and keeps a check box value equal to TrueValue or FalseValue
    /// as the bool it stands for ("True".ToString() and true.ToString() read the same); and it
    /// makes the first cell current in a grid without one when rows are added or removed (without
    /// the RowEnter and CellEnter events, which .NET raises while the form still builds the grid),
    /// and ends the new row's edit when the rows go with the last column.
    /// </summary>
    internal static class MonoGrid
    {
        // Members of Mono's DataGridView and DataGridViewCell (absent under .NET).
        private static readonly FieldInfo editingRow = typeof(DataGridView).GetField("editing_row", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo newRowEditing = typeof(DataGridView).GetField("new_row_editing", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo prepareEditingRow = typeof(DataGridView).GetMethod("PrepareEditingRow", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo cellValue = typeof(DataGridViewCell).GetField("valuex", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo currentCell = typeof(DataGridView).GetField("currentCell", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo currentCellAddress = typeof(DataGridView).GetField("currentCellAddress", BindingFlags.NonPublic | BindingFlags.Instance);
        // The raisers of the events that AttachUserEvents raises.
        private static readonly MethodInfo onUserDeletingRow = typeof(DataGridView).GetMethod("OnUserDeletingRow", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo onCellDoubleClick = typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);

        public static void Attach(DataGridView grid, DataGridViewCellEventHandler cellValueChanged)
        {
            if (Type.GetType("Mono.Runtime") == null)
            {
                return;
            }
            grid.CellValueChanged -= cellValueChanged;
            grid.CellValueChanged += CellValueChanged;
            grid.CellValueChanged += cellValueChanged;
            grid.RowsAdded += MakeFirstCellCurrent;
            grid.RowsRemoved += MakeFirstCellCurrent;
            grid.RowsRemoved += EndNewRowEdit;
        }

        /// <summary>
        /// Two user events Mono's DataGridView never raises, for the grids whose handlers need
        /// them (under Mono only): UserDeletingRow when Del deletes the selected rows (a row whose
        /// deletion is cancelled is unselected if still there, which Mono's Del then leaves in
        /// place), with the row of a clicked row header made current first as .NET does; and
        /// CellDoubleClick when the second click of a double click lands on the editing control
        /// that the first click opened over the cell.
        /// </summary>
        public static void AttachUserEvents(DataGridView grid)
        {
            if (Type.GetType("Mono.Runtime") == null)
            {
                return;
            }
            grid.MouseDown += MakeRowCurrent;
            grid.KeyDown += DeleteKeyDown;
            grid.CellMouseDown += RememberCellMouseDown;
            grid.EditingControlShowing += (s, e) =>
            {
                e.Control.MouseDown -= EditingControlMouseDown;
                e.Control.MouseDown += EditingControlMouseDown;
            };
        }

        // .NET makes the row of a clicked row header current (the handlers read CurrentRow);
        // Mono only selects it, after this event.
        private static void MakeRowCurrent(object sender, MouseEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            DataGridView.HitTestInfo hit = grid.HitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Left && hit.Type == DataGridViewHitTestType.RowHeader && grid.CurrentCell != null && grid.CurrentCell.RowIndex != hit.RowIndex)
            {
                grid.CurrentCell = grid.Rows[hit.RowIndex].Cells[grid.CurrentCell.ColumnIndex];
            }
        }

        private static void DeleteKeyDown(object sender, KeyEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            if (e.KeyData != Keys.Delete || !grid.AllowUserToDeleteRows)
            {
                return;
            }
            foreach (DataGridViewRow row in grid.SelectedRows.Cast<DataGridViewRow>().ToList())
            {
                if (!row.IsNewRow)
                {
                    DataGridViewRowCancelEventArgs args = new DataGridViewRowCancelEventArgs(row);
                    onUserDeletingRow.Invoke(grid, new object[] { args });
                    if (args.Cancel && row.DataGridView != null)
                    {
                        row.Selected = false;
                    }
                }
            }
        }

        private static DataGridView mouseDownGrid;
        private static int mouseDownColumn, mouseDownRow, mouseDownTime;

        private static void RememberCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            mouseDownGrid = (DataGridView)sender;
            mouseDownColumn = e.ColumnIndex;
            mouseDownRow = e.RowIndex;
            mouseDownTime = Environment.TickCount;
        }

        private static void EditingControlMouseDown(object sender, MouseEventArgs e)
        {
            DataGridView grid = ((IDataGridViewEditingControl)sender).EditingControlDataGridView;
            if (grid != null && grid == mouseDownGrid && grid.CurrentCellAddress == new System.Drawing.Point(mouseDownColumn, mouseDownRow)
                && Environment.TickCount - mouseDownTime <= SystemInformation.DoubleClickTime)
            {
                mouseDownGrid = null;
                onCellDoubleClick.Invoke(grid, new object[] { new DataGridViewCellEventArgs(mouseDownColumn, mouseDownRow) });
            }
        }

        private static void MakeFirstCellCurrent(object sender, EventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            if (grid.CurrentCell != null || grid.Rows.Count == 0)
            {
                return;
            }
            foreach (DataGridViewColumn column in grid.Columns)
            {
                if (column.Visible)
                {
                    // Set without the events of CurrentCell, which Mono raises halfway through
                    // building the new row.
                    currentCell.SetValue(grid, grid.Rows[0].Cells[column.Index]);
                    currentCellAddress.SetValue(grid, new System.Drawing.Point(column.Index, 0));
                    break;
                }
            }
        }

        // Mono begins an edit of the new row as soon as one of its cells becomes current, and
        // Columns.Clear drops every row, the new row too, without ending that edit; while it
        // stands, the grid makes no new row when columns are added again.
        private static void EndNewRowEdit(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            if (grid.Columns.Count == 0)
            {
                newRowEditing.SetValue(grid, false);
            }
        }

        private static void CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            DataGridViewCell cell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            object value = cellValue.GetValue(cell);
            DataGridViewCheckBoxCell check = cell as DataGridViewCheckBoxCell;
            if (check != null && value != null && (value.Equals(check.TrueValue) || value.Equals(check.FalseValue)))
            {
                cellValue.SetValue(cell, value.Equals(check.TrueValue));
            }
            if (e.RowIndex == grid.NewRowIndex && value != null && value.ToString() != "")
            {
                editingRow.SetValue(grid, null);
                newRowEditing.SetValue(grid, false);
                prepareEditingRow.Invoke(grid, new object[] { true, false });
            }
        }
    }
}
