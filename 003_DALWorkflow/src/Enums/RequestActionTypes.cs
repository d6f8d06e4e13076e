/*
 * One action type code, Send, equal to 1.
 */
namespace DAL.Workflow
{
    public enum RequestActionTypes
    {
        Send = 1
    }
}
