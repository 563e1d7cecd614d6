using UIKit;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	/// The Appearance is a UI component used by the master detail view controller to allow the customization of its panels width and its separator color.
	/// </summary>
	public class MasterDetailViewAppearance
	{
		public MasterDetailViewAppearance()
		{
			this.MasterPanelWidth = 320f;
			this.SeparatorColor = UIColor.LightGray;
		}

		private float masterPanelWidth;
		public float MasterPanelWidth
		{
			get {
				return this.masterPanelWidth;
			}
			set {
				this.masterPanelWidth = value;
			}
		}

		private UIColor separatorColor;
		public UIColor SeparatorColor
		{
			get {
				return this.separatorColor;
			}
			set {
				this.separatorColor = value;
			}
		}
	}
}
