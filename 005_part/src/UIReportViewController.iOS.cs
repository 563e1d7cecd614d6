/*
 * Shows a report in a web view. On initialization the controller takes its title from the view
 * model, shows an activity indicator and asks the registered reporting service to load the report
 * bytes asynchronously. On success the bytes are stored on the view model; then, on the UI thread,
 * the indicator is hidden and the bytes are written to a temporary file that the web view loads.
 * On failure the indicator is hidden and the exception message is shown as a toast.
 */
using System;

using System.IO;
using UIKit;
using Foundation;

using Intersoft.Crosslight;
using Intersoft.Crosslight.iOS;

namespace Intersoft.Crosslight.Services.Reporting.iOS
{
	public class UIReportViewController<TReportViewModel> : UIViewController<TReportViewModel>
		where TReportViewModel : class, IReportViewModel
	{
		bool _isLoadedFromNib;

		protected virtual UIWebView WebView { get; private set; }

		private bool IsLoadedFromNib
		{
			get { return _isLoadedFromNib; }
			set { _isLoadedFromNib = value; }
		}

		public UIReportViewController(string nibName, NSBundle bundle)
			: base(nibName, bundle)
		{
			IsLoadedFromNib = true;
		}

		public UIReportViewController()
		{

		}
		
		protected override void InitializeView()
		{
			base.InitializeView();
			// Only the parameterless constructor path builds the web view and makes it the root
			// view. A nib-based controller keeps the view from its nib.
			if (!IsLoadedFromNib)
			{
				WebView = new UIWebView(View.Frame)
				{
					BackgroundColor = UIColor.DarkGray,
					ScalesPageToFit = true
				};

				View = WebView;
			}
			EdgesForExtendedLayout = UIRectEdge.None;
		}

		protected override void OnViewInitialized()
		{
			base.OnViewInitialized();
			Title = ViewModel.ReportTitle;

			var reportingService = ServiceProvider.GetService<IReportingService>();
			if (reportingService != null)
			{
				var activityPresenter = GetService<IPresenterService>().GetPresenter<IActivityPresenter>();
				activityPresenter.SetOwner(this);
				activityPresenter.Show("Loading Report", ViewModel.ReportNavigationParameter.ActivityStyle, ViewModel.ReportNavigationParameter.UseActivityOverlay);

				reportingService.SetOwner(this);
				reportingService.ExecuteLoadReportAsync(ViewModel,
					(reportBytes) =>
					{
						ViewModel.ReportBytes = reportBytes;

						// UIKit work in the callbacks goes through RunOnUIThread, because the
						// reporting service decides which thread the callbacks run on.
						RunOnUIThread(() =>
						{
							activityPresenter.Hide();

							ViewReport();
						});
					},
					(exception) =>
					{
						RunOnUIThread(() =>
						{
							activityPresenter.Hide();

							GetService<IPresenterService>().GetPresenter<IToastPresenter>().Show(exception.Message);
						});
					}
				);
			}
		}

		protected virtual void ViewReport()
		{
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			// The file goes to the tmp folder beside the Personal folder. WriteAllBytes replaces
			// any earlier report with the same file name.
			string documentsPath = Path.Combine(folderPath, "..", "tmp");
			string fileName = Path.Combine(documentsPath, ViewModel.GetReportFileName());
			File.WriteAllBytes(fileName, ViewModel.ReportBytes);

			WebView.LoadRequest(new NSUrlRequest(NSUrl.FromFilename(fileName)));
		}

		protected void RunOnUIThread(Action action)
		{
			GetService<IViewService>().RunOnUIThread(action);
		}
	}
}
