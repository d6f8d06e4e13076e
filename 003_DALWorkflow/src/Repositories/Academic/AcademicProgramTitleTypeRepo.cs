/*
 * Repository for Academic_ProgramTitleType rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicProgramTitleTypeRepo : AcademicLookupRepo<Academic_ProgramTitleType>, IAcademicProgramTitleTypeRepo<Academic_ProgramTitleType>
    {
        public AcademicProgramTitleTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
