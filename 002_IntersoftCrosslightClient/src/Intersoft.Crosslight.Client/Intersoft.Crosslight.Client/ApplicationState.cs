/*
 * Stages of the application's life, from Starting through Terminated.
 */
namespace Intersoft.Crosslight
{
    public enum ApplicationState
    {
        Starting,
        Started,
        Active,
        Inactive,
        Background,
        Terminating,
        Terminated
    }
}
