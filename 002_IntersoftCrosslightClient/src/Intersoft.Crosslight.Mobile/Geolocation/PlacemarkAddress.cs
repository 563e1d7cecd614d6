/*
 * Models a postal address as a bindable object whose five string parts (street, state, zip, city,
 * country) each raise PropertyChanged when set to a different value, and formats them into one
 * comma-separated line. The constructors write the backing fields directly, so building an address
 * raises no notifications; only later assignments through the properties do. The five-part
 * constructor chains to the four-part one and then adds the state.
 */
namespace Intersoft.Crosslight.Mobile
{
        public class PlacemarkAddress : FrameworkModel
        {
                /// <summary>
                /// Leaves every part null, so ToString returns an empty string until some part is
                /// set.
                /// </summary>
                public PlacemarkAddress()
                {
                }
                
		public PlacemarkAddress( string street, string zip, string city, string country )
		{
                        this.street = street;
                        this.zip = zip;
                        this.city = city;
                        this.country = country;
		}

		/// <summary>
		/// The four-part constructor runs first, so state is the only field set here; note that
		/// state is the second argument, ahead of zip, unlike in the four-part overload.
		/// </summary>
		public PlacemarkAddress( string street, string state, string zip, string city, string country ) : this( street, zip, city, country )
		{
			this.state = state;
		}

                private string street;
                public string Street
                {
                        get
                        {
                                return this.street;
                        }
                        set
                        {
                                // string inequality compares contents, so assigning an equal
                                // string held in a different instance raises nothing, while going
                                // from null to an empty string does count as a change.
                                if (this.street != value)
                                {
                                        this.street = value;
                                        OnPropertyChanged("Street");
                                }
                        }
                }

		private string state;
		public string State
		{
			get
			{
				return this.state;
			}
			set
			{
				if (this.state != value)
				{
					this.state = value;
					OnPropertyChanged("State");
				}
			}
		}

                private string zip;
                public string Zip
                {
                        get
                        {
                                return this.zip;
                        }
                        set
                        {
                                if (this.zip != value)
                                {
                                        this.zip = value;
                                        OnPropertyChanged("Zip");
                                }
                        }
                }

                private string city;
                public string City
                {
                        get
                        {
                                return this.city;
                        }
                        set
                        {
                                if (this.city != value)
                                {
                                        this.city = value;
                                        OnPropertyChanged("City");
                                }
                        }
                }

                private string country;
                public string Country
                {
                        get
                        {
                                return this.country;
                        }
                        set
                        {
                                if (this.country != value)
                                {
                                        this.country = value;
                                        OnPropertyChanged("Country");
                                }
                        }
                }

                /// <summary>
                /// Joins the non-empty parts in the fixed order street, state, zip, city, country,
                /// putting ", " only between parts that are present, so missing parts leave no
                /// stray separators.
                /// </summary>
                public override string ToString()
                {
                        // For example, Street null, State empty, Zip "123", City "A" and Country
                        // "B" give "123, A, B": the zip is appended without a separator because s
                        // is still empty at that point.
                        string s = "";

                        if (!string.IsNullOrEmpty(Street))
                                                s += Street;

                        // The separator test looks at s, not at Street, so a comma appears only
                        // when something has already been written, whichever earlier part that
                        // was.
                        if (!string.IsNullOrEmpty(State))
                                s += (!string.IsNullOrEmpty(s) ? ", " : "") + State;

                        if (!string.IsNullOrEmpty(Zip))
                                s += (!string.IsNullOrEmpty(s) ? ", " : "") + Zip;

                        if (!string.IsNullOrEmpty(City))
                                s += (!string.IsNullOrEmpty(s) ? ", " : "") + City;

                        if (!string.IsNullOrEmpty(Country))
                                s += (!string.IsNullOrEmpty(s) ? ", " : "") + Country;

                        return s;
                }
        }
}
