/*
 * Describes one field of a form: binding path and type, editor choice, caption, sizing and layout,
 * the view made for it, and links to its owning section and form. A composite entry groups child
 * definitions in Properties and is built by the second constructor, which also takes its section
 * and that section's form. The navigation methods read the owning Section.Properties list, and the
 * index path methods also read Form.Sections. Section and Form must therefore be set, and the
 * entry placed in those lists, before these methods are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intersoft.Crosslight.Forms
{
    public class PropertyDefinition : ComponentDefinitionBase
    {
        /// <summary>
        /// Only visibility and enablement start on; everything else keeps its type default, and
        /// Properties stays null unless the composite constructor runs.
        /// </summary>
        public PropertyDefinition()
        {
            IsVisible = true;
            IsEnabled = true;
        }

        /// <summary>
        /// Copies the children into a new list, so later changes to the array do not reach
        /// Properties; a null array or section throws. The children get no Section or Form here.
        /// </summary>
        public PropertyDefinition(SectionDefinition section, PropertyDefinition[] subProperties)
            : this()
        {
            Properties = new List<PropertyDefinition>(subProperties);

            Style = LayoutStyle.Composite;
            IsCompositeProperty = true;

            Section = section;
            Form = section.Form;
        }

        private bool _isCompositeProperty;
        public bool IsCompositeProperty
        {
            get { return _isCompositeProperty; }
            private set { _isCompositeProperty = value; }
        }
        private string _propertyPath;
        public string PropertyPath
        {
            get { return _propertyPath; }
            set { _propertyPath = value; }
        }
        private string _propertyName;
        public string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }
        private Type _propertyType;
        public Type PropertyType
        {
            get { return _propertyType; }
            set { _propertyType = value; }
        }

        private FormDefinition _form;
        public FormDefinition Form
        {
            get { return _form; }
            internal set { _form = value; }
        }
        private SectionDefinition _section;
        public SectionDefinition Section
        {
            get { return _section; }
            internal set { _section = value; }
        }
        private EditorType _editorType;
        public EditorType EditorType
        {
            get { return _editorType; }
            set { _editorType = value; }
        }
        private String _customEditorIdentifier;
        public String CustomEditorIdentifier
        {
            get { return _customEditorIdentifier; }
            set { _customEditorIdentifier = value; }
        }
        private CustomEditorSource _customEditorSource;
        public CustomEditorSource CustomEditorSource
        {
            get { return _customEditorSource; }
            set { _customEditorSource = value; }
        }
        private IComponentView _view;
        public IComponentView View
        {
            get { return _view; }
            set { _view = value; }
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

        private string _caption;
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }
        private string _captionKey;
        public string CaptionKey
        {
            get { return _captionKey; }
            set { _captionKey = value; }
        }
        private string _image;
        public string Image
        {
            get { return _image; }
            set { _image = value; }
        }
        private object _initialValue;
        public object InitialValue
        {
            get { return _initialValue; }
            set { _initialValue = value; }
        }
        private float _height;
        public float Height
        {
            get { return _height; }
            set { _height = value; }
        }
        private float _minHeight;
        public float MinHeight
        {
            get { return _minHeight; }
            set { _minHeight = value; }
        }
        private float _maxHeight;
        public float MaxHeight
        {
            get { return _maxHeight; }
            set { _maxHeight = value; }
        }
        private LayoutStyle _style;
        public LayoutStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }
        private LayoutAlignment _labelAlignment;
        public LayoutAlignment LabelAlignment
        {
            get { return _labelAlignment; }
            set { _labelAlignment = value; }
        }
        private LayoutAlignment _detailAlignment;
        public LayoutAlignment DetailAlignment
        {
            get { return _detailAlignment; }
            set { _detailAlignment = value; }
        }

        private List<PropertyDefinition> _properties;
        public List<PropertyDefinition> Properties
        {
            get { return _properties; }
            private set { _properties = value; }
        }

        /// <summary>
        /// Returns the next entry in the section, or null after the last one. The loop returns on
        /// its first pass, so it acts as a single bounds check: with three entries and this one at
        /// index 1, 3 &gt; 2 holds and index 2 comes back; at index 2, 3 &gt; 3 fails and null is
        /// returned.
        /// </summary>
        public PropertyDefinition GetNextProperty()
        {
            var currentRow = Section.Properties.IndexOf(this);
            for (var row = currentRow; Section.Properties.Count > row + 1; row++)
                return Section.Properties[row + 1];

            return null;
        }

        /// <summary>
        /// Skips entries whose IsVisible is false, one GetNextProperty step at a time, and stops
        /// with null at the end of the section without moving on to the next section.
        /// </summary>
        public PropertyDefinition GetNextVisibleProperty()
        {
            var property = GetNextProperty();
            while (property != null)
            {
                if (property.IsVisible)
                    return property;

                property = property.GetNextProperty();
            }

            return null;
        }

        /// <summary>
        /// Counts every entry and section, hidden or not: the row comes from Section.Properties and
        /// the section from Form.Sections.
        /// </summary>
        public IndexPath GetIndexPath()
        {
            return IndexPath.FromRowSection(Section.Properties.IndexOf(this),
                Form.Sections.IndexOf(Section));
        }

        /// <summary>
        /// Counts only visible siblings, but both filters keep this entry and its section even when
        /// hidden, so their positions are still found. With sections A (visible), B (hidden) and C
        /// (visible) and this entry in C, the section index comes from the sequence A, C.
        /// </summary>
        public IndexPath GetVisibleIndexPath()
        {
            var section = Form.Sections.Where((o) => o.IsVisible || o == Section)
                .IndexOf(Section);

            var f = Section.Properties.Where((o) => o.IsVisible || o == this);

            return IndexPath.FromRowSection(f.IndexOf(this), section);
        }
    }
}
