/*
 * Stores and advances the disclaimer sign-off chain attached to resignation and vacation requests.
 * Each request has one signature row per step. SaveDisclaimerSignatures records a decision on one
 * step and moves the turn back or forward. It may recurse to sign the next step when the same user
 * holds it, and it writes the final outcome to the owning request through FinishRequest. The other
 * public methods page, list, count or look up signature rows for a user or a request. Changes are
 * only staged in the context; this class never saves.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.AttendanceRequests;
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
    /// <summary>
    /// Disclaimer signatures of resignation requests (RequestTypeId 9) and of vacation requests
    /// (any other type), keyed by the request code.
    /// </summary>
    public class DisclaimerRequestSignatureRepo : IDisclaimerRequestSignatureRepo
    {
        protected WorkflowContext _context;

        public DisclaimerRequestSignatureRepo(WorkflowContext context)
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
            if (_context == null) return;
            // Disposes the context that was passed in, so anything else sharing that context can
            // no longer use it.
            _context.Dispose();
            // Clearing the field makes a second Dispose return early.
            _context = null;
        }

        public void SaveDisclaimerRequestSignFromReq(List<DisclaimerRequestSignature> entities)
        {
            // Stages the rows for insert only; nothing is saved here.
            _context.Set<DisclaimerRequestSignature>().AddRange(entities);
        }

        /// <summary>
        /// Records one decision (1 approve, 2 refuse, 3 send back a step) and returns the user id of
        /// the next signer, 0 when none. The last approval or any refusal is written to the
        /// request's DisclaimerDepartmentApproval.
        /// </summary>
        public int SaveDisclaimerSignatures(DisclaimerRequestSignature entity, out long nextSignId, List<int> disclaimerRequestSignatureCodes = null)
        {
            // Through recursive calls, this list carries the codes of steps approved in this call.
            // The database queries below cannot yet see the new Turn of those steps.
            if (disclaimerRequestSignatureCodes == null)
                disclaimerRequestSignatureCodes = new List<int>();
            var signatures = _context.Set<DisclaimerRequestSignature>();
            // Throws when the code does not belong to this user, since First is used.
            var current = signatures.First(p => p.DisclaimerRequestSignatureCode == entity.DisclaimerRequestSignatureCode && p.UserCode == entity.UserCode);
            // Kept as a query, so each use below runs against the database and not against the
            // in-memory edits.
            var steps = signatures.Where(p => p.RequestCode == current.RequestCode && p.RequestTypeId == current.RequestTypeId);
            var previous = steps.FirstOrDefault(p => p.StepNumber == current.StepNumber - 1);
            int nextUserCode = 0;
            nextSignId = 0;
            // A send-back (3) reopens the previous step. The comment goes to its
            // SignatureCommentInverse, its Turn and Approved drop to 0, and nextSignId points at
            // it; the current step gets Turn 2. At step 1 there is no previous step, so only the
            // decision and dates below are stored.
            if (entity.Approved == 3 && previous != null)
            {
                nextSignId = previous.DisclaimerRequestSignatureCode;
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
                // For an approval or refusal, the comment and Turn come from the caller.
                current.SignatureComment = entity.SignatureComment;
                current.Turn = entity.Turn;
            }
            // Stored for every decision, a send-back included.
            current.Approved = entity.Approved;
            current.SignatureDate = entity.SignatureDate;
            current.SignatureDateHijri = entity.SignatureDateHijri;
            current.SignatureTime = entity.SignatureTime;
            // An approval may finish the request or open the next step. A refusal (2) finishes the
            // request as refused at once, whatever the other steps hold.
            if (entity.Approved == 1)
            {
                // Example: steps 1 and 2 already have Turn 1. Approving step 3 adds its code here,
                // no other step is left, and the request is finished as approved.
                disclaimerRequestSignatureCodes.Add(current.DisclaimerRequestSignatureCode);
                if (!steps.Any(p => p.Turn != 1 && !disclaimerRequestSignatureCodes.Contains(p.DisclaimerRequestSignatureCode)))
                    FinishRequest(current, 1);
                else if (IsTrackOrdered(current))
                {
                    // On an ordered track the step numbered one higher is opened, and First throws
                    // if it does not exist. On an unordered track nothing is opened and 0 is
                    // returned.
                    var next = steps.First(p => p.StepNumber == current.StepNumber + 1);
                    next.Turn = 0;
                    next.Approved = 0;
                    nextUserCode = next.UserCode;
                    nextSignId = next.DisclaimerRequestSignatureCode;
                    // Auto-signing below happens only when this config value is explicitly false.
                    // An empty or missing value leaves it off, and text that is not a boolean
                    // makes Convert.ToBoolean throw.
                    var allowMulti = _context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest))?.ToString();
                    // The current decision is copied onto the next step and signed recursively, so
                    // the returned user and nextSignId come from the first step held by a
                    // different user. Example: steps 1 and 2 belong to user 5 and step 3 to user
                    // 8. Approving step 1 also approves step 2 and returns 8 with step 3's code.
                    if (next.UserCode == current.UserCode && !string.IsNullOrEmpty(allowMulti) && !Convert.ToBoolean(allowMulti))
                    {
                        next.SignatureComment = current.SignatureComment;
                        next.Approved = current.Approved;
                        next.SignatureDate = current.SignatureDate;
                        next.SignatureDateHijri = current.SignatureDateHijri;
                        next.SignatureTime = current.SignatureTime;
                        next.Turn = 1;
                        nextUserCode = SaveDisclaimerSignatures(next, out nextSignId, disclaimerRequestSignatureCodes);
                    }
                }
            }
            else if (entity.Approved == 2)
                FinishRequest(current, 2);
            // Makes the context pick up the property edits made above on tracked rows, ready for
            // the caller's save.
            _context.ChangeTracker.DetectChanges();
            return nextUserCode;
        }

        private bool IsTrackOrdered(DisclaimerRequestSignature signature)
        {
            // Resignation requests are matched by ResignationRequestCode and every other type by
            // VacationRequestId, both against RequestCode.
            int? trackCode = signature.RequestTypeId == (int)eRequestType.Resignation
                ? _context.Set<ResignationRequest>().Where(p => p.ResignationRequestCode == signature.RequestCode).Select(p => p.DisclaimerTrackCode).FirstOrDefault()
                : _context.Set<VacationRequest>().Where(p => p.VacationRequestId == signature.RequestCode).Select(p => p.DisclaimerTrackCode).FirstOrDefault();
            // When the request or its track is missing, trackCode is null and no track matches.
            // The result is then false, so the step counts as unordered.
            return _context.Set<WfTrack>().Where(p => p.TrackId == trackCode).Select(p => p.IsOrdered).FirstOrDefault();
        }

        private void FinishRequest(DisclaimerRequestSignature signature, byte approved)
        {
            // The owning request must exist, since First is used. For a resignation only the
            // approval is stored; for a vacation the signer's dates are stored too.
            if (signature.RequestTypeId == (int)eRequestType.Resignation)
            {
                _context.Set<ResignationRequest>().First(p => p.ResignationRequestCode == signature.RequestCode).DisclaimerDepartmentApproval = approved;
                return;
            }
            var vacation = _context.Set<VacationRequest>().First(p => p.VacationRequestId == signature.RequestCode);
            vacation.DisclaimerDepartmentApproval = approved;
            vacation.DisclaimerSignatureDate = signature.SignatureDate;
            vacation.DisclaimerSignatureDateHijri = signature.SignatureDateHijri;
        }

        public PagingResult<DisclaimerRequestModel> GetDisclaimerRequestSignaturesByUser(RequestSearchModel searchModel)
        {
            // Rows with Turn 2, the value a send-back gives to the sending step, are left out. The
            // three status flags are combined with OR, so with none set the page is empty.
            return _context.Set<DisclaimerRequestSignature>()
                .Where(p => (p.Turn == 0 || p.Turn == 1) && p.UserCode == searchModel.SrchUserId)
                .WhereIf(searchModel.SrchRequestType > 0, p => p.RequestTypeId == searchModel.SrchRequestType)
                .WhereIf(searchModel.SrchSignatureFromDate.HasValue, p => p.SignatureDate >= searchModel.SrchSignatureFromDate)
                .WhereIf(searchModel.SrchSignatureToDate.HasValue, p => p.SignatureDate <= searchModel.SrchSignatureToDate)
                .Where(p => (searchModel.SignaturePending && p.Approved == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .Select(p => new DisclaimerRequestModel
                {
                    DisclaimerRequestSignatureCode = p.DisclaimerRequestSignatureCode,
                    RequestCode = p.RequestCode,
                    UserId = p.UserCode,
                    StepNumber = p.StepNumber
                })
                .ToPagingResult(searchModel.PagingRequest);
        }

        public List<DisclaimerRequestSignature> GetDisclaimerRequestSignatures(int requestCode)
        {
            // Matches on RequestCode alone, loads each signer's user and orders the rows by step
            // number.
            return _context.Set<DisclaimerRequestSignature>().Include(p => p.SecurityUserNavigation)
                .Where(p => p.RequestCode == requestCode).OrderBy(p => p.StepNumber).ToList();
        }

        public long GetSignatureIdForNotificationFirstSign(long unitNumber)
        {
            // Returns 0 when the request has no step 1 row.
            return _context.Set<DisclaimerRequestSignature>().Where(p => p.RequestCode == unitNumber && p.StepNumber == 1)
                .Select(p => p.DisclaimerRequestSignatureCode).FirstOrDefault();
        }

        public DisclaimerRequestSignature GetDisclaimerSignatureById(int disclaimerRequestSignatureCode)
        {
            return _context.Set<DisclaimerRequestSignature>().FirstOrDefault(p => p.DisclaimerRequestSignatureCode == disclaimerRequestSignatureCode);
        }

        public int GetCountByUser(int userId)
        {
            // Counts only rows that wait on this user, with both Turn and Approved at 0.
            return _context.Set<DisclaimerRequestSignature>().Count(p => p.Turn == 0 && p.Approved == 0 && p.UserCode == userId);
        }

        public int GetSignatureStepNumber(long signatureCode)
        {
            // Returns 0 when the code is unknown.
            return _context.Set<DisclaimerRequestSignature>().Where(p => p.DisclaimerRequestSignatureCode == signatureCode).Select(p => p.StepNumber).FirstOrDefault();
        }
    }
}
