/*
 * Signature workflow for resignation requests. SaveSignature applies one signer's decision to the
 * tracked signature rows. On approval it either closes the request through FinishRequest or opens
 * the next step, recursing while that step can be approved automatically. CopyDecision copies a
 * decision onto another row and marks it done with Turn 1. The remaining methods read signatures
 * for lists, counts, history and notifications. Dispose disposes the context this class was given,
 * and the changes made by SaveSignature and SaveRequestSignatures stay staged until that context
 * is saved.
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
    public class ResignationRequestSignatureRepo : IResignationRequestSignatureRepo
    {
        protected WorkflowContext _context;

        public ResignationRequestSignatureRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call finds _context null and does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            if (_context == null) return;
            _context.Dispose();
            _context = null;
        }

        public void SaveRequestSignatures(ResignationRequest entity)
        {
            var data = _context.Set<ResignationRequestSignature>().Where(p => p.ResignationRequestCode == entity.ResignationRequestCode);
            _context.Set<ResignationRequestSignature>().RemoveRange(data);
            _context.Set<ResignationRequestSignature>().AddRange(entity.ResignationRequestSignatures);
        }

        /// <summary>
        /// Records one decision (1 approve, 2 refuse, 3 send back a step) and returns the user id of
        /// the next signer, 0 when none. The codes list carries the signatures already handled
        /// across recursive calls.
        /// </summary>
        public int SaveSignature(ResignationRequestSignature entity, RequestType requestType, out long nextSignId, List<int> requestSignatureCodes = null)
        {
            // Created on the outer call and passed down through the recursion, so codes handled in
            // earlier steps stay excluded.
            if (requestSignatureCodes == null)
                requestSignatureCodes = new List<int>();
            var signatures = _context.Set<ResignationRequestSignature>();
            var request = _context.Set<ResignationRequest>().Include(p => p.TrackCodeNavigation).First(p => p.ResignationRequestCode == entity.ResignationRequestCode);
            // Matching on UserCode as well means only the signer assigned to the row can record on
            // it; otherwise First throws.
            var current = signatures.First(p => p.ResignationRequestSignatureCode == entity.ResignationRequestSignatureCode && p.UserCode == entity.UserCode);
            // Null at step 1, so a send-back there has no row to reopen.
            var previous = signatures.FirstOrDefault(p => p.ResignationRequestCode == entity.ResignationRequestCode && p.StepNumber == current.StepNumber - 1);
            int nextUserCode = 0;
            nextSignId = 0;
            // A send-back reopens the previous step with Turn 0 and Approved 0. That step carries
            // this signer's comment in SignatureCommentInverse and becomes nextSignId, while this
            // row gets Turn 2. nextUserCode stays 0 on this path.
            if (entity.Approved == 3 && previous != null)
            {
                nextSignId = previous.ResignationRequestSignatureCode;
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
            current.Approved = entity.Approved;
            current.SignatureDate = entity.SignatureDate;
            current.SignatureDateHijri = entity.SignatureDateHijri;
            current.SignatureTime = entity.SignatureTime;
            if (entity.Approved == 1)
            {
                bool allowMulti = _context.ConfigFlag(ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest, false);
                requestSignatureCodes.Add((int)current.ResignationRequestSignatureCode);
                if (!allowMulti && !request.TrackCodeNavigation.IsOrdered)
                {
                    // With an unordered track and multi-signing off, one approval also counts for
                    // every other unfinished row of the same user on this request.
                    foreach (var other in signatures.Where(p => p.ResignationRequestCode == entity.ResignationRequestCode && p.UserCode == current.UserCode
                        && p.ResignationRequestSignatureCode != current.ResignationRequestSignatureCode && p.Turn != 1).ToList())
                    {
                        CopyDecision(current, other);
                        requestSignatureCodes.Add((int)other.ResignationRequestSignatureCode);
                    }
                }
                // This query reads the database, which does not yet see the unsaved Turn changes
                // made above. Rows handled in this call chain are therefore excluded through
                // requestSignatureCodes.
                bool remain = signatures.Any(p => p.ResignationRequestCode == entity.ResignationRequestCode && p.Turn != 1 && !requestSignatureCodes.Contains((int)p.ResignationRequestSignatureCode));
                // The request is approved when nothing is left to sign. It is also approved on an
                // unordered track when WFAllUserMustApprove is off (it defaults to true), where
                // one approval is enough.
                if (!remain || (!request.TrackCodeNavigation.IsOrdered && !_context.ConfigFlag(ConfigParametersKeys.WFAllUserMustApprove, true)))
                    FinishRequest(request, 1);
                else if (request.TrackCodeNavigation.IsOrdered)
                {
                    // Expects a row at the following step number; First throws when there is none.
                    var next = signatures.First(p => p.ResignationRequestCode == entity.ResignationRequestCode && p.StepNumber == current.StepNumber + 1);
                    // The next row is reassigned to the user that GetDelegatorUserCode returns for
                    // its signer, given the request type and creation date. It is then reopened
                    // with Turn 0.
                    nextUserCode = _context.GetDelegatorUserCode(requestType, request.CreationDate, next.UserCode);
                    next.Turn = 0;
                    next.Approved = 0;
                    next.UserCode = nextUserCode;
                    nextSignId = next.ResignationRequestSignatureCode;
                    int userCode = nextUserCode;
                    // The next step is approved on the spot when it falls to the same user and
                    // multi-signing is off, or when AutoApproveSigSequence is set and that user
                    // already approved an earlier step. Example: on an ordered track, A signs
                    // steps 1 and 2 and B signs step 3. A approves step 1 and delegation leaves A
                    // in place, so step 2 gets a copy of the decision and is passed back in. That
                    // call opens step 3 and returns B, with nextSignId pointing at step 3.
                    if ((userCode == current.UserCode && !allowMulti) || (request.TrackCodeNavigation.AutoApproveSigSequence
                        && signatures.Any(p => p.ResignationRequestCode == entity.ResignationRequestCode && p.UserCode == userCode && p.Approved == 1 && p.StepNumber < next.StepNumber)))
                    {
                        CopyDecision(current, next);
                        // The recursive call overwrites nextUserCode and nextSignId, so the method
                        // reports the first step left waiting, or 0 once the request finishes.
                        nextUserCode = SaveSignature(next, requestType, out nextSignId, requestSignatureCodes);
                    }
                }
            }
            else if (entity.Approved == 2)
                FinishRequest(request, 2);
            // Runs change detection now over the rows edited above.
            _context.ChangeTracker.DetectChanges();
            return nextUserCode;
        }

        /// <summary>
        /// Copies the decision fields only; the target keeps its own user and step, and Turn 1
        /// marks it done.
        /// </summary>
        private static void CopyDecision(ResignationRequestSignature from, ResignationRequestSignature to)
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
        private void FinishRequest(ResignationRequest request, byte approved)
        {
            request.DepartmentApproval = approved;
            // Single throws unless exactly one request has the cancelled code.
            if (approved == 1 && request.MainType == 1 && request.CancelRequestNumber.HasValue)
                _context.Set<ResignationRequest>().Single(p => p.ResignationRequestCode == request.CancelRequestNumber).Closed = true;
        }

        /// <summary>
        /// Decided requests of the employee; with no status filter pending ones are left out.
        /// </summary>
        public List<ResignationRequest> GetRequestHistory(RequestSearchModel requestSearchModel)
        {
            // With SrchRequestStatus null, every decided request is returned and pending ones (0)
            // are left out; a given status returns only that status. Not paged.
            return _context.Set<ResignationRequest>().Include(p => p.EmployeesCodeNavigation).Include(p => p.DepartmentApprovalStatusNavigation).Include(p => p.ResignationReasonCodeNavigation)
                .WhereIf(requestSearchModel.FromRequestDate.HasValue, p => p.ResignationDate >= requestSearchModel.FromRequestDate)
                .WhereIf(requestSearchModel.ToRequestDate.HasValue, p => p.ResignationDate <= requestSearchModel.ToRequestDate)
                .Where(p => p.EmployeeCode == requestSearchModel.SrchEmployeeId)
                .Where(p => requestSearchModel.SrchRequestStatus == null ? p.DepartmentApproval != 0 : p.DepartmentApproval == requestSearchModel.SrchRequestStatus)
                .ToList();
        }

        public long GetSignatureIdForNotificationFirstSign(long RequestId)
        {
            // Gives 0, the default, when the request has no step-1 row.
            return _context.Set<ResignationRequestSignature>().Where(p => p.ResignationRequestCode == RequestId && p.StepNumber == 1)
                .Select(p => p.ResignationRequestSignatureCode).FirstOrDefault();
        }

        public PagingResult<ResignationRequestSignature> GetResignationRequestSignaturesByUser(RequestSearchModel searchModel)
        {
            // Keeps rows assigned to the user with Turn 0 or 1. The department and signature flag
            // groups are each ORed, so a group with no flag set matches nothing.
            // SignaturePendingHaveOldSignature narrows to pending rows where the same user already
            // approved another row of the request.
            return _context.Set<ResignationRequestSignature>()
                .Include(p => p.ResignationRequestCodeNavigation).ThenInclude(p => p.EmployeesCodeNavigation)
                .Include(p => p.ResignationRequestCodeNavigation).ThenInclude(p => p.DepartmentApprovalStatusNavigation)
                .Include(p => p.ResignationRequestCodeNavigation).ThenInclude(p => p.CreatorUserNavigation)
                .Include(p => p.ResignationRequestCodeNavigation).ThenInclude(p => p.ResignationReasonCodeNavigation)
                .Where(p => (p.Turn == 0 || p.Turn == 1) && p.UserCode == searchModel.SrchUserId)
                .WhereIf(searchModel.SrchMainType.HasValue, p => p.ResignationRequestCodeNavigation.MainType == searchModel.SrchMainType)
                .WhereIf(searchModel.FromCreationDate.HasValue, p => p.ResignationRequestCodeNavigation.CreationDate.Date >= searchModel.FromCreationDate)
                .WhereIf(searchModel.ToCreationDate.HasValue, p => p.ResignationRequestCodeNavigation.CreationDate.Date <= searchModel.ToCreationDate)
                .WhereIf(searchModel.FromRequestDate.HasValue, p => p.ResignationRequestCodeNavigation.ResignationDate >= searchModel.FromRequestDate)
                .WhereIf(searchModel.ToRequestDate.HasValue, p => p.ResignationRequestCodeNavigation.ResignationDate <= searchModel.ToRequestDate)
                .Where(p => (searchModel.DeptPending && p.ResignationRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.DeptAccepted && p.ResignationRequestCodeNavigation.DepartmentApproval == 1)
                    || (searchModel.DeptRefused && p.ResignationRequestCodeNavigation.DepartmentApproval == 2))
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.ResignationRequestCodeNavigation.EmployeeCode == searchModel.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(searchModel.SrchSection), p => p.ResignationRequestCodeNavigation.EmployeesCodeNavigation.SectionCode == searchModel.SrchSection)
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == 0
                    && p.ResignationRequestCodeNavigation.ResignationRequestSignatures.Any(x => x.UserCode == p.UserCode && x.Approved == 1))
                .Where(p => (searchModel.SignaturePending && p.Approved == 0 && p.ResignationRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .ToPagingResult(searchModel.PagingRequest);
        }

        public List<ResignationRequestSignature> GetResignationRequestsSignatures(int id)
        {
            return _context.Set<ResignationRequestSignature>().Where(p => p.ResignationRequestCode == id)
                .Include(p => p.SecurityUserNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .OrderBy(p => p.StepNumber).ToList();
        }

        public ResignationRequestSignature GetSignatureById(int resignationRequestSignatureCode)
        {
            return _context.Set<ResignationRequestSignature>().FirstOrDefault(p => p.ResignationRequestSignatureCode == resignationRequestSignatureCode);
        }

        public int GetCountByUser(int userId)
        {
            // Counts rows waiting on the user (Turn 0) whose request is still pending.
            return _context.Set<ResignationRequestSignature>().Count(p => p.Turn == 0 && p.UserCode == userId && p.ResignationRequestCodeNavigation.DepartmentApproval == 0);
        }

        public List<ResignationRequestSignature> GetAll(int id)
        {
            return _context.Set<ResignationRequestSignature>().Where(p => p.ResignationRequestCode == id).ToList();
        }

        public int GetSignatureStepNumber(long signatureCode)
        {
            // Gives 0 when no signature has that code.
            return _context.Set<ResignationRequestSignature>().Where(p => p.ResignationRequestSignatureCode == signatureCode).Select(p => p.StepNumber).FirstOrDefault();
        }
    }
}
