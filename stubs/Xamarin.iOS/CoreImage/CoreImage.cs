// Stand-in for Apple's CoreImage namespace: the iOS layer imports it but uses none of its types.
namespace CoreImage
{
    internal static class NamespaceDoc
    {
    }
}
