namespace DAL.Workflow
{
    public enum TrackTurns
    {
        Current = 1,
        Next = 2
    }
}
