using System.Windows.Forms;
using Xunit;

namespace Zuby.ADGV.Tests
{
    public class AdvancedDataGridViewTests
    {
        [Fact]
        public void FilterAndSortEnabledSetsSortModeOfPresentAndLaterColumns()
        {
            var grid = new AdvancedDataGridView();
            grid.Columns.Add("A", "A");

            grid.FilterAndSortEnabled = false;
            grid.Columns.Add("B", "B");
            Assert.Equal(DataGridViewColumnSortMode.NotSortable, grid.Columns["A"].SortMode);
            Assert.Equal(DataGridViewColumnSortMode.NotSortable, grid.Columns["B"].SortMode);

            grid.FilterAndSortEnabled = true;
            grid.Columns.Add("C", "C");
            Assert.Equal(DataGridViewColumnSortMode.Automatic, grid.Columns["A"].SortMode);
            Assert.Equal(DataGridViewColumnSortMode.Automatic, grid.Columns["C"].SortMode);
        }
    }
}
