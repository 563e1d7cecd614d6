using System;
namespace Intersoft.Crosslight.Forms
{
	/// <summary>
	/// Base class for attributes that describe the layout of a content control.
	/// </summary>
	public abstract class ContentControlAttribute : Attribute
    {
        /// <summary>
        /// Width of the control
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// Height of the control
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// Padding in the control
        /// </summary>
        public float Padding { get; set; }

        /// <summary>
        /// Horizontal alignment of the control
        /// </summary>
        public ControlHorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Vertical alignment of the control
        /// </summary>
        public ControlVerticalAlignment VerticalAlignment { get; set; }
    }
}
