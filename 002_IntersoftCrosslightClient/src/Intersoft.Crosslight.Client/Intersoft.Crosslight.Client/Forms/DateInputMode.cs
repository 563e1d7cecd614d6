/*
 * Date input modes: Date (0), DateAndTime (1) and Time (2).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum DateInputMode
    {
        Date,
        DateAndTime,
        Time
    }
}
