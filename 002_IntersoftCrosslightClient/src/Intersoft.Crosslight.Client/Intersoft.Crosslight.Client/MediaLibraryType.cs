/*
 * Media library sources: Auto (0), SystemPhotoAlbum (1) and PhotoLibrary (2).
 */
namespace Intersoft.Crosslight
{
    public enum MediaLibraryType
    {
        Auto,
        SystemPhotoAlbum,
        PhotoLibrary
    }
}
