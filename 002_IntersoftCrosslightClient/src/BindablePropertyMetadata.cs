namespace Intersoft.Crosslight
{
    /// <summary>
    /// Describes how a binding adapter supports a <see cref="BindableProperty"/>.
    /// </summary>
    public class BindablePropertyMetadata
    {
        public BindableProperty Property { get; set; }

        public bool IsNativeProperty { get; set; }

        public bool SupportTwoWayBinding { get; set; }

        public UpdateSourceTrigger DefaultUpdateSourceTrigger { get; set; }

        public object DefaultValue { get; set; }
    }
}
