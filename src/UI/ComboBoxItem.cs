namespace ZALLAFEN.Core.Engine.UI
{
    /// <summary>
    /// One entry of an edit-form combo box; the combo binds its Description as text and its Value
    /// as value.
    /// </summary>
    public class ComboBoxItem
    {
        public string Description { get; set; }
        public string Value { get; set; }
    }
}
