/*
 * Pages academic master requests whose structure, institution, capacity-building or expansion
 * detail row has a given ActivityTypeCode. It passes that predicate to the inherited
 * GetRequestsByDetail; everything else comes from AcademicRequestRepo.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicStructInstCapBuildExpansionRepo : AcademicRequestRepo<Academic_StructInstCapBuildExpansion>, IAcademicStructInstCapBuildExpansionRepo
    {
        public AcademicStructInstCapBuildExpansionRepo(WorkflowContext context) : base(context)
        {
        }

        public PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int activityTypeCode)
        {
            return GetRequestsByDetail(search, p => p.ActivityTypeCode == activityTypeCode);
        }
    }
}
