/*
 * Attribute that marks a field or property as chosen from a list. It carries the selection mode,
 * the list source type and string member paths for list, display, value and image data, plus
 * navigation options.
 */
using System;

namespace Intersoft.Crosslight.Forms
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class SelectionInputAttribute : Attribute
    {
        public SelectionInputAttribute()
        {
            // Makes the parameterless form use Single explicitly, whichever member the enum's zero
            // value happens to be.
            SelectionMode = Forms.SelectionMode.Single;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor; it only sets the mode passed in and
        /// leaves every other setting at its default.
        /// </summary>
        public SelectionInputAttribute(SelectionMode selectionMode)
        {
            SelectionMode = selectionMode;
        }

        /// <summary>
        /// Chains to the mode constructor first, then records the list source type.
        /// </summary>
        public SelectionInputAttribute(SelectionMode selectionMode, Type listSourceType)
            : this(selectionMode)
        {
            ListSourceType = listSourceType;
        }

        private SelectionMode _selectionMode;
        public SelectionMode SelectionMode
        {
            get { return _selectionMode; }
            set { _selectionMode = value; }
        }
        /// <summary>
        /// The member path and navigation settings from here on can only be given as named
        /// arguments; they stay null or false otherwise.
        /// </summary>
        private string _listSourceMemberPath;
        public string ListSourceMemberPath
        {
            get { return _listSourceMemberPath; }
            set { _listSourceMemberPath = value; }
        }
        private string _displayMemberPath;
        public string DisplayMemberPath
        {
            get { return _displayMemberPath; }
            set { _displayMemberPath = value; }
        }
        private string _valueMemberPath;
        public string ValueMemberPath
        {
            get { return _valueMemberPath; }
            set { _valueMemberPath = value; }
        }
        private string _imageMemberPath;
        public string ImageMemberPath
        {
            get { return _imageMemberPath; }
            set { _imageMemberPath = value; }
        }
        private bool _reuseExistingViewContext;
        public bool ReuseExistingViewContext
        {
            get { return _reuseExistingViewContext; }
            set { _reuseExistingViewContext = value; }
        }
        private string _navigationTargetIdentifier;
        public string NavigationTargetIdentifier
        {
            get { return _navigationTargetIdentifier; }
            set { _navigationTargetIdentifier = value; }
        }
        private Type _listSourceType;
        public Type ListSourceType
        {
            get { return _listSourceType; }
            set { _listSourceType = value; }
        }
    }
}
