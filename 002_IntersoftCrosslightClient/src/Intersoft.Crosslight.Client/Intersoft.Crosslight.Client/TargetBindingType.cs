/*
 * Binding targets: Item (0) or Group (1).
 */
namespace Intersoft.Crosslight
{
    public enum TargetBindingType
    {
        Item,
        Group
    }
}
