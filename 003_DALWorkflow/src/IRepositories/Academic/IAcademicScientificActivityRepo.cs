/*
 * Declares access to scientific activity requests. Reads return WfMasterRequest, paged or by int
 * id, and writes go through Academic_ScientificActivity, while removal takes the master request.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicScientificActivityRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        /// <summary>
        /// The int activity type filters the paged search.
        /// </summary>
        PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int scientificActivityType);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(Academic_ScientificActivity entity);
        void Edit(Academic_ScientificActivity entity);
        void Remove(WfMasterRequest entity);
    }
}
