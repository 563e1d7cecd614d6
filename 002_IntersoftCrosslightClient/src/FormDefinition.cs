/*
 * Builds a form description from a metadata type by reflection, and finds that metadata type for a
 * view model. CreateFrom walks the type's public fields and properties and groups them into
 * sections. A member marked with SectionAttribute becomes its own section, filled from its type's
 * members. GenerateProperty turns each member into a PropertyDefinition, filling in missing
 * attributes and picking an editor, layout style and alignment by fixed rules. The query methods
 * then flatten the finished sections into arrays of bindings, properties or views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Intersoft.Crosslight.Forms {
    public class FormDefinition : ComponentDefinitionBase {
        /// <summary>
        /// Prepended to a member name when its binding has no TargetName, so a member named "Name"
        /// gets the target "View_Name".
        /// </summary>
        public const string ViewPrefix = "View_";

        /// <summary>
        /// These command names are the defaults that CreateFrom keeps when the FormAttribute leaves
        /// SaveCommand or CancelCommand null, and Sections starts empty so CreateFrom can append to
        /// it.
        /// </summary>
        public FormDefinition() : base() {
            this.SaveCommand = "SaveCommand";
            this.CancelCommand = "CancelCommand";
            this.Sections = new List<SectionDefinition>();
        }

        /// <summary>
        /// Gets the list of sections.
        /// </summary>
        /// <value>
        /// The sections.
        /// </value>
        public List<SectionDefinition> Sections { get; private set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the title key.
        /// </summary>
        /// <value>
        /// The title key.
        /// </value>
        public string TitleKey { get; set; }

        /// <summary>
        /// Gets or sets the name of the save command.
        /// </summary>
        /// <value>
        /// The name of the save command.
        /// </value>
        public string SaveCommand { get; set; }

        /// <summary>
        /// Gets or sets the name of the cancel command.
        /// </summary>
        /// <value>
        /// The name of the cancel command.
        /// </value>
        public string CancelCommand { get; set; }

        /// <summary>
        /// Gets or sets the form view.
        /// </summary>
        /// <value>
        /// The form view.
        /// </value>
        public IContainerView View { get; set; }

        /// <summary>
        /// Gets the type of the metadata type for a view model.
        /// </summary>
        public static Type GetMetadataType(IViewModel viewModel) {
            // An editor view model's own FormMetadataType wins; the type-based lookup runs only
            // for other view models or when that property is null, and viewModel must not be null
            // because its GetType is called.
            Type type = null;

            if (viewModel is IEditorViewModel)
                type = ((IEditorViewModel)viewModel).FormMetadataType;

            if (type == null)
                type = GetMetadataType(viewModel.GetType());

            return type;
        }

        /// <summary>
        /// Gets the type of the metadata type for a view model type.
        /// </summary>
        public static Type GetMetadataType(Type viewModelType) {
            // The search starts at the base type, not the view model type itself, and stops at the
            // first generic ancestor; if none is found, viewModelType keeps the original type.
            Type type = viewModelType.BaseType;

            while (type != null) {
                if (type.IsGenericType) {
                    viewModelType = type;
                    break;
                }

                type = type.BaseType;
            }

            // Only a type that implements IDetailViewModel yields a metadata type; anything else
            // returns null.
            if (!typeof(IDetailViewModel).IsAssignableFrom(viewModelType))
                return null;

            // The first generic argument is the model type; for example, a generic base with the
            // argument Item makes Item the type whose FormMetadataTypeAttribute is read.
            type = viewModelType.GetGenericArguments()[0];

            if (type == null)
                return null;

            // Only attributes declared on the model type itself are read (inherit is false), so an
            // attribute on its base class is not found.
            FormMetadataTypeAttribute attribute = type.GetCustomAttributes(false).FirstOrDefault(o => o is FormMetadataTypeAttribute) as FormMetadataTypeAttribute;

            if (attribute == null)
                return null;

            return attribute.MetadataType;
        }

        /// <summary>
        /// Creates an instance of FormDefinition and populates the definition structures to define the form.
        /// </summary>
        /// <param name="type">The metadata type to create a form from.</param>
        public static FormDefinition CreateFrom(Type type) {
            // Both instance and static public fields and properties become form members; methods,
            // events and nested types are dropped.
            var members = type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Where(o => o is FieldInfo || o is PropertyInfo).ToArray();

            FormDefinition form = new FormDefinition();

            System.Attribute[] formAttributes = type.GetCustomAttributes(false).OfType<System.Attribute>().ToArray();

            FormAttribute formAttr = formAttributes.FirstOrDefault(o => o is FormAttribute) as FormAttribute;

            SectionDefinition section = null;

            // When the type has no FormAttribute, a default one is made and also appended to
            // form.Attributes, so later readers of those attributes always find one.
            if (formAttr == null) {
                formAttr = new FormAttribute();
                formAttributes = formAttributes.Concat(new System.Attribute[] { formAttr }).ToArray();
            }

            form.Title = formAttr.Title;
            form.TitleKey = formAttr.TitleKey;
            // The ?? keeps the constructor defaults whenever the attribute leaves a command name
            // null.
            form.SaveCommand = formAttr.SaveCommand ?? form.SaveCommand;
            form.CancelCommand = formAttr.CancelCommand ?? form.CancelCommand;
            form.MetadataType = type;
            form.Attributes = formAttributes;

            // Plain members collect into a running implicit section, and a member with
            // SectionAttribute adds its own section and resets that running section, so members A,
            // B, S (section), C give three sections: {A, B}, S's properties, {C}.
            for (var i = 0; i < members.Length; i++) {

                MemberInfo member = members[i];

                System.Attribute[] attributes = member.GetCustomAttributes(false).OfType<System.Attribute>().ToArray();

                if (attributes.FirstOrDefault(o => o is SectionAttribute) != null) {
                    SectionDefinition memberSection = new SectionDefinition();

                    SectionAttribute sectionAttr = attributes.FirstOrDefault(o => o is SectionAttribute) as SectionAttribute;

                    memberSection.Form = form;
                    // The member's declared type becomes the section's metadata type, and
                    // GenerateProperties reads its members.
                    memberSection.MetadataType = member is FieldInfo ? (member as FieldInfo).FieldType : (member as PropertyInfo).PropertyType;
                    memberSection.Header = sectionAttr.Header;
                    memberSection.HeaderKey = sectionAttr.HeaderKey;
                    memberSection.Footer = sectionAttr.Footer;
                    memberSection.FooterKey = sectionAttr.FooterKey;
                    memberSection.Style = sectionAttr.Style;
                    memberSection.LabelWidth = sectionAttr.LabelWidth;
                    memberSection.Attributes = attributes;
                    // Form, MetadataType and Style must be set before this call, because
                    // GenerateProperty copies Form into each property and uses the section Style
                    // to resolve each property's layout style.
                    memberSection.Properties.AddRange(GenerateProperties(memberSection));

                    form.Sections.Add(memberSection);

                    // Clearing the running section makes any plain member after this one start a
                    // new implicit section instead of joining the one before.
                    section = null;

                    continue;
                }

                // An implicit section is made on demand and gets an empty attribute array, so
                // GetBindings can search it and finds no section-level binding.
                if (section == null) {
                    section = new SectionDefinition();
                    section.Form = form;
                    section.Attributes = new System.Attribute[0];
                }

                PropertyDefinition property = GenerateProperty(section, member);

                section.Properties.Add(property);

                // The implicit section is added to the form with its first property; the Contains
                // check stops it being added again for each later property.
                if (!form.Sections.Contains(section))
                    form.Sections.Add(section);
            }

            return form;
        }

        /// <summary>
        /// Creates the properties.
        /// </summary>
        /// <param name="section">The section whose metadata type provides the members.</param>
        private static PropertyDefinition[] GenerateProperties(SectionDefinition section) {
            // Only one level is read: a member of the section type that itself carries
            // SectionAttribute is turned into a plain property here, not a nested section.
            var props = (from p in section.MetadataType.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static) where p is FieldInfo || p is PropertyInfo select p).ToArray();

            List<PropertyDefinition> properties = new List<PropertyDefinition>();

            for (var i = 0; i < props.Length; i++) {
                MemberInfo member = props[i];

                PropertyDefinition property = GenerateProperty(section, member);
                properties.Add(property);
            }

            return properties.ToArray();
        }

        /// <summary>
        /// Creates the property.
        /// </summary>
        /// <param name="section">The section that contains the property.</param>
        /// <param name="property">The member.</param>
        private static PropertyDefinition GenerateProperty(SectionDefinition section, MemberInfo property) {
            // The member's own attributes are copied into the list first, then defaults are
            // appended for any missing Bindable, Layout, Binding, Display or StringInput
            // attribute, so the final Attributes array holds at least one of each; no default
            // EditorAttribute is added.
            List<Attribute> attributes = new List<Attribute>();
            Attribute[] propertyAttributes = property.GetCustomAttributes(false).OfType<Attribute>().ToArray();

            attributes.AddRange(propertyAttributes);

            DisplayAttribute displayAttr = propertyAttributes.GetAttribute<DisplayAttribute>();
            EditorAttribute editorAttr = propertyAttributes.GetAttribute<EditorAttribute>();
            LayoutAttribute layoutAttr = propertyAttributes.GetAttribute<LayoutAttribute>();
            BindingAttribute bindingAttr = propertyAttributes.GetAttribute<BindingAttribute>();
            BindableAttribute bindableAttr = propertyAttributes.GetAttribute<BindableAttribute>();
            StringInputAttribute stringAttr = propertyAttributes.GetAttribute<StringInputAttribute>();

            PropertyDefinition definition = new PropertyDefinition();

            definition.PropertyType = property is FieldInfo ? (property as FieldInfo).FieldType : (property as PropertyInfo).PropertyType;
            // AutoDetect is the starting value; an EditorAttribute may replace it below, and
            // otherwise the type-based detection further down resolves it.
            definition.EditorType = EditorType.AutoDetect;
            definition.Section = section;
            definition.Form = section.Form;

            if (bindableAttr == null) {
                bindableAttr = new BindableAttribute();
                attributes.Add(bindableAttr);
            }

            if (layoutAttr == null) {
                layoutAttr = new LayoutAttribute();
                attributes.Add(layoutAttr);
            }

            if (bindingAttr == null) {
                bindingAttr = new BindingAttribute();
                attributes.Add(bindingAttr);
            }

            if (displayAttr == null) {
                displayAttr = new DisplayAttribute();
                attributes.Add(displayAttr);
            }
            
            if (stringAttr == null) {
                stringAttr = new StringInputAttribute();
                attributes.Add(stringAttr);
            }

            if (displayAttr != null) {
                definition.Caption = displayAttr.Caption;
                definition.CaptionKey = displayAttr.CaptionKey;
                definition.Image = displayAttr.Image;
            }

            // Custom editor settings and IsEnabled come only from an explicit EditorAttribute;
            // without one they keep whatever PropertyDefinition holds by default.
            if (editorAttr != null) {
                definition.EditorType = editorAttr.EditorType;

                definition.CustomEditorIdentifier = editorAttr.CustomEditorIdentifier;
                definition.CustomEditorSource = editorAttr.CustomEditorSource;

                definition.IsEnabled = editorAttr.IsEnabled;
            }

            if (layoutAttr != null) {
                definition.Height = layoutAttr.Height;
                definition.MinHeight = layoutAttr.MinHeight;
                definition.MaxHeight = layoutAttr.MaxHeight;
                definition.Style = layoutAttr.Style;
                definition.LabelAlignment = layoutAttr.LabelAlignment;
                definition.DetailAlignment = layoutAttr.DetailAlignment;
            }

            // The binding attribute object is changed in place, and it is the same instance stored
            // in attributes, so GetBindings later returns bindings whose Path and TargetName are
            // already filled.
            if (String.IsNullOrEmpty(bindingAttr.Path)) {
                bindingAttr.Path = property.Name;
            }

            if (String.IsNullOrEmpty(bindingAttr.TargetName)) {
                bindingAttr.TargetName = ViewPrefix + property.Name;
            }

            // InitialValue is copied only when the binding sets one, so a null leaves the
            // definition's own value alone.
            if (bindingAttr.InitialValue != null) {
                definition.InitialValue = bindingAttr.InitialValue;
            }

            definition.PropertyPath = bindingAttr.Path;

            definition.PropertyName = property.Name;

            // Enum is tested before numeric because Type.GetTypeCode gives an enum its underlying
            // integer code, so an enum would otherwise get a NumericTextField; a type matched by
            // none of these, such as int? (TypeCode.Object), stays AutoDetect.
            if (definition.EditorType == EditorType.AutoDetect) {
                if (definition.PropertyType == typeof(string))
                    definition.EditorType = EditorType.TextField;

                else if (definition.PropertyType.IsEnum)
                    definition.EditorType = EditorType.Selection;

                else if (IsNumericType(definition.PropertyType))
                    definition.EditorType = EditorType.NumericTextField;

                else if (definition.PropertyType == typeof(bool))
                    definition.EditorType = EditorType.Checkbox;

                else if (definition.PropertyType == typeof(DateTime))
                    definition.EditorType = EditorType.DateTime;
            }

            // A Default style takes its value from the section: None maps to RightDetail, the
            // three detail styles map one to one, and any other section style leaves the property
            // at Default.
            if (definition.Style == LayoutStyle.Default) {
                if (definition.Section.Style == SectionLayoutStyle.None)
                    definition.Style = LayoutStyle.RightDetail;

                else {
                    if (definition.Section.Style == SectionLayoutStyle.LeftDetail)
                        definition.Style = LayoutStyle.LeftDetail;

                    else if (definition.Section.Style == SectionLayoutStyle.RightDetail)
                        definition.Style = LayoutStyle.RightDetail;

                    else if (definition.Section.Style == SectionLayoutStyle.RowDetail)
                        definition.Style = LayoutStyle.RowDetail;
                }
            }

            // Without a caption from DisplayAttribute, the member name is shown, so a property
            // "Email" is labelled "Email".
            if (String.IsNullOrEmpty(definition.Caption)) {
                definition.Caption = property.Name;
            }

            // Text-like editors are left-aligned in a RightDetail row and all others
            // right-aligned, so a bool in a RightDetail section becomes a Checkbox aligned Right.
            // Every style other than RightDetail aligns Left.
            if (definition.DetailAlignment == LayoutAlignment.Default) {
                if (definition.Style == LayoutStyle.RightDetail) {
                    switch (definition.EditorType) {
                        case EditorType.TextField:
                        case EditorType.TextView:
                        case EditorType.PasswordField:
                        case EditorType.NumericTextField:
                            definition.DetailAlignment = LayoutAlignment.Left;
                            break;

                        default:
                            definition.DetailAlignment = LayoutAlignment.Right;
                            break;
                    }
                }
                else {
                    definition.DetailAlignment = LayoutAlignment.Left;
                }
            }

            // The array includes the default attributes added above, not just those declared on
            // the member.
            definition.Attributes = attributes.ToArray();

            return definition;
        }

        /// <summary>
        /// Decides by TypeCode, so enums count as numeric through their underlying type, while
        /// Nullable types (TypeCode.Object), char, bool and a null type return false.
        /// </summary>
        public static bool IsNumericType(Type type) {
            if (type == null) {
                return false;
            }

            switch (Type.GetTypeCode(type)) {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Returns a list of all the bindings defined in the sections and properties of the form.
        /// </summary>
        /// <returns>Array of binding attributes.</returns>
        public BindingAttribute[] GetBindings() {
            // For each section, its own binding comes first, then one binding per property.
            // Sections built by CreateFrom from a section member can carry a binding declared on
            // that member, while implicit sections never do.
            List<BindingAttribute> attributes = new List<BindingAttribute>();

            foreach (var section in this.Sections) {
                BindingAttribute attribute = (from a in section.Attributes where a is BindingAttribute select a).FirstOrDefault() as BindingAttribute;

                if (attribute != null)
                    attributes.Add(attribute);

                foreach (var p in section.Properties) {
                    attribute = (from a in p.Attributes where a is BindingAttribute select a).FirstOrDefault() as BindingAttribute;

                    if (attribute != null)
                        attributes.Add(attribute);
                }
            }

            return attributes.ToArray();
        }

        /// <summary>
        /// Returns an array of all properties in the form.
        /// </summary>
        /// <returns>An array of PropertyDefinition objects.</returns>
        public PropertyDefinition[] GetProperties() {
            // Properties come out in section order and then in the order within each section, in a
            // new array on every call.
            List<PropertyDefinition> properties = new List<PropertyDefinition>();

            foreach (var section in Sections) {
                foreach (var prop in section.Properties) {
                    properties.Add(prop);
                }
            }

            return properties.ToArray();
        }

        /// <summary>
        /// Returns a specific property in the form.
        /// </summary>
        /// <param name="propertyName">The name of the property to return.</param>
        /// <returns>PropertyDefinition if property found otherwise; null.</returns>
        public PropertyDefinition GetProperty(string propertyName) {
            // The match is an exact, case-sensitive name comparison. When two sections hold a
            // member of the same name, the earlier section's property is returned, and null is
            // returned when none matches.
            return this.GetProperties().FirstOrDefault(o => o.PropertyName == propertyName);
        }

        /// <summary>
        /// Create an array containing all the views in the form.
        /// </summary>
        /// <returns>An array of IComponentView objects.</returns>
        public IComponentView[] GetViews() {
            // There is one entry per property, in the same order as GetProperties, and View values
            // are added as they are, without filtering out null.
            List<IComponentView> views = new List<IComponentView>();

            foreach (var section in Sections) {
                foreach (var prop in section.Properties) {
                    views.Add(prop.View);
                }
            }

            return views.ToArray();
        }
    }
}
