/*
 * Holds one section of a form definition: header and footer text or keys, layout style, label
 * sizing, visibility, the container view made for it and the ordered list of its property
 * definitions. Form and ResolvedLabelSize have internal setters, so only code within this assembly
 * can assign them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intersoft.Crosslight.Forms
{
    public class SectionDefinition : ComponentDefinitionBase
    {
        public SectionDefinition()
        {
            IsVisible = true;
            Properties = new List<PropertyDefinition>();
        }
        private FormDefinition _form;
        public FormDefinition Form
        {
            get { return _form; }
            internal set { _form = value; }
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
        private float[] _resolvedLabelSize;
        public float[] ResolvedLabelSize
        {
            get { return _resolvedLabelSize; }
            internal set { _resolvedLabelSize = value; }
        }
        private bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }
        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        private IContainerView _view;
        public IContainerView View
        {
            get { return _view; }
            set { _view = value; }
        }

        private List<PropertyDefinition> _properties;
        public List<PropertyDefinition> Properties
        {
            get { return _properties; }
            private set { _properties = value; }
        }

        /// <summary>
        /// The row is always 0. The section index counts visible sections plus this one even when
        /// it is hidden, so with sections A (hidden), B (visible) and this one third, the index is
        /// looked up in the sequence B, this section.
        /// </summary>
        public IndexPath GetVisibleIndexPath()
        {
            var row = Form.Sections.Where((o) => o.IsVisible || o == this)
                .IndexOf(this);

            return IndexPath.FromRowSection(0, row);
        }
    }
}
