/*
 * Entity for a security privilege, holding only its integer code.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class SecurityPrivilege
    {
        public int SecurityPrivilegeCode { get; set; }
    }
}
