/*
 * Repository for Academic_RecurrenceType rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicRecurrenceTypeRepo : AcademicLookupRepo<Academic_RecurrenceType>, IAcademicRecurrenceTypeRepo<Academic_RecurrenceType>
    {
        public AcademicRecurrenceTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
