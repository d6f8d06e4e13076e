/*
 * Declares the signature side of penalty requests: saving one signature step or all of a request's
 * signatures, request history, a user's paged list and count, reads by request or signature id,
 * and a signature's step number. It extends IDisposable.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.AdministrativeRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    public interface IPenaltyRequestSignaturesRepo: IDisposable
    {
        void SaveRequestSignatures(PenaltyRequest entity);
        int SaveSignature(PenaltyRequestSignature entity, RequestType requestType, out long nextSignId, List<long> PenaltyRequestSignatureCode = null);
        List<PenaltyRequest> GetRequestHistory(RequestSearchModel requestSearchModel);
        PagingResult<PenaltyRequestSignature> GetPenaltyRequestSignatureByUser(RequestSearchModel searchModel);
        List<PenaltyRequestSignature> GetPenaltyRequestSignature(long id);
        /// <summary>
        /// Takes an int signature code while the other lookups here take long ids, so a caller
        /// holding a long must narrow it.
        /// </summary>
        PenaltyRequestSignature GetSignatureById(int PenaltyRequestSignatureCode);
        long GetSignatureIdForNotificationFirstSign(long RequestId);
        int GetCountByUser(int userId);
        List<PenaltyRequestSignature> GetAll(long id);
        int GetSignatureStepNumber(long signatureCode);
    }
}
