/*
 * Runs the approval chain of a promotion request. SaveSignature records one signer's decision,
 * then finishes the request, hands the turn to the next ordered step, or settles an unordered
 * track. State lives in each signature row. Approved is 0 pending, 1 approved, 2 refused, 3 sent
 * back. Turn 0 waits for its signer, Turn 2 marks a step that sent the request back, and Turn 1
 * rows count as done in the remaining-step counts. Auto-approval re-enters SaveSignature
 * recursively and shares one signatureCodes list of rows approved in memory, because those counts
 * query the database and do not see unsaved rows. The remaining methods are lookups for inboxes,
 * history and signature lists, plus full replacement of a request's signatures.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.IRepositories.AttendanceRequests;

namespace DAL.Workflow.Repositories.AttendanceRequests
{
    public class PromotionRequestSignaturRepo : IPromotionRequestSignaturRepo
    {
        private WorkflowContext _context;

        public PromotionRequestSignaturRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The injected context is disposed and the field is set to null, so a second Dispose call
        /// returns at once.
        /// </summary>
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
        public int SaveSignature(PromotionRequestSignature entity, RequestType requestType, out long nextSignId, List<long> signatureCodes = null)
        {
            // The list is created once and then passed down through every recursive call, so the
            // whole chain of auto-approvals shares it.
            if (signatureCodes == null)
                signatureCodes = new List<long>();
            // The repeat-signing setting is read with a raw SQL scalar on every call, including
            // each recursive step.
            var allowMultiSignature = Convert.ToBoolean(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest)));
            var request = _context.Set<PromotionRequest>().Include(p => p.TrackCodeNavgation).First(p => p.PromotionRequestCode == entity.PromotionRequestCode);
            int nextUserCode = 0;
            nextSignId = 0;
            // The stored row is loaded by id, and only the decision fields are taken from the
            // entity. A missing id makes First throw.
            var signature = _context.Set<PromotionRequestSignature>().First(p => p.PromotionRequestSignatureId == entity.PromotionRequestSignatureId);
            // This is the step just before the signed one. It is null when the signed step is step
            // 1.
            var previous = _context.Set<PromotionRequestSignature>().FirstOrDefault(p => p.PromotionRequestCode == entity.PromotionRequestCode && p.StepNumber == signature.StepNumber - 1);
            // A send-back reopens the previous step. For example, if step 2 sends back, step 1
            // becomes Turn 0 and Approved 0, step 2 gets Turn 2, and nextSignId points at step 1's
            // row. The return value still stays 0.
            if (entity.Approved == 3 && previous != null)
            {
                nextSignId = previous.PromotionRequestSignatureId;
                previous.Turn = 0;
                previous.Approved = 0;
                previous.SignatureDate = entity.SignatureDate;
                previous.SignatureDateHijri = entity.SignatureDateHijri;
                previous.SignatureTime = entity.SignatureTime;
                signature.Turn = 2;
                _context.Entry(previous).State = EntityState.Modified;
            }
            // On a send-back the comment is not copied and Turn is not taken from the entity. Turn
            // therefore stays 2, or stays unchanged when there is no previous step.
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
            // Count runs in the database, so it sees stored Turn values and not the in-memory
            // changes above. signatureCodes excludes rows already approved earlier in this call
            // chain. A count of 1 or less means only the current signature remains. For example,
            // if steps 1 and 2 are stored with Turn 1 and step 3 has Turn 0, the count is 1 and
            // the request finishes.
            if (entity.Approved == 1)
            {
                if (_context.Set<PromotionRequestSignature>().Count(b => b.PromotionRequestCode == entity.PromotionRequestCode && b.Turn != 1 && !signatureCodes.Contains(b.PromotionRequestSignatureId)) <= 1)
                    FinishRequest(request, entity.Approved);
                else if (request.TrackCodeNavgation.IsOrdered)
                    nextUserCode = HandleNextOrderedStep(requestType, request, signature, allowMultiSignature, signatureCodes, out nextSignId);
                else
                    HandleUnOrderedStep(request, signature, allowMultiSignature, signatureCodes);
            }
            else if (entity.Approved == 2)
                FinishRequest(request, entity.Approved);
            // DetectChanges records the edits made to tracked rows, including rows changed inside
            // the helpers, before the unit of work commits.
            _context.ChangeTracker.DetectChanges();
            // The value is non-zero only when an ordered step hands the turn to a user. It stays 0
            // when the request finishes, is refused or sent back, or the track is unordered.
            return nextUserCode;
        }

        /// <summary>
        /// Hands the turn to the next step (or its delegate). When that signer is the same user
        /// (and repeat signing is off) or already approved another step with AutoApproveSigSequence
        /// on, the step is approved at once and the chain goes on.
        /// </summary>
        private int HandleNextOrderedStep(RequestType requestType, PromotionRequest request, PromotionRequestSignature signature, bool allowMultiSignature, List<long> signatureCodes, out long nextSignId)
        {
            // First throws if no step is numbered one higher than the signed step.
            var next = _context.Set<PromotionRequestSignature>().First(p => p.PromotionRequestCode == signature.PromotionRequestCode && p.StepNumber == signature.StepNumber + 1);
            int nextUserCode = next.UserCode;
            // Delegation is checked against the request's creation date, not the signing date. A
            // delegate replaces the stored signer of the next step.
            int delegateUserCode = GetDelegateUserCode(requestType, request.CreationDate, nextUserCode);
            if (delegateUserCode > 0)
                nextUserCode = delegateUserCode;
            next.Turn = 0;
            next.Approved = 0;
            next.UserCode = nextUserCode;
            _context.Entry(next).State = EntityState.Modified;
            nextSignId = next.PromotionRequestSignatureId;
            // The next step is approved automatically in two cases. The first is when its signer
            // is the user who just signed and repeat signing is off. The second is when
            // AutoApproveSigSequence is on and that signer already holds an approved signature on
            // another step of the request.
            bool sameUser = nextUserCode == signature.UserCode && !allowMultiSignature;
            bool approvedBefore = request.TrackCodeNavgation.AutoApproveSigSequence && nextUserCode > 0
                && _context.Set<PromotionRequestSignature>().Any(p => p.PromotionRequestCode == signature.PromotionRequestCode && p.UserCode == nextUserCode && p.Approved == 1 && p.StepNumber != signature.StepNumber);
            if (!sameUser && !approvedBefore)
                return nextUserCode;
            // For example, take steps 1 and 2 owned by user A and step 3 by user B, with repeat
            // signing off. Signing step 1 copies the decision onto step 2 with Turn 1, adds step
            // 1's id to signatureCodes and recurses. In that pass the count finds steps 2 and 3,
            // which is more than 1, so step 3 is reached and B's user code is returned.
            next.SignatureComment = signature.SignatureComment;
            next.Approved = signature.Approved;
            next.SignatureDate = signature.SignatureDate;
            next.SignatureDateHijri = signature.SignatureDateHijri;
            next.SignatureTime = signature.SignatureTime;
            next.Turn = 1;
            signatureCodes.Add(signature.PromotionRequestSignatureId);
            // Reloading by id inside SaveSignature returns the same tracked object as next, so the
            // recursive pass treats step + 1 as the signed step. The recursion stops when a
            // different user takes the turn or the count finishes the request.
            return SaveSignature(next, requestType, out nextSignId, signatureCodes);
        }

        /// <summary>
        /// Unordered track: with repeat signing off, the user's other signatures take the same
        /// decision; the request is approved when none is left, or at once when the
        /// WFAllUserMustApprove setting is false.
        /// </summary>
        private void HandleUnOrderedStep(PromotionRequest request, PromotionRequestSignature signature, bool allowMultiSignature, List<long> signatureCodes)
        {
            // With repeat signing off, one approval by a user settles every signature that user
            // holds on this request.
            if (!allowMultiSignature)
            {
                signatureCodes.Add(signature.PromotionRequestSignatureId);
                // ToList loads the rows before they are modified. Each of them receives the same
                // decision and Turn 1, and its id is added so later counts skip it.
                foreach (var other in _context.Set<PromotionRequestSignature>().Where(p => p.PromotionRequestSignatureId != signature.PromotionRequestSignatureId && p.PromotionRequestCode == signature.PromotionRequestCode && p.UserCode == signature.UserCode).ToList())
                {
                    other.SignatureComment = signature.SignatureComment;
                    other.Approved = signature.Approved;
                    other.SignatureDate = signature.SignatureDate;
                    other.SignatureTime = signature.SignatureTime;
                    other.SignatureDateHijri = signature.SignatureDateHijri;
                    other.Turn = 1;
                    _context.Entry(other).State = EntityState.Modified;
                    signatureCodes.Add(other.PromotionRequestSignatureId);
                }
                // The check here is == 0, not <= 1 as in SaveSignature, because the current
                // signature's id is already in signatureCodes. For example, if the track has two
                // signers and the other one is already Turn 1, nothing remains and the request is
                // approved.
                if (_context.Set<PromotionRequestSignature>().Count(b => b.PromotionRequestCode == signature.PromotionRequestCode && b.Turn != 1 && !signatureCodes.Contains(b.PromotionRequestSignatureId)) == 0)
                    FinishRequest(request, 1);
            }
            // Convert.ToString turns a null scalar into an empty string, which skips the check. A
            // non-empty value must parse as a boolean, or Convert.ToBoolean throws
            // FormatException.
            var allUserMustApprove = Convert.ToString(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllUserMustApprove)));
            // When the setting is false, one approval is enough to finish the request. This
            // applies even if the request was already finished above, with the same value 1.
            if (!string.IsNullOrEmpty(allUserMustApprove) && !Convert.ToBoolean(allUserMustApprove))
                FinishRequest(request, signature.Approved);
        }

        /// <summary>
        /// The user id of an active delegate of the given user for this request type, or 0.
        /// </summary>
        private int GetDelegateUserCode(RequestType requestType, DateTime requestDate, int userCode)
        {
            // This finds the employee behind the signer's security user, or the default value when
            // the user is unknown.
            var employeeId = _context.SecurityUsers.Where(p => p.SecurityUserCode == userCode).Select(p => p.EmployeeCode).FirstOrDefault();
            // A delegation qualifies when RowStatusCode is non-zero, the request date lies within
            // FromDate and ToDate inclusive, and a detail row covers this request type. Without
            // ordering, the first match wins when several delegations overlap.
            var delegation = _context.EmpDelegations.Where(p => p.RowStatusCode != 0 && p.EmployeeId == employeeId
                && requestDate >= p.FromDate && requestDate <= p.ToDate
                && p.EmpDelegationDetails.Any(d => d.DelegationTypeId == (int)requestType)).FirstOrDefault();
            if (delegation == null)
                return 0;
            // Returns the security user of the employee in DelegatorId, or 0 when there is none.
            // The caller treats 0 as having no delegate.
            return _context.SecurityUsers.Where(p => p.EmployeeCode == delegation.DelegatorId).Select(p => p.SecurityUserCode).FirstOrDefault();
        }

        /// <summary>
        /// Copies the decision onto the request; an approved cancel request closes the request it
        /// cancels.
        /// </summary>
        private void FinishRequest(PromotionRequest request, int approved)
        {
            // DepartmentApproval takes the decision: 1 approved or 2 refused, matching the 0/1/2
            // pending, accepted and refused filters used in the searches.
            request.DepartmentApproval = (byte)approved;
            // A MainType 1 request with a CancelRequestNumber is a cancel request, so approving it
            // closes the request it cancels.
            if (approved == 1 && request.MainType == 1 && request.CancelRequestNumber.HasValue)
            {
                var cancelled = _context.Set<PromotionRequest>().FirstOrDefault(p => p.PromotionRequestCode == request.CancelRequestNumber);
                // When the cancelled request no longer exists, the close step is skipped without
                // an error.
                if (cancelled != null)
                {
                    cancelled.Closed = true;
                    _context.Entry(cancelled).State = EntityState.Modified;
                }
            }
            // Setting the state to Modified marks every column of the request for update, not only
            // DepartmentApproval.
            _context.Entry(request).State = EntityState.Modified;
        }

        public PromotionRequestSignature GetSignatureById(long signatureCode)
        {
            // Returns null when no signature has that id.
            return _context.Set<PromotionRequestSignature>().FirstOrDefault(p => p.PromotionRequestSignatureId == signatureCode);
        }

        public long GetSignatureIdForNotificationFirstSign(long requestId)
        {
            // Returns the id of the request's step 1 signature, or 0 when the request has no step
            // 1.
            return _context.Set<PromotionRequestSignature>().Where(p => p.PromotionRequestCode == requestId && p.StepNumber == 1).Select(p => p.PromotionRequestSignatureId).FirstOrDefault();
        }

        /// <summary>
        /// Signatures waiting for the user (turn 0) on requests still undecided.
        /// </summary>
        public int GetCountByUser(int userId)
        {
            // Delegated steps store the delegate's user code, so a delegate's count includes turns
            // handed over to them.
            return _context.Set<PromotionRequestSignature>().Count(p => p.Turn == 0 && p.UserCode == userId && p.PromotionRequestCodeNavigation.DepartmentApproval == 0);
        }

        public List<PromotionRequestSignature> GetAll(long id)
        {
            // Returns tracked rows in no set order, or an empty list for an unknown request.
            return _context.Set<PromotionRequestSignature>().Where(p => p.PromotionRequestCode == id).ToList();
        }

        /// <summary>
        /// Replaces the stored signature set of the request with the entity's signatures.
        /// </summary>
        public void SaveRequestSignatures(PromotionRequest entity)
        {
            // The delete set is queried from the store, so stored rows absent from the entity's
            // collection are removed too.
            _context.Set<PromotionRequestSignature>().RemoveRange(_context.Set<PromotionRequestSignature>().Where(p => p.PromotionRequestCode == entity.PromotionRequestCode));
            _context.Set<PromotionRequestSignature>().AddRange(entity.PromotionRequestSignatureNavigation);
        }

        /// <summary>
        /// Signatures of the user in turn 0 or 1, filtered by the search model.
        /// </summary>
        public PagingResult<PromotionRequestSignature> GetPromotionRequestSignatureByUser(RequestSearchModel searchModel)
        {
            // Turn 2 rows, which are sent-back steps, never appear. The department and signature
            // status filters are plain Where clauses, so at least one flag of each must be set or
            // the page is empty. A pending signature is listed only while its request is still
            // undecided, and accepted or refused signatures are listed whatever the request's
            // state. SignaturePendingHaveOldSignature narrows the list to pending rows whose user
            // already approved another signature on the same request.
            return _context.Set<PromotionRequestSignature>()
                .Include(p => p.PromotionRequestCodeNavigation).ThenInclude(p => p.EmployeesCodeNavgation)
                .Include(p => p.PromotionRequestCodeNavigation).ThenInclude(p => p.DepartmentApprovalStatusCodeNavgation)
                .Include(p => p.PromotionRequestCodeNavigation).ThenInclude(p => p.PromotionReasonsCodeNagation)
                .Include(p => p.SecurityUserCodeNavgation)
                .Where(p => p.Turn == 0 || p.Turn == 1)
                .Where(p => p.UserCode == searchModel.SrchUserId)
                .WhereIf(searchModel.SrchMainType.HasValue, p => p.PromotionRequestCodeNavigation.MainType == searchModel.SrchMainType)
                .WhereIf(searchModel.FromCreationDate.HasValue, p => p.PromotionRequestCodeNavigation.CreationDate.Date >= searchModel.FromCreationDate)
                .WhereIf(searchModel.ToCreationDate.HasValue, p => p.PromotionRequestCodeNavigation.CreationDate.Date <= searchModel.ToCreationDate)
                .WhereIf(searchModel.FromRequestDate.HasValue, p => p.PromotionRequestCodeNavigation.EffectDate >= searchModel.FromRequestDate)
                .WhereIf(searchModel.ToRequestDate.HasValue, p => p.PromotionRequestCodeNavigation.EffectDate <= searchModel.ToRequestDate)
                .Where(p => (searchModel.DeptPending && p.PromotionRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.DeptAccepted && p.PromotionRequestCodeNavigation.DepartmentApproval == 1)
                    || (searchModel.DeptRefused && p.PromotionRequestCodeNavigation.DepartmentApproval == 2))
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.PromotionRequestCodeNavigation.EmployeeCode == searchModel.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(searchModel.SrchSection), p => p.PromotionRequestCodeNavigation.EmployeesCodeNavgation.SectionCode == searchModel.SrchSection)
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == 0
                    && p.PromotionRequestCodeNavigation.PromotionRequestSignatureNavigation.Any(x => x.UserCode == p.UserCode && x.Approved == 1))
                .Where(p => (searchModel.SignaturePending && p.Approved == 0 && p.PromotionRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .ToPagingResult(searchModel.PagingRequest);
        }

        /// <summary>
        /// The employee's decided requests (or those of the given status), in the date range.
        /// </summary>
        public List<PromotionRequest> GetRequestHistory(RequestSearchModel requestSearchModel)
        {
            return _context.Set<PromotionRequest>().Include(p => p.EmployeesCodeNavgation).Include(p => p.DepartmentApprovalStatusCodeNavgation)
                .WhereIf(requestSearchModel.FromRequestDate.HasValue, p => p.EffectDate >= requestSearchModel.FromRequestDate)
                .WhereIf(requestSearchModel.ToRequestDate.HasValue, p => p.EffectDate <= requestSearchModel.ToRequestDate)
                .Where(p => p.EmployeeCode == requestSearchModel.SrchEmployeeId)
                .Where(p => requestSearchModel.SrchRequestStatus == null ? p.DepartmentApproval != 0 : (int)p.DepartmentApproval == requestSearchModel.SrchRequestStatus)
                .ToList();
        }

        public List<PromotionRequestSignature> GetPromotionRequestSignature(long id)
        {
            // Signatures come back in step order, with the request and each signer's user and
            // employee loaded.
            return _context.Set<PromotionRequestSignature>()
                .Where(p => p.PromotionRequestCode == id)
                .Include(p => p.PromotionRequestCodeNavigation)
                .Include(p => p.SecurityUserCodeNavgation).ThenInclude(p => p.EmployeeCodeNavigation)
                .OrderBy(p => p.StepNumber)
                .ToList();
        }
    }
}
