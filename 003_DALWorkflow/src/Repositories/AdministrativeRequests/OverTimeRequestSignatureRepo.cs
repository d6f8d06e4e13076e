/*
 * Stores the department-approval signature chain of overtime requests and moves each request
 * through it. SaveRequestSignatures replaces a request's chain. SaveSignature then applies each
 * signer's decision, hands the turn to the next step on ordered tracks, recurses while a step can
 * be signed automatically, and reports the next signer and signature id. FinishRequest records the
 * request's DepartmentApproval and, for an approved cancel request, closes the request it cancels.
 * Turn 0 places a step in its signer's queue and Turn 1 marks it done; the remaining methods query
 * these rows, and nothing here saves.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    public class OverTimeRequestSignatureRepo : IOverTimeRequestSignatureRepo
    {
        /// <summary>
        /// The repository owns this context and disposes it in Dispose.
        /// </summary>
        protected WorkflowContext _context;

        public OverTimeRequestSignatureRepo(WorkflowContext context)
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
            if (!disposing) return;
            // Clearing the field makes repeated Dispose calls do nothing.
            if (_context == null) return;
            _context.Dispose();
            _context = null;
        }

        public void SaveRequestSignatures(OverTimeRequest entity)
        {
            // The stored chain is removed and the entity's collection is added, so any signature
            // missing from the new set is deleted, whether decided or not.
            var data = _context.OverTimeRequestSignatures.Where(p => p.OverTimeRequestId == entity.OverTimeRequestId);
            _context.OverTimeRequestSignatures.RemoveRange(data);
            _context.OverTimeRequestSignatures.AddRange(entity.WfOverTimeRequestSignatures);
        }

        /// <summary>
        /// Records one decision (1 approve, 2 refuse, 3 send back a step) and returns the user id of
        /// the next signer, 0 when none. The codes list carries the signatures already handled
        /// across recursive calls.
        /// </summary>
        public int SaveSignature(OverTimeRequestSignature entity, RequestType requestType, out long nextSignId, List<long> overTimeRequestSignatureCodes = null)
        {
            // Collects the ids handled in this decision across recursive calls, so the remaining
            // check ignores them.
            if (overTimeRequestSignatureCodes == null)
                overTimeRequestSignatureCodes = new List<long>();
            var signatures = _context.OverTimeRequestSignatures;
            // The track is loaded with the request because its IsOrdered and
            // AutoApproveSigSequence values steer the branches below. First throws if the request
            // is missing.
            var request = _context.OverTimeRequests.Include(p => p.TrackCodeNavigation).First(p => p.OverTimeRequestId == entity.OverTimeRequestId);
            // Throws unless the signature belongs to entity.UserId.
            var current = signatures.First(p => p.OverTimeRequestSignatureId == entity.OverTimeRequestSignatureId && p.UserId == entity.UserId);
            var previous = signatures.FirstOrDefault(p => p.OverTimeRequestId == entity.OverTimeRequestId && p.StepNumber == current.StepNumber - 1);
            int nextUserCode = 0;
            // Stays 0 unless a send back or an advance to the next step sets it.
            nextSignId = 0;
            // A send back reopens the previous step (Turn 0, Approved 0), puts the comment in its
            // SignatureCommentInverse, sets the current step to Turn 2, and reports the previous
            // step's id. On step 1 neither branch runs, so the current step keeps its Turn and
            // comment.
            if (entity.Approved == 3 && previous != null)
            {
                nextSignId = previous.OverTimeRequestSignatureId;
                previous.SignatureCommentInverse = entity.SignatureComment;
                previous.Turn = 0;
                previous.Approved = 0;
                previous.SignatureDate = entity.SignatureDate;
                previous.SignatureDateHijri = entity.SignatureDateHijri;
                previous.SignatureTime = entity.SignatureTime;
                current.Turn = 2;
            }
            else if (entity.Approved != 3)
            {
                current.SignatureComment = entity.SignatureComment;
                current.Turn = entity.Turn;
            }
            // These values are written for every decision, including a send back.
            current.Approved = entity.Approved;
            current.SignatureDate = entity.SignatureDate;
            current.SignatureDateHijri = entity.SignatureDateHijri;
            current.SignatureTime = entity.SignatureTime;
            if (entity.Approved == 1)
            {
                bool allowMulti = _context.ConfigFlag(ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest, false);
                overTimeRequestSignatureCodes.Add(current.OverTimeRequestSignatureId);
                // On an unordered track with multi-signature off, the user's other open steps of
                // this request get the same decision and count as handled.
                if (!allowMulti && !request.TrackCodeNavigation.IsOrdered)
                {
                    foreach (var other in signatures.Where(p => p.OverTimeRequestId == entity.OverTimeRequestId && p.UserId == current.UserId
                        && p.OverTimeRequestSignatureId != current.OverTimeRequestSignatureId && p.Turn != 1).ToList())
                    {
                        CopyDecision(current, other);
                        overTimeRequestSignatureCodes.Add(other.OverTimeRequestSignatureId);
                    }
                }
                // True while some step is neither done (Turn 1) nor handled in this decision.
                bool remain = signatures.Any(p => p.OverTimeRequestId == entity.OverTimeRequestId && p.Turn != 1 && !overTimeRequestSignatureCodes.Contains(p.OverTimeRequestSignatureId));
                // The request is approved when no step remains. It is also approved on an
                // unordered track where WFAllUserMustApprove is off, so there the first approval
                // settles it. An unordered track that requires every user keeps waiting and
                // returns 0.
                if (!remain || (!request.TrackCodeNavigation.IsOrdered && !_context.ConfigFlag(ConfigParametersKeys.WFAllUserMustApprove, true)))
                    FinishRequest(request, 1);
                else if (request.TrackCodeNavigation.IsOrdered)
                {
                    // Ordered steps must be numbered without gaps, or First throws.
                    var next = signatures.First(p => p.OverTimeRequestId == entity.OverTimeRequestId && p.StepNumber == current.StepNumber + 1);
                    // next.UserId is replaced by the user GetDelegatorUserCode returns for this
                    // request type and RecordAddDate. That user and this step's id are returned.
                    nextUserCode = _context.GetDelegatorUserCode(requestType, request.RecordAddDate, next.UserId);
                    next.Turn = 0;
                    next.Approved = 0;
                    next.UserId = nextUserCode;
                    nextSignId = next.OverTimeRequestSignatureId;
                    int userCode = nextUserCode;
                    // The next step is signed automatically when it falls to the same user with
                    // multi-signature off, or when the track auto-approves and that user approved
                    // an earlier step. Example, ordered with multi-signature off: steps 1 and 2
                    // belong to user 7 and step 3 to user 9. Approving step 1 copies the decision
                    // to step 2, the recursive call opens step 3, and the caller gets 9 and step
                    // 3's id.
                    if ((userCode == current.UserId && !allowMulti) || (request.TrackCodeNavigation.AutoApproveSigSequence
                        && signatures.Any(p => p.OverTimeRequestId == entity.OverTimeRequestId && p.UserId == userCode && p.Approved == 1 && p.StepNumber < next.StepNumber)))
                    {
                        CopyDecision(current, next);
                        // The out parameter and the codes list pass through, so the deepest call
                        // sets both results.
                        nextUserCode = SaveSignature(next, requestType, out nextSignId, overTimeRequestSignatureCodes);
                    }
                }
            }
            else if (entity.Approved == 2)
                FinishRequest(request, 2);
            // A refusal has already closed the request through FinishRequest, while a send back
            // leaves DepartmentApproval unchanged. DetectChanges registers the edits now; nothing
            // is saved here.
            _context.ChangeTracker.DetectChanges();
            return nextUserCode;
        }

        /// <summary>
        /// Copies the decision and its dates and marks the target step done with Turn 1.
        /// </summary>
        private static void CopyDecision(OverTimeRequestSignature from, OverTimeRequestSignature to)
        {
            to.SignatureComment = from.SignatureComment;
            to.Approved = from.Approved;
            to.SignatureDate = from.SignatureDate;
            to.SignatureDateHijri = from.SignatureDateHijri;
            to.SignatureTime = from.SignatureTime;
            to.Turn = 1;
        }

        /// <summary>
        /// Stores the final decision on the request; an approved cancel request closes the request
        /// it cancels.
        /// </summary>
        private void FinishRequest(OverTimeRequest request, byte approved)
        {
            request.DepartmentApproval = approved;
            // The referenced request is closed only when the decision is an approval, MainType is
            // 1 and CancelRequestNumber is set. Single throws unless exactly one request has that
            // id.
            if (approved == 1 && request.MainType == 1 && request.CancelRequestNumber.HasValue)
                _context.OverTimeRequests.Single(p => p.OverTimeRequestId == request.CancelRequestNumber).Closed = true;
        }

        /// <summary>
        /// Decided requests of the employee; with no status filter pending ones are left out.
        /// </summary>
        public List<OverTimeRequest> GetRequestHistory(RequestSearchModel requestSearchModel)
        {
            // Each request comes with its employee, status and overtime type. The date bounds
            // apply only when they are given.
            return _context.OverTimeRequests.Include(p => p.EmployeeCodeNavigation).Include(p => p.WfRequestStatus).Include(p => p.OvertimeTypeCodeNavigation)
                .WhereIf(requestSearchModel.FromRequestDate.HasValue, p => p.RequestDate >= requestSearchModel.FromRequestDate)
                .WhereIf(requestSearchModel.ToRequestDate.HasValue, p => p.RequestDate <= requestSearchModel.ToRequestDate)
                .Where(p => p.EmployeeId == requestSearchModel.SrchEmployeeId)
                .Where(p => requestSearchModel.SrchRequestStatus == null ? p.DepartmentApproval != 0 : p.DepartmentApproval == requestSearchModel.SrchRequestStatus)
                .ToList();
        }

        public long GetSignatureIdForNotificationFirstSign(long RequestId)
        {
            // Returns 0 when the request has no step 1.
            return _context.OverTimeRequestSignatures.Where(p => p.OverTimeRequestId == RequestId && p.StepNumber == 1)
                .Select(p => p.OverTimeRequestSignatureId).FirstOrDefault();
        }

        public PagingResult<OverTimeRequestSignature> GetOverTimeRequestSignaturesByUser(RequestSearchModel searchModel)
        {
            // Lists the user's steps with Turn 0 or 1, with request details. The
            // DepartmentApproval and Approved filters are each OR-ed over their search flags, so
            // with every flag in a group false nothing is returned. The old-signature option keeps
            // pending steps whose user already approved another step of the request.
            return _context.OverTimeRequestSignatures
                .Include(p => p.OverTimeRequestCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .Include(p => p.OverTimeRequestCodeNavigation).ThenInclude(p => p.WfRequestStatus)
                .Include(p => p.OverTimeRequestCodeNavigation).ThenInclude(p => p.CreatedByNavigation)
                .Include(p => p.OverTimeRequestCodeNavigation).ThenInclude(p => p.OvertimeTypeCodeNavigation)
                .Where(p => (p.Turn == 0 || p.Turn == 1) && p.UserId == searchModel.SrchUserId)
                .WhereIf(searchModel.SrchMainType.HasValue, p => p.OverTimeRequestCodeNavigation.MainType == searchModel.SrchMainType)
                .WhereIf(searchModel.FromCreationDate.HasValue, p => p.OverTimeRequestCodeNavigation.RecordAddDate.Date >= searchModel.FromCreationDate)
                .WhereIf(searchModel.ToCreationDate.HasValue, p => p.OverTimeRequestCodeNavigation.RecordAddDate.Date <= searchModel.ToCreationDate)
                .WhereIf(searchModel.FromRequestDate.HasValue, p => p.OverTimeRequestCodeNavigation.RequestDate >= searchModel.FromRequestDate)
                .WhereIf(searchModel.ToRequestDate.HasValue, p => p.OverTimeRequestCodeNavigation.RequestDate <= searchModel.ToRequestDate)
                .Where(p => (searchModel.DeptPending && p.OverTimeRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.DeptAccepted && p.OverTimeRequestCodeNavigation.DepartmentApproval == 1)
                    || (searchModel.DeptRefused && p.OverTimeRequestCodeNavigation.DepartmentApproval == 2))
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.OverTimeRequestCodeNavigation.EmployeeId == searchModel.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(searchModel.SrchSection), p => p.OverTimeRequestCodeNavigation.EmployeeCodeNavigation.SectionCode == searchModel.SrchSection)
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == 0
                    && p.OverTimeRequestCodeNavigation.WfOverTimeRequestSignatures.Any(x => x.UserId == p.UserId && x.Approved == 1))
                .Where(p => (searchModel.SignaturePending && p.Approved == 0 && p.OverTimeRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .ToPagingResult(searchModel.PagingRequest);
        }

        public List<OverTimeRequestSignature> GetOverTimeRequestsSignatures(long id)
        {
            // Returns the steps ordered by StepNumber, with each signer's user and employee
            // loaded.
            return _context.OverTimeRequestSignatures.Where(p => p.OverTimeRequestId == id)
                .Include(p => p.UserCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .OrderBy(p => p.StepNumber).ToList();
        }

        public OverTimeRequestSignature GetSignatureById(long overTimeRequestSignatureCode)
        {
            return _context.OverTimeRequestSignatures.FirstOrDefault(p => p.OverTimeRequestSignatureId == overTimeRequestSignatureCode);
        }

        public int GetCountByUser(int userId)
        {
            // Counts steps waiting on this user (Turn 0) on requests the department has not yet
            // decided.
            return _context.OverTimeRequestSignatures.Count(p => p.Turn == 0 && p.UserId == userId && p.OverTimeRequestCodeNavigation.DepartmentApproval == 0);
        }

        public List<OverTimeRequestSignature> GetAll(long id)
        {
            return _context.OverTimeRequestSignatures.Where(p => p.OverTimeRequestId == id).ToList();
        }

        public int GetSignatureStepNumber(long signatureCode)
        {
            // Returns 0 when the id is unknown.
            return _context.OverTimeRequestSignatures.Where(p => p.OverTimeRequestSignatureId == signatureCode).Select(p => p.StepNumber).FirstOrDefault();
        }
    }
}
