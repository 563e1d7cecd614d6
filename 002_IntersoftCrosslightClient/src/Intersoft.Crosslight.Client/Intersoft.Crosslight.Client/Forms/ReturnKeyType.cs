/*
 * Return key kinds, numbered from Default (0) through Done (8).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum ReturnKeyType
    {
        Default,
        Go,
        Google,
        Join,
        Next,
        Route,
        Search,
        Send,
        Done
    }
}
