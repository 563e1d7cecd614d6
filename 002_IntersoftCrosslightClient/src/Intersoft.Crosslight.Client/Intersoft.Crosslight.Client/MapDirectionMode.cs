/*
 * Map direction modes: Driving (0) and Walking (1).
 */
namespace Intersoft.Crosslight
{
    public enum MapDirectionMode
    {
        Driving,
        Walking
    }
}
