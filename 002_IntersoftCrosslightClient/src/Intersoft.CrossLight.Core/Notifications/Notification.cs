/*
 * Represents a notification as a mutable payload: title, message, sound name, action flag, badge
 * number and a free-form user-info dictionary, identified by a Guid fixed at construction. The
 * identifier has a private setter and Type a protected one. Only the constructors set the
 * identity, and only derived classes can set the type.
 */
using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
    public class Notification
    {
        #region Private members

        private Guid identifier;
        private NotificationType type;
        private string message;
        private string title;
        private string soundName;
        private bool hasAction;
        private int badgeNumber;
        /// <summary>
        /// Starts null; a dictionary must be assigned before entries can be added.
        /// </summary>
        private Dictionary<string, object> userInfo;

        #endregion

        #region Constructor

        /// <summary>
        /// Each instance built this way gets a fresh Guid. Use the Guid overload to recreate a
        /// notification with a known identifier.
        /// </summary>
        public Notification()
        {
            Identifier = Guid.NewGuid();
        }

        public Notification(Guid guid)
        {
            Identifier = guid;
        }

        #endregion

        #region Public properties

        public Guid Identifier
        {
            get { return this.identifier; }
            private set { this.identifier = value; }
        }

        public NotificationType Type
        {
            get { return this.type; }
            // Because the setter is protected, a plain Notification's Type stays at the enum
            // default unless a subclass sets it.
            protected set { this.type = value; }
        }

        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        public string SoundName
        {
            get { return this.soundName; }
            set { this.soundName = value; }
        }

        public bool HasAction
        {
            get { return this.hasAction; }
            set { this.hasAction = value; }
        }

        public int BadgeNumber
        {
            get { return this.badgeNumber; }
            set { this.badgeNumber = value; }
        }

        public Dictionary<string, object> UserInfo
        {
            get { return this.userInfo; }
            set { this.userInfo = value; }
        }

        #endregion
    }
}
