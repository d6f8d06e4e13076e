/*
 * A single mail code, SendingMail, with the value 1.
 */
namespace DAL.Workflow
{
    public enum Emails
    {
        SendingMail = 1
    }
}
