/*
 * Describes signature storage for new-employees requests, saving signatures and returning
 * WF_NewEmployeesRequestSignature rows by request, by id, by user or as a count.
 */
using DAL.Workflow.Entities.RecruitRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.IRepositories.RecruitRequests
{
    public interface INewEmployeesRequestSignatureRepo : IDisposable
    {
        void SaveRequestSignatures(WF_NewEmployeesRequest entity);
        /// <summary>
        /// Implementations must assign nextSignId before returning; the trailing list defaults to
        /// null, so callers may omit it.
        /// </summary>
        int SaveSignature(WF_NewEmployeesRequestSignature entity, RequestType requestType, out long nextSignId, List<long> newEmployeesRequestSignatureCode = null);

        PagingResult<WF_NewEmployeesRequestSignature> GetNewEmployeesRequestsByUser(RequestSearchModel searchModel);
        /// <summary>
        /// Returns IQueryable rather than the PagingResult above, so callers can add their own
        /// filtering or paging before the query runs.
        /// </summary>
        IQueryable<WF_NewEmployeesRequestSignature> GetNewEmployeesRequestsByUserForWeb(RequestSearchModel searchModel);
        List<WF_NewEmployeesRequestSignature> GetNewEmployeesRequestSignature(long id);
        WF_NewEmployeesRequestSignature GetSignatureById(long newEmployeesRequestSignatureCode);
        long GetSignatureIdForNotificationFirstSign(long RequestId);
        void CancelNewEmployeesRequest(WF_NewEmployeesRequest newEmployeesRequest);
        List<WF_NewEmployeesRequestSignature> GetAll(long id);
        int GetCountByUser(int userId);


    }
}
