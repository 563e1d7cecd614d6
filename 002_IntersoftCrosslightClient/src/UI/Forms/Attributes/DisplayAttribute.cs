using System;
using System.Linq;

namespace Intersoft.Crosslight.Forms
{
	/// <summary>
	/// The DisplayAttribute represents a column or field in a view and contains the column's information, such as its header, localization ID, sort order, and so on.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class DisplayAttribute : Attribute
	{
		string _caption;
		string _captionKey;
		string _image;
		string _nullValueText;
		string _nullValueTextKey;
		int _maxNumberOfLines;

		/// <summary>
		/// Constructor by default.
		/// </summary>
		public DisplayAttribute()
		{
			MaxNumberOfLines = 1;
		}

		/// <summary>
		/// Gets or sets the field name. This name is treated as the literal name to display.
		/// </summary>
		public string Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		/// <summary>
		/// Gets or sets the key used to locate the literal name to display from a resource file through the localization service.
		/// </summary>
		public string CaptionKey
		{
			get { return _captionKey; }
			set { _captionKey = value; }
		}

		/// <summary>
		/// Gets or sets the URI, absolute or relative, to the field image.
		/// </summary>
		public string Image
		{
			get { return _image; }
			set { _image = value; }
		}

		/// <summary>
		/// Gets or sets a literal value to display when the field data's not available.
		/// </summary>
		public string NullValueText
		{
			get { return _nullValueText; }
			set { _nullValueText = value; }
		}

		/// <summary>
		/// Gets or sets the key used to locate a value to display from a resource file through the localization service, when the field data's not available.
		/// </summary>
		public string NullValueTextKey
		{
			get { return _nullValueTextKey; }
			set { _nullValueTextKey = value; }
		}

		/// <summary>
		/// Gets or sets the max number of lines.
		/// </summary>
		public int MaxNumberOfLines
		{
			get { return _maxNumberOfLines; }
			set { _maxNumberOfLines = value; }
		}
	}
}
