namespace Intersoft.Crosslight.Mobile
{
	#region Website class
	
	/// <summary>
	/// Website is the web site of the contact
	/// </summary>
	public class Website : FrameworkModel
	{
		private string address;
		private string id;

		internal string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}
		
		/// <summary>
		/// Gets or sets the web site address.
		/// </summary>
		/// <value>The website address.</value>
		public string Address
		{
			get { return this.address; }
			
			set 
			{ 
				if (this.address != value)
				{
					this.address = value;
					OnPropertyChanged("Address");
				}
			}
		}
	}
	
	#endregion
}
