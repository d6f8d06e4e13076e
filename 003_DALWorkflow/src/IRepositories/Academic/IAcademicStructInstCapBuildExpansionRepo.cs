/*
 * Declares access to StructInstCapBuildExpansion requests. Reads return WfMasterRequest, paged or
 * by int id. Add and Edit take the Academic_StructInstCapBuildExpansion detail, and Remove takes
 * the master.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicStructInstCapBuildExpansionRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        /// <summary>
        /// activityTypeCode is the int filter applied to the paged search.
        /// </summary>
        PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int activityTypeCode);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(Academic_StructInstCapBuildExpansion entity);
        void Edit(Academic_StructInstCapBuildExpansion entity);

        void Remove(WfMasterRequest entity);
    }
}
