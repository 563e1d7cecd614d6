/*
 * Attribute configuring a text input for a field or property: placeholder text or key, secure
 * entry, read-only state, auto-correction, clear button, alignment, input and return key types,
 * line breaks, auto resizing with height limits, and a maximum length.
 */
using System;

namespace Intersoft.Crosslight.Forms
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class StringInputAttribute : Attribute
    {        
        /// <summary>
        /// Takes no arguments, so every setting is supplied by name, for example IsSecure = true.
        /// Anything left out keeps its type default: null strings, false flags, zero numbers and
        /// each enum's zero value.
        /// </summary>
        public StringInputAttribute()
        {
        }

        private string _placeholder;
        public string Placeholder
        {
            get { return _placeholder; }
            set { _placeholder = value; }
        }
        /// <summary>
        /// PlaceHolderKey is stored alongside Placeholder; neither overrides the other within this
        /// class.
        /// </summary>
        private string _placeHolderKey;
        public string PlaceHolderKey
        {
            get { return _placeHolderKey; }
            set { _placeHolderKey = value; }
        }
        private bool _isSecure;
        public bool IsSecure
        {
            get { return _isSecure; }
            set { _isSecure = value; }
        }
        private bool _readOnly;
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }
        private AutoCorrectionType _autoCorrection;
        public AutoCorrectionType AutoCorrection
        {
            get { return _autoCorrection; }
            set { _autoCorrection = value; }
        }
        private ClearButtonVisibility _clearButtonVisibility;
        public ClearButtonVisibility ClearButtonVisibility
        {
            get { return _clearButtonVisibility; }
            set { _clearButtonVisibility = value; }
        }
        private TextAlignment _alignment;
        public TextAlignment Alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }
        private InputType _inputType;
        public InputType InputType
        {
            get { return _inputType; }
            set { _inputType = value; }
        }
        private ReturnKeyType _returnKeyType;
        public ReturnKeyType ReturnKeyType
        {
            get { return _returnKeyType; }
            set { _returnKeyType = value; }
        }
        private bool _acceptLineBreak;
        public bool AcceptLineBreak
        {
            get { return _acceptLineBreak; }
            set { _acceptLineBreak = value; }
        }
        private bool _autoResize;
        public bool AutoResize
        {
            get { return _autoResize; }
            set { _autoResize = value; }
        }
        /// <summary>
        /// The height limits are stored next to AutoResize as plain floats, both 0 unless set.
        /// </summary>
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
        /// <summary>
        /// MaxLength defaults to 0 when not given; the attribute stores it as given and does not
        /// interpret it.
        /// </summary>
        private int _maxLength;
        public int MaxLength
        {
            get { return _maxLength; }
            set { _maxLength = value; }
        }
    }
}
