using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Keeps the views bound to each command and the view that initiated the last command.
    /// </summary>
    public static class CommandManager
    {
        private static readonly Dictionary<ICommand, List<object>> views = new Dictionary<ICommand, List<object>>();

        /// <summary>
        /// Gets or sets the view that initiated the last command.
        /// </summary>
        public static object LastCommandInitiator { get; set; }

        public static void RegisterCommand(ICommand command, object view)
        {
            lock (views)
            {
                List<object> list;
                if (!views.TryGetValue(command, out list))
                {
                    views[command] = list = new List<object>();
                    command.CanExecuteChanged += OnCanExecuteChanged;
                }
                if (!list.Contains(view))
                    list.Add(view);
            }
        }

        public static void UnregisterCommand(ICommand command, object view)
        {
            lock (views)
            {
                List<object> list;
                if (command != null && views.TryGetValue(command, out list) && list.Remove(view) && list.Count == 0)
                {
                    views.Remove(command);
                    command.CanExecuteChanged -= OnCanExecuteChanged;
                }
            }
        }

        // Each adapter of the command's views asks the command again for its views.
        private static void OnCanExecuteChanged(object sender, System.EventArgs e)
        {
            var command = (ICommand)sender;

            foreach (var adapter in GetViews(command).Select(o => BindingManager.GetBindingAdapter(o.GetType())).OfType<ICommandBindingAdapter>().Distinct())
                adapter.OnCommandCanExecuteChanged(command);
        }

        public static IEnumerable<object> GetViews(ICommand command)
        {
            lock (views)
            {
                List<object> list;
                return command != null && views.TryGetValue(command, out list) ? list.ToList() : new List<object>();
            }
        }
    }

    /// <summary>
    /// A binding adapter that follows the CanExecute state of the commands it binds.
    /// </summary>
    public interface ICommandBindingAdapter
    {
        void OnCommandCanExecuteChanged(ICommand command);

        void OnViewCanExecuteChanged(ICommand command, object view);
    }
}
