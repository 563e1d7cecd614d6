/*
 * Plain data for one postal address of a contact, tagged home, work or other; EmailType gives the
 * same three-way choice for an email entry.
 */
namespace Intersoft.Crosslight.Mobile
{
	/// <summary>
	/// Represents a postal Address of the contact model.
	/// </summary>
	public class Address : FrameworkModel
	{
		public AddressType Type { get; set; }

		public string Label { get; set; }

		public string StreetAddress { get; set; }

		public string City { get; set; }

		public string Region { get; set; }

		public string Country { get; set; }

		public string PostalCode { get; set; }
	}

	public enum AddressType
	{
		Home,
		Work,
		Other
	}

	public enum EmailType
	{
		Personal,
		Business,
		Other
	}
}
