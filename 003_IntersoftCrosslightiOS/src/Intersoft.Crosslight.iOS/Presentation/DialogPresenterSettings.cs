/*
 * Dialog defaults layered over the overlay presenter defaults: a subtle zoom entry transition and
 * 0.5 s duration replace the base 0.3 s, plus a bold 17-point black title, a light separator and
 * 16-point button fonts.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public class DialogPresenterSettings : OverlayPresenterSettings
    {
        public DialogPresenterSettings()
        {
            // Through the EntryTransition setter, this zoom transition also becomes the exit
            // transition.
            EntryTransition = new SubtleZoomTransition();
            TransitionDuration = 0.5;

            TitleFont = UIFont.BoldSystemFontOfSize(17);
            TitleColor = UIColor.Black;

            SeparatorBlurStyle = UIBlurEffectStyle.Light;
            SeparatorColor = UIColor.FromRGB(236, 236, 236);

            PositiveButtonFont = UIFont.SystemFontOfSize(16);
            // All three buttons share one UIFont object; assigning a new PositiveButtonFont later
            // does not change the other two.
            NegativeButtonFont = PositiveButtonFont;
            NeutralButtonFont = PositiveButtonFont;
        }

        public UIFont TitleFont { get; set; }
        public UIFont PositiveButtonFont { get; set; }
        public UIFont NegativeButtonFont { get; set; }
        public UIFont NeutralButtonFont { get; set; }
        /// <summary>
        /// Only code in this assembly can set DialogOptions.
        /// </summary>
        public DialogOptions DialogOptions { get; internal set; }

        public UIColor TitleColor { get; set; }

        public UIColor SeparatorColor { get; set; }
        public UIBlurEffectStyle SeparatorBlurStyle { get; set; }
    }
}
