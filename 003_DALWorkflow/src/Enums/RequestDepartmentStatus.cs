namespace DAL.Workflow
{
    /// <summary>DepartmentApproval code of a request still awaiting its signers.</summary>
    public enum RequestDepartmentStatus
    {
        القطاع_موافقة = 0
    }
}
