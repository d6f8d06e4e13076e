/*
 * Stores the final-approval signature chain of overtime requests and moves each request through
 * it. SaveOverTimeFinalSignatures applies one signer's decision and, on ordered tracks, hands the
 * turn to the next step. It recurses while a step can be signed automatically, and sets the
 * request's FinalApproval once no step remains or on a refusal. Turn ties the methods together: 0
 * puts a step in its signer's queue, as GetCountByUser counts it, and 1 marks a step done, as
 * CopyDecision sets it and the remaining check skips it. The other methods are queries over the
 * same rows plus one cost centre update, and nothing here saves.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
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
    public class OverTimeRequestFinalSignatureRepo : IOverTimeRequestFinalSignatureRepo
    {
        /// <summary>
        /// The repository owns this context: Dispose disposes it.
        /// </summary>
        protected WorkflowContext _context;

        public OverTimeRequestFinalSignatureRepo(WorkflowContext context)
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
            // Clearing the field makes a second Dispose call do nothing.
            if (_context == null) return;
            _context.Dispose();
            _context = null;
        }

        /// <summary>
        /// Records one final decision (1 approve, 2 refuse, 3 send back a step) with its actual
        /// minutes and returns the user id of the next signer, 0 when none. The last approval, or
        /// a refusal, is the request's final decision.
        /// </summary>
        public int SaveOverTimeFinalSignatures(OverTimeRequestFinalSignature entity, List<long> overTimeRequestFinalSignatureCodes = null)
        {
            // The list collects the signature ids handled in this decision, including those from
            // recursive calls, so the remaining check ignores them.
            if (overTimeRequestFinalSignatureCodes == null)
                overTimeRequestFinalSignatureCodes = new List<long>();
            var signatures = _context.OverTimeRequestFinalSignatures;
            // First throws when the request or its final-approval track is missing.
            var request = _context.OverTimeRequests.First(p => p.OverTimeRequestId == entity.OverTimeRequestId);
            var track = _context.Set<WfTrack>().First(p => p.TrackId == request.FinalApprovalTrackCode);
            // The signature must belong to entity.UserId, otherwise First throws.
            var current = signatures.First(p => p.OverTimeRequestFinalSignatureId == entity.OverTimeRequestFinalSignatureId && p.UserId == entity.UserId);
            // This is the step just before the current one; it is null on step 1.
            var previous = signatures.FirstOrDefault(p => p.OverTimeRequestId == entity.OverTimeRequestId && p.StepNumber == current.StepNumber - 1);
            int nextUserCode = 0;
            // A send back reopens the previous step with Turn 0 and Approved 0, stores the comment
            // in its SignatureCommentInverse, and gives the current step Turn 2. On step 1 there
            // is no previous step, so neither branch runs: the current step keeps its Turn and
            // comment but still receives the values below.
            if (entity.Approved == 3 && previous != null)
            {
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
            current.ActualMinutes = entity.ActualMinutes;
            current.ActualMinutesEvening = entity.ActualMinutesEvening;
            current.ActualMinutesMorning = entity.ActualMinutesMorning;
            if (entity.Approved == 1)
            {
                bool allowMulti = _context.ConfigFlag(ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest, false);
                overTimeRequestFinalSignatureCodes.Add(current.OverTimeRequestFinalSignatureId);
                // On an unordered track without multi-signature, the same user's other open steps
                // of this request take the same decision at once and count as handled.
                if (!allowMulti && !track.IsOrdered)
                {
                    foreach (var other in signatures.Where(p => p.OverTimeRequestId == entity.OverTimeRequestId && p.UserId == current.UserId
                        && p.OverTimeRequestFinalSignatureId != current.OverTimeRequestFinalSignatureId && p.Turn != 1).ToList())
                    {
                        CopyDecision(current, other);
                        overTimeRequestFinalSignatureCodes.Add(other.OverTimeRequestFinalSignatureId);
                    }
                }
                // True while some step of the request is neither done (Turn 1) nor handled in this
                // decision.
                bool remain = signatures.Any(p => p.OverTimeRequestId == entity.OverTimeRequestId && p.Turn != 1 && !overTimeRequestFinalSignatureCodes.Contains(p.OverTimeRequestFinalSignatureId));
                if (remain && track.IsOrdered)
                {
                    // The next step is found by StepNumber + 1, so ordered steps must be numbered
                    // without gaps or First throws.
                    var next = signatures.First(p => p.OverTimeRequestId == entity.OverTimeRequestId && p.StepNumber == current.StepNumber + 1);
                    // The next step's user is replaced by the user GetDelegatorUserCode returns
                    // for that user and the request's RecordAddDate. That user is returned as the
                    // next signer.
                    nextUserCode = _context.GetDelegatorUserCode(RequestType.OverTimeRequest, request.RecordAddDate, next.UserId);
                    next.Turn = 0;
                    next.Approved = 0;
                    next.UserId = nextUserCode;
                    int userCode = nextUserCode;
                    // The next step is signed automatically when it falls to the same user with
                    // multi-signature off, or when the track auto-approves and that user already
                    // approved an earlier step. Example, ordered with multi-signature off: steps 1
                    // and 2 belong to user 7 and step 3 to user 9. User 7 approves step 1, step 2
                    // is copied and saved recursively, and the call returns 9.
                    if ((userCode == current.UserId && !allowMulti) || (track.AutoApproveSigSequence
                        && signatures.Any(p => p.OverTimeRequestId == entity.OverTimeRequestId && p.UserId == userCode && p.Approved == 1 && p.StepNumber < next.StepNumber)))
                    {
                        CopyDecision(current, next);
                        // The recursive call shares the codes list, and its result replaces
                        // nextUserCode.
                        nextUserCode = SaveOverTimeFinalSignatures(next, overTimeRequestFinalSignatureCodes);
                    }
                }
                else if (!remain)
                {
                    request.FinalApproval = entity.Approved;
                }
            }
            else if (entity.Approved == 2)
            {
                // A refusal settles the request at once. A send back leaves FinalApproval as it
                // was.
                request.FinalApproval = entity.Approved;
            }
            // This makes the tracker register the property edits now; nothing is saved here.
            _context.ChangeTracker.DetectChanges();
            return nextUserCode;
        }

        /// <summary>
        /// Copies the decision, its dates and the actual minutes, and marks the target step done
        /// with Turn 1.
        /// </summary>
        private static void CopyDecision(OverTimeRequestFinalSignature from, OverTimeRequestFinalSignature to)
        {
            to.SignatureComment = from.SignatureComment;
            to.Approved = from.Approved;
            to.SignatureDate = from.SignatureDate;
            to.SignatureDateHijri = from.SignatureDateHijri;
            to.SignatureTime = from.SignatureTime;
            to.ActualMinutes = from.ActualMinutes;
            to.ActualMinutesEvening = from.ActualMinutesEvening;
            to.ActualMinutesMorning = from.ActualMinutesMorning;
            to.Turn = 1;
        }

        public long GetSignatureIdForNotificationFirstSign(long RequestId)
        {
            // Returns 0 when the request has no step 1.
            return _context.OverTimeRequestFinalSignatures.Where(p => p.OverTimeRequestId == RequestId && p.StepNumber == 1)
                .Select(p => p.OverTimeRequestFinalSignatureId).FirstOrDefault();
        }

        public PagingResult<OverTimeRequestFinalSignature> GetOverTimeRequestFinalSignaturesByUser(RequestSearchModel searchModel)
        {
            // Lists the user's steps with Turn 0 or 1, together with the request and its related
            // records. The FinalApproval and Approved filters are each OR-ed over their search
            // flags, so leaving every flag in a group false returns no rows. The old-signature
            // option keeps pending steps whose user already approved another step of the same
            // request.
            return _context.OverTimeRequestFinalSignatures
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
                .Where(p => (searchModel.DeptPending && p.OverTimeRequestCodeNavigation.FinalApproval == 0)
                    || (searchModel.DeptAccepted && p.OverTimeRequestCodeNavigation.FinalApproval == 1)
                    || (searchModel.DeptRefused && p.OverTimeRequestCodeNavigation.FinalApproval == 2))
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.OverTimeRequestCodeNavigation.EmployeeId == searchModel.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(searchModel.SrchSection), p => p.OverTimeRequestCodeNavigation.EmployeeCodeNavigation.SectionCode == searchModel.SrchSection)
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == 0
                    && _context.OverTimeRequestFinalSignatures.Any(x => x.OverTimeRequestId == p.OverTimeRequestId && x.UserId == p.UserId && x.Approved == 1))
                .Where(p => (searchModel.SignaturePending && p.Approved == 0 && p.OverTimeRequestCodeNavigation.FinalApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .ToPagingResult(searchModel.PagingRequest);
        }

        public List<OverTimeRequestFinalSignature> GetOverTimeRequestsFinalSignatures(long id)
        {
            // Returns the steps ordered by StepNumber, with each signer's user and employee
            // loaded.
            return _context.OverTimeRequestFinalSignatures.Where(p => p.OverTimeRequestId == id)
                .Include(p => p.UserCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .OrderBy(p => p.StepNumber).ToList();
        }

        public OverTimeRequestFinalSignature GetFinalSignatureById(long OverTimeRequestFinalSignatureCode)
        {
            return _context.OverTimeRequestFinalSignatures.FirstOrDefault(p => p.OverTimeRequestFinalSignatureId == OverTimeRequestFinalSignatureCode);
        }

        public int GetCountByUser(int userId)
        {
            // Counts steps waiting on this user (Turn 0) on requests that have no final decision
            // yet.
            return _context.OverTimeRequestFinalSignatures.Count(p => p.Turn == 0 && p.UserId == userId && p.OverTimeRequestCodeNavigation.FinalApproval == 0);
        }

        public List<OverTimeRequestFinalSignature> GetAll(long id)
        {
            return _context.OverTimeRequestFinalSignatures.Where(p => p.OverTimeRequestId == id).ToList();
        }

        public int GetSignatureStepNumber(long signatureCode)
        {
            // Returns 0 when the id is unknown.
            return _context.OverTimeRequestFinalSignatures.Where(p => p.OverTimeRequestFinalSignatureId == signatureCode).Select(p => p.StepNumber).FirstOrDefault();
        }

        public bool CheckHaveAnySignatureDone(long overTimeRequestId)
        {
            // Only approvals and refusals count; a send back (3) does not.
            return _context.OverTimeRequestFinalSignatures.Any(p => p.OverTimeRequestId == overTimeRequestId && (p.Approved == 1 || p.Approved == 2));
        }

        /// <summary>
        /// Code of the latest approved final signature of the request, 0 when none.
        /// </summary>
        public long GetSignatureCodeDone(long overTimeRequestId)
        {
            return _context.OverTimeRequestFinalSignatures.Where(p => p.OverTimeRequestId == overTimeRequestId && p.Approved == 1)
                .OrderByDescending(p => p.StepNumber).Select(p => p.OverTimeRequestFinalSignatureId).FirstOrDefault();
        }

        public void UpdateCostCenterInRequest(long overTimeRequestId, string costCenter, int? overtimeEffectCode)
        {
            // First throws when the request does not exist. The cost centre is always overwritten,
            // even with null, while a null effect code keeps the stored one.
            var request = _context.OverTimeRequests.First(p => p.OverTimeRequestId == overTimeRequestId);
            request.CostCenter = costCenter;
            if (overtimeEffectCode.HasValue)
                request.OvertimeEffectCode = overtimeEffectCode;
        }
    }
}
