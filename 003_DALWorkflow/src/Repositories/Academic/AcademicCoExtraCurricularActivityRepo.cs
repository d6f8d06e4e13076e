/*
 * Repository for co- and extra-curricular activity requests. It extends the shared academic
 * request search with a filter on the CurricularActivityTypeCode of each
 * Academic_CoExtraCurricularActivity detail row.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicCoExtraCurricularActivityRepo : AcademicRequestRepo<Academic_CoExtraCurricularActivity>, IAcademicCoExtraCurricularActivityRepo
    {
        public AcademicCoExtraCurricularActivityRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// Matching requests come back with any cancel requests whose parent has that activity
        /// type.
        /// </summary>
        public PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int activityType)
        {
            return GetRequestsByDetail(search, p => p.CurricularActivityTypeCode == activityType);
        }
    }
}
