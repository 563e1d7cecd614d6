/*
 * Holds the interaction, choice input, cell image and selection settings for a watch table.
 */
using Foundation;

namespace Intersoft.Crosslight.iOS.Watch
{
    [KeepAlive]
    public class WKTableViewSettings
    {
        /// <summary>
        /// Defaults to no interaction; the image and selection settings objects are created here
        /// and can be changed but not replaced.
        /// </summary>
        public WKTableViewSettings()
        {
            InteractionMode = TableViewInteraction.None;
            CellImageSettings = new ImageSettings();
            SelectionSettings = new WKTableSelectionSettings();
        }

        public TableViewInteraction InteractionMode { get; set; }

        public ChoiceInputMode ChoiceInputMode { get; set; }

        public ImageSettings CellImageSettings { get; private set; }

        public WKTableSelectionSettings SelectionSettings { get; private set; }
    }
}
