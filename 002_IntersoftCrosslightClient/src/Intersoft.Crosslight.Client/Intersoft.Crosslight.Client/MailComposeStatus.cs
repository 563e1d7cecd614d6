/*
 * Mail compose outcomes: Cancelled, Saved, Sent and Failed, numbered 0 to 3.
 */
namespace Intersoft.Crosslight
{
    public enum MailComposeStatus
    {
        Cancelled,
        Saved,
        Sent,
        Failed
    }
}
