/*
 * A disposable repository contract for master requests, generic over the request type. Most reads
 * return IQueryable, so callers can add filters, projection or paging before the query runs. Write
 * operations return void, so failures cannot be reported through a return value. It also covers
 * signatures, attached files and request conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories
{
    public interface IMasterRequestRepo<TMasterRequest> : IDisposable
    {
        IQueryable<TMasterRequest> GetAll(RequestSearchModel search);
        /// <summary>
        /// Filters with an expression over WfMasterRequest, not over the type parameter, so the
        /// predicate can be translated as part of the query.
        /// </summary>
        IQueryable<TMasterRequest> GetAll(RequestSearchModel search, Expression<Func<WfMasterRequest, bool>> predicate);

        IQueryable<TMasterRequest> GetAllByEmployee(RequestSearchModel search);

        /// <summary>
        /// Returns a query rather than one entity; nothing runs until the caller enumerates it.
        /// </summary>
        IQueryable<WfMasterRequest> GetMasterRequestById(int id);
        int GetSignatureIdForNotificationFirstSign(int masterRequestCode);

        TMasterRequest GetById(int id);

        IQueryable<TMasterRequest> GetQueryableMasterRequestById(int id);

        IQueryable<TMasterRequest> GetMasterRequestWithOutSigById(int id);

        IQueryable<TMasterRequest> GetDetails(int id);

        /// <summary>
        /// The nullable codes and date must be accepted as missing, and the pending-request flag is
        /// false unless passed.
        /// </summary>
        bool ValidateDuplicateRequest(int? masterRequestCode, int requestTypeCode, int? employeeCode, DateTime? requestDate, bool cantAddOtherReqWhenHavePending = false);
        bool ValidateBeforeAndAfterRequestDate(DateTime? requestDateTime, int requestTypeCode);

        WfRequestType GetRequestTypeById(int id);

        void Add(TMasterRequest entity);

        void SetBaseRequestCanceled(int masterRequestCode);

        void Edit(TMasterRequest entity);

        void Remove(TMasterRequest entity);

        void SaveRequestSignatures(WfMasterRequest entity);

        /// <summary>
        /// The return value and the next signature id come back separately, the latter through the
        /// out parameter; a null code list is the default.
        /// </summary>
        int SaveSignature(WfMasterRequestsSignature entity, RequestType requestType,out int nextSignId, List<int> masterRequestSignatureCodes = null);

        List<WfMasterRequest> GetRequestHistory(RequestSearchModel requestSearchModel);

        IQueryable<WfMasterRequestsSignature> GetMasterRequestSignaturesByUser(RequestSearchModel searchModel);

        /// <summary>
        /// The paged counterpart of the IQueryable query above, returning a PagingResult instead of
        /// an open query.
        /// </summary>
        PagingResult<WfMasterRequestsSignature> GetPagingMasterRequestSignaturesByUser(RequestSearchModel searchModel);

        List<WfMasterRequestsSignature> GetMasterRequestsSignatures(int id);

        /// <summary>
        /// Takes an int signature code, while GetSignatureStepNumber below takes a long.
        /// </summary>
        WfMasterRequestsSignature GetSignatureById(int masterRequestSignatureCode);
        WfMasterRequestsSignature GetPrevSignatureById(int masterRequestCode);

        bool CheckHaveAnySignatureDone(int masterRequestCode);

        int GetCountByUser(int userId, int requestType);

        List<WfMasterRequestsFile> GetMasterRequestsFile(int masterRequestCode);
        List<WfMasterRequestsCondition> GetMasterRequestsCondition(int masterRequestCode);

        void RemoveOldMasterRequestsFiles(int id);

        bool TrackCanceledExist(int masterRequestCode);

        List<WfMasterRequest> GetMasterRequestNumbersByIdz(List<int> masterRequestCodes);

        IQueryable<WfMasterRequest> GetMasterRequestByRequestType(int requestType);
        List<WfMasterRequest> GetMasterRequestNumbersByRequestType(int requestType);

        void AddMasterRequestsFiles(ICollection<WfMasterRequestsFile> entity);
        /// <summary>
        /// Conditions have their own add and remove members, separate from the file members above.
        /// </summary>
        void AddWfMasterRequestsConditions(ICollection<WfMasterRequestsCondition> entity);
        void RemoveOldWfMasterRequestsCondition(int id);

        int GetSignatureStepNumber(long signatureCode);

        List<MasterRequestsSignatureFile> GetMasterRequestsSignatureFiles(int materRequestCode);
    }
}
