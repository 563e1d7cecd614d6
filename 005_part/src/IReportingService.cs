using System;

namespace Intersoft.Crosslight.Services.Reporting
{
	/// <summary>
	/// Launches report screens and loads the reports they show.
	/// </summary>
	public interface IReportingService : IService
	{
		void SetOwner(object owner);

		void LaunchReport(Type targetViewModelType, ReportNavigationParameter parameter);

		void ExecuteLoadReportAsync(IReportViewModel reportViewModel, Action<byte[]> onSuccess, Action<Exception> onError);
	}
}
