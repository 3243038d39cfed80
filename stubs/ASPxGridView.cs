// Stand-in for DevExpress's ASPx controls: only the members this library calls.
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxGridView
{
    public class GridViewColumn
    {
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public ITemplate EditItemTemplate { get; set; }
    }

    public class GridViewEditItemTemplateContainer : Control, INamingContainer
    {
        public GridViewEditItemTemplateContainer(ASPxGridView grid, int visibleIndex)
        {
            Grid = grid;
            VisibleIndex = visibleIndex;
        }

        public ASPxGridView Grid { get; private set; }
        public int VisibleIndex { get; private set; }
    }

    /// <summary>
    /// A grid over an IList data source that edits one row at a time through its columns'
    /// EditItemTemplates.
    /// </summary>
    public class ASPxGridView : ASPxWebControl, INamingContainer
    {
        private readonly List<GridViewColumn> columns = new List<GridViewColumn>();
        private readonly Dictionary<GridViewColumn, Control> editContainers = new Dictionary<GridViewColumn, Control>();

        public List<GridViewColumn> Columns
        {
            get { return columns; }
        }

        public object DataSource { get; set; }

        public object GetRow(int visibleIndex)
        {
            return ((IList)DataSource)[visibleIndex];
        }

        /// <summary>
        /// Instantiates each data column's EditItemTemplate for the row into a container of its own.
        /// </summary>
        public void StartEdit(int visibleIndex)
        {
            Controls.Clear();
            editContainers.Clear();
            for (int i = 0; i < columns.Count; i++)
            {
                GridViewDataColumn column = columns[i] as GridViewDataColumn;
                if (column == null || column.EditItemTemplate == null)
                    continue;
                Control container = new GridViewEditItemTemplateContainer(this, visibleIndex) { ID = "Edit" + i };
                Controls.Add(container);
                column.EditItemTemplate.InstantiateIn(container);
                editContainers[column] = container;
            }
        }

        public Control FindEditRowCellTemplateControl(GridViewDataColumn column, string id)
        {
            Control container;
            return editContainers.TryGetValue(column, out container) ? container.FindControl(id) : null;
        }
    }
}
