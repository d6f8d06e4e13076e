namespace SharedKernel
{
    /// <summary>
    /// Same numbers as DAL.Workflow.Languages, so a cast between the two keeps the language.
    /// </summary>
    public enum Language
    {
        Arabic = 1,
        English = 2
    }
}
