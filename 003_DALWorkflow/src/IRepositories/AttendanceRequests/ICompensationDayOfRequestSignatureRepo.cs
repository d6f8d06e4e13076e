/*
 * Declares the regular signature stage of compensation day-off requests: saving a single signature
 * step or every signature of a request, request history, a user's paged list and count, and reads
 * by request or signature id. It does not extend IDisposable.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using DAL.Workflow.Entities.AttendanceRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    public interface ICompensationDayOfRequestSignatureRepo
    {
        void SaveRequestSignatures(CompensationRequestForADayOfRest entity);
        /// <summary>
        /// Returns an int and reports the following signature id through nextSignId; the list of
        /// long signature codes is optional and defaults to null.
        /// </summary>
        int SaveSignature(CompensationRequestForADayOfRestSignature entity, RequestType requestType, out long nextSignId, List<long> compensationDayOfSignatureCodes = null);
        List<CompensationRequestForADayOfRest> GetRequestHistory(RequestSearchModel requestSearchModel);
        PagingResult<CompensationRequestForADayOfRestSignature> GetCompensationDayOfRequestSignaturesByUser(RequestSearchModel searchModel);
        List<CompensationRequestForADayOfRestSignature> GetCompensationRequestsSignatures(long id);
        CompensationRequestForADayOfRestSignature GetSignatureById(long compensationDayOfRequestSignatureCode);
        int GetCountByUser(int userId);
        long GetSignatureIdForNotificationFirstSign(long RequestId);
        List<CompensationRequestForADayOfRestSignature> GetAll(long id);
    }
}
