/*
 * Names local folder kinds; PrivateData, PublicData and Temp reuse existing values as aliases.
 */
namespace Intersoft.Crosslight
{
    public enum LocalFolderKind
    {
        Data,
        Documents,
        Downloads,
        Cache,
        Temporary,
        Custom,
        PrivateData = Data,
        PublicData = Documents,
        Temp = Temporary,
        /// <summary>
        /// Custom + 1 gives 6, a value no other member shares.
        /// </summary>
        External = Custom + 1
    }
}
