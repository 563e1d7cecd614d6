namespace Intersoft.Crosslight.Services.Reporting
{
	/// <summary>
	/// Says which report a report screen loads and how it shows the loading.
	/// </summary>
	public class ReportNavigationParameter
	{
		/// <summary>
		/// Gets or sets the address the report is loaded from.
		/// </summary>
		public string ReportUrl { get; set; }

		public ActivityStyle ActivityStyle { get; set; }

		public bool UseActivityOverlay { get; set; }
	}
}
