/*
 * Repository contract for postgraduate supervision requests: paged reads take a
 * RequestSearchModel, optionally with an integer institute code, and single lookups by id return
 * WfMasterRequest records.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicPGSupervisionRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);

        PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int instituteCode);

        WfMasterRequest GetById(int id);

        WfMasterRequest GetDetails(int id);

        WfMasterRequest GetWithOutSigById(int id);

        /// <summary>
        /// Add and Edit take the Academic_Pgsupervision entity itself, while Remove takes a
        /// WfMasterRequest.
        /// </summary>
        void Add(Academic_Pgsupervision entity);

        void Edit(Academic_Pgsupervision entity);

        void Remove(WfMasterRequest entity);
    }
}
