/*
 * Repository for Academic_PublicationType rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicPublicationTypeRepo : AcademicLookupRepo<Academic_PublicationType>, IAcademicPublicationTypeRepo<Academic_PublicationType>
    {
        public AcademicPublicationTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
