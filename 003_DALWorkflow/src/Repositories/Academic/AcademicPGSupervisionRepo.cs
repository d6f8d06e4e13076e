/*
 * Repository for postgraduate supervision requests. It adds to the shared academic request search
 * a filter on the InstituteCode of each Academic_Pgsupervision detail row.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicPGSupervisionRepo : AcademicRequestRepo<Academic_Pgsupervision>, IAcademicPGSupervisionRepo
    {
        public AcademicPGSupervisionRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// Cancel requests whose parent supervision has this institute are returned too.
        /// </summary>
        public PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int instituteCode)
        {
            return GetRequestsByDetail(search, p => p.InstituteCode == instituteCode);
        }
    }
}
