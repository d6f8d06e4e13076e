/*
 * Repository for Academic_RelevanceType rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicRelevanceTypeRepo : AcademicLookupRepo<Academic_RelevanceType>, IAcademicRelevanceTypeRepo<Academic_RelevanceType>
    {
        public AcademicRelevanceTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
