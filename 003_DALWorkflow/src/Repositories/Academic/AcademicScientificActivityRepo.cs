/*
 * Pages academic master requests whose scientific-activity detail row has a given type code. It
 * passes a predicate on ScientificActivityTypeCode to the inherited GetRequestsByDetail;
 * everything else comes from AcademicRequestRepo.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicScientificActivityRepo : AcademicRequestRepo<Academic_ScientificActivity>, IAcademicScientificActivityRepo
    {
        public AcademicScientificActivityRepo(WorkflowContext context) : base(context)
        {
        }

        public PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int scientificActivityType)
        {
            return GetRequestsByDetail(search, p => p.ScientificActivityTypeCode == scientificActivityType);
        }
    }
}
