/*
 * A disposable repository contract for master requests, generic over the request entity type,
 * covering search, validation, create, edit and remove, signature saving, cancellation and
 * attached files. Every write operation returns a string instead of void, while lookups return
 * entities, lists, ints or bools. Some members take the concrete WfClientMasterRequest, signature
 * and file types instead of the type parameter, so an implementation must handle both.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;

namespace DAL.Workflow.IRepositories
{
    public interface IClientMasterRequestRepo<TClientMasterRequest> : IDisposable
    {
        List<TClientMasterRequest> GetAll(RequestSearchModel search);
        int GetSignatureIdForNotificationFirstSign(int masterRequestCode);

        TClientMasterRequest GetById(int id);

        TClientMasterRequest GetMasterRequestWithOutSigById(int id);

        /// <summary>
        /// masterRequestCode, employeeCode and requestDate are nullable, so implementations must
        /// accept calls without them; the pending-request flag is false when a caller omits it.
        /// </summary>
        bool ValidateDuplicateRequest(int? masterRequestCode, int requestTypeCode, int? employeeCode, DateTime? requestDate,bool cantAddOtherReqWhenHavePending=false);
        bool ValidateBeforeAndAfterRequestDate(DateTime? requestDateTime, int requestTypeCode);

        WfRequestType GetRequestTypeById(int id);

        string Add(TClientMasterRequest entity);
        string AddCancelRequest(WfClientMasterRequest entity);

        string SetBaseRequestCanceled(int masterRequestCode);

        string Edit(TClientMasterRequest entity);

        string Remove(TClientMasterRequest entity);

        string SaveRequestSignatures(WfClientMasterRequest entity);

        /// <summary>
        /// The return value and the next signature id come back separately, the latter through the
        /// out parameter; the signature code list defaults to null, so implementations must treat
        /// null as no list.
        /// </summary>
        int SaveSignature(WfClientMasterRequestsSignature entity, RequestType requestType, out int nextSignId, List<int> masterRequestSignatureCodes = null);

        List<WfClientMasterRequest> GetRequestHistory(RequestSearchModel requestSearchModel);

        List<WfClientMasterRequestsSignature> GetMasterRequestSignaturesByUser(RequestSearchModel searchModel);

        List<WfClientMasterRequestsSignature> GetMasterRequestsSignatures(int id);

        /// <summary>
        /// Signature codes are long here and in GetSignatureStepNumber, while request ids elsewhere
        /// in this contract are int.
        /// </summary>
        WfClientMasterRequestsSignature GetSignatureById(long masterRequestSignatureCode);

        bool CheckHaveAnySignatureDone(int masterRequestCode);

        int GetCountByUser(int userId, int requestType);

        List<WfClientMasterRequestsFile> GetMasterRequestsFile(int masterRequestCode);

        void RemoveOldMasterRequestsFiles(int id);

        bool TrackCanceledExist(int masterRequestCode);

        List<WfClientMasterRequest> GetMasterRequestNumbersByIdz(List<int> masterRequestCodes);

        List<WfClientMasterRequest> GetMasterRequestNumbersByRequestType(int requestType);

        string AddMasterRequestsFiles(ICollection<WfClientMasterRequestsFile> entity);

        int GetSignatureStepNumber(long signatureCode);

        /// <summary>
        /// The flag passed in sets the cancelled state, and the outcome is reported as a string
        /// like the other write operations.
        /// </summary>
        string CanceledRequest(int masterRequestCode, bool canceled);



    }
}
