using System.Data;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zuby.ADGV;

namespace Zuby.ADGV.Tests
{
    public class AdgvAdapterTests
    {
        private readonly AdgvAdapter _adapter = new AdgvAdapter();

        [Fact]
        public void CellStyleBecomesInitializerCode()
        {
            var font = new Font(FontFamily.GenericSansSerif, 9.75F, FontStyle.Bold | FontStyle.Italic);
            var style = new DataGridViewCellStyle
            {
                BackColor = SystemColors.Window,
                ForeColor = Color.Red,
                SelectionBackColor = Color.FromArgb(128, 255, 0, 0),
                Font = font,
                WrapMode = DataGridViewTriState.True,
                Alignment = DataGridViewContentAlignment.MiddleRight,
                Format = "N2",
                Padding = new Padding(1, 2, 3, 4),
                NullValue = "-"
            };
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(_adapter.TryFormatSpecialValue(new AdvancedDataGridView(), style, out string code));
                Assert.Equal("new System.Windows.Forms.DataGridViewCellStyle { BackColor = System.Drawing.SystemColors.Window, "
                    + "ForeColor = System.Drawing.Color.Red, SelectionBackColor = System.Drawing.Color.FromArgb(128, 255, 0, 0), "
                    + "Font = new System.Drawing.Font(\"" + font.FontFamily.Name + "\", 9.75F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point), "
                    + "WrapMode = System.Windows.Forms.DataGridViewTriState.True, Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight, "
                    + "Format = @\"N2\", Padding = new System.Windows.Forms.Padding(1, 2, 3, 4), NullValue = @\"-\" }", code);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EmptyStyleAndOtherValuesAreLeftToTheDesigner()
        {
            var grid = new AdvancedDataGridView();
            Assert.False(_adapter.TryFormatSpecialValue(grid, new DataGridViewCellStyle(), out string code));
            Assert.Null(code);
            Assert.False(_adapter.TryFormatSpecialValue(grid, new DataGridViewCellStyle { BackColor = Color.Red, NullValue = 0 }, out code));
            Assert.Null(code);
            Assert.False(_adapter.TryFormatSpecialValue(grid, Color.Red, out code));
            Assert.Null(code);
        }

        [Fact]
        public void ControlCreatedTurnsOnExcelStyleSelectionOfTheGridOnly()
        {
            var grid = new AdvancedDataGridView();
            var other = new DataGridView();
            _adapter.OnControlCreated(grid);
            _adapter.OnControlCreated(other);
            Assert.True(grid.EnableExcelStyleSelection);
            Assert.Equal(DataGridViewSelectionMode.CellSelect, grid.SelectionMode);
            Assert.Equal(DataGridViewSelectionMode.RowHeaderSelect, other.SelectionMode);
        }

        [Fact]
        public void BindingRunsWithSortingOffAndRestoresIt()
        {
            var grid = new AdvancedDataGridView { BindingContext = new BindingContext() };
            _adapter.BeforeSetDataSource(grid);
            Assert.False(grid.FilterAndSortEnabled);
            grid.DataSource = Table();
            Assert.Equal(DataGridViewColumnSortMode.NotSortable, grid.Columns["Name"].SortMode);
            _adapter.AfterSetDataSource(grid);
            Assert.True(grid.FilterAndSortEnabled);
            Assert.Equal(DataGridViewColumnSortMode.Automatic, grid.Columns["Name"].SortMode);
        }

        [Fact]
        public void BindingKeepsSortingOffWhereItWasOff()
        {
            var grid = new AdvancedDataGridView { BindingContext = new BindingContext(), FilterAndSortEnabled = false };
            _adapter.BeforeSetDataSource(grid);
            grid.DataSource = Table();
            _adapter.AfterSetDataSource(grid);
            Assert.False(grid.FilterAndSortEnabled);
            Assert.Equal(DataGridViewColumnSortMode.NotSortable, grid.Columns["Name"].SortMode);
        }

        private static DataTable Table()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Rows.Add("a");
            return table;
        }
    }
}
