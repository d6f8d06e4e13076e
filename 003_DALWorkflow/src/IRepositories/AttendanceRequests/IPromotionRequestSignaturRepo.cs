/*
 * Declares the signature side of promotion requests: saving one signature step or all of a
 * request's signatures, request history, a user's paged list and count, and reads by request or
 * signature id. It extends IDisposable, so the holder disposes it after use.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.FinancialRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    public interface IPromotionRequestSignaturRepo : IDisposable
    {
        void SaveRequestSignatures(PromotionRequest entity);
        /// <summary>
        /// Returns an int and reports the following signature id through nextSignId; the optional
        /// list of long ids defaults to null.
        /// </summary>
        int SaveSignature(PromotionRequestSignature entity, RequestType requestType, out long nextSignId, List<long> promotionRequestSignatureId = null);
        List<PromotionRequest> GetRequestHistory(RequestSearchModel requestSearchModel);
        PagingResult<PromotionRequestSignature> GetPromotionRequestSignatureByUser(RequestSearchModel searchModel);
        List<PromotionRequestSignature> GetPromotionRequestSignature(long id);
        /// <summary>
        /// The lookup key is a promotion signature code.
        /// </summary>
        PromotionRequestSignature GetSignatureById(long signatureCode);
        long GetSignatureIdForNotificationFirstSign(long RequestId);
        int GetCountByUser(int userId);
        List<PromotionRequestSignature> GetAll(long id);
    }
}
