/*
 * One action code, Send, with the value 1.
 */
namespace DAL.Workflow
{
    public enum RequestAction
    {
        Send = 1
    }
}
