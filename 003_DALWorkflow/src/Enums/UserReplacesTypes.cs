namespace DAL.Workflow
{
    public enum UserReplacesTypes
    {
        NormalApproval = 1,
        StepApproval = 2
    }
}
