/*
 * Repository for committee requests. It adds to the shared academic request search a filter on the
 * CommitteeTypeCode of each Academic_Committee detail row.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicCommitteeRepo : AcademicRequestRepo<Academic_Committee>, IAcademicCommitteeRepo
    {
        public AcademicCommitteeRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// Cancel requests whose parent committee has this type are included too.
        /// </summary>
        public PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int committeeType)
        {
            return GetRequestsByDetail(search, p => p.CommitteeTypeCode == committeeType);
        }
    }
}
