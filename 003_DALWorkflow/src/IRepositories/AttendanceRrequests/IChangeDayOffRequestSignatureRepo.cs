/*
 * Declares the signature side of change day-off requests: saving one signature step, request
 * history, a user's signatures, reads by request or signature id, and a signature's step number.
 * It extends IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DAL.Workflow.Entities.AttendanceRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRrequests
{
    public interface IChangeDayOffRequestSignatureRepo: IDisposable
    {
        int SaveSignature(WF_ChangeDayoffRequestSignature entity, RequestType requestType, out long nextSignId, List<long> PenaltyRequestSignatureCodes = null);
        List<Wf_ChangeDayoffRequest> GetRequestHistory(RequestSearchModel requestSearchModel);
        /// <summary>
        /// Returns IQueryable instead of a PagingResult, so paging and filtering are left to the
        /// caller.
        /// </summary>
        IQueryable<WF_ChangeDayoffRequestSignature> GetChangeDayoffRequestSignatureByUser(RequestSearchModel searchModel);
        List<WF_ChangeDayoffRequestSignature> GetChangeDayoffRequestSignature(long id);
        WF_ChangeDayoffRequestSignature GetSignatureById(long changeDayOffSignatureCode);
        long GetSignatureIdForNotificationFirstSign(long RequestId);
        int GetSignatureStepNumber(long signatureCode);
    }
}
