/*
 * Runs the signing flow of air ticket requests. Each request has signature rows ordered by
 * StepNumber, and the Turn and Approved values on those rows steer the flow. SaveSignature applies
 * one signer's decision. It can sign more rows for the same user, or recurse to sign the next step
 * automatically, and it sets the request's DepartmentApproval through FinishRequest when the flow
 * ends. The other methods list signatures for a user's inbox, count and look up rows, and read
 * request history. Changes stay in the context for the caller to save; Dispose disposes that
 * context.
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
    public class AirTicketRequestSignatureRepo : IAirTicketRequestSignatureRepo
    {
        protected WorkflowContext _context;

        public AirTicketRequestSignatureRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The guards make a second call do nothing, and a call with disposing false leaves the
        /// context alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            if (_context == null) return;
            _context.Dispose();
            _context = null;
        }

        public void SaveRequestSignatures(WF_AirTicketRequest entity)
        {
            // Replaces rather than merges: the stored rows are marked deleted and the entity's
            // collection is added as new rows.
            var data = _context.Set<WF_AirTicketRequestSignature>().Where(p => p.AirTicketRequestCode == entity.AirTicketRequestCode);
            _context.Set<WF_AirTicketRequestSignature>().RemoveRange(data);
            _context.Set<WF_AirTicketRequestSignature>().AddRange(entity.AirTicketRequestSignatures);
        }

        /// <summary>
        /// Records one decision (1 approve, 2 refuse, 3 send back a step) and returns the user id of
        /// the next signer, 0 when none. The codes list carries the signatures already handled
        /// across recursive calls.
        /// </summary>
        public int SaveSignature(WF_AirTicketRequestSignature entity, RequestType requestType, out long nextSignId, List<int> requestSignatureCodes = null)
        {
            // The list is null only on the outer call. Recursive calls pass the same list, so
            // codes added at any depth count when the code checks what remains.
            if (requestSignatureCodes == null)
                requestSignatureCodes = new List<int>();
            var signatures = _context.Set<WF_AirTicketRequestSignature>();
            var request = _context.Set<WF_AirTicketRequest>().Include(p => p.TrackCodeNavigation).First(p => p.AirTicketRequestCode == entity.AirTicketRequestCode);
            // The row must match both the signature code and the user; First throws when the given
            // user does not own that signature.
            var current = signatures.First(p => p.AirTicketRequestSignatureCode == entity.AirTicketRequestSignatureCode && p.UserCode == entity.UserCode);
            // The row one step earlier, used only for sending back; it is null on step 1.
            var previous = signatures.FirstOrDefault(p => p.AirTicketRequestCode == entity.AirTicketRequestCode && p.StepNumber == current.StepNumber - 1);
            int nextUserCode = 0;
            nextSignId = 0;
            // Send-back case: the previous row is reopened (Turn and Approved both 0), receives
            // this signer's comment in SignatureCommentInverse and becomes nextSignId, and the
            // current row gets Turn 2. On step 1 there is no previous row and neither branch runs,
            // so only Approved and the dates below change.
            if (entity.Approved == 3 && previous != null)
            {
                nextSignId = previous.AirTicketRequestSignatureCode;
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
            // Approved and the dates are written for every decision, including a send-back.
            current.Approved = entity.Approved;
            current.SignatureDate = entity.SignatureDate;
            current.SignatureDateHijri = entity.SignatureDateHijri;
            current.SignatureTime = entity.SignatureTime;
            if (entity.Approved == 1)
            {
                // Read with a default of false. Unless the setting is on, on an unordered track
                // one approval also covers the user's other rows that are not yet at Turn 1.
                bool allowMulti = _context.ConfigFlag(ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest, false);
                requestSignatureCodes.Add((int)current.AirTicketRequestSignatureCode);
                if (!allowMulti && !request.TrackCodeNavigation.IsOrdered)
                {
                    // Each of those rows gets the same decision and Turn 1 through CopyDecision,
                    // and is added to the handled list.
                    foreach (var other in signatures.Where(p => p.AirTicketRequestCode == entity.AirTicketRequestCode && p.UserCode == current.UserCode
                        && p.AirTicketRequestSignatureCode != current.AirTicketRequestSignatureCode && p.Turn != 1).ToList())
                    {
                        CopyDecision(current, other);
                        requestSignatureCodes.Add((int)other.AirTicketRequestSignatureCode);
                    }
                }
                // This query reads the database, where Turn changes made in this call are not yet
                // saved. Rows handled here are therefore left out by code through the list.
                bool remain = signatures.Any(p => p.AirTicketRequestCode == entity.AirTicketRequestCode && p.Turn != 1 && !requestSignatureCodes.Contains((int)p.AirTicketRequestSignatureCode));
                // The request finishes as approved when nothing remains. On an unordered track it
                // also finishes when WFAllUserMustApprove (default true) is off, so one approval
                // is enough there. Example: on an ordered track with steps 1 to 3, step 1
                // approves, step 2 remains, and control moves on to step 2.
                if (!remain || (!request.TrackCodeNavigation.IsOrdered && !_context.ConfigFlag(ConfigParametersKeys.WFAllUserMustApprove, true)))
                    FinishRequest(request, 1);
                else if (request.TrackCodeNavigation.IsOrdered)
                {
                    // First throws if rows remain but there is no row at the next step.
                    // GetDelegatorUserCode chooses the user for that row from the request type,
                    // the creation date and the row's stored user. The row is then reopened for
                    // that user and becomes nextSignId.
                    var next = signatures.First(p => p.AirTicketRequestCode == entity.AirTicketRequestCode && p.StepNumber == current.StepNumber + 1);
                    nextUserCode = _context.GetDelegatorUserCode(requestType, request.CreationDate, next.UserCode);
                    next.Turn = 0;
                    next.Approved = 0;
                    next.UserCode = nextUserCode;
                    nextSignId = next.AirTicketRequestSignatureCode;
                    int userCode = nextUserCode;
                    // The next row is signed automatically, by recursing with it as the entity, in
                    // two cases: it lands on the same user while multiple signatures are not
                    // allowed, or AutoApproveSigSequence is on and that user already approved an
                    // earlier step. Example with steps A, A, B and allowMulti false: A approves
                    // step 1, step 2 is copied and recursed, and the recursion opens step 3 and
                    // returns the user chosen for it.
                    if ((userCode == current.UserCode && !allowMulti) || (request.TrackCodeNavigation.AutoApproveSigSequence
                        && signatures.Any(p => p.AirTicketRequestCode == entity.AirTicketRequestCode && p.UserCode == userCode && p.Approved == 1 && p.StepNumber < next.StepNumber)))
                    {
                        CopyDecision(current, next);
                        nextUserCode = SaveSignature(next, requestType, out nextSignId, requestSignatureCodes);
                    }
                }
            }
            else if (entity.Approved == 2)
                FinishRequest(request, 2);
            // Runs change detection now, so every edit made above to tracked rows is registered.
            _context.ChangeTracker.DetectChanges();
            // Returns 0 when the request finished, was refused or sent back, or is on an unordered
            // track with rows still open.
            return nextUserCode;
        }

        /// <summary>
        /// Turn 1 marks the target as handled for the remain check in SaveSignature.
        /// </summary>
        private static void CopyDecision(WF_AirTicketRequestSignature from, WF_AirTicketRequestSignature to)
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
        private void FinishRequest(WF_AirTicketRequest request, byte approved)
        {
            request.DepartmentApproval = approved;
            // Only an approved request with MainType 1 and a CancelRequestNumber closes its
            // target. Single throws unless exactly one request has that code.
            if (approved == 1 && request.MainType == 1 && request.CancelRequestNumber.HasValue)
                _context.Set<WF_AirTicketRequest>().Single(p => p.AirTicketRequestCode == request.CancelRequestNumber).Closed = true;
        }

        /// <summary>
        /// Decided requests of the employee; with no status filter pending ones are left out.
        /// </summary>
        public List<WF_AirTicketRequest> GetRequestHistory(RequestSearchModel requestSearchModel)
        {
            // Not paged: every matching row is loaded. The request-date bounds apply to
            // TicketFromDate.
            return _context.Set<WF_AirTicketRequest>().Include(p => p.EmployeeCodeNavigation).Include(p => p.DepartmentApprovalNavigation).Include(p => p.AirTicketConditionCodeNavigation)
                .WhereIf(requestSearchModel.FromRequestDate.HasValue, p => p.TicketFromDate >= requestSearchModel.FromRequestDate)
                .WhereIf(requestSearchModel.ToRequestDate.HasValue, p => p.TicketFromDate <= requestSearchModel.ToRequestDate)
                .Where(p => p.EmployeeCode == requestSearchModel.SrchEmployeeId)
                .Where(p => requestSearchModel.SrchRequestStatus == null ? p.DepartmentApproval != 0 : p.DepartmentApproval == requestSearchModel.SrchRequestStatus)
                .ToList();
        }

        public long GetSignatureIdForNotificationFirstSign(long RequestId)
        {
            // Returns 0 when the request has no step-1 row.
            return _context.Set<WF_AirTicketRequestSignature>().Where(p => p.AirTicketRequestCode == RequestId && p.StepNumber == 1)
                .Select(p => p.AirTicketRequestSignatureCode).FirstOrDefault();
        }

        public PagingResult<WF_AirTicketRequestSignature> GetAirTicketRequestSignaturesByUser(RequestSearchModel searchModel)
        {
            // Keeps the searching user's rows with Turn 0 or 1, with request-level filters as in
            // the request list. SignaturePendingHaveOldSignature keeps only unsigned rows whose
            // user already approved another row of the same request. The three signature flags are
            // combined with OR, and pending rows count only while the request itself is undecided.
            return _context.Set<WF_AirTicketRequestSignature>()
                .Include(p => p.AirTicketRequestCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .Include(p => p.AirTicketRequestCodeNavigation).ThenInclude(p => p.DepartmentApprovalNavigation)
                .Include(p => p.AirTicketRequestCodeNavigation).ThenInclude(p => p.CreatedByNavigation)
                .Include(p => p.AirTicketRequestCodeNavigation).ThenInclude(p => p.AirTicketConditionCodeNavigation)
                .Where(p => (p.Turn == 0 || p.Turn == 1) && p.UserCode == searchModel.SrchUserId)
                .WhereIf(searchModel.SrchMainType.HasValue, p => p.AirTicketRequestCodeNavigation.MainType == searchModel.SrchMainType)
                .WhereIf(searchModel.FromCreationDate.HasValue, p => p.AirTicketRequestCodeNavigation.CreationDate.Date >= searchModel.FromCreationDate)
                .WhereIf(searchModel.ToCreationDate.HasValue, p => p.AirTicketRequestCodeNavigation.CreationDate.Date <= searchModel.ToCreationDate)
                .WhereIf(searchModel.FromRequestDate.HasValue, p => p.AirTicketRequestCodeNavigation.TicketFromDate >= searchModel.FromRequestDate)
                .WhereIf(searchModel.ToRequestDate.HasValue, p => p.AirTicketRequestCodeNavigation.TicketFromDate <= searchModel.ToRequestDate)
                .Where(p => (searchModel.DeptPending && p.AirTicketRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.DeptAccepted && p.AirTicketRequestCodeNavigation.DepartmentApproval == 1)
                    || (searchModel.DeptRefused && p.AirTicketRequestCodeNavigation.DepartmentApproval == 2))
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.AirTicketRequestCodeNavigation.EmployeeCode == searchModel.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(searchModel.SrchSection), p => p.AirTicketRequestCodeNavigation.EmployeeCodeNavigation.SectionCode == searchModel.SrchSection)
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == 0
                    && p.AirTicketRequestCodeNavigation.AirTicketRequestSignatures.Any(x => x.UserCode == p.UserCode && x.Approved == 1))
                .Where(p => (searchModel.SignaturePending && p.Approved == 0 && p.AirTicketRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .ToPagingResult(searchModel.PagingRequest);
        }

        public List<WF_AirTicketRequestSignature> GetAirTicketRequestsSignatures(int id)
        {
            // Ordered by StepNumber, so the rows come back in signing order, each with its user
            // and employee.
            return _context.Set<WF_AirTicketRequestSignature>().Where(p => p.AirTicketRequestCode == id)
                .Include(p => p.UserCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .OrderBy(p => p.StepNumber).ToList();
        }

        public WF_AirTicketRequestSignature GetSignatureById(int airTicketRequestSignatureCode)
        {
            // Returns null for an unknown code.
            return _context.Set<WF_AirTicketRequestSignature>().FirstOrDefault(p => p.AirTicketRequestSignatureCode == airTicketRequestSignatureCode);
        }

        public int GetCountByUser(int userId)
        {
            // Counts the user's rows with Turn 0 on requests still undecided at department level.
            return _context.Set<WF_AirTicketRequestSignature>().Count(p => p.Turn == 0 && p.UserCode == userId && p.AirTicketRequestCodeNavigation.DepartmentApproval == 0);
        }

        public List<WF_AirTicketRequestSignature> GetAll(int id)
        {
            return _context.Set<WF_AirTicketRequestSignature>().Where(p => p.AirTicketRequestCode == id).ToList();
        }

        public List<AirlinesCompany> GetAirlinesCompanies()
        {
            return _context.Set<AirlinesCompany>().ToList();
        }

        public int GetSignatureStepNumber(long signatureCode)
        {
            // Returns 0 for an unknown code.
            return _context.Set<WF_AirTicketRequestSignature>().Where(p => p.AirTicketRequestSignatureCode == signatureCode).Select(p => p.StepNumber).FirstOrDefault();
        }
    }
}
