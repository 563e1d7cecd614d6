namespace Intersoft.Crosslight
{
    /// <summary>
    /// Locates an item by its row within a section.
    /// </summary>
    public class IndexPath
    {
        public int Row { get; set; }

        public int Section { get; set; }

        /// <summary>
        /// Gets or sets whether the item is the only one of its section.
        /// </summary>
        public bool IsLastItem { get; set; }

        public static IndexPath FromRowSection(int row, int section)
        {
            return new IndexPath { Row = row, Section = section };
        }

        public static IndexPath FromIndex(int index)
        {
            return FromRowSection(index, 0);
        }

    }
}
