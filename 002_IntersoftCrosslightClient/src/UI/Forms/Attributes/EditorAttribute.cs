using System;
using System.Linq;

namespace Intersoft.Crosslight.Forms
{
	/// <summary>
	/// The EditorAttribute class describes a UI element that’s used to edit the data field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class EditorAttribute : Attribute
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="editorType">Specifies the type of the UI element used to edit the data field.</param>
		public EditorAttribute(EditorType editorType)
		{
			EditorType = editorType;
			IsEnabled = true;
		}

		EditorType _editorType;
		string _customEditorIdentifier;
		CustomEditorSource _customEditorSource;
		bool _isEnabled;

		/// <summary>
		/// Returns the type of editor value.
		/// All EditorValue types are enabled by default and can be disallowed in the type-specific attribute instance.
		/// </summary>
		public EditorType EditorType
		{
			get { return _editorType; }
			private set { _editorType = value; }
		}

		/// <summary>
		/// Returns the ID of the custom editor template, for example, NotesControlView.
		/// Custom editors can be used by core commands or as standalone UI elements.
		/// </summary>
		public string CustomEditorIdentifier
		{
			get { return _customEditorIdentifier; }
			set { _customEditorIdentifier = value; }
		}

		/// <summary>
		/// Specifies whether the custom editor is preloaded from an embedded source or remotely loaded from the specified URI.
		/// </summary>
		public CustomEditorSource CustomEditorSource
		{
			get { return _customEditorSource; }
			set { _customEditorSource = value; }
		}

		/// <summary>
		/// A boolean value indicating whether the editor is shown or not.
		/// </summary>
		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { _isEnabled = value; }
		}
	}
}
