/*
 * Hosts a picker view inside a table cell that has no selection highlight, so the picker can
 * appear as a row. It reports the picker's current bounds height as the row height through
 * IComponentView.
 */
using System;
using UIKit;
using Intersoft.Crosslight;

namespace Intersoft.Crosslight.iOS
{
    public class PickerContainerCell<T> : UITableViewCell, IComponentView where T : UIView
    {
        T _picker;

        /// <summary>
        /// The picker is stored and added to ContentView. The private setter means this constructor
        /// is the only place the hosted picker is assigned.
        /// </summary>
        public PickerContainerCell(T picker)
        {
            SelectionStyle = UITableViewCellSelectionStyle.None;
            Picker = picker;
            ContentView.Add (picker);
        }

        public T Picker
        {
            get { return _picker; }
            private set { _picker = value; }
        }

        #region IComponentView implementation

        /// <summary>
        /// The activation, deactivation and display callbacks take no action for this cell.
        /// </summary>
        public void Activate ()
        {

        }

        public void Deactivate ()
        {

        }

        public void WillDisplay ()
        {

        }

        public void ValueChanged (object newValue)
        {
            throw new NotImplementedException ();
        }

        public IViewContext GetViewContext ()
        {
            throw new NotImplementedException ();
        }

        /// <summary>
        /// Uses the picker's live bounds, so a 216-point-tall picker yields 216. If no picker is
        /// present, it yields 0.
        /// </summary>
        public float GetHeight ()
        {
            return (float)(Picker != null ? Picker.Bounds.Height : 0);
        }

        public void InvalidateSize (bool isInitializing)
        {
            throw new NotImplementedException ();
        }

        public void VisibilityChanged (bool isVisible)
        {
            throw new NotImplementedException ();
        }

        public void EnabledChanged (bool isEnabled)
        {
            throw new NotImplementedException ();
        }

        public TService GetService<TService>() where TService : class, IService
        {
            throw new NotImplementedException ();
        }

        public TService GetService<TService>(bool newInstance) where TService : class, IService
        {
            throw new NotImplementedException ();
        }

        #endregion
    }
}
