using System;

namespace Intersoft.Crosslight.Forms
{
	/// <summary>
	/// Describes layout behaviour for the model field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class LayoutAttribute : Attribute
	{
		float _width;
		float _minHeight;
		float _maxHeight;
		float _height;
		bool _autoAlignTextField;
		LayoutStyle _style;
		LayoutAlignment _labelAlignment;
		LayoutAlignment _detailAlignment;
		float _rowDetailSpacing;

		/// <summary>
		/// Constructor.
		/// </summary>
		public LayoutAttribute()
		{
			Height = 44;
			MinHeight = 44;
			MaxHeight = 68;
			Style = LayoutStyle.Default;
			LabelAlignment = LayoutAlignment.Auto;
			DetailAlignment = LayoutAlignment.Auto;
			RowDetailSpacing = 4;
		}

		/// <summary>
		/// The width.
		/// </summary>
		public float Width
		{
			get { return _width; }
			set { _width = value; }
		}

		/// <summary>
		/// Specifies the minimum height of the control.
		/// </summary>
		public float MinHeight
		{
			get { return _minHeight; }
			set { _minHeight = value; }
		}

		/// <summary>
		/// Specifies the maximum height of the control.
		/// </summary>
		public float MaxHeight
		{
			get { return _maxHeight; }
			set { _maxHeight = value; }
		}

		/// <summary>
		/// Specifies the height of the control.
		/// </summary>
		public float Height
		{
			get { return _height; }
			set { _height = value; }
		}

		/// <summary>
		/// A boolean value indicating whether the text field should automatically align left if there’s text and right if there isn’t.
		/// </summary>
		public bool AutoAlignTextField
		{
			get { return _autoAlignTextField; }
			set { _autoAlignTextField = value; }
		}

		/// <summary>
		/// Specifies the appearance of the layout control, either filled or simple.
		/// </summary>
		public LayoutStyle Style
		{
			get { return _style; }
			set { _style = value; }
		}

		/// <summary>
		/// Specifies the alignment of the label, either left, right, center or auto.
		/// </summary>
		public LayoutAlignment LabelAlignment
		{
			get { return _labelAlignment; }
			set { _labelAlignment = value; }
		}

		/// <summary>
		/// Specifies the alignment of the detail, either left, right, center or auto.
		/// </summary>
		public LayoutAlignment DetailAlignment
		{
			get { return _detailAlignment; }
			set { _detailAlignment = value; }
		}

		/// <summary>
		/// Specifies the amount of space between the label and detail.
		/// </summary>
		public float RowDetailSpacing
		{
			get { return _rowDetailSpacing; }
			set { _rowDetailSpacing = value; }
		}
	}
}
