/*
 * Opens a report screen on iOS. It checks that the requested type implements IReportViewModel,
 * then has the owner navigate to that type, with the report parameter wrapped in a
 * NavigationParameter.
 */
using System;
using UIKit;
using Foundation;

using Intersoft.Crosslight;
using Intersoft.Crosslight.iOS;

namespace Intersoft.Crosslight.Services.Reporting.iOS
{
	public class ReportingService : ReportingServiceBase
	{
		public override void LaunchReport(Type targetViewModelType, ReportNavigationParameter parameter)
		{
			IReportViewModel reportViewModel = Activator.CreateInstance(targetViewModelType) as IReportViewModel;
			if (reportViewModel == null) throw new Exception("targetViewModelType must implement IReportViewModel interface.");


			// If the owner is not INavigable, the method returns without navigating.
			INavigable owner = Owner as INavigable;
			if (owner != null)
			{
				owner.NavigationService.Navigate(new NavigationTarget(targetViewModelType, new NavigationParameter(parameter)));
			}
		}
	}
}
