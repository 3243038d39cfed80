/*
 * Builds an edit page on each request that CheckPage lets through: a combo filled from an enum, a
 * grid editing one of six fixed items through GridEditFormTemplate, and a callback control.
 * UIUtilities.PerformCallback turns callback parameters into calls to Cancel or Commit on this
 * page. Commit reads the editor that StartEdit created earlier in the same request.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using DevExpress.Web.ASPxCallback;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using ZALLAFEN.Core.Engine.UI;
using ZALLAFEN.DXWebForm.Engine.Interfaces;
using ZALLAFEN.DXWebForm.Engine.Utilities;

/// <summary>
/// An edit page as a caller of the library writes it: a combo filled from an enum, a grid that edits
/// one row through a GridEditFormTemplate, and a callback that saves or closes.
/// </summary>
public partial class ExamplePage : Page, IBaseControl, IUserDialog
{
    private enum Color
    {
        Red,
        Green,
        Blue
    }

    private readonly List<GridEditFormItem> items = new List<GridEditFormItem>
    {
        new GridEditFormItem { Id = "Name", EditorType = GridEditType.TextBox, Value = "Ann" },
        new GridEditFormItem { Id = "Shade", EditorType = GridEditType.ComboBox, Value = "dark", AddInfo = new List<ComboBoxItem>
            {
                new ComboBoxItem { Description = "Light", Value = "light" },
                new ComboBoxItem { Description = "Dark", Value = "dark" }
            } },
        new GridEditFormItem { Id = "Count", EditorType = GridEditType.Spin, Value = "3" },
        new GridEditFormItem { Id = "Active", EditorType = GridEditType.CheckBox, Value = "Y" },
        new GridEditFormItem { Id = "Start", EditorType = GridEditType.Date, Value = "2026-01-02" },
        new GridEditFormItem { Id = "At", EditorType = GridEditType.Time, Value = "2026-01-02 08:30:00" }
    };
    private readonly Dictionary<GridViewColumn, string> errors = new Dictionary<GridViewColumn, string>();
    private ASPxGridView grid;
    private GridViewDataColumn column;
    private GridEditFormItem editedItem;

    protected void Page_Load(object sender, EventArgs e)
    {
        // When CheckPage returns true nothing is built; the tests show a new session's first
        // request being redirected to the page.
        if (UIUtilities.CheckPage(this, Request.RawUrl))
            return;
        ShowUI();
    }

    public void ShowUI()
    {
        ASPxComboBox combo = new ASPxComboBox { ID = "Color" };
        Color initial;
        // Enum.TryParse accepts names and numbers. A missing color gives null, which selects Red,
        // and "1" selects Green. "7" parses to an undefined value, which leaves nothing selected.
        UIUtilities.BuildCombo(combo, typeof(Color), Enum.TryParse(Request.QueryString["color"], out initial) ? (Enum)initial : null);
        form.Controls.Add(combo);

        column = new GridViewDataColumn { EditItemTemplate = new GridEditFormTemplate() };
        grid = new ASPxGridView { ID = "Grid", DataSource = items };
        grid.Columns.Add(column);
        form.Controls.Add(grid);
        // A missing row gives 0 through Convert.ToInt32(null), so Name is edited; any number
        // outside 0 to 5 makes items[row] throw.
        int row = Convert.ToInt32(Request.QueryString["row"]);
        editedItem = items[row];
        // Row 0's editor gets the unique ID Grid$Edit0$GridValue_Name, the key the tests post a
        // new name under.
        grid.StartEdit(row);

        ASPxCallback callback = new ASPxCallback { ID = "Callback" };
        callback.Callback += (source, args) => Callback(args);
        form.Controls.Add(callback);

        // Must run before Session["NoteText"] is read below, because that is how this response
        // already shows "Remember to save".
        string note = UIUtilities.FormulateNoteEvent(this, "info", "Note", "Example", "Remember to save", true);
        string text = "color: " + combo.Value + "\nvalue: " + editedItem.GetValue(grid, column) + "\nbuttons: " + string.Join(" ", CreateButtonPanel())
            + "\nnote: " + note + "\nnote text: " + Session["NoteText"] + "\nip: " + UIUtilities.GetIPAddress(Context);
        form.Controls.Add(new LiteralControl("<pre>" + HttpUtility.HtmlEncode(text) + "</pre>"));
    }

    public bool Cancel()
    {
        // On "close", PerformCallback closes the window only when this returns true.
        return true;
    }

    public object[] CreateButtonPanel()
    {
        return new object[] { UIUtilities.FormulateButtonEvent("dialogSave"), UIUtilities.FormulateButtonEvent("close") };
    }

    public void Callback(CallbackEventArgs e)
    {
        UIUtilities.PerformCallback(this, e);
    }

    public string Commit()
    {
        object value = editedItem.GetValue(grid, column);
        // Only a text box can fail, and only on a null or empty value; other editor types always
        // close.
        if (editedItem.EditorType == GridEditType.TextBox && string.IsNullOrEmpty(Convert.ToString(value)))
        {
            UIUtilities.AddGridError(errors, column, editedItem.Id + " is required");
            ASPxEditBase editor = (ASPxEditBase)grid.FindEditRowCellTemplateControl(column, "GridValue_" + editedItem.Id);
            // The editor has no ClientInstanceName, so the result is "error|Name is required"
            // rather than an alert with Focus.
            return UIUtilities.ShowError(errors[column], null, editor);
        }
        return UIUtilities.FormulatePopupClose(Convert.ToString(value));
    }
}
