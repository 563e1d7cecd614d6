namespace Intersoft.Crosslight.Mobile
{
	#region Note class
	
	/// <summary>
	/// Represents a note of the contact model. 
	/// </summary>
	public class Note : FrameworkModel
	{
		private string contents;
		private string id;

		internal string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		/// <summary>
		/// Gets or sets the note contents.
		/// </summary>
		/// <value>The notes contents.</value>
		public string Contents
		{
			get { return this.contents; }
			
			set 
			{ 
				if (this.contents != value)
				{
					this.contents = value;
					OnPropertyChanged("Contents");
				}
			}
		}
	}


	#endregion
}
