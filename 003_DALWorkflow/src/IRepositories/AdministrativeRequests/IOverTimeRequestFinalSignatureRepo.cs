/*
 * Declares the final-signature stage of overtime requests. All ids here are long. Members save
 * final signatures, list them per request or per user, find the first sign for notification, check
 * or fetch a completed signature, and write a cost center back onto the request.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IOverTimeRequestFinalSignatureRepo : IDisposable
    {
        /// <summary>
        /// Unlike the other save members, there is no out parameter for the next signature id. The
        /// optional code list is of type long and defaults to null.
        /// </summary>
        int SaveOverTimeFinalSignatures(OverTimeRequestFinalSignature entity, List<long> overTimeRequestFinalSignatureCodes = null);
        PagingResult<OverTimeRequestFinalSignature> GetOverTimeRequestFinalSignaturesByUser(RequestSearchModel searchModel);
        List<OverTimeRequestFinalSignature> GetOverTimeRequestsFinalSignatures(long id);

        OverTimeRequestFinalSignature GetFinalSignatureById(long OverTimeRequestFinalSignatureCode);
        int GetCountByUser(int userId);
        List<OverTimeRequestFinalSignature> GetAll(long id);
        long GetSignatureIdForNotificationFirstSign(long RequestId);
        /// <summary>
        /// Returns a bool, while GetSignatureCodeDone returns the long code itself.
        /// </summary>
        bool CheckHaveAnySignatureDone(long overTimeRequestId);
        long GetSignatureCodeDone(long overTimeRequestId);
        /// <summary>
        /// costCenter is a string and overtimeEffectCode is a nullable int, so callers may pass
        /// null for the effect code.
        /// </summary>
        void UpdateCostCenterInRequest(long overTimeRequestId, string costCenter,int? overtimeEffectCode);
    }
}
