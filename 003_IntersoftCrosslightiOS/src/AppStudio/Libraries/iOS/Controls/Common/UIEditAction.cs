using System;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Represents an action for the fast editing feature.
    /// </summary>
    /// <example>
    /// For example, the code might add fast edit action
    /// <code>
    /// listController.AddEditAction("Delete", 
    ///    (action, index)=> 
    ///    {
    ///       viewModel.Remove(index.Row);
    ///    });
    /// </code>
    /// </example>
    public class UIEditAction
    {
        UITableViewRowAction _tableViewRowAction;

        string _name;
        Action<UITableViewRowAction, NSIndexPath> _actionHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="UIEditAction"/> class.
        /// </summary>
        /// <param name="title">The title of the action.</param>
        public UIEditAction(string title)
        {
            _tableViewRowAction = UITableViewRowAction.Create(UITableViewRowActionStyle.Normal, title, ActionHandler);
            Name = title;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIEditAction"/> class.
        /// </summary>
        /// <param name="title">The title of the action.</param>
        /// <param name="isDestructive">Determines whether the action is destructive.</param>
        public UIEditAction(string title, bool isDestructive)
        {
            _tableViewRowAction = UITableViewRowAction.Create(isDestructive ? UITableViewRowActionStyle.Destructive : UITableViewRowActionStyle.Normal, title, ActionHandler);
            Name = title;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIEditAction"/> class.
        /// </summary>
        /// <param name="title">The title of the action.</param>
        /// <param name="backgroundColor">The background color of the action.</param>
        public UIEditAction(string title, UIColor backgroundColor)
        {
            _tableViewRowAction = UITableViewRowAction.Create(UITableViewRowActionStyle.Normal, title, ActionHandler);
            _tableViewRowAction.BackgroundColor = backgroundColor;
            Name = title;
        }

        /// <summary>
        /// Gets or sets the background color of the action.
        /// </summary>
        /// <value>The background color.</value>
        public UIColor BackgroundColor
        {
            get { return _tableViewRowAction.BackgroundColor; }
            set { _tableViewRowAction.BackgroundColor = value; }
        }

        /// <summary>
        /// Gets or sets the background effect.
        /// </summary>
        /// <value>The visual effect.</value>
        public UIVisualEffect BackgroundEffect
        {
            get { return _tableViewRowAction.BackgroundEffect; }
            set { _tableViewRowAction.BackgroundEffect = value; }
        }

        /// <summary>
        /// Gets or sets the title of the action.
        /// </summary>
        /// <value>The title of the action.</value>
        public string Title
        {
            get { return _tableViewRowAction.Title; }
            set { _tableViewRowAction.Title = value; }
        }

        /// <summary>
        /// Gets or sets the name of the action.
        /// </summary>
        /// <value>The name of the action.</value>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>The action.</value>
        internal Action<UITableViewRowAction, NSIndexPath> Action
        {
            get { return _actionHandler; }
            set { _actionHandler = value; }
        }

        /// <summary>
        /// Gets the native object.
        /// </summary>
        internal UITableViewRowAction GetNativeObject()
        {
            return _tableViewRowAction;
        }

        /// <summary>
        /// Invokes the assigned action.
        /// </summary>
        private void ActionHandler(UITableViewRowAction rowAction, NSIndexPath path)
        {
            if (_actionHandler != null)
                _actionHandler(rowAction, path);
        }
    }
}
