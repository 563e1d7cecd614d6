/*
 * Declares a form view controller that tracks the active property and picker, and exposes its
 * current item and table. It holds component delegates that can be looked up by type. It can also
 * show or hide a done button automatically.
 */
using CoreGraphics;
using Foundation;
using UIKit;
using Intersoft.Crosslight.Forms;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.iOS
{
    public interface IFormViewController : IViewContext, ISupportViewModel
    {
        PropertyDefinition ActiveProperty { get; set; }
        IPicker ActivePicker { get; set; }

        object CurrentItem { get; }
        UITableView TableView { get; }
        bool HideKeyboardOnScroll { get; }

        void AddComponentDelegate(IComponentViewDelegate componentDelegate);
        void AutoShowDoneButton(bool isVisible);
        T FindComponentDelegate<T>() where T : class, IComponentViewDelegate;
    }
}
