/*
 * Builds one editor control per row inside a DevExpress grid edit form and later reads each
 * editor's value back. The template casts its container to the grid's edit-item container and
 * fetches the bound row as a GridEditFormItem. It then adds an editor chosen by EditorType, with
 * the ID "GridValue_" plus the item Id. Time items get two editors, whose IDs carry "_Date" and
 * "_Time" suffixes. GridEditFormItem.GetValue looks up these same IDs through the grid's edit-row
 * cell lookup, so the naming in both places must stay in step.
 */
using System.Web.UI;
using System;
using System.Collections.Generic;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using ZALLAFEN.Core.Engine.UI;

namespace ZALLAFEN.DXWebForm.Engine.Utilities
{
    public class GridEditFormTemplate : ITemplate
    {
        public void InstantiateIn(Control container)
        {
            AddControls(container);
        }

        protected void AddControls(Control container)
        {
            GridViewEditItemTemplateContainer containerControl = (GridViewEditItemTemplateContainer)container;
            ASPxGridView grid = containerControl.Grid;
            // The row object must be a GridEditFormItem or this cast throws; a null row adds no
            // control at all.
            GridEditFormItem dataRow = (GridEditFormItem)grid.GetRow(containerControl.VisibleIndex);
            if (dataRow == null)
                return;

            // Each of the six GridEditType values has a case here; a value outside the enum would
            // add nothing.
            switch (dataRow.EditorType)
            {
                case GridEditType.TextBox:
                    AddTextBox(container, dataRow);
                    break;
                case GridEditType.Date:
                    AddDateEdit(container, dataRow);
                    break;
                case GridEditType.Time:
                    AddTimeEdit(container, dataRow);
                    break;
                case GridEditType.CheckBox:
                    AddCheckBox(container, dataRow);
                    break;
                case GridEditType.Spin:
                    AddSpinBox(container, dataRow);
                    break;
                case GridEditType.ComboBox:
                    AddComboBox(container, dataRow);
                    break;
            }
        }

        protected void AddTextBox(Control container, GridEditFormItem item)
        {
            ASPxTextBox ctrl = new ASPxTextBox()
            {
                ID = "GridValue_" + item.Id,
                Value = item.Value
            };
            container.Controls.Add(ctrl);
        }

        protected void AddDateEdit(Control container, GridEditFormItem item)
        {
            ASPxDateEdit ctrl = new ASPxDateEdit()
            {
                ID = "GridValue_" + item.Id,
                Value = Convert.ToDateTime(item.Value)
            };
            container.Controls.Add(ctrl);
        }

        protected void AddTimeEdit(Control container, GridEditFormItem item)
        {
            // Both editors start from the same parsed value; the time editor copies the date
            // editor's Value, and GetValue later merges them again.
            ASPxDateEdit dte = new ASPxDateEdit()
            {
                ID = "GridValue_" + item.Id + "_Date",
                Value = Convert.ToDateTime(item.Value)
            };
            ASPxTimeEdit tme = new ASPxTimeEdit()
            {
                ID = "GridValue_" + item.Id + "_Time",
                Value = dte.Value
            };
            container.Controls.Add(dte);
            container.Controls.Add(tme);

        }

        protected void AddCheckBox(Control container, GridEditFormItem item)
        {
            // The check box stores its state as the strings "Y" and "N" rather than a bool, so
            // item.Value and the value read back use that form.
            ASPxCheckBox ctrl = new ASPxCheckBox()
            {
                ID = "GridValue_" + item.Id,
                ValueType = typeof(string),
                ValueChecked = "Y",
                ValueUnchecked = "N",
                Value = item.Value
            };
            container.Controls.Add(ctrl);
        }

        protected void AddComboBox(Control container, GridEditFormItem item)
        {
            ASPxComboBox ctrl = new ASPxComboBox();
            // AddInfo must hold a List<ComboBoxItem> or the cast throws; items are bound with
            // Description as text and Value as value before the current value is set.
            List<ComboBoxItem> cbItems = (List<ComboBoxItem>)item.AddInfo;
            ctrl.ID = "GridValue_" + item.Id;
            ctrl.TextField = "Description";
            ctrl.ValueField = "Value";
            ctrl.DataSource = cbItems;
            ctrl.DataBind();
            ctrl.Value = item.Value;
            container.Controls.Add(ctrl);
        }

        protected void AddSpinBox(Control container, GridEditFormItem item)
        {
            // Integers are limited to the range 1 to 999; a null item.Value converts to 0.
            ASPxSpinEdit ctrl = new ASPxSpinEdit()
            {
                ID = "GridValue_" + item.Id,
                MinValue = 1,
                MaxValue = 999,
                Value = Convert.ToInt32(item.Value),
                NumberType = SpinEditNumberType.Integer
            };
            container.Controls.Add(ctrl);
        }
    }

    public enum GridEditType
    {
        TextBox,
        ComboBox,
        Spin,
        CheckBox,
        Date,
        Time
    }

    public class GridEditFormItem
    {
        public string Id { get; set; }
        public string Value { get; set; }
        public GridEditType EditorType { get; set; }
        public string Notes { get; set; }
        public string Group { get; set; }
        public object AddInfo { get; set; }

        /// <summary>
        /// Finds the editors by the IDs the template gave them and throws if one is missing, so it
        /// only works while the grid's edit row is built from this template.
        /// </summary>
        public object GetValue(ASPxGridView grid, GridViewDataColumn column)
        {
            if (EditorType == GridEditType.Time)
            {
                var dte = grid.FindEditRowCellTemplateControl(column, "GridValue_" + this.Id + "_Date");
                var tme = grid.FindEditRowCellTemplateControl(column, "GridValue_" + this.Id + "_Time");
                if (dte == null || tme == null)
                    throw new Exception("Unable to find Editor Control");
                DateTime dt = ((ASPxDateEdit)dte).Date;
                DateTime tm = ((ASPxTimeEdit)tme).DateTime;
                // Takes year, month and day from the date editor and hour, minute and second from
                // the time editor; milliseconds are dropped.
                return new DateTime(dt.Year, dt.Month, dt.Day, tm.Hour, tm.Minute, tm.Second);
            }
            else
            {
                var ctrl = grid.FindEditRowCellTemplateControl(column, "GridValue_" + this.Id);
                if (ctrl == null)
                    throw new Exception("Unable to find Editor Control");
                
                // Each type is cast to its own editor class and returns that editor's raw Value,
                // for example "Y" or "N" from the check box.
                if (EditorType == GridEditType.Spin)
                    return ((ASPxSpinEdit)ctrl).Value;
                else if (EditorType == GridEditType.ComboBox)
                    return ((ASPxComboBox)ctrl).Value;
                else if (EditorType == GridEditType.TextBox)
                    return ((ASPxTextBox)ctrl).Value;
                else if (EditorType == GridEditType.CheckBox)
                    return ((ASPxCheckBox)ctrl).Value;
                else if (EditorType == GridEditType.Date)
                    return ((ASPxDateEdit)ctrl).Value;
                else
                    return null;
            }

        }
    }
}
