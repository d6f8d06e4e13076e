/*
 * One turn status code, BlackTurn, with the value 2.
 */
namespace DAL.Workflow
{
    public enum TurnStatus
    {
        BlackTurn = 2
    }
}
