/*
 * Each new message starts with empty recipient and attachment lists, so callers can add to them
 * without null checks.
 */
using System.Collections.Generic;

namespace Intersoft.Crosslight.Mobile
{
	public partial class MailMessage
	{
		public MailMessage()
		{
			ToRecipients = new List<string>();
			CcRecipients = new List<string>();
			BccRecipients = new List<string>();
			Attachments = new List<MailAttachment>();
		}
	}
}
