namespace DAL.Workflow
{
    public enum RequestTurns
    {
        First = 1,
        Second = 2
    }
}
