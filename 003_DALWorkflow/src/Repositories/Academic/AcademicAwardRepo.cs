/*
 * Repository for award requests. It adds to the shared academic request search a filter on the
 * AwardTypeCode of each request's Academic_Award detail row.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicAwardRepo : AcademicRequestRepo<Academic_Award>, IAcademicAwardRepo
    {
        public AcademicAwardRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// Cancel requests whose parent award has this type are returned as well.
        /// </summary>
        public PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int awardType)
        {
            return GetRequestsByDetail(search, p => p.AwardTypeCode == awardType);
        }
    }
}
