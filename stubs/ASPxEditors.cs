// Stand-in for DevExpress's ASPx controls: only the members this library calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxEditors
{
    /// <summary>
    /// An editor whose value is set by the code or by a value posted under its UniqueID.
    /// </summary>
    public class ASPxEditBase : ASPxWebControl, IPostBackDataHandler
    {
        public string ClientInstanceName { get; set; }
        public virtual object Value { get; set; }

        /// <summary>
        /// The raw posted string becomes Value, and false is always returned, so
        /// RaisePostDataChangedEvent is never reached. The DevExpress editors instead raise a
        /// ValueChanged event when a postback changes their value, and this stub has no such event.
        /// </summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            Value = postCollection[postDataKey];
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }
    }

    public class ASPxTextBox : ASPxEditBase
    {
    }

    public class ASPxDateEdit : ASPxEditBase
    {
        public override object Value
        {
            get { return base.Value; }
            set { base.Value = value == null ? null : (object)Convert.ToDateTime(value); }
        }

        public DateTime Date
        {
            get { return Convert.ToDateTime(Value); }
        }
    }

    public class ASPxTimeEdit : ASPxEditBase
    {
        public DateTime DateTime
        {
            get { return Convert.ToDateTime(Value); }
        }
    }

    public class ASPxCheckBox : ASPxEditBase
    {
        private bool isChecked;

        public Type ValueType { get; set; }
        public object ValueChecked { get; set; }
        public object ValueUnchecked { get; set; }

        /// <summary>
        /// Setting the value checks the box when it equals ValueChecked; reading gives
        /// ValueChecked or ValueUnchecked.
        /// </summary>
        public override object Value
        {
            get { return isChecked ? ValueChecked : ValueUnchecked; }
            set { isChecked = Equals(value, ValueChecked); }
        }
    }

    public enum SpinEditNumberType
    {
        Float,
        Integer
    }

    public class ASPxSpinEdit : ASPxEditBase
    {
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public SpinEditNumberType NumberType { get; set; }

        public override object Value
        {
            get { return base.Value; }
            set { base.Value = value == null ? null : (object)Convert.ToDecimal(value); }
        }
    }

    public class ListEditItem
    {
        public ListEditItem(object value, string text)
        {
            Value = value;
            Text = text;
        }

        public object Value { get; private set; }
        public string Text { get; private set; }
    }

    /// <summary>
    /// A combo box whose value is the value of its selected item.
    /// </summary>
    public class ASPxComboBox : ASPxEditBase
    {
        private readonly List<ListEditItem> items = new List<ListEditItem>();

        public ASPxComboBox()
        {
            SelectedIndex = -1;
        }

        public List<ListEditItem> Items
        {
            get { return items; }
        }

        public object DataSource { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }
        public int SelectedIndex { get; set; }

        public override object Value
        {
            get { return SelectedIndex < 0 ? null : items[SelectedIndex].Value; }
            set { SelectedIndex = value == null ? -1 : items.FindIndex(i => Equals(i.Value, value)); }
        }

        public override void DataBind()
        {
            items.Clear();
            foreach (object row in (IEnumerable)DataSource)
                items.Add(new ListEditItem(DataBinder.Eval(row, ValueField), Convert.ToString(DataBinder.Eval(row, TextField))));
        }
    }
}
