/*
 * Lists four clear-button visibility states, from Never (0) to Always (3).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum ClearButtonVisibility
    {
        Never,
        WhileEditing,
        UnlessEditing,
        Always
    }
}
