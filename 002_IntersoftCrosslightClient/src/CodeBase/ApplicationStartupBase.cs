/*
 * Parameter object passed to the application service's start hook.
 */
namespace Intersoft.Crosslight
{
    public class StartParameter
    {
        public StartParameter()
        {
        }
    }
}
