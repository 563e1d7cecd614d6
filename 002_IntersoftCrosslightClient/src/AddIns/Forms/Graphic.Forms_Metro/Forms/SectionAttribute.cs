/*
 * Attribute placed on a field or property to describe the form section it opens: header and footer
 * text or keys, layout style and label width.
 */
using System;

namespace Intersoft.Crosslight.Forms
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class SectionAttribute : Attribute
    {
        public SectionAttribute()
        {
            // Both other constructors chain back here, so every instance starts with a label width
            // of 80 unless LabelWidth is set by name.
            LabelWidth = 80;
        }

        public SectionAttribute(string header)
            : this()
        {
            Header = header;
        }
        /// <summary>
        /// Chains through the header constructor, which in turn runs the parameterless one, so
        /// header, footer and the default width are all set.
        /// </summary>
        public SectionAttribute(string header, string footer)
            : this(header)
        {
            Footer = footer;
        }

        private string _header;
        public string Header
        {
            get { return _header; }
            set { _header = value; }
        }
        private string _headerKey;
        public string HeaderKey
        {
            get { return _headerKey; }
            set { _headerKey = value; }
        }

        private string _footer;
        public string Footer
        {
            get { return _footer; }
            set { _footer = value; }
        }
        private string _footerKey;
        public string FooterKey
        {
            get { return _footerKey; }
            set { _footerKey = value; }
        }

        private SectionLayoutStyle _style;
        public SectionLayoutStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }
        private float _labelWidth;
        public float LabelWidth
        {
            get { return _labelWidth; }
            set { _labelWidth = value; }
        }
    }
}
