/*
 * Reports the outcome of a media pick in one of three shapes chosen by constructor: a cancellation
 * flag, a photo as image bytes with an optional thumbnail, or a movie as a URL. Every property has
 * a private setter, so the result is fixed once built.
 */
namespace Intersoft.Crosslight.Mobile
{
	public class MediaPickerResult
	{
		/// <summary>
		/// Sets only the flag: ResultType stays at the enum's default value and the data and URL
		/// stay null, even when false is passed.
		/// </summary>
		public MediaPickerResult( bool isCancelled )
		{
			this.IsCancelled = isCancelled;
		}

		public MediaPickerResult( byte[] imageData )
		{
			this.ResultType = CameraMediaType.Photo;
			this.ImageData = imageData;
		}

		/// <summary>
		/// Chains to the single-array constructor first, so ResultType is already Photo before the
		/// thumbnail is stored.
		/// </summary>
		public MediaPickerResult( byte[] imageData, byte[] thumbnailImageData ) : this( imageData )
		{
			this.ThumbnailImageData = thumbnailImageData;
		}

		public MediaPickerResult( string mediaUrl )
		{
			this.ResultType = CameraMediaType.Movie;
			this.MediaUrl = mediaUrl;
		}

		private bool isCancelled;

		public bool IsCancelled
		{
			get
			{
				return this.isCancelled;
			}
			private set
			{
				this.isCancelled = value;
			}
		}

		private CameraMediaType resultType;

		public CameraMediaType ResultType
		{
			get
			{
				return this.resultType;
			}
			private set
			{
				this.resultType = value;
			}
		}
		
		private byte[] imageData;

        	public byte[] ImageData
		{
			get
			{
				return this.imageData;
			}
			private set
			{
				this.imageData = value;
			}
		}
		
		private byte[] thumbnailImageData;

        	public byte[] ThumbnailImageData
		{
			get
			{
				return this.thumbnailImageData;
			}
			private set
			{
				this.thumbnailImageData = value;
			}
		}
		
		private string mediaUrl;

        	public string MediaUrl
		{
			get
			{
				return this.mediaUrl;
			}
			private set
			{
				this.mediaUrl = value;
			}
		}
	}
}
