/*
 * Defines a disposable picker tied to a form property and its cell view. It offers initialize,
 * show, hide and frame invalidation operations, and raises events when shown and hidden. The enum
 * records what started a hide, and Hide defaults to Programmatic when no initiator is passed.
 */
using System;
using Intersoft.Crosslight.Forms;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public interface IPicker: IDisposable
    {
        PropertyDefinition OwnerProperty { get; }

        IComponentView CellView { get; }

        bool IsShown { get; }

        bool IsAnimationCompleted { get; }

        void Initialize();

        void Show(UIView view = null);

        void Hide(bool animated, PickerHideInitiator initiator = PickerHideInitiator.Programmatic);

        void InvalidateFrame(bool animated);

        event EventHandler Shown;
        event EventHandler Hidden;
    }

	public enum PickerHideInitiator
	{
		EndEditing,
		Scrolling,
		Programmatic,
		SizeChange
	}
}
