namespace Intersoft.Crosslight.UI.Core
{
    /// <summary>
    /// Says which members of a bound item give a map marker's title, detail, position, colour and images.
    /// </summary>
    public class MarkerBindingDescription
    {
        public string DisplayMemberPath { get; set; }

        public string DetailMemberPath { get; set; }

        public string PositionMemberPath { get; set; }

        public string MarkerColorMemberPath { get; set; }

        public string ImageMemberPath { get; set; }

        public string MarkerImageMemberPath { get; set; }
    }

    /// <summary>
    /// The colours of a map marker's pin.
    /// </summary>
    public enum MarkerColors
    {
        Red,
        Green,
        Purple
    }
}
