using Foundation;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Specifies a class that provides methods for converting <see cref="IndexPath"/> into <see cref="NSIndexPath"/> and vice versa.
    /// </summary>
    public static class IndexPathHelper
    {
        #region Public Static Methods

        /// <summary>
        /// Gets an instance of <see cref="NSIndexPath"/> by converting <see cref="IndexPath"/>.
        /// </summary>
        /// <param name="indexPath">The <see cref="IndexPath"/> to be converted.</param>
        /// <returns>An instance of NSIndexPath that has been converted from specified <see cref="IndexPath"/>.</returns>
        public static NSIndexPath FromIndexPath(this IndexPath indexPath)
        {
            return NSIndexPath.FromRowSection(indexPath.Row, indexPath.Section);
        }

        /// <summary>
        /// Gets an instance of <see cref="IndexPath"/> by converting <see cref="NSIndexPath"/>.
        /// </summary>
        /// <param name="indexPath">The <see cref="NSIndexPath"/> to be converted.</param>
        /// <returns>An instance of <see cref="IndexPath"/> that has been converted from specified <see cref="NSIndexPath"/>.</returns>
        public static IndexPath FromNSIndexPath(this NSIndexPath indexPath)
        {
            return IndexPath.FromRowSection(indexPath.Row, indexPath.Section);
        }

        #endregion
    }
}
