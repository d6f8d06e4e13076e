namespace DAL.Workflow
{
    /// <summary>Turn of a new signature row: 0 the first signer's turn, 2 waiting.</summary>
    public enum SignatureTurns
    {
        Main = 0,
        Minor = 2
    }
}
