using System.ComponentModel;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight.iOS
{
    public partial class UIFormViewController<TViewModel>
    {
        /// <summary>
        /// Updates the visibility and enabled state of the views bound to the changed property of the item.
        /// </summary>
        private void NotifyViewOnValueChange(PropertyChangedEventArgs e)
        {
            NotifyVisibilityChanged(e.PropertyName, BindingSourceType.Model);
            NotifyEnabledChanged(e.PropertyName, BindingSourceType.Model);
        }
    }
}
