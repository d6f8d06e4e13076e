/*
 * Repository for the thesis type lookup. It adds no members and takes all its behaviour from
 * AcademicLookupRepo over the given WorkflowContext.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicThesisTypeRepo : AcademicLookupRepo<Academic_ThesisType>, IAcademicThesisTypeRepo<Academic_ThesisType>
    {
        public AcademicThesisTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
