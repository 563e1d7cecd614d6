/*
 * Lists auto-correction options; None aliases System, so both equal 0.
 */
namespace Intersoft.Crosslight.Forms
{
    public enum AutoCorrectionType
    {
        System,
        Yes,
        No,
        None = System
    }
}
