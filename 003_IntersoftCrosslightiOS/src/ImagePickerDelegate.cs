using Intersoft.Crosslight.Forms;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.iOS.Views
{
	/// <summary>
	/// Lets the user take a photo or choose one from the library for an image editor of a form.
	/// </summary>
	public class ImagePickerDelegate : IComponentViewDelegate
	{
		public virtual void Activate (ImageCellPart part, PropertyDefinition property)
		{
			var mobile = ServiceProvider.GetService<IMobileService> ();
			var canCapture = mobile.Camera != null && mobile.Camera.IsSupported ();
			var buttons = canCapture ? new[] { "Take Photo", "Choose Photo", "Cancel" } : new[] { "Choose Photo", "Cancel" };

			// The action sheet shows from the row the user tapped.
			CommandManager.LastCommandInitiator = part.Owner;

			ServiceProvider.GetService<IPresenterService> ().GetPresenter<IActionPresenter> ().Show (null, buttons, -1, buttons.Length - 1, index =>
			{
				if (canCapture && index == 0)
					mobile.Camera.Capture (new CameraCaptureSettings (), result => OnPicked (part, result));
				else if (index == buttons.Length - 2)
					mobile.MediaLibrary.ShowPicker (new MediaLibrarySettings (), result => OnPicked (part, result));
			});

			CommandManager.LastCommandInitiator = null;
		}

		protected virtual void OnPicked (ImageCellPart part, MediaPickerResult result)
		{
			if (!result.IsCancelled)
				part.ImageSource = result.ImageData;
		}
	}
}
