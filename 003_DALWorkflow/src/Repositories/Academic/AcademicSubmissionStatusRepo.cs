/*
 * Repository for the submission status lookup. It adds no members and takes all its behaviour from
 * AcademicLookupRepo over the given WorkflowContext.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicSubmissionStatusRepo : AcademicLookupRepo<Academic_SubmissionStatus>, IAcademicSubmissionStatusRepo<Academic_SubmissionStatus>
    {
        public AcademicSubmissionStatusRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
