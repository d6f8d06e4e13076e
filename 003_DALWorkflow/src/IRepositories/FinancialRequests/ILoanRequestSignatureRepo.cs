/*
 * Describes signature storage for loan requests, returning LoanRequestSignature rows by request,
 * by user, paged or counted, and saving signatures for a LoanRequest.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.FinancialRequests
{
    public interface ILoanRequestSignatureRepo : IDisposable
    {
        void SaveRequestSignatures(LoanRequest entity);
        /// <summary>
        /// Implementations must assign nextSignId before returning; loanRequestSignatureCodes
        /// defaults to null, so callers may omit it.
        /// </summary>
        int SaveSignature(LoanRequestSignature entity, RequestType requestType, out long nextSignId, List<long> loanRequestSignatureCodes = null);

        List<LoanRequest> GetRequestHistory(RequestSearchModel requestSearchModel);
        PagingResult<LoanRequestSignature> GetLoanRequestSignaturesByUser(RequestSearchModel searchModel);
        List<LoanRequestSignature> GetLoanRequestsSignatures(long id);
        LoanRequestSignature GetSignatureById(long loanRequestSignatureId);
        int GetCountByUser(int userId);
        long GetSignatureIdForNotificationFirstSign(long RequestId);

        List<LoanRequestSignature> GetAll(long id);
    }
}
