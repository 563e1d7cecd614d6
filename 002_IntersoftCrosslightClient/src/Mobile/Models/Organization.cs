using System;

namespace Intersoft.Crosslight.Mobile
{
	#region Organization class
	
	/// <summary>
	/// Represents a Organization of the contact model. 
	/// </summary>
	public class Organization : FrameworkModel
	{
		private OrganizationType type;
		private string label;
		private string name;
		private string contactTitle;
		private string id;
		internal string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		/// <summary>
		/// Gets or sets the Organization type.
		/// </summary>
		/// <value>The Organization type.</value>
		public OrganizationType Type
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
		
		/// <summary>
		/// Gets or sets the Organization label.
		/// </summary>
		/// <value>The label.</value>
		public string Label
		{
			get { return this.label; }
			
			set 
			{ 
				if (this.label != value)
				{
					this.label = value;
					OnPropertyChanged("Label");
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the organization name.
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
		/// Gets or sets the contact title.
		/// </summary>
		/// <value>The contact title.</value>
		public string ContactTitle
		{
			get { return this.contactTitle; }
			
			set 
			{ 
				if (this.contactTitle != value)
				{
					this.contactTitle = value;
					OnPropertyChanged("ContactTitle");
				}
			}
		}
	}


	#endregion
}
