/*
 * Reorder stages; Move, Swap and Reorder alias QueryState (0), CustomizeTarget (1) and
 * ProcessReorder (2).
 */
namespace Intersoft.Crosslight
{
    public enum ReorderAction
    {
        QueryState,
        CustomizeTarget,
        ProcessReorder,
        Move = QueryState,
        Swap = CustomizeTarget,
        Reorder = ProcessReorder
    }
}
