/*
 * Repository for the school title type lookup. It adds no members and takes all its behaviour from
 * AcademicLookupRepo over the given WorkflowContext.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicSchoolTitleTypeRepo : AcademicLookupRepo<Academic_SchoolTitleType>, IAcademicSchoolTitleTypeRepo<Academic_SchoolTitleType>
    {
        public AcademicSchoolTitleTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
