/*
 * Repository contract for committee requests: paged reads take a RequestSearchModel, optionally
 * with an integer committee type, and single lookups by id return WfMasterRequest records.
 */
namespace DAL.Workflow.IRepositories.Academic
{
    using DAL.Workflow.Entities;
    using DAL.Workflow.Entities.Academic;
    using DAL.Workflow.Models;
    using DALTATO.ExtensionMethods.Paging;

    public interface IAcademicCommitteeRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);

        PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int committeeType);

        WfMasterRequest GetById(int id);

        WfMasterRequest GetDetails(int id);

        WfMasterRequest GetWithOutSigById(int id);

        /// <summary>
        /// Add and Edit take the Academic_Committee entity itself, while Remove takes a
        /// WfMasterRequest.
        /// </summary>
        void Add(Academic_Committee entity);

        void Edit(Academic_Committee entity);

        void Remove(WfMasterRequest entity);
    }
}
