/*
 * Declares the regular signature stage of overtime requests with long ids. It saves signatures,
 * lists them per request or per user with paging, counts them per user, returns request history
 * and step numbers, and finds the first sign for notification.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IOverTimeRequestSignatureRepo : IDisposable
    {
        void SaveRequestSignatures(OverTimeRequest entity);
        /// <summary>
        /// Returns an int and outputs nextSignId as a long. The optional code list is of type long
        /// and defaults to null.
        /// </summary>
        int SaveSignature(OverTimeRequestSignature entity, RequestType requestType, out long nextSignId, List<long> overTimeRequestSignatureCodes = null);
        List<OverTimeRequest> GetRequestHistory(RequestSearchModel requestSearchModel);
        long GetSignatureIdForNotificationFirstSign(long RequestId);
        /// <summary>
        /// The paged result holds signature rows, while GetRequestHistory returns a plain list of
        /// requests.
        /// </summary>
        PagingResult<OverTimeRequestSignature> GetOverTimeRequestSignaturesByUser(RequestSearchModel searchModel);
        List<OverTimeRequestSignature> GetOverTimeRequestsSignatures(long id);
        OverTimeRequestSignature GetSignatureById(long overTimeRequestSignatureCode);
        int GetCountByUser(int userId);
        List<OverTimeRequestSignature> GetAll(long id);

        int GetSignatureStepNumber(long signatureCode);
    }
}
