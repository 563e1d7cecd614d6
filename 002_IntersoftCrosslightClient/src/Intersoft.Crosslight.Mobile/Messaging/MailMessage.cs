/*
 * Holds an email's recipients, subject, body, HTML flag and attachments. Each constructor overload
 * delegates to the one with fewer parameters before setting its extra value. Recipient lists and
 * attachments are exposed as plain sequences and grow only through the Add methods, where
 * AddAttachment alone copies a sequence that cannot grow.
 */
using System.Collections;
using System.Collections.Generic;

namespace Intersoft.Crosslight.Mobile
{
	public partial class MailMessage
	{
		public MailMessage( string to, string subject, string body ) : this()
		{
			AddToRecipient( to );
			Subject = subject;
			Body = body;
		}

		public MailMessage( string to, string subject, string body, bool isHTML ) :
			this( to, subject, body )
		{
			IsHTML = isHTML;
		}

		public MailMessage( string to, string subject, string body, bool isHTML, IEnumerable<MailAttachment> attachments ) :
			this( to, subject, body, isHTML )
		{
			// Stores the caller's sequence itself, not a copy; AddAttachment swaps it for a copy
			// only when it cannot be added to.
			Attachments = attachments;
		}

		private IEnumerable<string> toRecipients;
		public IEnumerable<string> ToRecipients
		{
			get
			{
				return this.toRecipients;
			}
			private set
			{
				this.toRecipients = value;
			}
		}

		private IEnumerable<string> ccRecipients;
		public IEnumerable<string> CcRecipients
		{
			get
			{
				return this.ccRecipients;
			}
			private set
			{
				this.ccRecipients = value;
			}
		}

		private IEnumerable<string> bccRecipients;
		public IEnumerable<string> BccRecipients
		{
			get
			{
				return this.bccRecipients;
			}
			private set
			{
				this.bccRecipients = value;
			}
		}

		private string subject;
		public string Subject
		{
			get
			{
				return this.subject;
			}
			set
			{
				this.subject = value;
			}
		}

		private string body;
		public string Body
		{
			get
			{
				return this.body;
			}
			set
			{
				this.body = value;
			}
		}

		private bool isHTML;
		public bool IsHTML
		{
			get
			{
				return this.isHTML;
			}
			set
			{
				this.isHTML = value;
			}
		}

		private IEnumerable<MailAttachment> attachments;
		public IEnumerable<MailAttachment> Attachments
		{
			get
			{
				return this.attachments;
			}
			private set
			{
				this.attachments = value;
			}
		}
		
		/// <summary>
		/// Casts the stored sequence to the non-generic IList, so ToRecipients must hold a growable
		/// list: a non-IList throws InvalidCastException, and a fixed-size or read-only one throws
		/// NotSupportedException from Add.
		/// </summary>
		public void AddToRecipient( string recipient )
		{
			((IList)ToRecipients).Add( recipient );
		}

		/// <summary>
		/// Same cast rule as AddToRecipient, applied to CcRecipients; AddBccRecipient does the same
		/// for BccRecipients.
		/// </summary>
		public void AddCcRecipient( string recipient )
		{
			((IList)CcRecipients).Add( recipient );
		}

		public void AddBccRecipient( string recipient )
		{
			((IList)BccRecipients).Add( recipient );
		}

		public void AddAttachment( MailAttachment attachment )
		{
			IList list = Attachments as IList;
			// Example: an array of two attachments is an IList with IsFixedSize true, so it is
			// copied into a List of two and stored back in Attachments, then the new item makes
			// three while the caller's array stays unchanged.
			if ( list == null || list.IsFixedSize || list.IsReadOnly )
			{
				list = new List<MailAttachment>( Attachments );
				Attachments = (IEnumerable<MailAttachment>)list;
			}
			list.Add( attachment );
		}
	}
}
