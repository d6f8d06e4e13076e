/*
 * Declares the signature side of combined vacation requests: saving one signature step or all of a
 * request's signatures, reading history and a user's paged signature list, and looking up
 * signatures by one request id or by several. It extends IDisposable.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.AttendanceRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    public interface ICombinedVacationsRequestSignatureRepo: IDisposable
    {
        void SaveRequestSignatures(VacationRequest entity);
        /// <summary>
        /// Returns an int and hands back the following signature id through nextSignId; the list of
        /// long signature codes defaults to null.
        /// </summary>
        int SaveSignature(VacationRequestSignature entity, RequestType requestType, out long nextSignId, List<long> VacationRequestSignatureCode= null);
        List<VacationRequest> GetRequestHistory(RequestSearchModel requestSearchModel);
        VacationRequest GetVacationRequestById(long id);
        PagingResult<VacationRequestSignature> GetCombinedVacationsRequestSignatureByUser(RequestSearchModel searchModel);
        List<VacationRequestSignature> GetCombinedVacationsRequestSignature(long id);
        /// <summary>
        /// Accepts several vacation request ids at once, unlike the single-id overload above.
        /// </summary>
        List<VacationRequestSignature> GetCombinedVacationsRequestSignatureByRequestId(List<long> vacationRequestIdz);
        VacationRequestSignature GetSignatureById(long VacationRequestSignatureCode);
        int GetCountByUser(int userId);
        long GetSignatureIdForNotificationFirstSign(long RequestId);
        List<VacationRequestSignature> GetAll(long id);
        bool CheckSignatureIfDontHaveOldActionTaked(long vacationRequestSignatureId);
    }
}
