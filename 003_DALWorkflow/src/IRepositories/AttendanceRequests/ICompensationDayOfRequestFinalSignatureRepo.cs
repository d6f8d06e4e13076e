/*
 * Declares the final-signature stage of compensation day-off requests. It covers saving a final
 * signature, a user's paged list and count, reads by request or signature id, and the previous
 * final signature. It also covers checks for completed signatures and writing a cost center string
 * onto the request.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using DAL.Workflow.Entities.AttendanceRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    public interface ICompensationDayOfRequestFinalSignatureRepo
    {
        /// <summary>
        /// Unlike the SaveSignature members of the other signature contracts, it takes no
        /// RequestType; it returns an int, reports the following signature id through nextSignId,
        /// and its code list defaults to null.
        /// </summary>
        int SaveCompensationRequestFinalSignatures(CompensationRequestFinalDayRestSignature entity, out long nextSignId, List<long> compensationRequestFinalSignatureCodes = null);
        PagingResult<CompensationRequestFinalDayRestSignature> GetCompensationRequestFinalSignaturesByUser(RequestSearchModel searchModel);
        List<CompensationRequestFinalDayRestSignature> GetCompensationRequestsFinalSignatures(long id);
        CompensationRequestFinalDayRestSignature GetFinalSignatureById(long OverTimeRequestFinalSignatureCode);
        int GetCountByUser(int userId);
        long GetSignatureIdForNotificationFirstSign(long RequestId);
        List<CompensationRequestFinalDayRestSignature> GetAll(long id);
        /// <summary>
        /// The values are compensation request ids.
        /// </summary>
        bool CheckHaveAnySignatureDone(long compensationRequestForADayOfRestId);
        long GetSignatureCodeDone(long compensationRequestForADayOfRestId);
        void UpdateCostCenterInRequest(long compensationRequestForADayOfRestId, string costCenter);
        long GetCodeSignatureDone(long compensationRequestForADayOfRestId);
        CompensationRequestFinalDayRestSignature GetCompensationRequestFinalSignaturePrevious(long id);
    }
}
