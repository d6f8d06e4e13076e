/*
 * Describes signature storage for new-hire requests keyed by int ids: saving, history search,
 * per-user paged and counted reads, and per-request listings.
 */
using DAL.Workflow.Entities.RecruitRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;


namespace DAL.Workflow.IRepositories.RecruitRequests
{
    public interface INewHireRequestSignatureRepo : IDisposable
    {
        void SaveRequestSignatures(WF_NewHireRequest entity);
        /// <summary>
        /// Unlike the loan and new-employees signature repositories, this SaveSignature has no out
        /// parameter; the optional code list defaults to null.
        /// </summary>
        int SaveSignature(WF_NewHireRequestSignature entity, RequestType requestType, List<int> requestSignatureCodes = null);

        List<WF_NewHireRequest> GetRequestHistory(RequestSearchModel requestSearchModel);
        PagingResult<WF_NewHireRequestSignature> GetNewHireRequestSignaturesByUser(RequestSearchModel searchModel);
        List<WF_NewHireRequestSignature> GetNewHireRequestsSignatures(int id);
        WF_NewHireRequestSignature GetSignatureById(int newHireRequestSignatureCode);
        int GetCountByUser(int userId);
        List<WF_NewHireRequestSignature> GetAll(int id);
    }
}
