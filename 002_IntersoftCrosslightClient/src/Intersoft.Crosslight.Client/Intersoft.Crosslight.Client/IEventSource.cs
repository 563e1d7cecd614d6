/*
 * Empty base interface for event sources; IApplicationEventSource extends it.
 */
namespace Intersoft.Crosslight
{
    public interface IEventSource
    {
    }
}
