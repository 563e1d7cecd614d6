/*
 * Reports how composing a mail ended, as a status plus, on failure, the exception behind it.
 */
using System;

namespace Intersoft.Crosslight.Mobile
{
	public class ComposeMailResult
	{
		public ComposeMailResult( MailComposeStatus status )
		{
			Status = status;
		}

		/// <summary>
		/// Forces Status to Failed, so an error result never carries any other status.
		/// </summary>
		public ComposeMailResult( Exception error )
		{
			Status = MailComposeStatus.Failed;
			Error = error;
		}
		
		private MailComposeStatus status;

        public MailComposeStatus Status
		{
			get
			{
				return this.status;
			}
			private set
			{
				this.status = value;
			}
		}
		
		private Exception error;

        public Exception Error
		{
			get
			{
				return this.error;
			}
			private set
			{
				this.error = value;
			}
		}
	}
}
