/*
 * Repository contract for co- and extra-curricular activity requests: paged reads take a
 * RequestSearchModel, optionally with an integer activity type, and single lookups by id return
 * WfMasterRequest records.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicCoExtraCurricularActivityRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);

        PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int activityType);

        WfMasterRequest GetById(int id);

        WfMasterRequest GetDetails(int id);

        WfMasterRequest GetWithOutSigById(int id);

        /// <summary>
        /// Add and Edit work on the Academic_CoExtraCurricularActivity entity, but Remove takes a
        /// WfMasterRequest.
        /// </summary>
        void Add(Academic_CoExtraCurricularActivity entity);

        void Edit(Academic_CoExtraCurricularActivity entity);

        void Remove(WfMasterRequest entity);
    }
}
