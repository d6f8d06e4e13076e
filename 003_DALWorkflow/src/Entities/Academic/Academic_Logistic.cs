/*
 * Partial entity class with a readable and settable integer LogisticCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_Logistic
    {
        public int LogisticCode { get; set; }
    }
}
