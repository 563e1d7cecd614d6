/*
 * Holds one address-book contact as name parts, an optional photo and lists of details, and wraps
 * the outcome of picking a contact: either the contact or a cancellation.
 */
using System.Collections.Generic;

namespace Intersoft.Crosslight.Mobile
{
	/// <summary>
	/// Represents a contact of the address book with all its parts.
	/// </summary>
	public class Contact : FrameworkModel
	{
		/// <summary>
		/// Every detail list is created here and has a private setter, so a new contact's lists are
		/// empty rather than null, and callers add to them instead of replacing them.
		/// </summary>
		public Contact()
		{
			Emails = new List<Email>();
			Addresses = new List<Address>();
			Phones = new List<Phone>();
			Organizations = new List<Organization>();
			InstantMessagingAccounts = new List<InstantMessagingAccount>();
			Relationships = new List<Relationship>();
			Websites = new List<Website>();
			Notes = new List<Note>();
		}

		public string Id { get; set; }

		public string DisplayName { get; set; }

		public string Prefix { get; set; }

		public string FirstName { get; set; }

		public string MiddleName { get; set; }

		public string LastName { get; set; }

		public string Suffix { get; set; }

		public string Nickname { get; set; }

		/// <summary>
		/// Raw image bytes; null until a photo is assigned.
		/// </summary>
		public byte[] Photo { get; set; }

		public List<Email> Emails { get; private set; }

		public List<Address> Addresses { get; private set; }

		public List<Phone> Phones { get; private set; }

		public List<Organization> Organizations { get; private set; }

		public List<InstantMessagingAccount> InstantMessagingAccounts { get; private set; }

		public List<Relationship> Relationships { get; private set; }

		public List<Website> Websites { get; private set; }

		public List<Note> Notes { get; private set; }
	}

	/// <summary>
	/// The result of picking a contact.
	/// </summary>
	public class ContactPickerResult
	{
		public ContactPickerResult(Contact contact)
		{
			this.Contact = contact;
		}

		/// <summary>
		/// A result built this way has a null Contact, while one built from a contact leaves
		/// IsCancelled false.
		/// </summary>
		public ContactPickerResult(bool isCancelled)
		{
			this.IsCancelled = isCancelled;
		}

		public Contact Contact { get; private set; }

		public bool IsCancelled { get; private set; }
	}
}
