namespace Intersoft.Crosslight.Services.Reporting
{
	/// <summary>
	/// A view model that shows a report: it is navigated to with a <see cref="ReportNavigationParameter"/> and keeps the loaded report.
	/// </summary>
	public interface IReportViewModel : IViewModel
	{
		string ReportTitle { get; }

		ReportNavigationParameter ReportNavigationParameter { get; }

		byte[] ReportBytes { get; set; }

		string GetReportFileName();
	}
}
