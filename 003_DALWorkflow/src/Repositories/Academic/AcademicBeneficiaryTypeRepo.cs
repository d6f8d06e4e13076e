/*
 * Repository for Academic_BeneficiaryType rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicBeneficiaryTypeRepo : AcademicLookupRepo<Academic_BeneficiaryType>, IAcademicBeneficiaryTypeRepo<Academic_BeneficiaryType>
    {
        public AcademicBeneficiaryTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
