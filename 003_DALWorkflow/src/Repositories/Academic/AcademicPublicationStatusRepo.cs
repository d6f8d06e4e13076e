/*
 * Repository for Academic_PublicationStatus rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicPublicationStatusRepo : AcademicLookupRepo<Academic_PublicationStatus>, IAcademicPublicationStatusRepo<Academic_PublicationStatus>
    {
        public AcademicPublicationStatusRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
