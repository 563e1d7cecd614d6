using System;

namespace Intersoft.Crosslight.Mobile
{
	#region Relationship class
	
	/// <summary>
	/// Represents a relationship of the contact model. 
	/// </summary>
	public class Relationship : FrameworkModel
	{
		private string name;
		private RelationshipType type;
		private string id;

		internal string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		/// <summary>
		/// Gets or sets the related person name.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return this.name; }
			
			set 
			{ 
				if (this.name != value)
				{
					this.name = value;
					OnPropertyChanged("Name");
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the relationship type.
		/// </summary>
		/// <value>The relationship type.</value>
		public RelationshipType Type
		{
			get { return this.type; }
			
			set 
			{ 
				if (this.type != value)
				{
					this.type = value;
					OnPropertyChanged("Type");
				}
			}
		}
	}


	#endregion
}
