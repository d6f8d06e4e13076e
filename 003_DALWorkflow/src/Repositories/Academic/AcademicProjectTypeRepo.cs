/*
 * Repository for Academic_ProjectType rows; all reading and writing comes from AcademicLookupRepo,
 * which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicProjectTypeRepo : AcademicLookupRepo<Academic_ProjectType>, IAcademicProjectTypeRepo<Academic_ProjectType>
    {
        public AcademicProjectTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
