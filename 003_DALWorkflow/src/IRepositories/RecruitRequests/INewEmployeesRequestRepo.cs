/*
 * Describes storage for WF_NewEmployeesRequest entries keyed by long ids, with a paged search,
 * three reads, writes, signature saving, cancellation, a check query, and staff replacement
 * details.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.RecruitRequests
{
    public interface INewEmployeesRequestRepo
    {
        PagingResult<WF_NewEmployeesRequest> GetAll(RequestSearchModel search);
        WF_NewEmployeesRequest GetById(long id);
        WF_NewEmployeesRequest GetDetails(long id);
        WF_NewEmployeesRequest GetWithOutSigById(long id);

        void SetBaseRequestCanceled(long NewEmployeesRequestId);

        void Add(WF_NewEmployeesRequest entity);
        void Edit(WF_NewEmployeesRequest entity);
        void Remove(WF_NewEmployeesRequest entity);
        void SaveRequestSignatures(WF_NewEmployeesRequest entity);
        bool TrackCanceledExist(long requestCode);
        /// <summary>
        /// Takes an int request code, unlike the long ids the other methods use.
        /// </summary>
        List<WF_StaffReplacement> GetStaffReplacementDetails(int NewEmployeesRequestCode);
    }
}
