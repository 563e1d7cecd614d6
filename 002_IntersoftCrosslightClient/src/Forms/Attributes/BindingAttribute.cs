using System;

using Globalization = System.Globalization;

namespace Intersoft.Crosslight.Forms
{
	/// <summary>
	/// The BindingAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class BindingAttribute : Attribute
	{
		string _customTargetProperty;
		BindingSourceType _sourceType;
		BindingMode _mode;
		string _path;
		string _stringFormat;
		string _targetName;
		UpdateSourceTrigger _updateSourceTrigger;
		Type _converterType;
		string _converterCulture;
		object _converterParameter;
		object _initialValue;

		/// <summary>
		/// Constructor.
		/// </summary>
		public BindingAttribute()
		{
			this.SourceType = BindingSourceType.Model;
			this.Mode = BindingMode.TwoWay;
		}

		/// <summary>
		/// The target property to use when binding.
		/// </summary>
		protected virtual FormBindableProperty TargetProperty
		{
			get
			{
				return FormBindableProperty.Value;
			}
		}

		/// <summary>
		/// Specifies a custom target property to use when binding. Use this to declare custom binding.
		/// </summary>
		public string CustomTargetProperty
		{
			get { return _customTargetProperty; }
			set { _customTargetProperty = value; }
		}

		/// <summary>
		/// Specifies the type of the binding source.
		/// </summary>
		public BindingSourceType SourceType
		{
			get { return _sourceType; }
			set { _sourceType = value; }
		}

		/// <summary>
		/// Specifies the binding mode.
		/// </summary>
		public BindingMode Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}

		/// <summary>
		/// Specifies the path of the binding in the model.
		/// </summary>
		public string Path
		{
			get { return _path; }
			set { _path = value; }
		}

		/// <summary>
		/// Specifies the string format used by binding.
		/// </summary>
		public string StringFormat
		{
			get { return _stringFormat; }
			set { _stringFormat = value; }
		}

		/// <summary>
		/// Specifies the name of the target element. For internal use only.
		/// </summary>
		public string TargetName
		{
			get { return _targetName; }
			internal set { _targetName = value; }
		}

		/// <summary>
		/// Specifies when to update the binding source. For TwoWay and OneWayToSource bindings only.
		/// </summary>
		public UpdateSourceTrigger UpdateSourceTrigger
		{
			get { return _updateSourceTrigger; }
			set { _updateSourceTrigger = value; }
		}

		/// <summary>
		/// The type of the converter to use with the binding.
		/// </summary>
		public Type ConverterType
		{
			get { return _converterType; }
			set { _converterType = value; }
		}

		/// <summary>
		/// The name of the culture that converter uses. The culture name is defined by the ISO 3166 specification.
		/// </summary>
		public string ConverterCulture
		{
			get { return _converterCulture; }
			set { _converterCulture = value; }
		}

		/// <summary>
		/// A parameter that is passed to the value converter each time a source value is transferred to the target.
		/// </summary>
		public object ConverterParameter
		{
			get { return _converterParameter; }
			set { _converterParameter = value; }
		}

		/// <summary>
		/// Specifies the initial value of the binding source.
		/// </summary>
		public object InitialValue
		{
			get { return _initialValue; }
			set { _initialValue = value; }
		}

		/// <summary>
		/// Retrieve the converted description of the attribute.
		/// </summary>
		/// <param name="source">The source object of the binding.</param>
		/// <returns>A <see cref="Intersoft.Crosslight.Forms.BindingDescription"/> instance containing the target and source of the binding, as well as the mode.</returns>
		public BindingDescription ToBindingDescription(object source = null)
		{
			BindingDescription bindingDescription = new BindingDescription(Path, source, Mode, UpdateSourceTrigger);

			if (ConverterType != null)
			{
				bindingDescription.Converter = Activator.CreateInstance(ConverterType) as IValueConverter;

				if (!String.IsNullOrEmpty(ConverterCulture))
					bindingDescription.ConverterCulture = new Globalization.CultureInfo(ConverterCulture);

				bindingDescription.ConverterParameter = ConverterParameter;
			}

			bindingDescription.StringFormat = StringFormat;
			bindingDescription.Tag = this;

			return bindingDescription;
		}
	}

    /// <summary>
    /// An attribute to specify binding member visibility.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class VisibilityBindingAttribute : BindingAttribute
    {
        protected override FormBindableProperty TargetProperty
        {
            get { return FormBindableProperty.IsVisible; }
        }
    }

    /// <summary>
    /// An attribute to specify selected item binding.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SelectedItemBindingAttribute : BindingAttribute
    {
        protected override FormBindableProperty TargetProperty
        {
            get { return FormBindableProperty.SelectedItem; }
        }
    }

    /// <summary>
    /// An attribute to specify multiple selected item binding.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SelectedItemsBindingAttribute : BindingAttribute
    {
        protected override FormBindableProperty TargetProperty
        {
            get { return FormBindableProperty.SelectedItems; }
        }
    }

    /// <summary>
    /// An attribute to specify selected value binding.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SelectedValueBindingAttribute : BindingAttribute
    {
        protected override FormBindableProperty TargetProperty
        {
            get { return FormBindableProperty.SelectedValue; }
        }
    }

    /// <summary>
    /// An attribute to specify binding member enabled state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class EnabledBindingAttribute : BindingAttribute
    {
        protected override FormBindableProperty TargetProperty
        {
            get { return FormBindableProperty.IsEnabled; }
        }
    }

    /// <summary>
    /// An attribute to specify binding command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class CommandBindingAttribute : BindingAttribute
    {
        object _parameter;

        protected override FormBindableProperty TargetProperty
        {
            get { return FormBindableProperty.Command; }
        }

        /// <summary>
		/// A parameter to be passed to the Command.
		/// </summary>
		public object Parameter
		{
			get { return _parameter; }
			set { _parameter = value; }
		}
    }

    /// <summary>
    /// An attribute to specify command action.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class CommandActionAttribute : Attribute
    {
        string _command;
        object _parameter;

        /// <summary>
        /// The command triggered by the action
        /// </summary>
        public string Command
        {
            get { return _command; }
            set { _command = value; }
        }

        /// <summary>
        /// A parameter to be passed to the Command.
        /// </summary>
        public object Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }
    }
}
