namespace DAL.Workflow
{
    public enum WFRequestTypes
    {
        forHousingEmployee = 49,
        forIntroductionLetter = 20
    }
}
