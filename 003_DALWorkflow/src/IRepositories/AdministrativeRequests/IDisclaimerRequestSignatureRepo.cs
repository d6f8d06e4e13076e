/*
 * Declares signature handling for disclaimer requests. A batch save takes a prepared list of
 * DisclaimerRequestSignature rows, and a single save reports the next signature id. Reads cover
 * per-user paging as DisclaimerRequestModel, per-request lists, lookup by id and step numbers.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IDisclaimerRequestSignatureRepo : IDisposable
    {
        /// <summary>
        /// Takes a prepared list of signature rows rather than a request entity.
        /// </summary>
        void SaveDisclaimerRequestSignFromReq(List<DisclaimerRequestSignature> entities);
        /// <summary>
        /// Returns an int and outputs nextSignId as a long. disclaimerRequestSignatureCodes is
        /// optional and defaults to null.
        /// </summary>
        int SaveDisclaimerSignatures(DisclaimerRequestSignature entity, out long nextSignId, List<int> disclaimerRequestSignatureCodes = null);
        PagingResult<DisclaimerRequestModel> GetDisclaimerRequestSignaturesByUser(RequestSearchModel searchModel);
        List<DisclaimerRequestSignature> GetDisclaimerRequestSignatures(int requestCode);
        /// <summary>
        /// The parameter is named unitNumber, whereas the matching method in the other signature
        /// repos takes a request id.
        /// </summary>
        long GetSignatureIdForNotificationFirstSign(long unitNumber);
        DisclaimerRequestSignature GetDisclaimerSignatureById(int disclaimerRequestSignatureCode);
        int GetCountByUser(int userId);
        int GetSignatureStepNumber(long signatureCode);
    }
}
