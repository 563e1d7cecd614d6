/*
 * Presents an iOS action sheet and reports which button was tapped. The sheet is anchored to an
 * owner set through SetOwner, falling back to the last command initiator. Owner and the most
 * recent presenter are static, so they are shared by every instance. SetOwner must come before
 * Show, and Show clears the owner afterwards. Dismiss closes whichever sheet was shown last.
 */
using System;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	public class ActionPresenter : IActionPresenter, IPresenter
	{
		/// <summary>
		/// Static, so an owner set on any instance applies to the next Show on any instance.
		/// </summary>
		private static object owner;
		/// <summary>
		/// The most recently shown presenter, which Dismiss reaches no matter which instance it is
		/// called on.
		/// </summary>
		private static ActionPresenter presenter;

		private UIActionSheet uiActionSheet;

		private static object Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		private static ActionPresenter Presenter
		{
			get { return presenter; }
			set { presenter = value; }
		}

		private UIActionSheet UIActionSheet
		{
			get { return uiActionSheet; }
			set { uiActionSheet = value; }
		}

		public void SetOwner (object owner)
		{
			Owner = owner;
		}

		public void Show (string title, string[] buttons, System.Action<int> actionCallback)
		{
			// Passing -1 for both indices leaves the sheet with no destructive or cancel button.
			this.Show (title, buttons, -1, -1, actionCallback);
		}

		public void Show (string title, string[] buttons, int highlightButtonIndex, int cancelButtonIndex, System.Action<int> actionCallback)
		{
			var obj = Owner;

			var actionSheet = new UIActionSheet (title);

			if (Owner == null)
				obj = CommandManager.LastCommandInitiator;

			// On tablets the last command initiator overrides an explicit owner; for example, a
			// sheet whose owner was a view still anchors to the bar button that started the
			// command.
			if (CommandManager.LastCommandInitiator != null && ServiceProvider.GetService<IApplicationService> ().GetContext().Device.Kind == DeviceKind.Tablet)
				obj = CommandManager.LastCommandInitiator;

			foreach (string button in buttons)
				actionSheet.AddButton (button);

			if (highlightButtonIndex > -1)
				actionSheet.DestructiveButtonIndex = highlightButtonIndex;
			if (cancelButtonIndex > -1)
				actionSheet.CancelButtonIndex = cancelButtonIndex;

			// The callback receives the tapped index first, and then the sheet is disposed and the
			// shared references are cleared.
			actionSheet.Dismissed += (s, e) =>
			{
				if (actionCallback != null)
					actionCallback((int)e.ButtonIndex);

				if (actionSheet != null)
				{
					actionSheet.Dispose ();

					this.uiActionSheet = null;

					ActionPresenter.Presenter = null;
				}
			};

			// If obj matches none of these types, or the view model has no view context, the sheet
			// is never presented.
			if (obj != null)
			{
				if (obj is UIBarButtonItem)
				{
					actionSheet.ShowFrom ((UIBarButtonItem)obj, true);
				}
				else if (obj is UIView)
				{
					actionSheet.ShowFrom (((UIView)obj).Bounds, (UIView)obj, true);
				}
				else if (obj is IViewModel)
				{
					IViewContext viewContext = BindingManager.GetViewContext ((IViewModel)obj);

					if (viewContext != null)
					{
						actionSheet.ShowInView (((UIViewController)viewContext).View);
					}     
				}
			}

			this.UIActionSheet = actionSheet;
			ActionPresenter.Presenter = this;

			Owner = null;
		}

		public void Dismiss ()
		{
			if (Presenter != null)
			{
				if (Presenter.UIActionSheet != null)
					Presenter.UIActionSheet.DismissWithClickedButtonIndex (-1, false);
			}
		}

		public void Show (string message)
		{
			// The callback is null, so tapping OK only closes the sheet.
			Show (message, new string[] { "OK" }, null);
		}
	}
}
