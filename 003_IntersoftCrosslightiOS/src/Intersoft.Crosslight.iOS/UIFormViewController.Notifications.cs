using System.ComponentModel;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight.iOS
{
    public partial class UIFormViewController<TViewModel>
    {
        /// <summary>
        /// Tells the views bound to the changed property of the item its new value, and updates the visibility and
        /// enabled state of the views bound to it.
        /// </summary>
        private void NotifyViewOnValueChange(PropertyChangedEventArgs e)
        {
            if (Form != null && CurrentItem != null)
            {
                foreach (var property in Form.GetProperties())
                {
                    if (property.View != null && property.PropertyPath == e.PropertyName)
                        property.View.ValueChanged(CurrentItem.GetPropertyPathValue(e.PropertyName));
                }
            }

            NotifyVisibilityChanged(e.PropertyName, BindingSourceType.Model);
            NotifyEnabledChanged(e.PropertyName, BindingSourceType.Model);
        }
    }
}
