/*
 * Applies signers' decisions to the step-by-step signature rows of combined vacation requests and
 * answers inbox, history and lookup queries over them. SaveSignature records one decision and then
 * either closes the request through FinishRequest, which updates every VacationRequest row sharing
 * the UnitNumber, or passes the turn on through HandleNextOrderedStep or HandleUnOrderedStep. The
 * ordered path may call SaveSignature again to auto-approve a step. Turn 0 marks a step waiting
 * for its signer and Turn 1 one that is done. All work goes through the one injected
 * WorkflowContext, and no method here calls SaveChanges, so the caller must save.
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
using DAL.Workflow.IRepositories.AttendanceRequests;

namespace DAL.Workflow.Repositories.AttendanceRequests
{
    public class CombinedVacationsRequestSignatureRepo : ICombinedVacationsRequestSignatureRepo
    {
        /// <summary>
        /// Cleared by Dispose(bool), so a second Dispose call does nothing.
        /// </summary>
        private WorkflowContext _context;

        public CombinedVacationsRequestSignatureRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Disposes the injected WorkflowContext itself, not only this repository, so other code
        /// holding the same context can no longer use it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || _context == null)
                return;
            _context.Dispose();
            _context = null;
        }

        /// <summary>
        /// Records one decision: 3 sends the request back a step, 1 approves (handing the turn on
        /// or closing the chain), 2 refuses. Returns the next signer's user id (0 when none).
        /// </summary>
        public int SaveSignature(VacationRequestSignature entity, RequestType requestType, out long nextSignId, List<long> signatureCodes = null)
        {
            if (signatureCodes == null)
                signatureCodes = new List<long>();
            // Read on every call, recursive ones included. When true, the same user may sign
            // consecutive steps, or several of the user's own rows, without them being approved
            // together.
            var allowMultiSignature = Convert.ToBoolean(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest)));
            // First throws when the request id does not exist. The track is loaded because its
            // IsOrdered flag picks the ordered or the unordered path below.
            var request = _context.Set<VacationRequest>().Include(p => p.TrackCodeNavigation).First(p => p.VacationRequestId == entity.VacationRequestId);
            int nextUserCode = 0;
            nextSignId = 0;
            // The stored row is loaded instead of the passed entity being attached. In a recursive
            // call the entity is this very tracked row, because EF Core returns the tracked
            // instance for the same key, so the copies below change nothing.
            var signature = _context.Set<VacationRequestSignature>().First(p => p.VacationRequestSignatureId == entity.VacationRequestSignatureId);
            // The row one step earlier. At step 1 it is null, and a send-back (3) then only
            // records the decision on this row without reopening any step.
            var previous = _context.Set<VacationRequestSignature>().FirstOrDefault(p => p.VacationRequestId == entity.VacationRequestId && p.StepNumber == signature.StepNumber - 1);
            // Send-back: the earlier signer's row is reopened with Turn 0 and Approved 0, and this
            // signer's comment goes into its SignatureCommentInverse. Its id goes out as
            // nextSignId for notification, and this row gets Turn 2.
            if (entity.Approved == 3 && previous != null)
            {
                nextSignId = previous.VacationRequestSignatureId;
                previous.SignatureCommentInverse = entity.SignatureComment;
                previous.Turn = 0;
                previous.Approved = 0;
                previous.SignatureDate = entity.SignatureDate;
                previous.SignatureDateHijri = entity.SignatureDateHijri;
                previous.SignatureTime = entity.SignatureTime;
                signature.Turn = 2;
                _context.Entry(previous).State = EntityState.Modified;
            }
            // On a send-back this row keeps its earlier comment and the Turn 2 set above, or its
            // old Turn at step 1.
            if (entity.Approved != 3)
            {
                signature.SignatureComment = entity.SignatureComment;
                signature.Turn = entity.Turn;
            }
            signature.Approved = entity.Approved;
            signature.SignatureDate = entity.SignatureDate;
            signature.SignatureDateHijri = entity.SignatureDateHijri;
            signature.SignatureTime = entity.SignatureTime;
            _context.Entry(signature).State = EntityState.Modified;
            // Only approval (1) moves the chain. Refusal (2) closes the whole combined request at
            // once, and a send-back or any other value changes only the rows above.
            if (entity.Approved == 1)
            {
                // The count runs in the database, so the signer's own row is counted unless its
                // stored Turn is already 1, because its new Turn is not saved yet. signatureCodes
                // drops rows approved earlier in the same recursion for the same reason. A count
                // of 1 or fewer therefore means no other step is open. Example: with three
                // unsigned steps, step 1 approving counts 3 and the chain moves on. When step 3
                // approves with steps 1 and 2 stored as Turn 1, the count is 1 and the request is
                // finished.
                if (_context.Set<VacationRequestSignature>().Count(b => b.VacationRequestId == entity.VacationRequestId && b.Turn != 1 && !signatureCodes.Contains(b.VacationRequestSignatureId)) <= 1)
                    FinishRequest(request, entity.Approved);
                else if (request.TrackCodeNavigation.IsOrdered)
                    nextUserCode = HandleNextOrderedStep(requestType, request, signature, allowMultiSignature, signatureCodes, out nextSignId);
                else
                    HandleUnOrderedStep(request, signature, allowMultiSignature, signatureCodes);
            }
            else if (entity.Approved == 2)
                FinishRequest(request, entity.Approved);
            // Only makes the tracker scan for changes; nothing is written until the caller saves.
            _context.ChangeTracker.DetectChanges();
            return nextUserCode;
        }

        /// <summary>
        /// Hands the turn to the next step (or its delegate). When that signer is the same user
        /// (and repeat signing is off) or already approved another step with AutoApproveSigSequence
        /// on, the step is approved at once and the chain goes on.
        /// </summary>
        private int HandleNextOrderedStep(RequestType requestType, VacationRequest request, VacationRequestSignature signature, bool allowMultiSignature, List<long> signatureCodes, out long nextSignId)
        {
            // First throws when no row has the next StepNumber, so this path relies on consecutive
            // step numbers.
            var next = _context.Set<VacationRequestSignature>().First(p => p.VacationRequestId == signature.VacationRequestId && p.StepNumber == signature.StepNumber + 1);
            int nextUserCode = next.UserId;
            // The delegation is checked against the request's AddDate, not the current date. A
            // delegate found here is written into the row's UserId below.
            int delegateUserCode = GetDelegateUserCode(requestType, request.AddDate, nextUserCode);
            if (delegateUserCode > 0)
                nextUserCode = delegateUserCode;
            // The step is reset to waiting for nextUserCode, which also clears any state left from
            // an earlier send-back or signature.
            next.Turn = 0;
            next.Approved = 0;
            next.UserId = nextUserCode;
            _context.Entry(next).State = EntityState.Modified;
            nextSignId = next.VacationRequestSignatureId;
            // Auto-approve case one: the next signer is the user who just signed, and repeat
            // signing is off. Case two: the track has AutoApproveSigSequence, and that user
            // already has a stored approved row on another step of this request.
            bool sameUser = nextUserCode == signature.UserId && !allowMultiSignature;
            bool approvedBefore = request.TrackCodeNavigation.AutoApproveSigSequence && nextUserCode > 0
                && _context.Set<VacationRequestSignature>().Any(p => p.VacationRequestId == signature.VacationRequestId && p.UserId == nextUserCode && p.Approved == 1 && p.StepNumber != signature.StepNumber);
            // Normal case: the returned id is the user to notify, and nextSignId points at the
            // reopened step.
            if (!sameUser && !approvedBefore)
                return nextUserCode;
            // The current signer's decision is copied onto the next step, which is then marked
            // done.
            next.SignatureComment = signature.SignatureComment;
            next.Approved = signature.Approved;
            next.SignatureDate = signature.SignatureDate;
            next.SignatureDateHijri = signature.SignatureDateHijri;
            next.SignatureTime = signature.SignatureTime;
            next.Turn = 1;
            // The current row joins signatureCodes so that the recursive count skips it even
            // though its Turn 1 is not saved yet. Example: steps signed by users 5, 5 and 7, with
            // repeat signing off. When user 5 approves step 1, step 2 is approved here, and the
            // recursion hands the turn to user 7 and returns 7.
            signatureCodes.Add(signature.VacationRequestSignatureId);
            // The recursion returns the user id and nextSignId of the first step that is not
            // auto-approved, or 0 when the chain finishes.
            return SaveSignature(next, requestType, out nextSignId, signatureCodes);
        }

        /// <summary>
        /// Unordered track: with repeat signing off, the user's other signatures take the same
        /// decision; the request is approved when none is left, or at once when the
        /// WFAllUserMustApprove setting is false.
        /// </summary>
        private void HandleUnOrderedStep(VacationRequest request, VacationRequestSignature signature, bool allowMultiSignature, List<long> signatureCodes)
        {
            // With repeat signing off, one decision covers every row this user holds on the
            // request.
            if (!allowMultiSignature)
            {
                signatureCodes.Add(signature.VacationRequestSignatureId);
                // Each other row of the same user on this request receives the same decision and
                // Turn 1. Its id is recorded so that the count below ignores its unsaved state.
                foreach (var other in _context.Set<VacationRequestSignature>().Where(p => p.VacationRequestSignatureId != signature.VacationRequestSignatureId && p.VacationRequestId == signature.VacationRequestId && p.UserId == signature.UserId).ToList())
                {
                    other.SignatureComment = signature.SignatureComment;
                    other.Approved = signature.Approved;
                    other.SignatureDate = signature.SignatureDate;
                    other.SignatureTime = signature.SignatureTime;
                    other.SignatureDateHijri = signature.SignatureDateHijri;
                    other.Turn = 1;
                    _context.Entry(other).State = EntityState.Modified;
                    signatureCodes.Add(other.VacationRequestSignatureId);
                }
                // Unlike in SaveSignature, the current row is already in signatureCodes here, so
                // the request closes as approved only when zero rows remain open.
                if (_context.Set<VacationRequestSignature>().Count(b => b.VacationRequestId == signature.VacationRequestId && b.Turn != 1 && !signatureCodes.Contains(b.VacationRequestSignatureId)) == 0)
                    FinishRequest(request, 1);
            }
            // This is read even when repeat signing is on, and it is then the only way this method
            // can close the request. Convert.ToBoolean throws FormatException for text other than
            // true or false.
            var allUserMustApprove = Convert.ToString(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllUserMustApprove)));
            // When the setting is present and false, one approval closes the request. An empty
            // setting leaves it open.
            if (!string.IsNullOrEmpty(allUserMustApprove) && !Convert.ToBoolean(allUserMustApprove))
                FinishRequest(request, signature.Approved);
        }

        /// <summary>
        /// The user id of an active delegate of the given user for this request type, or 0.
        /// </summary>
        private int GetDelegateUserCode(RequestType requestType, DateTime requestDate, int userCode)
        {
            // Delegations are stored per employee, so the security user is first mapped to an
            // employee code.
            var employeeId = _context.SecurityUsers.Where(p => p.SecurityUserCode == userCode).Select(p => p.EmployeeCode).FirstOrDefault();
            // Only active rows (RowStatusCode not 0) are used whose date range includes
            // requestDate at both ends and that cover this request type. With no ordering given,
            // which of several matches is taken is unspecified.
            var delegation = _context.EmpDelegations.Where(p => p.RowStatusCode != 0 && p.EmployeeId == employeeId
                && requestDate >= p.FromDate && requestDate <= p.ToDate
                && p.EmpDelegationDetails.Any(d => d.DelegationTypeId == (int)requestType)).FirstOrDefault();
            if (delegation == null)
                return 0;
            // Returns the security user whose employee code equals DelegatorId, or 0 when there is
            // none.
            return _context.SecurityUsers.Where(p => p.EmployeeCode == delegation.DelegatorId).Select(p => p.SecurityUserCode).FirstOrDefault();
        }

        /// <summary>
        /// Copies the decision onto every row of the combined request; approved cancel rows mark
        /// the rows they cancel as canceled.
        /// </summary>
        private void FinishRequest(VacationRequest request, byte approved)
        {
            // Every VacationRequest sharing the UnitNumber, the given one included, receives the
            // decision in DepartmentApproval.
            foreach (var row in _context.Set<VacationRequest>().Where(p => p.UnitNumber == request.UnitNumber).ToList())
            {
                row.DepartmentApproval = approved;
                // A missing target request is skipped, and a refusal cancels nothing.
                if (approved == 1 && row.MainType == 1 && row.CancelRequestNumber.HasValue)
                {
                    var cancelled = _context.Set<VacationRequest>().FirstOrDefault(p => p.VacationRequestId == row.CancelRequestNumber);
                    if (cancelled != null)
                    {
                        cancelled.Canceled = true;
                        _context.Entry(cancelled).State = EntityState.Modified;
                    }
                }
                _context.Entry(row).State = EntityState.Modified;
            }
        }

        public VacationRequestSignature GetSignatureById(long signatureCode)
        {
            return _context.Set<VacationRequestSignature>().FirstOrDefault(p => p.VacationRequestSignatureId == signatureCode);
        }

        public long GetSignatureIdForNotificationFirstSign(long requestId)
        {
            return _context.Set<VacationRequestSignature>().Where(p => p.VacationRequestId == requestId && p.StepNumber == 1).Select(p => p.VacationRequestSignatureId).FirstOrDefault();
        }

        /// <summary>
        /// Signatures waiting for the user (turn 0) on requests still undecided.
        /// </summary>
        public int GetCountByUser(int userId)
        {
            // The filter is on the request's DepartmentApproval, so waiting rows of requests
            // already approved or refused are not counted.
            return _context.Set<VacationRequestSignature>().Count(p => p.Turn == 0 && p.UserId == userId && p.VacationRequestCodeNavigation.DepartmentApproval == 0);
        }

        public List<VacationRequestSignature> GetAll(long id)
        {
            return _context.Set<VacationRequestSignature>().Where(p => p.VacationRequestId == id).ToList();
        }

        /// <summary>
        /// Replaces the stored signature set of the request with the entity's signatures.
        /// </summary>
        public void SaveRequestSignatures(VacationRequest entity)
        {
            // Both the removal and the additions are only staged on the context. An empty
            // VacationRequestSignatures leaves the request with no signature rows once saved.
            _context.Set<VacationRequestSignature>().RemoveRange(_context.Set<VacationRequestSignature>().Where(p => p.VacationRequestId == entity.VacationRequestId));
            _context.Set<VacationRequestSignature>().AddRange(entity.VacationRequestSignatures);
        }

        /// <summary>
        /// Signatures of the user in turn 0 or 1, filtered by the search model.
        /// </summary>
        public PagingResult<VacationRequestSignature> GetCombinedVacationsRequestSignatureByUser(RequestSearchModel searchModel)
        {
            // Turn 2 rows never appear. Within each flag group (Dept... and Signature...) the
            // flags are ORed, so when every flag of a group is false nothing is returned.
            // SignaturePendingHaveOldSignature keeps pending rows whose user already approved
            // another row of the same request. Creation dates compare AddDate by day, and request
            // dates compare FromDate.
            return _context.Set<VacationRequestSignature>()
                .Include(p => p.VacationRequestCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .Include(p => p.VacationRequestCodeNavigation).ThenInclude(p => p.WfRequestStatus)
                .Include(p => p.UserCodeNavigation)
                .Where(p => p.Turn == 0 || p.Turn == 1)
                .Where(p => p.UserId == searchModel.SrchUserId)
                .WhereIf(searchModel.SrchMainType.HasValue, p => (int)p.VacationRequestCodeNavigation.MainType == searchModel.SrchMainType)
                .WhereIf(searchModel.FromCreationDate.HasValue, p => p.VacationRequestCodeNavigation.AddDate.Date >= searchModel.FromCreationDate)
                .WhereIf(searchModel.ToCreationDate.HasValue, p => p.VacationRequestCodeNavigation.AddDate.Date <= searchModel.ToCreationDate)
                .WhereIf(searchModel.FromRequestDate.HasValue, p => p.VacationRequestCodeNavigation.FromDate >= searchModel.FromRequestDate)
                .WhereIf(searchModel.ToRequestDate.HasValue, p => p.VacationRequestCodeNavigation.FromDate <= searchModel.ToRequestDate)
                .Where(p => (searchModel.DeptPending && p.VacationRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.DeptAccepted && p.VacationRequestCodeNavigation.DepartmentApproval == 1)
                    || (searchModel.DeptRefused && p.VacationRequestCodeNavigation.DepartmentApproval == 2))
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.VacationRequestCodeNavigation.EmployeeId == searchModel.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(searchModel.SrchSection), p => p.VacationRequestCodeNavigation.EmployeeCodeNavigation.SectionCode == searchModel.SrchSection)
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == 0
                    && p.VacationRequestCodeNavigation.VacationRequestSignatures.Any(x => x.UserId == p.UserId && x.Approved == 1))
                .Where(p => (searchModel.SignaturePending && p.Approved == 0 && p.VacationRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .ToPagingResult(searchModel.PagingRequest);
        }

        /// <summary>
        /// The employee's decided requests (or those of the given status), in the date range.
        /// </summary>
        public List<VacationRequest> GetRequestHistory(RequestSearchModel requestSearchModel)
        {
            // With SrchRequestStatus null, only decided requests (DepartmentApproval not 0) are
            // returned; otherwise the status must match exactly.
            return _context.Set<VacationRequest>().Include(p => p.EmployeeCodeNavigation).Include(p => p.WfRequestStatus)
                .WhereIf(requestSearchModel.FromRequestDate.HasValue, p => p.FromDate >= requestSearchModel.FromRequestDate)
                .WhereIf(requestSearchModel.ToRequestDate.HasValue, p => p.FromDate <= requestSearchModel.ToRequestDate)
                .Where(p => p.EmployeeId == requestSearchModel.SrchEmployeeId)
                .Where(p => requestSearchModel.SrchRequestStatus == null ? p.DepartmentApproval != 0 : (int)p.DepartmentApproval == requestSearchModel.SrchRequestStatus)
                .ToList();
        }

        /// <summary>
        /// The signatures of every row of the combined request with the given unit number.
        /// </summary>
        public List<VacationRequestSignature> GetCombinedVacationsRequestSignature(long unitNumber)
        {
            // Rows of all requests in the unit are ordered only by StepNumber, so equal steps of
            // different requests sit next to each other.
            return _context.Set<VacationRequestSignature>()
                .Where(p => p.VacationRequestCodeNavigation.UnitNumber == unitNumber)
                .Include(p => p.VacationRequestCodeNavigation)
                .Include(p => p.UserCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .OrderBy(p => p.StepNumber)
                .ToList();
        }

        public VacationRequest GetVacationRequestById(long id)
        {
            // Returns null when the id does not exist.
            return _context.Set<VacationRequest>()
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.VacationRequestSignatures)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.WfRequestStatus)
                .FirstOrDefault(p => p.VacationRequestId == id);
        }

        public List<VacationRequestSignature> GetCombinedVacationsRequestSignatureByRequestId(List<long> vacationRequestIdz)
        {
            // An empty id list gives an empty result.
            return _context.Set<VacationRequestSignature>().Include(p => p.UserCodeNavigation).Where(p => vacationRequestIdz.Contains(p.VacationRequestId)).ToList();
        }

        /// <summary>
        /// True while the signature has not been acted on yet.
        /// </summary>
        public bool CheckSignatureIfDontHaveOldActionTaked(long vacationRequestSignatureId)
        {
            // Also returns true when no signature has this id. Turn 1 or any non-zero Approved
            // counts as an action already taken.
            return !_context.Set<VacationRequestSignature>().Any(p => p.VacationRequestSignatureId == vacationRequestSignatureId && (p.Turn == 1 || p.Approved != 0));
        }
    }
}
