/*
 * Declares the signature side of fingerprint requests: saving one signature step or all of a
 * request's signatures, request history, a user's paged list and count, and reads by request or
 * signature id. It extends IDisposable, so the holder disposes it after use.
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
    public interface IFingerPrintRequestSignatureRepo: IDisposable
    {
        void SaveRequestSignatures(FingerPrintRequest entity);
        /// <summary>
        /// Returns an int, gives the following signature id through nextSignId, and takes an
        /// optional list of long ids that defaults to null.
        /// </summary>
        int SaveSignature(FingerPrintRequestSignature entity, RequestType requestType, out long nextSignId, List<long> FingerPrintRequestSignatureId = null);
        List<FingerPrintRequest> GetRequestHistory(RequestSearchModel requestSearchModel);
        PagingResult<FingerPrintRequestSignature> GetFingerPrintRequestSignatureByUser(RequestSearchModel searchModel);
        List<FingerPrintRequestSignature> GetFingerPrintRequestSignature(long id);
        /// <summary>
        /// The lookup key is a fingerprint signature code.
        /// </summary>
        FingerPrintRequestSignature GetSignatureById(long signatureCode);
        long GetSignatureIdForNotificationFirstSign(long  fingerPrintRequestId);
        int GetCountByUser(int userId);
        List<FingerPrintRequestSignature> GetAll(long id);
    }
}
