namespace Intersoft.Crosslight
{
    public enum ReorderAction
    {
        QueryState,
        CustomizeTarget,
        ProcessReorder
    }
}
