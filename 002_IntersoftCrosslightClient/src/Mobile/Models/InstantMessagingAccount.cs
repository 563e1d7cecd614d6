namespace Intersoft.Crosslight.Mobile
{
	#region InstantMessagingAccount class
	
	/// <summary>
	/// Represents an Instant messaging account. 
	/// </summary>
	public class InstantMessagingAccount : FrameworkModel
	{
		private InstantMessagingService service;
		private string serviceLabel;
		private string account;
		private string id;

		internal string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		/// <summary>
		/// Gets or sets the service.
		/// </summary>
		/// <value>The service.</value>
		public InstantMessagingService Service
		{
			get { return this.service; }
			
			set 
			{ 
				if (this.service != value)
				{
					this.service = value;
					OnPropertyChanged("Service");
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the service label.
		/// </summary>
		/// <value>The service label.</value>
		public string ServiceLabel
		{
			get { return this.serviceLabel; }
			
			set 
			{ 
				if (this.serviceLabel != value)
				{
					this.serviceLabel = value;
					OnPropertyChanged("ServiceLabel");
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the account.
		/// </summary>
		/// <value>The account.</value>
		public string Account
		{
			get { return this.account; }
			
			set 
			{ 
				if (this.account != value)
				{
					this.account = value;
					OnPropertyChanged("Account");
				}
			}
		}
	}


	#endregion
}
