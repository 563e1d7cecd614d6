/*
 * Declares the contract of a collection view controller: cell identifier, section header display,
 * editing state and options, entering edit mode on long press, interaction mode, cell and section
 * templates and image loading settings. It also inherits a settable creation flag from the child
 * controller interface.
 */
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public interface IChildController
    {
        bool IsCreating { get; set; }
    }

    public interface ICollectionViewController : IViewContext, ISupportViewModel, IChildController
    {
        string CellIdentifier { get; }
        bool ShowSectionHeader { get; }
        bool Editing { get; set; }
        bool EnterEditModeOnLongPress { get; }

        EditingOptions EditingOptions { get; }
        CollectionViewInteraction InteractionMode { get; }

        UIViewTemplate CellTemplate { get; }
        UIViewTemplate SectionHeaderTemplate { get; }
        UIViewTemplate SectionFooterTemplate { get; }

        ImageSettings CellImageSettings { get; }
        BasicImageLoaderSettings ImageLoaderSettings { get ; }
    }

    public enum CollectionViewInteraction
    {
        Standard,
        Navigation,
        None
    }
}
