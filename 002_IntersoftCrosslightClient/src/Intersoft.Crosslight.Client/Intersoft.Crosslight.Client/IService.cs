/*
 * Has no members, so implementing it only tags a type as a service.
 */
namespace Intersoft.Crosslight
{
    public interface IService
    {
    }
}
