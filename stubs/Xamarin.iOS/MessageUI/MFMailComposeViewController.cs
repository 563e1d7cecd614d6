// Stand-in for Apple's MessageUI mail composer (MFMailComposeViewController): it keeps the message it was given and,
// once shown, the user finishes it with the result a caller set; sent messages are recorded.
using System.Collections.Generic;
using Foundation;
using UIKit;

namespace MessageUI
{
    public enum MFMailComposeResult
    {
        Cancelled, Saved, Sent, Failed,
    }

    public class MFMailComposeViewControllerDelegate : NSObject
    {
        public virtual void Finished(MFMailComposeViewController controller, MFMailComposeResult result, NSError error) { }
    }

    public class MFMailComposeViewController : UINavigationController
    {
        private readonly List<NSData> attachments = new List<NSData>();

        /// <summary>
        /// Whether the device has a mail account; without one the composer fails.
        /// </summary>
        public static bool CanSendMail { get; set; }

        /// <summary>
        /// How the user finishes the message.
        /// </summary>
        public static MFMailComposeResult UserResult { get; set; }

        public static List<MFMailComposeViewController> SentMails { get; } = new List<MFMailComposeViewController>();

        public MFMailComposeViewControllerDelegate MailComposeDelegate { get; set; }
        public string[] ToRecipients { get; private set; }
        public string[] CcRecipients { get; private set; }
        public string[] BccRecipients { get; private set; }
        public string Subject { get; private set; }
        public string Body { get; private set; }
        public bool IsHtml { get; private set; }
        public NSData[] Attachments { get { return attachments.ToArray(); } }

        public void SetToRecipients(string[] recipients) { ToRecipients = recipients; }
        public void SetCcRecipients(string[] recipients) { CcRecipients = recipients; }
        public void SetBccRecipients(string[] recipients) { BccRecipients = recipients; }
        public void SetSubject(string subject) { Subject = subject; }
        public void SetMessageBody(string body, bool isHtml) { Body = body; IsHtml = isHtml; }
        public void AddAttachmentData(NSData attachment, string mimeType, string fileName) { attachments.Add(attachment); }

        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);
            MainThread.BeginInvoke(() =>
            {
                var result = CanSendMail ? UserResult : MFMailComposeResult.Failed;
                if (result == MFMailComposeResult.Sent) SentMails.Add(this);
                if (MailComposeDelegate != null)
                    MailComposeDelegate.Finished(this, result, CanSendMail ? null : new NSError(new NSString("MFMailComposeErrorDomain"), 1));
            });
        }
    }
}
