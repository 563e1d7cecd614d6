using System;

namespace Intersoft.Crosslight.Forms
{
    /// <summary>
    /// Describes how a list editor of a form shows its items.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ListViewAttribute : Attribute
    {
        public string DisplayMemberPath { get; set; }

        public string DetailMemberPath { get; set; }

        public string ImageMemberPath { get; set; }

        public string NavigateMemberPath { get; set; }

        public ListViewInteractionMode InteractionMode { get; set; }

        public ListViewCellStyle Style { get; set; }
    }
}
