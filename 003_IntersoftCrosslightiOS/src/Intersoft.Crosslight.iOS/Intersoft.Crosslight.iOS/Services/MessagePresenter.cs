/*
 * Shows messages as UIKit alert views: each Show overload forwards to ShowCore, which builds the
 * alert, adds buttons and hooks an optional dismissal callback.
 */
using System;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public class MessagePresenter : IMessagePresenter
    {
        #region Properties

        /// <summary>
        /// Shared by all instances, and used as the only button whenever a caller passes no button
        /// list.
        /// </summary>
        public static string DefaultButtonTitle = "OK";

        #endregion 

        #region Methods

        public void SetOwner(object owner)
        {
        }

        public void Show(string message, string title)
        {
            this.ShowCore(message, title, null, null);
        }

        public void Show(string message)
        {
            this.ShowCore(message, null, null, null);
        }

        public void Show(string message, string title, string[] buttons, Action<int> actionCallback)
        {
            this.ShowCore(message, title, buttons, actionCallback);
        }

        private void ShowCore(string message, string title, string[] buttons, Action<int> actionCallback)
        {
            var alert = new UIAlertView();

            // A null or empty title becomes an empty string instead of being left unset.
            if (!String.IsNullOrEmpty(title))
                alert.Title = title;
            else
                alert.Title = String.Empty;

            alert.Message = message;

            if (buttons == null)
            {
                buttons = new string[] { DefaultButtonTitle };
            }

            if (buttons != null)
            {
                foreach (string buttonTitle in buttons)
                    alert.AddButton(buttonTitle);
            }

            // The callback gets the zero-based index of the tapped button, e.g. 1 for the second
            // title in buttons.
            if (actionCallback != null)
            {
                alert.Dismissed += (sender, e) =>
                {
                    actionCallback((int)e.ButtonIndex);
                };
            }

            alert.Show();
        }

        #endregion
    }
}
