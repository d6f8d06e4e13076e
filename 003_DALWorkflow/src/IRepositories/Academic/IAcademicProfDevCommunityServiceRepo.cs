/*
 * Repository contract for professional development and community service requests: paged reads
 * take a RequestSearchModel, optionally with an integer service type, and single lookups return
 * WfMasterRequest records.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicProfDevCommunityServiceRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);

        PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int serviceType);

        WfMasterRequest GetById(int id);

        WfMasterRequest GetDetails(int id);

        WfMasterRequest GetWithOutSigById(int id);

        /// <summary>
        /// Add and Edit work on the Academic_ProfDevCommunityService entity, but Remove takes a
        /// WfMasterRequest.
        /// </summary>
        void Add(Academic_ProfDevCommunityService entity);

        void Edit(Academic_ProfDevCommunityService entity);

        void Remove(WfMasterRequest entity);
    }
}
