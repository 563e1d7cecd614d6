/*
 * Registers the bindable properties attached to a watch table: its table source, the owning
 * interface controller that RowSelected reads for navigation, a disposing flag and the table
 * settings.
 */
namespace Intersoft.Crosslight.iOS.Watch
{
    public static class WKProperties
    {
        public static readonly BindableProperty TableSourceProperty =
            BindableProperty.Register("TableSource", typeof(WKObservableTableSource));

        public static readonly BindableProperty OwnerProperty =
            BindableProperty.Register("Owner", typeof(WatchKit.WKInterfaceController));

        public static readonly BindableProperty IsDisposingProperty =
            BindableProperty.Register("IsDisposing", typeof(bool));

        public static readonly BindableProperty TableSettingsProperty =
            BindableProperty.Register("TableSettings", typeof(WKTableViewSettings));
    }
}
