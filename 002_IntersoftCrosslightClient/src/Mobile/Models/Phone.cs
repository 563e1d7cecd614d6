using System;

namespace Intersoft.Crosslight.Mobile
{
	#region Phone class
	
	/// <summary>
	/// Represents a Phone of the contact model. 
	/// </summary>
	public class Phone : FrameworkModel
	{
		private PhoneType type;
		private string label;
		private string number;
		private string id;

		internal string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		/// <summary>
		/// Gets or sets the Phone type.
		/// </summary>
		/// <value>The Phone type.</value>
		public PhoneType Type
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
		/// Gets or sets the Phone label.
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
		/// Gets or sets the Phone number.
		/// </summary>
		/// <value>The number.</value>
		public string Number
		{
			get { return this.number; }
			
			set 
			{ 
				if (this.number != value)
				{
					this.number = value;
					OnPropertyChanged("Number");
				}
			}
		}
	}


	#endregion
}
