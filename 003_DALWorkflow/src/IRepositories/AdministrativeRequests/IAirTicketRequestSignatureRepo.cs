/*
 * Declares signature handling for air ticket requests. It covers saving signatures, per-user paged
 * and counted signature lists, request history and step lookups. Signature ids mix int and long:
 * GetSignatureStepNumber and the first-sign lookup use long, while GetSignatureById and GetAll
 * take int.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IAirTicketRequestSignatureRepo : IDisposable
    {
        void SaveRequestSignatures(WF_AirTicketRequest entity);
        /// <summary>
        /// Returns an int and also hands back NextSigId through an out parameter, which the caller
        /// must declare. requestSignatureCodes is optional and defaults to null.
        /// </summary>
        int SaveSignature(WF_AirTicketRequestSignature entity, RequestType requestType, out long NextSigId, List<int> requestSignatureCodes = null);
        List<WF_AirTicketRequest> GetRequestHistory(RequestSearchModel requestSearchModel);
        /// <summary>
        /// The paged result holds signature rows, while GetRequestHistory returns a plain list of
        /// requests.
        /// </summary>
        PagingResult<WF_AirTicketRequestSignature> GetAirTicketRequestSignaturesByUser(RequestSearchModel searchModel);
        List<WF_AirTicketRequestSignature> GetAirTicketRequestsSignatures(int id);
        WF_AirTicketRequestSignature GetSignatureById(int airTicketRequestSignatureCode);
        int GetCountByUser(int userId);
        List<WF_AirTicketRequestSignature> GetAll(int id);
        /// <summary>
        /// Takes and returns long, although the other request lookups in this interface use int.
        /// </summary>
        long GetSignatureIdForNotificationFirstSign(long airTicketRequestId);
        /// <summary>
        /// Returns AirlinesCompany rows even though the interface is about signatures.
        /// </summary>
        List<AirlinesCompany> GetAirlinesCompanies();
        int GetSignatureStepNumber(long signatureCode);
    }
}
