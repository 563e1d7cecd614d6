using System;

namespace Intersoft.Crosslight.Forms
{
	/// <summary>
	/// The EditableAttribute class specifies whether a data field can be updated. By default, editable fields default to true. Non-editable fields cannot be updated and are displayed as read-only in an edit view.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class EditableAttribute : Attribute
	{
		/// <summary>
		/// Constructor by default.
		/// </summary>
		public EditableAttribute()
		{
			AllowEdit = true;
		}

		/// <summary>
		/// A boolean value indicating whether the data field is editable.
		/// </summary>
		/// <param name="editable"></param>
		public EditableAttribute(bool editable)
		{
			AllowEdit = editable;
		}

		bool _allowEdit;

		/// <summary>
		/// Returns a value that indicates whether the data field can be updated.
		/// </summary>
		public bool AllowEdit
		{
			get { return _allowEdit; }
			private set { _allowEdit = value; }
		}
	}
}
