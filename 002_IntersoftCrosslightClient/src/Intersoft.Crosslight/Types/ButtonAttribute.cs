/*
 * Declares how a property or field appears as a button: title text or title key, style, background
 * image or color, text color and shadow, top and bottom margins, tint mode and an arbitrary
 * parameter. At most one may be applied per member. Every value is a plain settable property and
 * is given as a named argument where the attribute is used. The only constructor default is a
 * bottom margin of 4.
 */
using System;

namespace Intersoft.Crosslight.Forms
{
    [AttributeUsageAttribute(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ButtonAttribute : Attribute
    {
        #region Private members

        private string title;
        /// <summary>
        /// Title and TitleKey are stored independently; nothing here links or checks the two.
        /// </summary>
        private string titleKey;
        private ButtonStyle style;
        private string backgroundImage;
        /// <summary>
        /// Colors, image and shadow are raw strings with no parsing or format check here.
        /// </summary>
        private string backgroundColor;
        private string textColor;
        private string textShadow;
        /// <summary>
        /// TopMargin defaults to 0 while BottomMargin starts at 4, so a button gets space below it
        /// but none above unless set.
        /// </summary>
        private float topMargin;
        private float bottomMargin;
        private TintColorMode tintColorMode;
        /// <summary>
        /// Typed as object, so a usage can pass any constant, typeof expression or array that
        /// attribute syntax allows.
        /// </summary>
        private object parameter;

        #endregion

        #region Constructors

        public ButtonAttribute()
        {
            BottomMargin = 4;
        }
        #endregion

        #region Public properties

        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        public string TitleKey
        {
            get { return this.titleKey; }
            set { this.titleKey = value; }
        }

        public ButtonStyle Style
        {
            get { return this.style; }
            set { this.style = value; }
        }

        public string BackgroundImage
        {
            get { return this.backgroundImage; }
            set { this.backgroundImage = value; }
        }

        public string BackgroundColor
        {
            get { return this.backgroundColor; }
            set { this.backgroundColor = value; }
        }

        public string TextColor
        {
            get { return this.textColor; }
            set { this.textColor = value; }
        }

        public string TextShadow
        {
            get { return this.textShadow; }
            set { this.textShadow = value; }
        }

        public float TopMargin
        {
            get { return this.topMargin; }
            set { this.topMargin = value; }
        }

        public float BottomMargin
        {
            get { return this.bottomMargin; }
            set { this.bottomMargin = value; }
        }

        public TintColorMode TintColorMode
        {
            get { return this.tintColorMode; }
            set { this.tintColorMode = value; }
        }

        public object Parameter
        {
            get { return this.parameter; }
            set { this.parameter = value; }
        }

        #endregion
    }
}
