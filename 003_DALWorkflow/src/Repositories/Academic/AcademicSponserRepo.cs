/*
 * Pages academic master requests whose sponsor detail row has a given FundStatusCode. It passes
 * that predicate to the inherited GetRequestsByDetail; everything else comes from
 * AcademicRequestRepo.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicSponserRepo : AcademicRequestRepo<Academic_Sponser>, IAcademicSponserRepo
    {
        public AcademicSponserRepo(WorkflowContext context) : base(context)
        {
        }

        public PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int fundStatusCode)
        {
            return GetRequestsByDetail(search, p => p.FundStatusCode == fundStatusCode);
        }
    }
}
