/*
 * Declares the signature side of resignation requests: saving one signature step or all of a
 * request's signatures, reading history and a user's paged signature list, and counting or
 * locating signatures. It extends IDisposable, so whoever holds it should dispose it after use.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IResignationRequestSignatureRepo : IDisposable
    {
        void SaveRequestSignatures(ResignationRequest entity);
        /// <summary>
        /// Returns an int and reports the following signature id through nestSignId; the list of
        /// int signature codes is optional and defaults to null.
        /// </summary>
        int SaveSignature(ResignationRequestSignature entity, RequestType requestType, out long nestSignId, List<int> requestSignatureCodes = null);
        List<ResignationRequest> GetRequestHistory(RequestSearchModel requestSearchModel);
        PagingResult<ResignationRequestSignature> GetResignationRequestSignaturesByUser(RequestSearchModel searchModel);
        List<ResignationRequestSignature> GetResignationRequestsSignatures(int id);
        ResignationRequestSignature GetSignatureById(int resignationRequestSignatureCode);
        int GetCountByUser(int userId);
        long GetSignatureIdForNotificationFirstSign(long RequestId);
        List<ResignationRequestSignature> GetAll(int id);
        int GetSignatureStepNumber(long signatureCode);
    }
}
