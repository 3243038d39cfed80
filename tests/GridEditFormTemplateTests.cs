/*
 * Drives GridEditFormTemplate directly through the stub grid. For each editor type it checks the
 * value shown from the item, then the value read back after a simulated post. It also checks that
 * GetValue throws when the editor or its container is missing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using DevExpress.Web.ASPxGridView;
using Xunit;
using ZALLAFEN.Core.Engine.UI;
using ZALLAFEN.DXWebForm.Engine.Utilities;

namespace ZALLAFEN.DXWebForm.Engine.Tests
{
    public class GridEditFormTemplateTests
    {
        private static ASPxGridView EditGrid(GridEditFormItem item, GridViewDataColumn column)
        {
            // Two rows plus a leading plain column, which StartEdit skips, check that lookup goes
            // by the edited row and the given column rather than the first ones.
            ASPxGridView grid = new ASPxGridView { DataSource = new List<GridEditFormItem> { new GridEditFormItem(), item } };
            grid.Columns.Add(new GridViewColumn());
            grid.Columns.Add(column);
            grid.StartEdit(1);
            return grid;
        }

        private static string Text(object value)
        {
            // Invariant culture gives fixed date text such as "01/02/2026 00:00:00", whatever the
            // machine's culture.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The time editor's ID ends in "_Time". A posted "10:20:30" keeps the item's date part.
        /// The check box rows show that "Y" and "N" round-trip.
        /// </summary>
        [Theory]
        [InlineData(GridEditType.TextBox, "old", "", "old", "new", "new")]
        [InlineData(GridEditType.ComboBox, "a", "", "a", "b", "b")]
        [InlineData(GridEditType.Spin, "3", "", "3", "12", "12")]
        [InlineData(GridEditType.CheckBox, "N", "", "N", "Y", "Y")]
        [InlineData(GridEditType.Date, "2026-01-02", "", "01/02/2026 00:00:00", "2026-03-04", "03/04/2026 00:00:00")]
        [InlineData(GridEditType.Time, "2026-01-02 03:04:05", "_Time", "01/02/2026 03:04:05", "10:20:30", "01/02/2026 10:20:30")]
        public void EditFormShowsAndReadsBackEachEditor(GridEditType type, string value, string suffix, string shown, string posted, string read)
        {
            GridEditFormItem item = new GridEditFormItem { Id = "f", EditorType = type, Value = value };
            item.AddInfo = new List<ComboBoxItem> { new ComboBoxItem { Description = "A", Value = "a" }, new ComboBoxItem { Description = "B", Value = "b" } };
            GridViewDataColumn column = new GridViewDataColumn { EditItemTemplate = new GridEditFormTemplate() };
            ASPxGridView grid = EditGrid(item, column);

            Assert.Equal(shown, Text(item.GetValue(grid, column)));

            // LoadPostData stands in for a postback: the posted string becomes the editor's Value.
            Control editor = grid.FindEditRowCellTemplateControl(column, "GridValue_f" + suffix);
            ((IPostBackDataHandler)editor).LoadPostData("key", new NameValueCollection { { "key", posted } });

            Assert.Equal(read, Text(item.GetValue(grid, column)));
        }

        [Fact]
        public void GetValueThrowsWhenTheEditorIsMissing()
        {
            GridEditFormItem item = new GridEditFormItem { Id = "f", EditorType = GridEditType.TextBox };
            GridViewDataColumn column = new GridViewDataColumn { EditItemTemplate = new GridEditFormTemplate() };
            ASPxGridView grid = EditGrid(item, column);
            GridEditFormItem time = new GridEditFormItem { Id = "f", EditorType = GridEditType.Time };

            // The grid holds a text box "GridValue_f", so the time item's search for
            // "GridValue_f_Time" fails. A column never given to StartEdit has no container.
            Assert.Equal("Unable to find Editor Control", Assert.Throws<Exception>(() => time.GetValue(grid, column)).Message);
            Assert.Throws<Exception>(() => item.GetValue(grid, new GridViewDataColumn()));
        }
    }
}
