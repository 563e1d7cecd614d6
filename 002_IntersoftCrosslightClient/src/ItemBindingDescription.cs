/*
 * Holds the member paths and binding lists that describe how a list's items and groups bind to
 * cells, plus a copy operation.
 */
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Describes how the items of a list are bound to their cells.
    /// </summary>
    public class ItemBindingDescription
    {
        public ItemBindingDescription()
        {
            this.ItemBindings = new List<BindingContext>();
            this.GroupBindings = new List<BindingContext>();
        }

        public string DisplayMemberPath { get; set; }

        public string DetailMemberPath { get; set; }

        public string ImageMemberPath { get; set; }

        public string ItemsMemberPath { get; set; }

        public string ValueMemberPath { get; set; }

        public string NavigateMemberPath { get; set; }

        public List<BindingContext> ItemBindings { get; set; }

        public List<BindingContext> GroupBindings { get; set; }

        public ItemBindingDescription Clone()
        {
            // MemberwiseClone shares the list references, so both lists are replaced with new
            // ones. Adding to the clone then leaves the original untouched, although the
            // BindingContext entries themselves are still shared.
            var clone = (ItemBindingDescription)MemberwiseClone();
            clone.ItemBindings = new List<BindingContext>(ItemBindings);
            clone.GroupBindings = new List<BindingContext>(GroupBindings);
            return clone;
        }
    }
}
