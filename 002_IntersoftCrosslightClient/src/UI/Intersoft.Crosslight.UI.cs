namespace Intersoft.Crosslight.UI
{
    /// <summary>
    /// The namespace of the framework's user interface types.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
