/*
 * Holds the settings for binding a target property to a data source and converts values as they
 * pass between the two sides. BindingDescription stores the path, source, mode, converter and
 * formatting options. It converts in both directions: GetValue runs the converter's Convert and
 * then any string format on the way to the target, and GetConvertedValue runs ConvertBack on the
 * way back to the source. BindingDefinition groups a target, its property, a BindingDescription
 * and a source. ViewModelBindingContext passes its three constructor arguments to BindingContext
 * unchanged.
 */
using System;
using System.Reflection;
using System.Text;
using System.Globalization;
using System.Threading;

namespace Intersoft.Crosslight
{
    public class ViewModelBindingContext : BindingContext
    {
        /// <summary>
        /// Internal, so only code in this assembly can create this context; all setup is left to
        /// the base constructor.
        /// </summary>
        internal ViewModelBindingContext(object target, BindableProperty property, BindingDescription binding)
            : base (target, property, binding)
        {
        }
    }

    /// <summary>
    /// A mutable holder with no checks: any field may be null, and nothing here keeps Source in
    /// step with Binding.Source.
    /// </summary>
    public class BindingDefinition
    {
        private string _targetName;
        /// <summary>
        /// Gets or sets the name of the target.
        /// </summary>
        /// <value>The name of the target object.</value>
        public string TargetName
        {
            get { return _targetName; }
            set { _targetName = value; }
        }

        private object _target;
        /// <summary>
        /// Gets or sets the target object.
        /// </summary>
        /// <value>The target object.</value>
        public object Target
        {
            get { return _target; }
            set { _target = value; }
        }

        private BindableProperty _property;
        /// <summary>
        /// Gets or sets the target property.
        /// </summary>
        /// <value>The target property.</value>
        public BindableProperty Property
        {
            get { return _property; }
            set { _property = value; }
        }

        private BindingDescription _binding;
        /// <summary>
        /// Gets or sets the binding which holds all the information needed to bind to the data object.
        /// </summary>
        /// <value>The binding.</value>
        public BindingDescription Binding
        {
            get { return _binding; }
            set { _binding = value; }
        }

        private object _source;
        /// <summary>
        /// Gets or sets the data object that will serve as data source.
        /// </summary>
        /// <value>The source.</value>
        public object Source
        {
            get { return _source; }
            set { _source = value; }
        }
    }

    public class BindingDescription
    {
        #region Constructor

        /// <summary>
        /// Every other constructor chains down to this one, so Mode is OneWay unless a mode
        /// argument replaces it afterwards.
        /// </summary>
        public BindingDescription ()
        {
            this.Mode = BindingMode.OneWay;
        }

        /// <summary>
        /// Each overload sets only its own extra argument after the chained constructor has run.
        /// </summary>
        public BindingDescription (string path)
            :this()
        {
            this.Path = path;
        }

        public BindingDescription (string path, object source)
            :this(path)
        {
            this.Source = source;
        }

        public BindingDescription (string path, object source, BindingMode mode)
            :this (path, source)
        {
            this.Mode = mode;
        }

        /// <summary>
        /// Without this overload, UpdateSourceTrigger keeps the enum's default value, because no
        /// other constructor assigns it.
        /// </summary>
        public BindingDescription (string path, object source, BindingMode mode, UpdateSourceTrigger updateTrigger)
            :this(path, source, mode)
        {
            UpdateSourceTrigger = updateTrigger;
        }

        /// <summary>
        /// Passes a null source, so Source stays null exactly as in the single-path constructor.
        /// </summary>
        public BindingDescription (string path, BindingMode mode)
            :this (path, null, mode)
        {
        }

        public BindingDescription (string path, BindingMode mode, UpdateSourceTrigger updateTrigger)
            :this (path, null, mode, updateTrigger)
        {
        }

        #endregion

        #region Properties

        private string _path;
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        private object _source;
        public object Source
        {
            get { return _source; }
            set { _source = value; }
        }

        private BindingMode _mode;
        public BindingMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        private IValueConverter _converter;
        public IValueConverter Converter
        {
            get { return _converter; }
            set { _converter = value; }
        }

        private CultureInfo _converterCulture;
        public CultureInfo ConverterCulture
        {
            get { return _converterCulture; }
            set { _converterCulture = value; }
        }

        private object _converterParameter;
        public object ConverterParameter
        {
            get { return _converterParameter; }
            set { _converterParameter = value; }
        }

        private UpdateSourceTrigger _updateSourceTrigger;
        public UpdateSourceTrigger UpdateSourceTrigger
        {
            get { return _updateSourceTrigger; }
            set { _updateSourceTrigger = value; }
        }

        private string _stringFormat;
        public string StringFormat
        {
            get { return _stringFormat; }
            set { _stringFormat = value; }
        }

        private bool _animateChanges;
        public bool AnimateChanges
        {
            get { return _animateChanges; }
            set { _animateChanges = value; }
        }

        private long _animationDuration;
        public long AnimationDuration
        {
            get { return _animationDuration; }
            set { _animationDuration = value; }
        }

        private object _tag;
        internal object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        #endregion

        /// <summary>
        /// These return Path and Source directly, with no extra resolution step.
        /// </summary>
        internal string ResolvedPath
        {
            get { return Path; }
        }

        internal object ResolvedSource
        {
            get
            {
                return Source;
            }
        }

        /// <summary>
        /// Converts in the source-to-target direction. The converter runs first, and the string
        /// format is applied to its output. When ConverterCulture is null, the current thread's UI
        /// culture is passed to the converter instead.
        /// </summary>
        public object GetValue (object source, Type targetType)
        {
            if (Converter != null)
                return ApplyStringFormat (StringFormat, Converter.Convert (source, targetType, ConverterParameter, ConverterCulture ?? Thread.CurrentThread.CurrentUICulture));

            // With no converter, only formatting applies. A null or empty StringFormat returns the
            // source object itself, untouched.
            return ApplyStringFormat (StringFormat, source);
        }

        /// <summary>
        /// Converts in the target-to-source direction using ConvertBack, which is the counterpart
        /// of GetValue.
        /// </summary>
        internal object GetConvertedValue(object source, Type targetType)
        {
            if (Converter != null)
            {
                // A null value returns null straight away, so ConvertBack never receives null.
                if (source == null)
                    return null;

                // A value that already fits targetType skips ConvertBack. For example, when
                // targetType is object, every non-null value is returned unchanged. Because this
                // calls a method on targetType, it must not be null here.
                if (targetType.IsAssignableFrom(source.GetType()))
                    return source;

                return Converter.ConvertBack(source, targetType, ConverterParameter, ConverterCulture ?? Thread.CurrentThread.CurrentUICulture);
            }

            // With no converter, no type coercion takes place.
            return source;
        }

        /// <summary>
        /// Formats the value as the single argument of string.Format. No provider is passed, so the
        /// format uses the thread's current culture rather than ConverterCulture. For example,
        /// "{0:N2}" applied to 3.5 gives "3.50" under an English culture. A non-empty format always
        /// turns the result into a string. A null or empty format returns the value with its
        /// original type.
        /// </summary>
        internal object ApplyStringFormat (string stringFormat, object value)
        {
            if (!string.IsNullOrEmpty (stringFormat))
                return string.Format(stringFormat, value);

            return value;
        }
    }
}
