using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Finds a named part (an outlet or a named subview) of a view or view controller through the view service.
    /// </summary>
    public static class FindNameExtensions
    {
        public static object FindName(this UIView view, string name)
        {
            return ServiceProvider.GetService<IViewService>().FindName(view, name);
        }

        public static T FindName<T>(this UIView view, string name) where T : class
        {
            return FindName(view, name) as T;
        }

        public static T FindName<T>(this UIViewController viewController, string name) where T : class
        {
            return ServiceProvider.GetService<IViewService>().FindName(viewController, name) as T;
        }
    }
}
