/*
 * Has no members; EmptyLogger's Trace methods declare it as their return type but always return
 * null.
 */
namespace Intersoft.Crosslight
{
    public interface ITracer
    {
    }
}
