/*
 * Lists the form properties that can be bound, ending with Custom, which equals 7.
 */
namespace Intersoft.Crosslight.Forms
{
    public enum FormBindableProperty
    {
        IsVisible,
        IsEnabled,
        Command,
        Value,
        SelectedItem,
        SelectedItems,
        SelectedValue,
        Custom
    }
}
