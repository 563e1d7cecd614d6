/*
 * Gathers the appearance and behavior settings for a UIKit table view into one object of plain
 * settable properties, which the constructor seeds with a few defaults.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	public class TableViewAppearance
	{
		/// <summary>
		/// Only these three properties get starting values; every other property keeps its type's
		/// default, so colors, strings, effects and attributes start as null and each bool as
		/// false.
		/// </summary>
		public TableViewAppearance()
		{
			this.ShowSeparator = true;
			this.UpdateRowAnimation = UITableViewRowAnimation.Automatic;
			this.CellAccessory = UITableViewCellAccessory.DisclosureIndicator;
		}

		public UITableViewRowAnimation UpdateRowAnimation { get; set; }
		public UIColor BackgroundColor { get; set; }
		public string BackgroundImage { get; set; }
		public bool BackgroundBlurEnabled { get; set; }
		public bool HideSeparatorOnEmptyCell { get; set; }
		public UIColor BackgroundBlurTintColor { get; set; }
		public UIColor SeparatorColor { get; set; }
		public bool ShowSeparator { get; set; }
		public UIVisualEffect SeparatorEffect { get; set; }
		public UIVisualEffect ContentEffect { get; set; }
		/// <summary>
		/// Nullable so that null stays distinct from an explicit UIEdgeInsets.Zero; SeparatorInset
		/// below works the same way.
		/// </summary>
		public UIEdgeInsets? ContentInset { get; set; }
		public UIEdgeInsets? SeparatorInset { get; set; }
		public UIColor CellBackgroundColor { get; set; }
		public UIColor CellSelectedBackgroundColor { get; set; }
		public UIColor CellTintColor { get; set; }
		public UITableViewCellAccessory CellAccessory { get; set; }
		public bool CellSelectedBackgroundBlurEnabled { get; set; }
		public UIColor TintColor { get; set; }
		public UIColor HeaderTextColor { get; set; }
		public UIColor TitleTextColor { get; set; }
		public UIColor DetailTextColor { get; set; }
		public UITextAttributes TitleTextAttributes { get; set; }
		public UITextAttributes DetailTextAttributes { get; set; }
		public UIColor SectionIndexColor { get; set; }
		public UIColor SectionIndexBackgroundColor { get; set; }
		public UIColor SectionIndexTrackingBackgroundColor { get; set; }
		/// <summary>
		/// Nib names are held as plain strings, and nothing in this class checks that a nib of that
		/// name exists.
		/// </summary>
		public string HeaderViewNibName { get; set; }
		public string FooterViewNibName { get; set; }
		public DisclosureIndicatorVisibility DisclosureIndicatorVisibility { get; set; }
		public bool ToggleEditModeOnCellActions { get; set; }
		public bool HideScrollIndicator { get; set; }
	}
}
