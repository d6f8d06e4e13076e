/*
 * Runs the final-approval signature chain of compensation requests for a rest day and answers the
 * queries around it. SaveCompensationRequestFinalSignatures records one decision. It then either
 * closes the request through FinishRequest or passes the turn on through HandleNextOrderedStep or
 * HandleUnOrderedStep. HandleNextOrderedStep may call it again to auto-approve a step. The track
 * whose flags steer this comes from GetFinalTrack, which prefers the request's final-approval
 * track. All methods share the injected WorkflowContext and none calls SaveChanges, so the caller
 * saves.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.IRepositories.AttendanceRequests;

namespace DAL.Workflow.Repositories.AttendanceRequests
{
    public class CompensationDayOfRequestFinalSignatureRepo : ICompensationDayOfRequestFinalSignatureRepo
    {
        private WorkflowContext _context;

        public CompensationDayOfRequestFinalSignatureRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Records one decision: 3 sends the request back a step, 1 approves (handing the turn on
        /// or closing the chain), 2 refuses. Returns the next signer's user id (0 when none).
        /// </summary>
        public int SaveCompensationRequestFinalSignatures(CompensationRequestFinalDayRestSignature entity, out long nextSignId, List<long> signatureCodes = null)
        {
            if (signatureCodes == null)
                signatureCodes = new List<long>();
            // Read again on each recursive call. When true, the same user may approve consecutive
            // steps separately.
            var allowMultiSignature = Convert.ToBoolean(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest)));
            // First throws for an unknown request id. The track is not loaded here; GetFinalTrack
            // fetches it when needed.
            var request = _context.Set<CompensationRequestForADayOfRest>().First(p => p.CompensationRequestForADayOfRestId == entity.CompensationRequestForADayOfRestId);
            int nextUserCode = 0;
            nextSignId = 0;
            // Loads the tracked row. In a recursive call the entity is this same instance, so the
            // copies below leave it unchanged.
            var signature = _context.Set<CompensationRequestFinalDayRestSignature>().First(p => p.CompensationRequestFinalDayRestSignatureId == entity.CompensationRequestFinalDayRestSignatureId);
            // The row one step back; it is null at step 1.
            var previous = _context.Set<CompensationRequestFinalDayRestSignature>().FirstOrDefault(p => p.CompensationRequestForADayOfRestId == entity.CompensationRequestForADayOfRestId && p.StepNumber == signature.StepNumber - 1);
            // Send-back (3): the previous step reopens with Turn 0 and Approved 0, and this
            // comment goes into its SignatureCommentInverse. Its id becomes nextSignId, and this
            // row gets Turn 2. At step 1 there is nothing to reopen.
            if (entity.Approved == 3 && previous != null)
            {
                nextSignId = previous.CompensationRequestFinalDayRestSignatureId;
                previous.SignatureCommentInverse = entity.SignatureComment;
                previous.Turn = 0;
                previous.Approved = 0;
                previous.SignatureDate = entity.SignatureDate;
                previous.SignatureDateHijri = entity.SignatureDateHijri;
                previous.SignatureTime = entity.SignatureTime;
                signature.Turn = 2;
                _context.Entry(previous).State = EntityState.Modified;
            }
            // A send-back keeps this row's old comment and the Turn set above.
            if (entity.Approved != 3)
            {
                signature.SignatureComment = entity.SignatureComment;
                signature.Turn = entity.Turn;
            }
            signature.Approved = entity.Approved;
            signature.SignatureDate = entity.SignatureDate;
            signature.SignatureDateHijri = entity.SignatureDateHijri;
            signature.SignatureTime = entity.SignatureTime;
            // The four after-factor values are taken from the entity on every decision, send-backs
            // and refusals included. An auto-approved next step keeps its own values, since the
            // recursive call copies them from itself.
            signature.CompensationDayAfterFactor = entity.CompensationDayAfterFactor;
            signature.CompensationBalanceAfterFactor = entity.CompensationBalanceAfterFactor;
            signature.CompensationMoneyAfterFactor = entity.CompensationMoneyAfterFactor;
            signature.CompensationOverTimeAfterFactor = entity.CompensationOverTimeAfterFactor;
            _context.Entry(signature).State = EntityState.Modified;
            // Approval (1) moves the chain. Refusal (2) sets FinalApproval to 2 at once, and other
            // values change only the rows above.
            if (entity.Approved == 1)
            {
                // The database count includes this row unless it was stored with Turn 1, and
                // signatureCodes drops rows approved earlier in the same recursion. A count of 1
                // or fewer therefore means this is the last open step. Example: with four steps
                // and steps 1 to 3 stored as Turn 1, step 4 approving counts 1 and the request is
                // finished. GetFinalTrack runs only when more steps are open.
                if (_context.Set<CompensationRequestFinalDayRestSignature>().Count(b => b.CompensationRequestForADayOfRestId == entity.CompensationRequestForADayOfRestId && b.Turn != 1 && !signatureCodes.Contains(b.CompensationRequestFinalDayRestSignatureId)) <= 1)
                    FinishRequest(request, entity.Approved);
                else if (GetFinalTrack(request).IsOrdered)
                    nextUserCode = HandleNextOrderedStep(request, signature, allowMultiSignature, signatureCodes, out nextSignId);
                else
                    HandleUnOrderedStep(request, signature, allowMultiSignature, signatureCodes);
            }
            else if (entity.Approved == 2)
                FinishRequest(request, entity.Approved);
            // Only prompts change detection; saving is left to the caller.
            _context.ChangeTracker.DetectChanges();
            return nextUserCode;
        }

        /// <summary>
        /// Hands the turn to the next step (or its delegate). When that signer is the same user
        /// (and repeat signing is off) or already approved another step with AutoApproveSigSequence
        /// on, the step is approved at once and the chain goes on.
        /// </summary>
        private int HandleNextOrderedStep(CompensationRequestForADayOfRest request, CompensationRequestFinalDayRestSignature signature, bool allowMultiSignature, List<long> signatureCodes, out long nextSignId)
        {
            // First throws if no row has the next StepNumber.
            var next = _context.Set<CompensationRequestFinalDayRestSignature>().First(p => p.CompensationRequestForADayOfRestId == signature.CompensationRequestForADayOfRestId && p.StepNumber == signature.StepNumber + 1);
            int nextUserCode = next.UserId;
            // The delegation is looked up for the fixed CompensationRequestForADayOfRest_Sig type
            // at the request's RecordAddDate, not the current date.
            int delegateUserCode = GetDelegateUserCode(RequestType.CompensationRequestForADayOfRest_Sig, request.RecordAddDate, nextUserCode);
            if (delegateUserCode > 0)
                nextUserCode = delegateUserCode;
            // The step is reset to waiting and assigned to the delegate when one exists, which
            // overwrites the row's UserId.
            next.Turn = 0;
            next.Approved = 0;
            next.UserId = nextUserCode;
            _context.Entry(next).State = EntityState.Modified;
            nextSignId = next.CompensationRequestFinalDayRestSignatureId;
            // Auto-approve when the next user just signed and repeat signing is off. Also
            // auto-approve when the final track has AutoApproveSigSequence and that user has a
            // stored approval on another step of this request. GetFinalTrack is queried again
            // here.
            bool sameUser = nextUserCode == signature.UserId && !allowMultiSignature;
            bool approvedBefore = GetFinalTrack(request).AutoApproveSigSequence && nextUserCode > 0
                && _context.Set<CompensationRequestFinalDayRestSignature>().Any(p => p.CompensationRequestForADayOfRestId == signature.CompensationRequestForADayOfRestId && p.UserId == nextUserCode && p.Approved == 1 && p.StepNumber != signature.StepNumber);
            // Otherwise the next user's id is returned for notification, with nextSignId already
            // set to that step.
            if (!sameUser && !approvedBefore)
                return nextUserCode;
            next.SignatureComment = signature.SignatureComment;
            next.Approved = signature.Approved;
            next.SignatureDate = signature.SignatureDate;
            next.SignatureDateHijri = signature.SignatureDateHijri;
            next.SignatureTime = signature.SignatureTime;
            next.Turn = 1;
            // This row's id keeps the recursive count from treating it as open before it is saved.
            // Example: users 3, 3 and 9 on steps 1 to 3, with repeat signing off. User 3's
            // approval on step 1 approves step 2 here, and the recursion returns 9 with step 3's
            // id.
            signatureCodes.Add(signature.CompensationRequestFinalDayRestSignatureId);
            return SaveCompensationRequestFinalSignatures(next, out nextSignId, signatureCodes);
        }

        /// <summary>
        /// Unordered track: with repeat signing off, the user's other signatures take the same
        /// decision; the request is approved when none is left, or at once when the
        /// WFAllUserMustApprove setting is false.
        /// </summary>
        private void HandleUnOrderedStep(CompensationRequestForADayOfRest request, CompensationRequestFinalDayRestSignature signature, bool allowMultiSignature, List<long> signatureCodes)
        {
            // With repeat signing off, the user's other rows on this request take the same
            // decision. All their ids go into signatureCodes, the current row's first.
            if (!allowMultiSignature)
            {
                signatureCodes.Add(signature.CompensationRequestFinalDayRestSignatureId);
                foreach (var other in _context.Set<CompensationRequestFinalDayRestSignature>().Where(p => p.CompensationRequestFinalDayRestSignatureId != signature.CompensationRequestFinalDayRestSignatureId && p.CompensationRequestForADayOfRestId == signature.CompensationRequestForADayOfRestId && p.UserId == signature.UserId).ToList())
                {
                    other.SignatureComment = signature.SignatureComment;
                    other.Approved = signature.Approved;
                    other.SignatureDate = signature.SignatureDate;
                    other.SignatureTime = signature.SignatureTime;
                    other.SignatureDateHijri = signature.SignatureDateHijri;
                    other.Turn = 1;
                    _context.Entry(other).State = EntityState.Modified;
                    signatureCodes.Add(other.CompensationRequestFinalDayRestSignatureId);
                }
                // The current row is already excluded, so zero open rows closes the request as
                // approved.
                if (_context.Set<CompensationRequestFinalDayRestSignature>().Count(b => b.CompensationRequestForADayOfRestId == signature.CompensationRequestForADayOfRestId && b.Turn != 1 && !signatureCodes.Contains(b.CompensationRequestFinalDayRestSignatureId)) == 0)
                    FinishRequest(request, 1);
            }
            // This is read even when repeat signing is on, and it is then the only way this method
            // closes the request. Convert.ToBoolean throws for text other than true or false.
            var allUserMustApprove = Convert.ToString(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllUserMustApprove)));
            // A present, false setting closes the request after one approval; an empty one keeps
            // it open.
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
            // requestDate at both ends and that cover the request type. Without ordering, which of
            // several matches wins is unspecified.
            var delegation = _context.EmpDelegations.Where(p => p.RowStatusCode != 0 && p.EmployeeId == employeeId
                && requestDate >= p.FromDate && requestDate <= p.ToDate
                && p.EmpDelegationDetails.Any(d => d.DelegationTypeId == (int)requestType)).FirstOrDefault();
            if (delegation == null)
                return 0;
            // The delegate is the user whose employee code equals DelegatorId, or 0 when there is
            // none.
            return _context.SecurityUsers.Where(p => p.EmployeeCode == delegation.DelegatorId).Select(p => p.SecurityUserCode).FirstOrDefault();
        }

        /// <summary>
        /// Copies the final decision onto the request.
        /// </summary>
        private void FinishRequest(CompensationRequestForADayOfRest request, byte approved)
        {
            // Only this one request is changed, since compensation requests are not grouped by
            // unit.
            request.FinalApproval = approved;
            // Uses the server's local clock.
            request.FinalApprovalDate = DateTime.Now;
            _context.Entry(request).State = EntityState.Modified;
        }

        /// <summary>
        /// The final-approval track of the request, or its own track when none is set.
        /// </summary>
        private WfTrack GetFinalTrack(CompensationRequestForADayOfRest request)
        {
            // FinalApprovalTrackCode wins when set. First throws if the chosen id names no
            // WfTrack.
            int trackCode = request.FinalApprovalTrackCode ?? request.TrackCode;
            return _context.Set<WfTrack>().First(p => p.TrackId == trackCode);
        }

        public CompensationRequestFinalDayRestSignature GetFinalSignatureById(long signatureCode)
        {
            return _context.Set<CompensationRequestFinalDayRestSignature>().FirstOrDefault(p => p.CompensationRequestFinalDayRestSignatureId == signatureCode);
        }

        public long GetSignatureIdForNotificationFirstSign(long requestId)
        {
            return _context.Set<CompensationRequestFinalDayRestSignature>().Where(p => p.CompensationRequestForADayOfRestId == requestId && p.StepNumber == 1).Select(p => p.CompensationRequestFinalDayRestSignatureId).FirstOrDefault();
        }

        /// <summary>
        /// Signatures waiting for the user (turn 0) on requests still undecided.
        /// </summary>
        public int GetCountByUser(int userId)
        {
            // The filter is on the request's FinalApproval, so waiting rows of requests already
            // decided are not counted.
            return _context.Set<CompensationRequestFinalDayRestSignature>().Count(p => p.Turn == 0 && p.UserId == userId && p.CompensationRequestForAdayOfRest.FinalApproval == 0);
        }

        public List<CompensationRequestFinalDayRestSignature> GetAll(long id)
        {
            return _context.Set<CompensationRequestFinalDayRestSignature>().Where(p => p.CompensationRequestForADayOfRestId == id).ToList();
        }

        /// <summary>
        /// Final signatures of the user in turn 0 or 1, filtered by the search model.
        /// </summary>
        public PagingResult<CompensationRequestFinalDayRestSignature> GetCompensationRequestFinalSignaturesByUser(RequestSearchModel searchModel)
        {
            // Kept in a variable so that the SignaturePendingHaveOldSignature filter can query the
            // same set for the user's other rows on the request.
            var signatures = _context.Set<CompensationRequestFinalDayRestSignature>();
            // Turn 2 rows never show. Within each flag group (Dept... and Signature...) the flags
            // are ORed, so a group with every flag false returns nothing. Creation dates compare
            // RecordAddDate by day, and request dates compare RequestDate.
            return signatures
                .Include(p => p.CompensationRequestForAdayOfRest).ThenInclude(p => p.EmployeeCodeNavigation)
                .Include(p => p.CompensationRequestForAdayOfRest).ThenInclude(p => p.WfRequestStatus)
                .Include(p => p.CompensationRequestForAdayOfRest).ThenInclude(p => p.CompensationAllowanceTypeCodeNavigation)
                .Include(p => p.UserCodeNavigation)
                .Where(p => p.Turn == 0 || p.Turn == 1)
                .Where(p => p.UserId == searchModel.SrchUserId)
                .WhereIf(searchModel.SrchMainType.HasValue, p => (int)p.CompensationRequestForAdayOfRest.MainType == searchModel.SrchMainType)
                .WhereIf(searchModel.FromCreationDate.HasValue, p => p.CompensationRequestForAdayOfRest.RecordAddDate.Date >= searchModel.FromCreationDate)
                .WhereIf(searchModel.ToCreationDate.HasValue, p => p.CompensationRequestForAdayOfRest.RecordAddDate.Date <= searchModel.ToCreationDate)
                .WhereIf(searchModel.FromRequestDate.HasValue, p => p.CompensationRequestForAdayOfRest.RequestDate >= searchModel.FromRequestDate)
                .WhereIf(searchModel.ToRequestDate.HasValue, p => p.CompensationRequestForAdayOfRest.RequestDate <= searchModel.ToRequestDate)
                .Where(p => (searchModel.DeptPending && p.CompensationRequestForAdayOfRest.FinalApproval == 0)
                    || (searchModel.DeptAccepted && p.CompensationRequestForAdayOfRest.FinalApproval == 1)
                    || (searchModel.DeptRefused && p.CompensationRequestForAdayOfRest.FinalApproval == 2))
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.CompensationRequestForAdayOfRest.EmployeeCode == searchModel.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(searchModel.SrchSection), p => p.CompensationRequestForAdayOfRest.EmployeeCodeNavigation.SectionCode == searchModel.SrchSection)
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == 0
                    && signatures.Any(x => x.CompensationRequestForADayOfRestId == p.CompensationRequestForADayOfRestId && x.UserId == p.UserId && x.Approved == 1))
                .Where(p => (searchModel.SignaturePending && p.Approved == 0 && p.CompensationRequestForAdayOfRest.FinalApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .ToPagingResult(searchModel.PagingRequest);
        }

        public List<CompensationRequestFinalDayRestSignature> GetCompensationRequestsFinalSignatures(long id)
        {
            // Rows come sorted by StepNumber, with the request and each signer's employee loaded.
            return _context.Set<CompensationRequestFinalDayRestSignature>()
                .Where(p => p.CompensationRequestForADayOfRestId == id)
                .Include(p => p.CompensationRequestForAdayOfRest)
                .Include(p => p.UserCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .OrderBy(p => p.StepNumber)
                .ToList();
        }

        public bool CheckHaveAnySignatureDone(long compensationRequestForADayOfRestId)
        {
            // True when any step of the request has been approved.
            return _context.Set<CompensationRequestFinalDayRestSignature>().Any(p => p.CompensationRequestForADayOfRestId == compensationRequestForADayOfRestId && p.Approved == 1);
        }

        /// <summary>
        /// The id of the latest approved final signature of the request, or 0.
        /// </summary>
        public long GetSignatureCodeDone(long compensationRequestForADayOfRestId)
        {
            // Sorting by the highest step first makes this the latest approved step.
            return _context.Set<CompensationRequestFinalDayRestSignature>().Where(p => p.CompensationRequestForADayOfRestId == compensationRequestForADayOfRestId && p.Approved == 1)
                .OrderByDescending(p => p.StepNumber).Select(p => p.CompensationRequestFinalDayRestSignatureId).FirstOrDefault();
        }

        public long GetCodeSignatureDone(long compensationRequestForADayOfRestId)
        {
            // Gives the same result as GetSignatureCodeDone.
            return GetSignatureCodeDone(compensationRequestForADayOfRestId);
        }

        /// <summary>
        /// Flags only the CostCenter column of the request.
        /// </summary>
        public void UpdateCostCenterInRequest(long compensationRequestForADayOfRestId, string costCenter)
        {
            // First throws for an unknown id.
            var request = _context.Set<CompensationRequestForADayOfRest>().First(p => p.CompensationRequestForADayOfRestId == compensationRequestForADayOfRestId);
            request.CostCenter = costCenter;
            // Only CostCenter is flagged as modified, so a save writes just that column of this
            // request unless other changes are tracked on it.
            _context.Entry(request).Property(p => p.CostCenter).IsModified = true;
        }

        public CompensationRequestFinalDayRestSignature GetCompensationRequestFinalSignaturePrevious(long id)
        {
            // First throws for an unknown signature id, and the result is null for a step-1
            // signature.
            var signature = _context.Set<CompensationRequestFinalDayRestSignature>().First(p => p.CompensationRequestFinalDayRestSignatureId == id);
            return _context.Set<CompensationRequestFinalDayRestSignature>().FirstOrDefault(p => p.CompensationRequestForADayOfRestId == signature.CompensationRequestForADayOfRestId && p.StepNumber == signature.StepNumber - 1);
        }
    }
}
