using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Intersoft.Crosslight.Services.Reporting
{
	/// <summary>
	/// The base of a platform's reporting service: it keeps the owner that launches reports and loads a report's bytes
	/// from its address in the background.
	/// </summary>
	public abstract class ReportingServiceBase : IReportingService
	{
		private static readonly HttpClient client = new HttpClient();

		public object Owner { get; private set; }

		public virtual void SetOwner(object owner)
		{
			Owner = owner;
		}

		public abstract void LaunchReport(Type targetViewModelType, ReportNavigationParameter parameter);

		public virtual void ExecuteLoadReportAsync(IReportViewModel reportViewModel, Action<byte[]> onSuccess, Action<Exception> onError)
		{
			Task.Run(async () =>
			{
				byte[] reportBytes;

				try
				{
					reportBytes = await client.GetByteArrayAsync(reportViewModel.ReportNavigationParameter.ReportUrl);
				}
				catch (Exception exception)
				{
					onError(exception);
					return;
				}

				onSuccess(reportBytes);
			});
		}
	}
}
