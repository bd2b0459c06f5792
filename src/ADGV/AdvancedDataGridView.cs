using System.Windows.Forms;

namespace Zuby.ADGV
{
    public class AdvancedDataGridView : DataGridView
    {
        private bool _filterAndSortEnabled = true;

        /// <summary>
        /// While true every column sorts on a click on its header; while false none does. Columns added
        /// later, by hand or by data binding, follow the current value.
        /// </summary>
        public bool FilterAndSortEnabled
        {
            get { return _filterAndSortEnabled; }
            set
            {
                _filterAndSortEnabled = value;
                foreach (DataGridViewColumn column in Columns)
                    ApplySortMode(column);
            }
        }

        /// <summary>
        /// True selects cells in rectangular ranges, as a spreadsheet does; false gives back the grid's
        /// default row header selection.
        /// </summary>
        public bool EnableExcelStyleSelection
        {
            get { return SelectionMode == DataGridViewSelectionMode.CellSelect; }
            set { SelectionMode = value ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.RowHeaderSelect; }
        }

        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            ApplySortMode(e.Column);
            base.OnColumnAdded(e);
        }

        private void ApplySortMode(DataGridViewColumn column)
        {
            column.SortMode = _filterAndSortEnabled ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
        }
    }
}
