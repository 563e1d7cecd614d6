/*
 * Keyboard input types run from Auto (0) to Twitter (8); Default aliases Auto, so Default equals
 * 0.
 */
namespace Intersoft.Crosslight.Forms
{
    public enum InputType
    {
        Auto,
        Url,
        EmailAddress,
        DecimalPad,
        NamePhonePad,
        NumberPad,
        NumbersAndPunctuation,
        PhonePad,
        Twitter,
        Default = Auto
    }
}
