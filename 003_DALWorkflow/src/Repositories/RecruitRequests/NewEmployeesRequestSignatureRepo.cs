/*
 * Records signer decisions on new employee requests and moves each request through its signature
 * steps. SaveSignature updates the acting signature, then calls HandleNextOrderedStep for ordered
 * tracks or HandleNextUnOrderedStep otherwise. It calls HandleLastStep instead when no other
 * undecided signature remains or on refusal. HandleLastStep sets DepartmentApproval, and
 * CancelNewEmployeesRequest closes the target of an approved cancel request. Two configuration
 * values read by raw SQL control repeat signing by one user and whether one approval settles an
 * unordered track. Turn 0 is set on the awaited step and Turn 1 on decided ones, which the lists
 * and counts filter on.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories.RecruitRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.RecruitRequests
{
    public class NewEmployeesRequestSignatureRepo : INewEmployeesRequestSignatureRepo
    {
        private WorkflowContext _context;

        public NewEmployeesRequestSignatureRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            if (_context == null)
                return;
            _context.Dispose();
            _context = null;
        }

        private DbSet<WF_NewEmployeesRequestSignature> Signatures => _context.Set<WF_NewEmployeesRequestSignature>();

        private DbSet<WF_NewEmployeesRequest> Requests => _context.Set<WF_NewEmployeesRequest>();

        /// <summary>
        /// Replaces the stored signature set with the entity's collection.
        /// </summary>
        public void SaveRequestSignatures(WF_NewEmployeesRequest entity)
        {
            // The stored signatures are deleted and the entity's collection is added in their
            // place.
            Signatures.RemoveRange(Signatures.Where(p => p.NewEmployeesRequestCode == entity.NewEmployeesRequestCode));
            Signatures.AddRange(entity.NewEmployeesRequestSignatureNavigationNavigation);
        }

        /// <summary>
        /// Records one decision: 1 approves, 2 refuses, 3 sends the request back a step. Returns the
        /// user id of the next signer (0 when none) and the next signature id through nextSignId.
        /// newEmployeesRequestSignatureCode carries the ids handled across recursive calls.
        /// </summary>
        public int SaveSignature(WF_NewEmployeesRequestSignature entity, RequestType requestType, out long nextSignId, List<long> newEmployeesRequestSignatureCode = null)
        {
            // codes gathers the signature ids already settled in this chain of recursive calls, so
            // the remaining-signature counts skip them. The first call starts with an empty list.
            var codes = newEmployeesRequestSignatureCode ?? new List<long>();
            // The value is read again on every call, recursive ones included.
            var allowDoMultiSignatureForSameRequest = Convert.ToBoolean(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest)));
            var request = Requests.Include(p => p.TrackCodeNavigation).FirstOrDefault(p => p.NewEmployeesRequestCode == entity.NewEmployeesRequestCode);
            int nextUserCode = 0;
            nextSignId = 0;
            // The acting signature must match both the entity's id and its UserCode. previous is
            // the step just before it, and is null at step 1.
            var signature = Signatures.FirstOrDefault(p => p.NewEmployeesRequestSignatureCode == entity.NewEmployeesRequestSignatureCode && p.UserCode == entity.UserCode);
            var previous = Signatures.FirstOrDefault(p => p.NewEmployeesRequestCode == entity.NewEmployeesRequestCode && p.StepNumber == signature.StepNumber - 1);
            // Send back (3): the previous step gets the turn again with Approved 0 and becomes
            // nextSignId, and the current signature gets Turn 2. At step 1 there is no previous
            // step, so only the fields set below change.
            if (entity.Approved == 3 && previous != null)
            {
                nextSignId = previous.NewEmployeesRequestSignatureCode;
                previous.Turn = 0;
                previous.Approved = 0;
                previous.SignatureDate = entity.SignatureDate;
                previous.SignatureDateHijri = entity.SignatureDateHijri;
                previous.SignatureTime = entity.SignatureTime;
                signature.Turn = 2;
                _context.Entry(previous).State = EntityState.Modified;
            }
            // A send-back keeps the stored comment and does not take the entity's Turn.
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
            // Refusal (2) settles the request at once, while a send-back (3) changes no request
            // state.
            if (entity.Approved == 1)
            {
                // The count reads the database, not the edits tracked above. Example: steps 1 to
                // 3, none stored with Turn 1. Approving step 2, with step 1 in codes, counts steps
                // 2 and 3; since 2 > 1, a next step follows. When only the acting step remains,
                // the count is 1 and HandleLastStep settles the request.
                bool isThereSignature = Signatures.Count(b => b.NewEmployeesRequestCode == entity.NewEmployeesRequestCode
                    && b.Turn != 1 && !codes.Contains(b.NewEmployeesRequestSignatureCode)) > 1;
                if (isThereSignature)
                {
                    if (request.TrackCodeNavigation.IsOrdered)
                        nextUserCode = HandleNextOrderedStep(requestType, request, signature, allowDoMultiSignatureForSameRequest, codes, ref nextSignId);
                    else
                        HandleNextUnOrderedStep(entity, codes, allowDoMultiSignatureForSameRequest, signature);
                }
                else
                    HandleLastStep(entity);
            }
            else if (entity.Approved == 2)
                HandleLastStep(entity);
            // The returned user is 0 unless the ordered path found a next signer.
            _context.ChangeTracker.DetectChanges();
            return nextUserCode;
        }

        private void HandleLastStep(WF_NewEmployeesRequestSignature entity)
        {
            // DepartmentApproval takes the decision itself, 1 or 2. Only an approval goes on to
            // CancelNewEmployeesRequest.
            var request = Requests.FirstOrDefault(p => p.NewEmployeesRequestCode == entity.NewEmployeesRequestCode);
            request.DepartmentApproval = entity.Approved;
            if (entity.Approved == 1)
                CancelNewEmployeesRequest(request);
            _context.Entry(request).State = EntityState.Modified;
        }

        private void HandleNextUnOrderedStep(WF_NewEmployeesRequestSignature entity, List<long> codes, bool allowDoMultiSignatureForSameRequest, WF_NewEmployeesRequestSignature signature)
        {
            // With repeat signing off, every other signature of the same user on this request
            // takes this decision and Turn 1, and their ids join codes. If afterwards no signature
            // outside codes is left with a Turn other than 1, the request is approved.
            if (!allowDoMultiSignatureForSameRequest)
            {
                var others = Signatures.Where(p => p.NewEmployeesRequestSignatureCode != entity.NewEmployeesRequestSignatureCode && p.NewEmployeesRequestCode == entity.NewEmployeesRequestCode && p.UserCode == entity.UserCode).ToList();
                codes.Add(entity.NewEmployeesRequestSignatureCode);
                foreach (var other in others)
                {
                    CopyDecision(signature, other);
                    other.SignatureComment = signature.SignatureComment;
                    _context.Entry(other).State = EntityState.Modified;
                    codes.Add(other.NewEmployeesRequestSignatureCode);
                }
                _context.ChangeTracker.DetectChanges();
                if (Signatures.Count(b => b.NewEmployeesRequestCode == entity.NewEmployeesRequestCode && b.Turn != 1 && !codes.Contains(b.NewEmployeesRequestSignatureCode)) == 0)
                {
                    var request = Requests.FirstOrDefault(p => p.NewEmployeesRequestCode == entity.NewEmployeesRequestCode);
                    request.DepartmentApproval = 1;
                    CancelNewEmployeesRequest(request);
                }
            }
            // When WFAllUserMustApprove is set to false, a single approval settles the request
            // through HandleLastStep. A null or empty value leaves the request open.
            var allUserMustApprove = Convert.ToString(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllUserMustApprove)));
            if (!string.IsNullOrEmpty(allUserMustApprove) && !Convert.ToBoolean(allUserMustApprove))
                HandleLastStep(entity);
        }

        /// <summary>
        /// Hands the turn to the next step, moving it to a delegate when one is active; a next step
        /// held by the same signer is approved at once when repeat signing is off or the track
        /// auto-approves signer sequences.
        /// </summary>
        private int HandleNextOrderedStep(RequestType requestType, WF_NewEmployeesRequest request, WF_NewEmployeesRequestSignature signature, bool allowDoMultiSignatureForSameRequest, List<long> codes, ref long nextSignId)
        {
            // A signature with a StepNumber one higher must exist, or First throws.
            var next = Signatures.First(p => p.StepNumber == signature.StepNumber + 1 && p.NewEmployeesRequestCode == signature.NewEmployeesRequestCode);
            int nextUserCode = next.UserCode;
            // When a delegation is active, the next step is moved to the delegate's user.
            int delegatorUserCode = GetDelegatorUserCode(requestType, request, nextUserCode);
            if (delegatorUserCode > 0)
                nextUserCode = delegatorUserCode;
            // The next step becomes the awaited one, with Turn 0 and Approved 0.
            next.Turn = 0;
            next.Approved = 0;
            next.UserCode = nextUserCode;
            _context.Entry(next).State = EntityState.Modified;
            nextSignId = next.NewEmployeesRequestSignatureCode;
            // The next step is settled at once in two cases: it belongs to the same signer while
            // repeat signing is off, or the track has AutoApproveSigSequence and the next user
            // already approved another step here. Auto-approval reuses that earlier comment.
            bool sameSigner = nextUserCode == signature.UserCode && !allowDoMultiSignatureForSameRequest;
            bool autoApprove = !sameSigner && request.TrackCodeNavigation.AutoApproveSigSequence && nextUserCode > 0
                && Signatures.Any(p => p.NewEmployeesRequestCode == signature.NewEmployeesRequestCode && p.UserCode == nextUserCode && p.Approved == 1 && p.StepNumber != signature.StepNumber);
            if (sameSigner || autoApprove)
            {
                _context.ChangeTracker.DetectChanges();
                if (autoApprove)
                    next.SignatureComment = Signatures.First(p => p.NewEmployeesRequestCode == signature.NewEmployeesRequestCode && p.UserCode == nextUserCode && p.Approved == 1).SignatureComment;
                CopyDecision(signature, next);
                codes.Add(signature.NewEmployeesRequestSignatureCode);
                // Recursion settles the next step with the same decision and returns the signer
                // after it. Example: steps 1 and 2 are held by user 4 and step 3 by user 9, with
                // repeat signing off. Approving step 1 approves step 2 and returns 9, with step
                // 3's id in nextSignId.
                nextUserCode = SaveSignature(next, requestType, out nextSignId, codes);
            }
            return nextUserCode;
        }

        /// <summary>
        /// Copies the decision and its date fields and sets Turn 1, which the remaining-signature
        /// counts treat as done.
        /// </summary>
        private static void CopyDecision(WF_NewEmployeesRequestSignature from, WF_NewEmployeesRequestSignature to)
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
        private int GetDelegatorUserCode(RequestType requestType, WF_NewEmployeesRequest request, int nextUserCode)
        {
            // Finds the employee behind the next signer's account. It then takes the first active
            // delegation (RowStatusCode not 0) whose range includes the request's creation date,
            // both ends included, and that covers this request type.
            var employeeId = _context.SecurityUsers.Where(p => p.SecurityUserCode == nextUserCode).Select(p => p.EmployeeCode).FirstOrDefault();
            var delegation = _context.EmpDelegations.Where(p => p.RowStatusCode != 0).Where(w => w.EmployeeId == employeeId
                && request.CreationDate >= w.FromDate && request.CreationDate <= w.ToDate
                && w.EmpDelegationDetails.Any(p => p.DelegationTypeId == (int)requestType)).FirstOrDefault();
            if (delegation == null)
                return 0;
            // Returns 0 when no delegation matches or no user account belongs to its DelegatorId.
            var user = _context.SecurityUsers.FirstOrDefault(p => p.EmployeeCode == delegation.DelegatorId);
            return user == null ? 0 : user.SecurityUserCode;
        }

        public PagingResult<WF_NewEmployeesRequestSignature> GetNewEmployeesRequestsByUser(RequestSearchModel searchModel)
        {
            // Only the user's own signatures with Turn 0 or 1 are listed.
            // SignaturePendingHaveOldSignature narrows the list to pending signatures of users who
            // already approved another step of the same request. A pending signature shows only
            // while the request is still at DepartmentApproval 0. Results are ordered newest
            // signature id first.
            return GetNewEmployeesRequestsByUserForWeb(searchModel)
                .Where(p => (p.Turn == 0 || p.Turn == 1) && p.UserCode == searchModel.SrchUserId)
                .WhereIf(searchModel.SrchMainType.HasValue, p => p.NewEmployeesRequestCodeNavigations.MainType == searchModel.SrchMainType)
                .WhereIf(searchModel.FromCreationDate.HasValue, p => p.NewEmployeesRequestCodeNavigations.CreationDate.Date >= searchModel.FromCreationDate)
                .WhereIf(searchModel.ToCreationDate.HasValue, p => p.NewEmployeesRequestCodeNavigations.CreationDate.Date <= searchModel.ToCreationDate)
                .WhereIf(searchModel.FromRequestDate.HasValue, p => p.NewEmployeesRequestCodeNavigations.RequestDate >= searchModel.FromRequestDate)
                .WhereIf(searchModel.ToRequestDate.HasValue, p => p.NewEmployeesRequestCodeNavigations.RequestDate <= searchModel.ToRequestDate)
                .Where(p => (searchModel.DeptPending && p.NewEmployeesRequestCodeNavigations.DepartmentApproval == 0)
                    || (searchModel.DeptAccepted && p.NewEmployeesRequestCodeNavigations.DepartmentApproval == 1)
                    || (searchModel.DeptRefused && p.NewEmployeesRequestCodeNavigations.DepartmentApproval == 2))
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == 0
                    && p.NewEmployeesRequestCodeNavigations.NewEmployeesRequestSignatureNavigationNavigation.Any(x => x.UserCode == p.UserCode && x.Approved == 1))
                .Where(p => (searchModel.SignaturePending && p.Approved == 0 && p.NewEmployeesRequestCodeNavigations.DepartmentApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .OrderByDescending(p => p.NewEmployeesRequestSignatureCode)
                .ToPagingResult(searchModel.PagingRequest);
        }

        /// <summary>
        /// The signatures with the request data the lists read; callers add the filters.
        /// </summary>
        public IQueryable<WF_NewEmployeesRequestSignature> GetNewEmployeesRequestsByUserForWeb(RequestSearchModel searchModel)
        {
            // Each Include repeats NewEmployeesRequestCodeNavigations so that one ThenInclude can
            // follow it for each lookup.
            return Signatures
                .Include(p => p.NewEmployeesRequestCodeNavigations).ThenInclude(p => p.CreatorUserCodeNavigation)
                .Include(p => p.NewEmployeesRequestCodeNavigations).ThenInclude(p => p.DepartmentApprovalStatusCodeNavigation)
                .Include(p => p.NewEmployeesRequestCodeNavigations).ThenInclude(p => p.HRApprovalStatusCodeNavigation)
                .Include(p => p.NewEmployeesRequestCodeNavigations).ThenInclude(p => p.PositionCodeNavigation);
        }

        public List<WF_NewEmployeesRequestSignature> GetNewEmployeesRequestSignature(long id)
        {
            // Ordered by StepNumber, with each signer's user and employee loaded.
            return Signatures.Include(p => p.SecurityUserCodeNavigations).ThenInclude(p => p.EmployeeCodeNavigation)
                .Where(p => p.NewEmployeesRequestCode == id).OrderBy(p => p.StepNumber).ToList();
        }

        public WF_NewEmployeesRequestSignature GetSignatureById(long newEmployeesRequestSignatureCode)
        {
            return Signatures.FirstOrDefault(p => p.NewEmployeesRequestSignatureCode == newEmployeesRequestSignatureCode);
        }

        public long GetSignatureIdForNotificationFirstSign(long RequestId)
        {
            // Returns 0 when the request has no step 1 signature.
            return Signatures.Where(p => p.NewEmployeesRequestCode == RequestId && p.StepNumber == 1)
                .Select(p => p.NewEmployeesRequestSignatureCode).FirstOrDefault();
        }

        /// <summary>
        /// An approved cancel request (MainType 1) closes the request it cancels.
        /// </summary>
        public void CancelNewEmployeesRequest(WF_NewEmployeesRequest newEmployeesRequest)
        {
            if (newEmployeesRequest.MainType == 1 && newEmployeesRequest.CancelRequestNumber.HasValue)
            {
                // Single throws when the request being canceled is missing, whereas
                // NewEmployeesRequestRepo.Remove checks for null.
                var canceled = Requests.Single(p => p.NewEmployeesRequestCode == newEmployeesRequest.CancelRequestNumber);
                canceled.Closed = true;
                _context.Entry(canceled).State = EntityState.Modified;
            }
        }

        public List<WF_NewEmployeesRequestSignature> GetAll(long id)
        {
            return Signatures.Where(p => p.NewEmployeesRequestCode == id).ToList();
        }

        public int GetCountByUser(int userId)
        {
            // Counts one user's awaited steps (Turn 0) on requests that are still pending
            // department approval.
            return Signatures.Count(p => p.Turn == 0 && p.UserCode == userId && p.NewEmployeesRequestCodeNavigations.DepartmentApproval == 0);
        }
    }
}
