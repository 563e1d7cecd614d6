/*
 * Opens mail composition from plain fields or from a MailMessage, and reports a ComposeMailResult
 * through the callback.
 */
using System;

namespace Intersoft.Crosslight.Mobile
{
    public interface IMailService : IMobileComponentService
    {
        void ComposeMail(string to, string subject, string body, Action<ComposeMailResult> resultCallback);

        void ComposeMail(MailMessage mailMessage, Action<ComposeMailResult> resultCallback);
    }
}
