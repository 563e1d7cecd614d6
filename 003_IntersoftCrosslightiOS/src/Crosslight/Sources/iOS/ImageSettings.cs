using CoreGraphics;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	/// Provides generic options that could be used to alter the image processing.
	/// </summary>
    public class ImageSettings
    {
        private CGSize imageSize;
		private float cornerRadius;

		/// <summary>
		/// Gets or sets the image size.
		/// </summary>
		/// <value>The size of the image.</value>
        public CGSize ImageSize
        {
            get { return imageSize; }
            set { imageSize = value; }
        }

		/// <summary>
		/// Gets or sets the corner radius.
		/// </summary>
		/// <value>The radius of the corner.</value>
        public float CornerRadius
        {
            get { return cornerRadius; }
            set { cornerRadius = value; }
        }
    }
}
