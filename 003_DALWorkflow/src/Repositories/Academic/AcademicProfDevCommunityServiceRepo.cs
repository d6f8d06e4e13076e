/*
 * Repository for professional development and community service requests. It adds to the shared
 * academic request search a filter on the ProfDevCommunityServiceTypeCode of each detail row.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicProfDevCommunityServiceRepo : AcademicRequestRepo<Academic_ProfDevCommunityService>, IAcademicProfDevCommunityServiceRepo
    {
        public AcademicProfDevCommunityServiceRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// Matching requests come back with any cancel requests whose parent service has that type
        /// code.
        /// </summary>
        public PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int serviceType)
        {
            return GetRequestsByDetail(search, p => p.ProfDevCommunityServiceTypeCode == serviceType);
        }
    }
}
