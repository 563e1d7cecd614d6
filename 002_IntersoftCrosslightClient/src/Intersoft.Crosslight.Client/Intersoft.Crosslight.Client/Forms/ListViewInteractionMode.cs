/*
 * List interaction modes; Selection aliases SelectionInput, so both equal 1.
 */
namespace Intersoft.Crosslight.Forms
{
    public enum ListViewInteractionMode
    {
        None,
        SelectionInput,
        Navigation,
        Selection = SelectionInput
    }
}
