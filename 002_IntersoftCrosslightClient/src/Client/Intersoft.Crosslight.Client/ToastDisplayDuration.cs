/*
 * Groups four double duration constants, from 1.0 to 5.0, in a struct that holds no instance data.
 */
namespace Intersoft.Crosslight
{
    public struct ToastDisplayDuration
    {
        public const double Immediate = 1.0;

        public const double Short = 2.0;

        public const double Long = 3.5;

        public const double LongAction = 5.0;
    }
}
