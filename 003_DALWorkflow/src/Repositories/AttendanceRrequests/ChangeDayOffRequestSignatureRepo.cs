/*
 * Records a signer's decision on a request's chain of signature rows and moves the request
 * forward. SaveSignature copies the decision onto the stored row. On approval it finishes the
 * request when no other open row remains, hands the turn to the next step on ordered tracks, or
 * applies the unordered rules. HandleNextOrderedStep may call SaveSignature again to auto-approve
 * a step. The signatureCodes list it passes grows along the chain, so rows already handled are
 * left out of later counts. FinishRequest writes the result to the request, and nothing is saved
 * here. The remaining methods are read queries for signature rows, inboxes and history.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.IRepositories.AttendanceRrequests;

namespace DAL.Workflow.Repositories.AttendanceRrequests
{
    public class ChangeDayOffRequestSignatureRepo : IChangeDayOffRequestSignatureRepo
    {
        /// <summary>
        /// The context is owned by this repository and disposed with it.
        /// </summary>
        private WorkflowContext _context;

        public ChangeDayOffRequestSignatureRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Disposes the context given to the constructor, so no other holder of that same instance
        /// can use it afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // After the first call _context is null, so a second call does nothing. A call with
            // disposing false also does nothing.
            if (!disposing || _context == null)
                return;
            _context.Dispose();
            _context = null;
        }

        /// <summary>
        /// Records one decision: 3 sends the request back a step, 1 approves (handing the turn on
        /// or closing the chain), 2 refuses. Returns the next signer's user id (0 when none).
        /// </summary>
        public int SaveSignature(WF_ChangeDayoffRequestSignature entity, RequestType requestType, out long nextSignId, List<long> signatureCodes = null)
        {
            // A real list is needed because the handlers below add ids to it and the recursive
            // calls share it.
            if (signatureCodes == null)
                signatureCodes = new List<long>();
            // The setting is read with a scalar SQL query by key. A null result converts to false,
            // and a non-boolean string makes Convert.ToBoolean throw FormatException.
            var allowMultiSignature = Convert.ToBoolean(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest)));
            // The track is included because IsOrdered and AutoApproveSigSequence are read later.
            // First throws if the request is missing.
            var request = _context.Set<Wf_ChangeDayoffRequest>().Include(p => p.TrackCodeNavigation).First(p => p.ChangeDayoffRequestId == entity.ChangeDayoffRequestId);
            int nextUserCode = 0;
            nextSignId = 0;
            // The passed entity only carries the decision. Its values are copied onto this tracked
            // row.
            var signature = _context.Set<WF_ChangeDayoffRequestSignature>().First(p => p.ChangeDayoffRequestSignatureId == entity.ChangeDayoffRequestSignatureId);
            // The step just before this one. It is null at step 1, and then a send-back (3) is
            // only recorded on the current row.
            var previous = _context.Set<WF_ChangeDayoffRequestSignature>().FirstOrDefault(p => p.ChangeDayoffRequestId == entity.ChangeDayoffRequestId && p.StepNumber == signature.StepNumber - 1);
            // A send-back reopens the previous step with Turn 0 and Approved 0 and stores the
            // comment in its SignatureCommentInverse. For example, a send-back at step 3 leaves
            // step 2 with Turn 0 and step 3 with Turn 2 and Approved 3.
            if (entity.Approved == 3 && previous != null)
            {
                nextSignId = previous.ChangeDayoffRequestSignatureId;
                previous.SignatureCommentInverse = entity.SignatureComment;
                previous.Turn = 0;
                previous.Approved = 0;
                previous.SignatureDate = entity.SignatureDate;
                previous.SignatureDateHijri = entity.SignatureDateHijri;
                previous.SignatureTime = entity.SignatureTime;
                signature.Turn = 2;
                _context.Entry(previous).State = EntityState.Modified;
            }
            // On a send-back, the current row keeps its old comment and the Turn set above.
            if (entity.Approved != 3)
            {
                signature.SignatureComment = entity.SignatureComment;
                signature.Turn = entity.Turn;
            }
            // Approved and the dates are copied for every decision, including 3.
            signature.Approved = entity.Approved;
            signature.SignatureDate = entity.SignatureDate;
            signature.SignatureDateHijri = entity.SignatureDateHijri;
            signature.SignatureTime = entity.SignatureTime;
            _context.Entry(signature).State = EntityState.Modified;
            if (entity.Approved == 1)
            {
                // This count runs against the database, so values changed but not yet saved are
                // not seen. It excludes ids already handled in this chain. With steps 1 and 2
                // stored at Turn 1 and step 3 signing, the count is 1 and the request finishes.
                if (_context.Set<WF_ChangeDayoffRequestSignature>().Count(b => b.ChangeDayoffRequestId == entity.ChangeDayoffRequestId && b.Turn != 1 && !signatureCodes.Contains(b.ChangeDayoffRequestSignatureId)) <= 1)
                    FinishRequest(request, entity.Approved);
                else if (request.TrackCodeNavigation.IsOrdered)
                    nextUserCode = HandleNextOrderedStep(requestType, request, signature, allowMultiSignature, signatureCodes, out nextSignId);
                else
                    HandleUnOrderedStep(request, signature, allowMultiSignature, signatureCodes);
            }
            else if (entity.Approved == 2)
                FinishRequest(request, entity.Approved);
            // Registers the edits to all tracked rows before control returns to the caller.
            _context.ChangeTracker.DetectChanges();
            // Stays 0 when the request finished, was refused or sent back, or the track is
            // unordered.
            return nextUserCode;
        }

        /// <summary>
        /// Hands the turn to the next step (or its delegate). When that signer is the same user
        /// (and repeat signing is off) or already approved another step with AutoApproveSigSequence
        /// on, the step is approved at once and the chain goes on.
        /// </summary>
        private int HandleNextOrderedStep(RequestType requestType, Wf_ChangeDayoffRequest request, WF_ChangeDayoffRequestSignature signature, bool allowMultiSignature, List<long> signatureCodes, out long nextSignId)
        {
            // The next step is the row whose StepNumber is one higher.
            var next = _context.Set<WF_ChangeDayoffRequestSignature>().First(p => p.ChangeDayoffRequestId == signature.ChangeDayoffRequestId && p.StepNumber == signature.StepNumber + 1);
            int nextUserCode = next.UserId;
            // The delegation is matched against the request's RecordAddDate, not the signing date.
            int delegateUserCode = GetDelegateUserCode(requestType, request.RecordAddDate, nextUserCode);
            if (delegateUserCode > 0)
                nextUserCode = delegateUserCode;
            // The next row is reopened, and its UserId is replaced by the delegate when there is
            // one.
            next.Turn = 0;
            next.Approved = 0;
            next.UserId = nextUserCode;
            _context.Entry(next).State = EntityState.Modified;
            nextSignId = next.ChangeDayoffRequestSignatureId;
            // Repeat signing by the same user is allowed only when the multi-signature setting is
            // true.
            bool sameUser = nextUserCode == signature.UserId && !allowMultiSignature;
            // This query also reads stored values, so approvals staged earlier in this chain are
            // not found.
            bool approvedBefore = request.TrackCodeNavigation.AutoApproveSigSequence && nextUserCode > 0
                && _context.Set<WF_ChangeDayoffRequestSignature>().Any(p => p.ChangeDayoffRequestId == signature.ChangeDayoffRequestId && p.UserId == nextUserCode && p.Approved == 1 && p.StepNumber != signature.StepNumber);
            if (!sameUser && !approvedBefore)
                return nextUserCode;
            // Example: steps 1 to 4 with user A at steps 2 and 3, and multi-signature off. A
            // approves step 2, and step 3 is approved here. The recursive call then excludes step
            // 2, counts steps 3 and 4, and hands step 4 on. The recursion overwrites nextSignId,
            // and its result is returned.
            next.SignatureComment = signature.SignatureComment;
            next.Approved = signature.Approved;
            next.SignatureDate = signature.SignatureDate;
            next.SignatureDateHijri = signature.SignatureDateHijri;
            next.SignatureTime = signature.SignatureTime;
            next.Turn = 1;
            signatureCodes.Add(signature.ChangeDayoffRequestSignatureId);
            return SaveSignature(next, requestType, out nextSignId, signatureCodes);
        }

        /// <summary>
        /// Unordered track: with repeat signing off, the user's other signatures take the same
        /// decision; the request is approved when none is left, or at once when the
        /// WFAllUserMustApprove setting is false.
        /// </summary>
        private void HandleUnOrderedStep(Wf_ChangeDayoffRequest request, WF_ChangeDayoffRequestSignature signature, bool allowMultiSignature, List<long> signatureCodes)
        {
            // With repeat signing off, every other row of this user on the request takes the same
            // decision and Turn 1. Their ids join signatureCodes.
            if (!allowMultiSignature)
            {
                signatureCodes.Add(signature.ChangeDayoffRequestSignatureId);
                foreach (var other in _context.Set<WF_ChangeDayoffRequestSignature>().Where(p => p.ChangeDayoffRequestSignatureId != signature.ChangeDayoffRequestSignatureId && p.ChangeDayoffRequestId == signature.ChangeDayoffRequestId && p.UserId == signature.UserId).ToList())
                {
                    other.SignatureComment = signature.SignatureComment;
                    other.Approved = signature.Approved;
                    other.SignatureDate = signature.SignatureDate;
                    other.SignatureTime = signature.SignatureTime;
                    other.SignatureDateHijri = signature.SignatureDateHijri;
                    other.Turn = 1;
                    _context.Entry(other).State = EntityState.Modified;
                    signatureCodes.Add(other.ChangeDayoffRequestSignatureId);
                }
                // Finishes as approved when no row outside signatureCodes is left with a stored
                // Turn other than 1.
                if (_context.Set<WF_ChangeDayoffRequestSignature>().Count(b => b.ChangeDayoffRequestId == signature.ChangeDayoffRequestId && b.Turn != 1 && !signatureCodes.Contains(b.ChangeDayoffRequestSignatureId)) == 0)
                    FinishRequest(request, 1);
            }
            // An empty or missing value leaves the request open. "false" finishes it with this
            // signature's decision, and any other non-boolean text throws FormatException.
            var allUserMustApprove = Convert.ToString(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllUserMustApprove)));
            if (!string.IsNullOrEmpty(allUserMustApprove) && !Convert.ToBoolean(allUserMustApprove))
                FinishRequest(request, signature.Approved);
        }

        /// <summary>
        /// The user id of an active delegate of the given user for this request type, or 0.
        /// </summary>
        private int GetDelegateUserCode(RequestType requestType, DateTime requestDate, int userCode)
        {
            // Translates the signer's user code to an employee code for the delegation lookup.
            var employeeId = _context.SecurityUsers.Where(p => p.SecurityUserCode == userCode).Select(p => p.EmployeeCode).FirstOrDefault();
            // A delegation counts when RowStatusCode is not 0, the date lies within FromDate to
            // ToDate inclusive, and a detail matches the request type.
            var delegation = _context.EmpDelegations.Where(p => p.RowStatusCode != 0 && p.EmployeeId == employeeId
                && requestDate >= p.FromDate && requestDate <= p.ToDate
                && p.EmpDelegationDetails.Any(d => d.DelegationTypeId == (int)requestType)).FirstOrDefault();
            if (delegation == null)
                return 0;
            // Returns the user code linked to the delegation's DelegatorId, or 0 when no user has
            // that employee code.
            return _context.SecurityUsers.Where(p => p.EmployeeCode == delegation.DelegatorId).Select(p => p.SecurityUserCode).FirstOrDefault();
        }

        /// <summary>
        /// Copies the decision onto the request; an approved cancel request closes the request it
        /// cancels.
        /// </summary>
        private void FinishRequest(Wf_ChangeDayoffRequest request, byte approved)
        {
            // Receives 1 or 2 from the callers here.
            request.DepartmentApproval = approved;
            // An approved request with MainType 1 closes the request whose id is in
            // CancelRequestNumber. If that request is missing, nothing else changes.
            if (approved == 1 && request.MainType == 1 && request.CancelRequestNumber.HasValue)
            {
                var cancelled = _context.Set<Wf_ChangeDayoffRequest>().FirstOrDefault(p => p.ChangeDayoffRequestId == request.CancelRequestNumber);
                if (cancelled != null)
                {
                    cancelled.Closed = true;
                    _context.Entry(cancelled).State = EntityState.Modified;
                }
            }
            _context.Entry(request).State = EntityState.Modified;
        }

        public WF_ChangeDayoffRequestSignature GetSignatureById(long signatureCode)
        {
            return _context.Set<WF_ChangeDayoffRequestSignature>().FirstOrDefault(p => p.ChangeDayoffRequestSignatureId == signatureCode);
        }

        /// <summary>
        /// Returns 0 when the request has no step 1.
        /// </summary>
        public long GetSignatureIdForNotificationFirstSign(long requestId)
        {
            return _context.Set<WF_ChangeDayoffRequestSignature>().Where(p => p.ChangeDayoffRequestId == requestId && p.StepNumber == 1).Select(p => p.ChangeDayoffRequestSignatureId).FirstOrDefault();
        }

        public int GetSignatureStepNumber(long signatureCode)
        {
            // Returns 0 when the signature is not found.
            return _context.Set<WF_ChangeDayoffRequestSignature>().Where(p => p.ChangeDayoffRequestSignatureId == signatureCode).Select(p => p.StepNumber).FirstOrDefault();
        }

        /// <summary>
        /// Signatures of the user in turn 0 or 1, filtered by the search model.
        /// </summary>
        public IQueryable<WF_ChangeDayoffRequestSignature> GetChangeDayoffRequestSignatureByUser(RequestSearchModel searchModel)
        {
            // Returned unexecuted, so the caller can add paging or further filters. Rows with Turn
            // 2 are left out. SignaturePendingHaveOldSignature keeps unsigned rows of users who
            // already approved another step of the same request. The final OR counts a row as
            // pending only while the request's department approval is still 0.
            return _context.Set<WF_ChangeDayoffRequestSignature>()
                .Include(p => p.WF_ChangeDayoffRequest).ThenInclude(p => p.Employees)
                .Include(p => p.WF_ChangeDayoffRequest).ThenInclude(p => p.WF_RequestStatus)
                .Include(p => p.SecurityUser)
                .Where(p => p.Turn == 0 || p.Turn == 1)
                .Where(p => p.UserId == searchModel.SrchUserId)
                .WhereIf(searchModel.SrchMainType.HasValue, p => (int)p.WF_ChangeDayoffRequest.MainType == searchModel.SrchMainType)
                .WhereIf(searchModel.FromCreationDate.HasValue, p => p.WF_ChangeDayoffRequest.RecordAddDate.Date >= searchModel.FromCreationDate)
                .WhereIf(searchModel.ToCreationDate.HasValue, p => p.WF_ChangeDayoffRequest.RecordAddDate.Date <= searchModel.ToCreationDate)
                .WhereIf(searchModel.FromRequestDate.HasValue, p => p.WF_ChangeDayoffRequest.RequestDate >= searchModel.FromRequestDate)
                .WhereIf(searchModel.ToRequestDate.HasValue, p => p.WF_ChangeDayoffRequest.RequestDate <= searchModel.ToRequestDate)
                .Where(p => (searchModel.DeptPending && p.WF_ChangeDayoffRequest.DepartmentApproval == 0)
                    || (searchModel.DeptAccepted && p.WF_ChangeDayoffRequest.DepartmentApproval == 1)
                    || (searchModel.DeptRefused && p.WF_ChangeDayoffRequest.DepartmentApproval == 2))
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.WF_ChangeDayoffRequest.EmployeeId == searchModel.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(searchModel.SrchSection), p => p.WF_ChangeDayoffRequest.Employees.SectionCode == searchModel.SrchSection)
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == 0
                    && p.WF_ChangeDayoffRequest.ChangeDayoffRequestSignatureCodeNavigation.Any(x => x.UserId == p.UserId && x.Approved == 1))
                .Where(p => (searchModel.SignaturePending && p.Approved == 0 && p.WF_ChangeDayoffRequest.DepartmentApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2));
        }

        /// <summary>
        /// The employee's decided requests (or those of the given status), in the date range.
        /// </summary>
        public List<Wf_ChangeDayoffRequest> GetRequestHistory(RequestSearchModel requestSearchModel)
        {
            // The employee filter always applies. A null SrchRequestStatus keeps every decided
            // request, while 2, for example, keeps only refused ones.
            return _context.Set<Wf_ChangeDayoffRequest>().Include(p => p.Employees).Include(p => p.WF_RequestStatus)
                .WhereIf(requestSearchModel.FromRequestDate.HasValue, p => p.RequestDate >= requestSearchModel.FromRequestDate)
                .WhereIf(requestSearchModel.ToRequestDate.HasValue, p => p.RequestDate <= requestSearchModel.ToRequestDate)
                .Where(p => p.EmployeeId == requestSearchModel.SrchEmployeeId)
                .Where(p => requestSearchModel.SrchRequestStatus == null ? p.DepartmentApproval != 0 : (int)p.DepartmentApproval == requestSearchModel.SrchRequestStatus)
                .ToList();
        }

        public List<WF_ChangeDayoffRequestSignature> GetChangeDayoffRequestSignature(long id)
        {
            // Sorted by StepNumber so the rows follow the chain's order.
            return _context.Set<WF_ChangeDayoffRequestSignature>()
                .Where(p => p.ChangeDayoffRequestId == id)
                .Include(p => p.WF_ChangeDayoffRequest)
                .Include(p => p.SecurityUser).ThenInclude(p => p.EmployeeCodeNavigation)
                .OrderBy(p => p.StepNumber)
                .ToList();
        }
    }
}
