/*
 * An iOS example app starts UIKit through Main with the delegate registered as AppDelegate.
 * AppInitializer registers the push and reporting services and supplies AppService, which makes
 * HomeViewModel the root. HomeViewController shows a label, and HomeBindingProvider binds it to
 * Greeting. One second after launch, the delegate prints the key window's view tree and ends the
 * process.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.iOS;
using Intersoft.Crosslight.Services.PushNotification;
using Intersoft.Crosslight.Services.Reporting;
using Intersoft.Crosslight.Services.Reporting.iOS;
using Intersoft.Crosslight.ViewModels;

namespace CrosslightExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The delegate is found by its registered name, which must match the Register
            // attribute on AppDelegate.
            UIApplication.Main(args, null, "AppDelegate");
        }

        /// <summary>
        /// Writes a view and its subviews, one per line, indented by depth.
        /// </summary>
        public static string DescribeViewTree(UIView view, int depth = 0)
        {
            // Each depth level adds two spaces, so a subview at depth 2 starts with four spaces,
            // followed by its type name and frame.
            var text = new StringBuilder(new string(' ', depth * 2) + view.GetType().Name + " " + view.Frame);

            if (view is UILabel)
                text.Append(" \"" + ((UILabel)view).Text + "\"");

            text.AppendLine();

            // The tree is written depth-first, so each view's line comes before the lines of its
            // subviews.
            foreach (var subview in view.Subviews)
                text.Append(DescribeViewTree(subview, depth + 1));

            return text.ToString();
        }
    }

    [Register("AppDelegate")]
    public class AppDelegate : Intersoft.Crosslight.iOS.UIPushApplicationDelegate
    {
        public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
        {
            // The base call comes first so that Crosslight builds the window and root screen
            // before the delayed dump reads them.
            var result = base.FinishedLaunching(application, launchOptions);

            // Once the root screen and the licence toast are up, print the window and end the app.
            Task.Delay(1000).ContinueWith(_ => application.BeginInvokeOnMainThread(() =>
            {
                var root = application.KeyWindow.RootViewController;
                // When the root is a navigation controller, its visible controller is reported;
                // otherwise the root itself is.
                var top = root is UINavigationController ? ((UINavigationController)root).TopViewController : root;
                Console.WriteLine("Root: " + root.GetType().Name + " > " + top.GetType().Name);
                Console.Write(Program.DescribeViewTree(application.KeyWindow));
                // Exiting here makes the run a one-shot check that ends after printing.
                Environment.Exit(0);
            }));

            return result;
        }
    }

    public sealed class AppInitializer : IApplicationInitializer
    {
        // The app's push and reporting services; the push assembly's own initializer then adds its iOS provider.
        public void InitializeServices(IApplicationHost appHost)
        {
            ServiceProvider.AddService<IPushNotificationService, PushNotificationService>();
            ServiceProvider.AddService<IReportingService, ReportingService>();
        }

        public void InitializeComponents(IApplicationHost appHost) { }

        public void InitializeApplication(IApplicationHost appHost) { }

        public IApplicationService GetApplicationService(IApplicationContext context)
        {
            return new AppService(context);
        }
    }

    public class AppService : ApplicationServiceBase
    {
        public AppService(IApplicationContext context) : base(context) { }

        protected override void OnStart(StartParameter parameter)
        {
            base.OnStart(parameter);
            // The base start runs before the root view model is set.
            SetRootViewModel<HomeViewModel>();
        }
    }

    public class HomeViewModel : ViewModelBase
    {
        private string greeting;

        public HomeViewModel()
        {
            Title = "Home";
            Greeting = "Hello from Crosslight";
        }

        public string Greeting
        {
            get { return greeting; }
            // Raising the change notification is what makes the binding copy a new greeting into
            // the label.
            set { greeting = value; OnPropertyChanged("Greeting"); }
        }

        public int NavigatedCount { get; private set; }

        public override void Navigated(NavigatedParameter parameter)
        {
            base.Navigated(parameter);
            // This counts the Navigated calls the view model has received.
            NavigatedCount++;
        }
    }

    [ImportBinding(typeof(HomeBindingProvider))]
    public class HomeViewController : UIViewController<HomeViewModel>
    {
        public UILabel GreetingLabel { get; private set; }

        protected override void InitializeView()
        {
            base.InitializeView();

            // The binding provider finds this label by its property name, GreetingLabel, so the
            // name must stay as it is.
            GreetingLabel = new UILabel(new CGRect(20, 100, 280, 40));
            View.AddSubview(GreetingLabel);
        }
    }

    public class HomeBindingProvider : BindingProvider
    {
        public HomeBindingProvider()
        {
            // This binds the label's Text to the view model's Greeting.
            AddBinding("GreetingLabel", BindableProperties.TextProperty, "Greeting");
        }
    }
}
