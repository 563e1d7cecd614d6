/*
 * Presents the system mail composer filled from a MailMessage and reports the outcome through an
 * optional callback. The string overload wraps its arguments in a MailMessage and forwards them.
 * The main overload checks that mail can be sent, builds the composer with a private delegate that
 * holds the callback, and presents it from the view controller found for Owner. The delegate later
 * turns the composer's result or error into a ComposeMailResult and dismisses the composer.
 */
using System;
using System.Linq;

using Foundation;
using MessageUI;
using UIKit;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.iOS.MobileServices
{
	public class MailService : IOSMobileComponentServiceBase, IMailService
    {
		private class InternalMailComposeDelegate : MFMailComposeViewControllerDelegate
        {
			Action<ComposeMailResult> resultCallback;

			public InternalMailComposeDelegate(Action<ComposeMailResult> resultCallback)
			{
				this.resultCallback = resultCallback;
			}

            public override void Finished(MFMailComposeViewController controller, MFMailComposeResult result, NSError error)
            {
				if (resultCallback != null)
				{
					// An error takes precedence over the result. Otherwise the result's name is
					// parsed into MailComposeStatus, so the two enums must share member names or
					// Enum.Parse throws.
					if (error != null) resultCallback(new ComposeMailResult(new Exception(error.LocalizedDescription)));
					else resultCallback(new ComposeMailResult((MailComposeStatus)Enum.Parse(typeof(MailComposeStatus), result.ToString())));
				}

                // Dismissal happens whether or not a callback was supplied.
                controller.DismissViewController(true, null);
            }
        }

        public override bool IsSupported()
        {
            return true;
        }

        public void ComposeMail(string to, string subject, string body, Action<ComposeMailResult> resultCallback)
        {
			MailMessage message = new MailMessage(to, subject, body);
			ComposeMail(message, resultCallback);
        }

        public void ComposeMail(MailMessage message, Action<ComposeMailResult> resultCallback)
        {
            if (!MFMailComposeViewController.CanSendMail)
            {
                // When the device cannot send mail, the callback receives an exception result and
                // no composer is shown.
                if (resultCallback != null) resultCallback(new ComposeMailResult(new Exception("Mail services are not available on this device.")));
                return;
            }

            var composeMailController = new MFMailComposeViewController();
			composeMailController.MailComposeDelegate = new InternalMailComposeDelegate(resultCallback);
			composeMailController.SetToRecipients(message.ToRecipients.ToArray());

			composeMailController.SetCcRecipients(message.CcRecipients.ToArray());
			composeMailController.SetBccRecipients(message.BccRecipients.ToArray());

			// An empty subject or body is left unset rather than passed to the composer.
			if (!string.IsNullOrEmpty(message.Subject)) composeMailController.SetSubject(message.Subject);
			if (!string.IsNullOrEmpty(message.Body)) composeMailController.SetMessageBody(message.Body, message.IsHTML);

			foreach (MailAttachment attachment in message.Attachments)
				composeMailController.AddAttachmentData(NSData.FromArray(attachment.Data), attachment.MimeType, attachment.FileName);

			UIViewController dispatchViewController = DispatchViewController(Owner);
			dispatchViewController.PresentViewController(composeMailController, true, null);
        }
    }
}
