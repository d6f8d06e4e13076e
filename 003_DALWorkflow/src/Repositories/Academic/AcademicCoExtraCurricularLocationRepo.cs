/*
 * Repository for Academic_CoExtraCurricularLocation rows; all reading and writing is inherited
 * from AcademicLookupRepo, which looks rows up by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicCoExtraCurricularLocationRepo : AcademicLookupRepo<Academic_CoExtraCurricularLocation>, IAcademicCoExtraCurricularLocationRepo<Academic_CoExtraCurricularLocation>
    {
        public AcademicCoExtraCurricularLocationRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
