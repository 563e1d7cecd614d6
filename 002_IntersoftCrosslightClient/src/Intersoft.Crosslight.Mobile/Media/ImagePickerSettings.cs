/*
 * Plain settings holder for an image picker: result mode, thumbnail width and height, and whether
 * to use the edited image, all freely readable and writable.
 */
namespace Intersoft.Crosslight.Mobile
{
	public class ImagePickerSettings
	{
		private ImageResultMode imageResultMode;
		public ImageResultMode ImageResultMode
		{
			get
			{
				return this.imageResultMode;
			}
			set
			{ 
				this.imageResultMode = value;
			}
		}

		/// <summary>
		/// Defaults to 0, as does ThumbnailHeight; no validation is done, so zero or negative sizes
		/// are kept as given.
		/// </summary>
		private int thumbnailWidth;
		public int ThumbnailWidth
		{
			get
			{
				return this.thumbnailWidth;
			}
			set
			{ 
				this.thumbnailWidth = value;
			}
		}

		private int thumbnailHeight;
		public int ThumbnailHeight
		{
			get
			{
				return this.thumbnailHeight;
			}
			set
			{ 
				this.thumbnailHeight = value;
			}
		}

		private bool useEditedImage;
		public bool UseEditedImage
		{
			get
			{
				return this.useEditedImage;
			}
			set
			{ 
				this.useEditedImage = value;
			}
		}
		
	}
}
