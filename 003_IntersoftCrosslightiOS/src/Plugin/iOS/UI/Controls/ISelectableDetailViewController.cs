/*
 * Exposes the prompt and status labels of a selection detail view.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public interface ISelectionDetailViewController
    {
        UILabel PromptTextLabel { get; }
        UILabel StatusTextLabel { get; }
    }
}
