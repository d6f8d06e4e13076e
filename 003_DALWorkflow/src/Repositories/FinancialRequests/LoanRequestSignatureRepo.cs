/*
 * Records signers' decisions on loan requests, moves the approval turn through the request's
 * signature steps, and copies the final outcome onto the request. SaveSignature is the entry
 * point. On approval it passes control to the ordered or unordered step handler, and the ordered
 * one may call SaveSignature again to approve a following step at once. A refusal, or an approval
 * with no other open step, goes to HandleLastStep. Turn is 0 for the signature whose turn it is, 1
 * once done and 2 after sending the request back. Nothing is saved here, and the read methods list
 * and count signatures for a user or request.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.IRepositories.FinancialRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.FinancialRequests
{
    public class LoanRequestSignatureRepo : ILoanRequestSignatureRepo
    {
        private WorkflowContext _context;

        public LoanRequestSignatureRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clearing _context makes a second Dispose a no-op; any member used after disposal fails
        /// on the null context, which this repository disposes as its owner.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            if (_context == null)
                return;
            _context.Dispose();
            _context = null;
        }

        private DbSet<LoanRequestSignature> Signatures => _context.Set<LoanRequestSignature>();

        private DbSet<LoanRequest> Requests => _context.Set<LoanRequest>();

        /// <summary>
        /// Replaces the stored signature set with the entity's collection.
        /// </summary>
        public void SaveRequestSignatures(LoanRequest entity)
        {
            Signatures.RemoveRange(Signatures.Where(p => p.LoanRequestId == entity.LoanRequestId));
            Signatures.AddRange(entity.LoanRequestSignatures);
        }

        /// <summary>
        /// Records one decision: 1 approves, 2 refuses, 3 sends the request back a step. Returns the
        /// user id of the next signer (0 when none) and the next signature id through nextSignId.
        /// loanRequestSignatureCodes carries the ids handled across recursive calls.
        /// </summary>
        public int SaveSignature(LoanRequestSignature entity, RequestType requestType, out long nextSignId, List<long> loanRequestSignatureCodes = null)
        {
            // Database queries here do not see unsaved changes, so signatures already decided
            // earlier in this call chain are excluded by id through this list, which is passed
            // down by reference.
            if (loanRequestSignatureCodes == null)
                loanRequestSignatureCodes = new List<long>();
            // The setting is read by raw SQL on every call, recursive ones included; when it is
            // false, further steps held by the same user are approved together with the one being
            // decided.
            var allowDoMultiSignatureForSameRequest = Convert.ToBoolean(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest)));
            // The request and its track must exist; both are used below without a null check.
            var loanRequest = Requests.FirstOrDefault(p => p.LoanRequestId == entity.LoanRequestId);
            var track = _context.Set<WfTrack>().FirstOrDefault(p => p.TrackId == loanRequest.TrackCode);
            int nextUserCode = 0;
            nextSignId = 0;
            // Matching on UserId as well as the id records the decision only on a signature
            // assigned to entity.UserId; otherwise signature is null and the next line throws.
            var signature = Signatures.FirstOrDefault(p => p.LoanRequestSignatureId == entity.LoanRequestSignatureId && p.UserId == entity.UserId);
            // At step 1 there is no previous step, so a send-back there only stores Approved 3 on
            // the signature and changes no Turn.
            var previous = Signatures.FirstOrDefault(p => p.LoanRequestId == entity.LoanRequestId && p.StepNumber == signature.StepNumber - 1);
            // Sending back makes the previous step the current, undecided signature again and
            // marks the sending one with Turn 2.
            if (entity.Approved == 3 && previous != null)
            {
                nextSignId = previous.LoanRequestSignatureId;
                previous.Turn = 0;
                previous.Approved = 0;
                previous.SignatureDate = entity.SignatureDate;
                previous.SignatureDateHijri = entity.SignatureDateHijri;
                previous.SignatureTime = entity.SignatureTime;
                signature.Turn = 2;
                _context.Entry(previous).State = EntityState.Modified;
            }
            // For a send-back neither the comment nor the incoming Turn is stored.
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
            if (entity.Approved == 1)
            {
                // Counts steps not yet done, leaving out ids decided earlier in the chain. The
                // signature being decided is normally still counted with its stored Turn, hence
                // the threshold of 1. With steps 1 and 2 done, approving step 3 of 4 counts 2 and
                // hands on. Approving step 4 then counts 1 and ends the request.
                bool isThereSignature = Signatures.Count(b => b.LoanRequestId == entity.LoanRequestId
                    && b.Turn != 1 && !loanRequestSignatureCodes.Contains(b.LoanRequestSignatureId)) > 1;
                if (isThereSignature)
                {
                    if (track.IsOrdered)
                        nextUserCode = HandleNextOrderedStep(requestType, loanRequest, track, signature, allowDoMultiSignatureForSameRequest, loanRequestSignatureCodes, ref nextSignId);
                    else
                        HandleNextUnOrderedStep(entity, loanRequestSignatureCodes, allowDoMultiSignatureForSameRequest, signature);
                }
                else
                    HandleLastStep(entity);
            }
            else if (entity.Approved == 2)
                HandleLastStep(entity);
            // DetectChanges makes the change tracker record the property changes made on tracked
            // entities above.
            _context.ChangeTracker.DetectChanges();
            // nextUserCode stays 0 for unordered tracks, refusals, send-backs and final approvals;
            // only an ordered hand-off sets it.
            return nextUserCode;
        }

        /// <summary>
        /// Copies the decision onto the request; an approved cancel request closes the loan it cancels.
        /// </summary>
        private void HandleLastStep(LoanRequestSignature entity)
        {
            // DepartmentApproval takes the decision itself, 1 or 2 here.
            var request = Requests.FirstOrDefault(p => p.LoanRequestId == entity.LoanRequestId);
            request.DepartmentApproval = entity.Approved;
            if (entity.Approved == 1)
                CloseCanceledRequest(request);
            _context.Entry(request).State = EntityState.Modified;
        }

        private void HandleNextUnOrderedStep(LoanRequestSignature entity, List<long> codes, bool allowDoMultiSignatureForSameRequest, LoanRequestSignature signature)
        {
            if (!allowDoMultiSignatureForSameRequest)
            {
                // When one user may not hold several steps, all of this user's other signatures on
                // the request take the same decision and comment. Their ids join codes so the
                // count below skips them.
                var others = Signatures.Where(p => p.LoanRequestSignatureId != entity.LoanRequestSignatureId && p.LoanRequestId == entity.LoanRequestId && p.UserId == entity.UserId).ToList();
                codes.Add(entity.LoanRequestSignatureId);
                foreach (var other in others)
                {
                    CopyDecision(signature, other);
                    other.SignatureComment = signature.SignatureComment;
                    _context.Entry(other).State = EntityState.Modified;
                    codes.Add(other.LoanRequestSignatureId);
                }
                _context.ChangeTracker.DetectChanges();
                // No open signature left outside codes means this approval was the last one, so
                // the request is approved.
                if (Signatures.Count(b => b.LoanRequestId == entity.LoanRequestId && b.Turn != 1 && !codes.Contains(b.LoanRequestSignatureId)) == 0)
                {
                    var request = Requests.FirstOrDefault(p => p.LoanRequestId == entity.LoanRequestId);
                    request.DepartmentApproval = 1;
                    CloseCanceledRequest(request);
                }
            }
            // When the setting is present and false, one approval is enough and the request takes
            // this signature's decision at once; an empty setting leaves it open for the other
            // signers.
            var allUserMustApprove = Convert.ToString(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllUserMustApprove)));
            if (!string.IsNullOrEmpty(allUserMustApprove) && !Convert.ToBoolean(allUserMustApprove))
                HandleLastStep(entity);
        }

        /// <summary>
        /// Hands the turn to the step after the current one, moving it to a delegate when one is
        /// active; a next step held by the same signer is approved at once when repeat signing is off
        /// or the track auto-approves signer sequences.
        /// </summary>
        private int HandleNextOrderedStep(RequestType requestType, LoanRequest loanRequest, WfTrack track, LoanRequestSignature signature, bool allowDoMultiSignatureForSameRequest, List<long> codes, ref long nextSignId)
        {
            // The step after the current one must exist; First throws otherwise.
            var next = Signatures.First(p => p.StepNumber == signature.StepNumber + 1 && p.LoanRequestId == signature.LoanRequestId);
            int nextUserCode = next.UserId;
            // A delegate of the next signer's employee replaces the next signer, and the
            // replacement is written into the stored step's UserId.
            int delegatorUserCode = GetDelegatorUserCode(requestType, loanRequest, nextUserCode);
            if (delegatorUserCode > 0)
                nextUserCode = delegatorUserCode;
            // Turn 0 and Approved 0 make the next step the current, undecided one; nextSignId
            // tells the caller which signature that is.
            next.Turn = 0;
            next.Approved = 0;
            next.UserId = nextUserCode;
            _context.Entry(next).State = EntityState.Modified;
            nextSignId = next.LoanRequestSignatureId;
            // sameSigner holds when the next step belongs to the user who just approved and repeat
            // signing is off. autoApprove holds when the track allows it and the next user already
            // approved another step of this request.
            bool sameSigner = nextUserCode == signature.UserId && !allowDoMultiSignatureForSameRequest;
            bool autoApprove = !sameSigner && track.AutoApproveSigSequence && nextUserCode > 0
                && Signatures.Any(p => p.LoanRequestId == signature.LoanRequestId && p.UserId == nextUserCode && p.Approved == 1 && p.StepNumber != signature.StepNumber);
            if (sameSigner || autoApprove)
            {
                _context.ChangeTracker.DetectChanges();
                if (autoApprove)
                    next.SignatureComment = Signatures.First(p => p.LoanRequestId == signature.LoanRequestId && p.UserId == nextUserCode && p.Approved == 1).SignatureComment;
                CopyDecision(signature, next);
                codes.Add(signature.LoanRequestSignatureId);
                // The recursion approves the next step with the same decision, and nextSignId and
                // the returned user come from the step where the chain stops. With steps 1 and 2
                // held by user A, step 3 by user B and repeat signing off, A approving step 1 also
                // approves step 2. This call then returns B and step 3's id.
                nextUserCode = SaveSignature(next, requestType, out nextSignId, codes);
            }
            return nextUserCode;
        }

        /// <summary>
        /// Copies the decision and its time stamps and marks the target done with Turn 1; the
        /// comment is left to the caller.
        /// </summary>
        private static void CopyDecision(LoanRequestSignature from, LoanRequestSignature to)
        {
            to.Approved = from.Approved;
            to.SignatureDate = from.SignatureDate;
            to.SignatureTime = from.SignatureTime;
            to.SignatureDateHijri = from.SignatureDateHijri;
            to.Turn = 1;
        }

        /// <summary>
        /// The user of the active delegate of nextUserCode's employee for this request type, or 0.
        /// </summary>
        private int GetDelegatorUserCode(RequestType requestType, LoanRequest loanRequest, int nextUserCode)
        {
            // An unknown user gives employee id 0 from FirstOrDefault.
            var employeeId = _context.SecurityUsers.Where(p => p.SecurityUserCode == nextUserCode).Select(p => p.EmployeeCode).FirstOrDefault();
            // The delegation must be active (RowStatusCode not 0), cover the request's
            // RecordAddDate rather than today, and list this request type among its detail types.
            var delegation = _context.EmpDelegations.Where(p => p.RowStatusCode != 0).Where(w => w.EmployeeId == employeeId
                && loanRequest.RecordAddDate >= w.FromDate && loanRequest.RecordAddDate <= w.ToDate
                && w.EmpDelegationDetails.Any(p => p.DelegationTypeId == (int)requestType)).FirstOrDefault();
            if (delegation == null)
                return 0;
            // The result is the user of the delegation's DelegatorId employee, or 0 when that
            // employee has no user.
            var user = _context.SecurityUsers.FirstOrDefault(p => p.EmployeeCode == delegation.DelegatorId);
            return user == null ? 0 : user.SecurityUserCode;
        }

        private void CloseCanceledRequest(LoanRequest request)
        {
            // MainType 1 with a CancelRequestNumber is a request cancelling another loan;
            // approving it closes that loan, and Single throws if the target does not exist.
            if (request.MainType == 1 && request.CancelRequestNumber.HasValue)
            {
                var canceled = Requests.Single(p => p.LoanRequestId == request.CancelRequestNumber);
                canceled.Closed = true;
                _context.Entry(canceled).State = EntityState.Modified;
            }
        }

        /// <summary>
        /// With no status filter, only decided requests of the employee are listed.
        /// </summary>
        public List<LoanRequest> GetRequestHistory(RequestSearchModel requestSearchModel)
        {
            // Request-date bounds apply only when given, and SrchRequestStatus is compared as an
            // int with DepartmentApproval.
            return Requests.Include(p => p.EmployeeCodeNavigation).Include(p => p.WfRequestStatus)
                .Where(p => !requestSearchModel.FromRequestDate.HasValue || p.RequestDate >= requestSearchModel.FromRequestDate)
                .Where(p => !requestSearchModel.ToRequestDate.HasValue || p.RequestDate <= requestSearchModel.ToRequestDate)
                .Where(p => p.EmployeeId == requestSearchModel.SrchEmployeeId)
                .Where(p => requestSearchModel.SrchRequestStatus == null ? p.DepartmentApproval != 0
                    : (int)p.DepartmentApproval == requestSearchModel.SrchRequestStatus)
                .ToList();
        }

        /// <summary>
        /// Signatures of the user whose turn is current or done (Turn 0 or 1), filtered on their requests.
        /// </summary>
        public PagingResult<LoanRequestSignature> GetLoanRequestSignaturesByUser(RequestSearchModel searchModel)
        {
            // Same filters as LoanRequestRepo.GetAll without its visibility rule; the query is not
            // run here but used as a subquery below.
            var requests = Requests
                .WhereIf(searchModel.SrchMainType.HasValue, p => p.MainType == searchModel.SrchMainType)
                .WhereIf(searchModel.FromCreationDate.HasValue, p => p.RecordAddDate.Date >= searchModel.FromCreationDate)
                .WhereIf(searchModel.ToCreationDate.HasValue, p => p.RecordAddDate.Date <= searchModel.ToCreationDate)
                .WhereIf(searchModel.FromRequestDate.HasValue, p => p.RequestDate >= searchModel.FromRequestDate)
                .WhereIf(searchModel.ToRequestDate.HasValue, p => p.RequestDate <= searchModel.ToRequestDate)
                .Where(p => (searchModel.DeptPending && p.DepartmentApproval == 0)
                    || (searchModel.DeptAccepted && p.DepartmentApproval == 1)
                    || (searchModel.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.EmployeeId == searchModel.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(searchModel.SrchSection), p => p.EmployeeCodeNavigation.SectionCode == searchModel.SrchSection);
            // A signature listed as pending must belong to a request that is still undecided.
            var pending = requests.Where(p => p.DepartmentApproval == 0).Select(p => p.LoanRequestId);
            var requestIds = requests.Select(p => p.LoanRequestId);
            return Signatures.Include(p => p.UserCodeNavigation)
                .Where(p => (p.Turn == 0 || p.Turn == 1) && p.UserId == searchModel.SrchUserId)
                .Where(p => requestIds.Contains(p.LoanRequestId))
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == 0
                    && Signatures.Any(x => x.LoanRequestId == p.LoanRequestId && x.UserId == p.UserId && x.Approved == 1))
                .Where(p => (searchModel.SignaturePending && p.Approved == 0 && pending.Contains(p.LoanRequestId))
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .OrderByDescending(p => p.LoanRequestId)
                .ToPagingResult(searchModel.PagingRequest);
        }

        public List<LoanRequestSignature> GetLoanRequestsSignatures(long id)
        {
            // Signers are loaded with their employees, in step order.
            return Signatures.Include(p => p.UserCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .Where(p => p.LoanRequestId == id).OrderBy(p => p.StepNumber).ToList();
        }

        public LoanRequestSignature GetSignatureById(long loanRequestSignatureId)
        {
            return Signatures.FirstOrDefault(p => p.LoanRequestSignatureId == loanRequestSignatureId);
        }

        /// <summary>
        /// Signatures waiting for the user (Turn 0) on requests still undecided.
        /// </summary>
        public int GetCountByUser(int userId)
        {
            var pending = Requests.Where(p => p.DepartmentApproval == 0).Select(p => p.LoanRequestId);
            return Signatures.Count(p => p.Turn == 0 && p.UserId == userId && pending.Contains(p.LoanRequestId));
        }

        public long GetSignatureIdForNotificationFirstSign(long RequestId)
        {
            // Returns 0 when the request has no step 1.
            return Signatures.Where(p => p.LoanRequestId == RequestId && p.StepNumber == 1)
                .Select(p => p.LoanRequestSignatureId).FirstOrDefault();
        }

        public List<LoanRequestSignature> GetAll(long id)
        {
            return Signatures.Where(p => p.LoanRequestId == id).ToList();
        }
    }
}
