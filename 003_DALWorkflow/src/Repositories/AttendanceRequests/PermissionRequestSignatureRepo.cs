/*
 * Reads and updates the signature rows that carry a permission request through its approval track,
 * using an Entity Framework Core WorkflowContext that the repository owns and disposes. The query
 * methods build an inbox for one signer with optional filters and paging, a request history, a
 * pending count and the full signature list of a request. SaveSignature records one signer's
 * decision (Approved 1 approves, 2 refuses, 3 sends the request back one step), then either opens
 * the next step of an ordered track, mirrors the decision across the signer's other rows on an
 * unordered track, or writes the final result onto the request. No method here calls SaveChanges,
 * so every change persists only when the caller saves the same context.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.IRepositories.AttendanceRequests;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.AttendanceRequests
{
    /// <summary>
    /// The repository owns the context: disposing the repository disposes the context, so a context
    /// shared with other code must not be passed in if the repository will be disposed first.
    /// </summary>
    public class PermissionRequestSignatureRepo : IPermissionRequestSignatureRepo, IDisposable
    {
        /// <summary>
        /// Shared by every method; Dispose sets it to null, so any call after disposal throws a
        /// NullReferenceException.
        /// </summary>
        protected WorkflowContext _context;

        public PermissionRequestSignatureRepo(WorkflowContext context)
        {
            _context = context;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false nothing is released; a second Dispose call finds the field null and
        /// does nothing.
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

        /// <summary>
        /// Filters on PermissionRequestSignatureId, the signature's own id that GetSignatureById
        /// also uses, not on the request id, so it returns the matching signature rows rather than
        /// all signatures of a request.
        /// </summary>
        public List<PermissionRequestSignature> GetAll(long id)
        {
            return _context.PermissionRequestSignatures.Where(p => p.PermissionRequestSignatureId == id).ToList();
        }

        /// <summary>
        /// Builds the filtered query below and pages it with the search model's PagingRequest, so
        /// filtering happens in the query before paging.
        /// </summary>
        public PagingResult<PermissionRequestSignature> GetPermissionRequestSignaturesByUser(RequestSearchModel searchModel)
        {
            return GetPermissionRequestSignaturesByUserQueryable(searchModel).ToPagingResult(searchModel.PagingRequest);
        }

        /// <summary>
        /// Returns a deferred query, so callers may add clauses before it runs. Only rows with Turn
        /// 0 or 1 for the searching user are kept, which hides rows set to Turn 2 by
        /// InverseSignature. Each optional filter is skipped when its value is null or empty. The
        /// three department flags are ORed, as are the three signature flags, so if none of a group
        /// is set no row matches. SignaturePendingHaveOldSignature keeps pending rows whose user
        /// already approved another row of the same request.
        /// </summary>
        public IQueryable<PermissionRequestSignature> GetPermissionRequestSignaturesByUserQueryable(RequestSearchModel searchModel)
        {
            // The nested includes load the request, its employee, status, creator, kind, type and
            // mission place, so callers can read them without further queries.
            var permission = _context.PermissionRequestSignatures
                .Include(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .Include(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.WfRequestStatus)
                .Include(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.CreatedByNavigation)
                .Include(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.TimePermissionsKindNavigation)
                .Include(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.TimePermissionTypeCodeNavigation)
                .Include(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.MissionPlaceCodeNavigation)
                .Where(p => (p.Turn == 0 || p.Turn == 1))
                .Where(p => p.UserId == searchModel.SrchUserId)
                .Where(p => !searchModel.SrchMainType.HasValue || (int)p.PermissionRequestCodeNavigation.MainType == searchModel.SrchMainType)
                .Where(p => !searchModel.FromCreationDate.HasValue || p.PermissionRequestCodeNavigation.AddDate.Date >= searchModel.FromCreationDate)
                .Where(p => !searchModel.ToCreationDate.HasValue || p.PermissionRequestCodeNavigation.AddDate.Date <= searchModel.ToCreationDate)
                .Where(p => !searchModel.FromRequestDate.HasValue || p.PermissionRequestCodeNavigation.PermissionsDate >= searchModel.FromRequestDate)
                .Where(p => !searchModel.ToRequestDate.HasValue || p.PermissionRequestCodeNavigation.PermissionsDate <= searchModel.ToRequestDate)
                .Where(p => (searchModel.DeptPending && p.PermissionRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.DeptAccepted && p.PermissionRequestCodeNavigation.DepartmentApproval == 1)
                    || (searchModel.DeptRefused && p.PermissionRequestCodeNavigation.DepartmentApproval == 2))
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.PermissionRequestCodeNavigation.EmployeeId == searchModel.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(searchModel.SrchSection), p => p.PermissionRequestCodeNavigation.EmployeeCodeNavigation.SectionCode == searchModel.SrchSection)
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p =>
                    p.Approved == 0
                    && p.PermissionRequestCodeNavigation.PermissionRequestSignatures
                    .Where(x => x.UserId == p.UserId).Any(x => x.Approved == 1))
                .Where(p => (searchModel.SignaturePending && p.Approved == 0 && p.PermissionRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                ;

            return permission;
        }

        /// <summary>
        /// Returns null when no signature has this id.
        /// </summary>
        public PermissionRequestSignature GetSignatureById(long permissionRequestSignatureCode)
        {
            return _context.PermissionRequestSignatures.FirstOrDefault(p => p.PermissionRequestSignatureId == permissionRequestSignatureCode);
        }

        /// <summary>
        /// Replaces the whole signature set of a request: every stored row for it is marked for
        /// deletion and the entity's collection is added in its place.
        /// </summary>
        public void SaveRequestSignatures(PermissionRequest entity)
        {
            var permissionRequestsSignatures = _context.PermissionRequestSignatures.Where(p => p.PermissionRequestId == entity.PermissionRequestId);
            _context.PermissionRequestSignatures.RemoveRange(permissionRequestsSignatures);
            _context.PermissionRequestSignatures.AddRange(entity.PermissionRequestSignatures);
        }

        /// <summary>
        /// Returns the user code of the next ordered step, or 0 when no step was opened. nextSignId
        /// is the previous step's id after a return, the next step's id on an ordered approval,
        /// else 0. The list collects signature ids already settled during recursive calls so the
        /// remaining-step counts skip them.
        /// </summary>
        public int SaveSignature(PermissionRequestSignature entity, RequestType requestType, out long nextSignId, List<long> permissionRequestSignatureCodes = null)
        {
            // Callers may omit the list; a new one lets the Contains and Add calls below work.
            if (permissionRequestSignatureCodes == null)
                permissionRequestSignatureCodes = new List<long>();
            // The config value is read through a raw SQL scalar and converted to a boolean; when
            // false, one user may not sign the same request at several steps separately.
            var allowDoMultiSignatureForSameRequest = Convert.ToBoolean(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllowDoMultiSignatureForSameRequest)));
            // GetById includes TrackCodeNavigation, which holds IsOrdered and
            // AutoApproveSigSequence used below.
            var permissionRequest = this.GetById(entity.PermissionRequestId);
            var track = permissionRequest.TrackCodeNavigation;
            int nextUserCode = 0;
            nextSignId = 0;
            // Matches both the signature id and the user, so the entity must carry the row's own
            // UserId; this row's StepNumber and values are read and updated below.
            var permissionRequestsSignature = _context.PermissionRequestSignatures.FirstOrDefault(p => p.PermissionRequestSignatureId == entity.PermissionRequestSignatureId && p.UserId == entity.UserId);
            // The previous step is StepNumber minus one; for step 1 none exists, so a return at
            // step 1 only records the decision on the current row.
            var permissionRequestsSignaturePrevious = _context.PermissionRequestSignatures
                .FirstOrDefault(p => p.PermissionRequestId == entity.PermissionRequestId && p.StepNumber == permissionRequestsSignature.StepNumber - 1);
            // Example: returning at step 3 reopens step 2 and reports step 2's id in nextSignId.
            if (entity.Approved == 3 && permissionRequestsSignaturePrevious != null)
            {
                nextSignId = permissionRequestsSignaturePrevious.PermissionRequestSignatureId;
                InverseSignature(entity, permissionRequestsSignature, permissionRequestsSignaturePrevious);
            }
            // Runs for every decision, including a return, after InverseSignature has already
            // changed the rows.
            SetSignatureValuesOfNotInverseAction(entity, permissionRequestsSignature);
            if (entity.Approved == 1)
            {
                // Counts rows of the request whose stored Turn is not 1 and that are not already
                // settled. The count reads the database, not the unsaved edits, so the current row
                // normally still counts itself; more than one means another open step remains.
                // Example: three steps, step 1 approved, steps 2 and 3 open gives 3 and the track
                // advances; at the final step only the current row remains, giving 1.
                bool isTherSignature = _context.PermissionRequestSignatures.Count(b => b.PermissionRequestId == entity.PermissionRequestId
                    && b.Turn != 1 && !permissionRequestSignatureCodes.Contains(b.PermissionRequestSignatureId)) > 1;
                if (isTherSignature)
                {
                    // An ordered track opens exactly the next step; an unordered track lets the
                    // remaining signers act in any order.
                    if (track.IsOrdered)
                        HandleNextApprovedOrderedStep(requestType, permissionRequest, out nextUserCode, permissionRequestsSignature, allowDoMultiSignatureForSameRequest, permissionRequestSignatureCodes, out nextSignId);
                    else
                        HandleNextApprovedUnOrderedStep(entity, permissionRequestSignatureCodes, allowDoMultiSignatureForSameRequest, permissionRequestsSignature);
                }
                else
                    HandleLastStepPermissionRequestEffect(entity);
            }
            else if (entity.Approved == 2)
                HandleLastStepPermissionRequestEffect(entity);
            // Makes the tracker pick up the property edits before the caller saves.
            _context.ChangeTracker.DetectChanges();
            return nextUserCode;
        }

        /// <summary>
        /// Returns the id of the request's step 1 signature, or 0 when it has none.
        /// </summary>
        public long GetSignatureIdForNotificationFirstSign(long permissionRequestId)
        {
            return _context.PermissionRequestSignatures
                .Where(p => p.PermissionRequestId == permissionRequestId && p.StepNumber == 1).Select(p => p.PermissionRequestSignatureId).FirstOrDefault();
        }

        /// <summary>
        /// For a return (Approved 3) the comment and Turn are not copied, because InverseSignature
        /// put the comment on the previous row and set this row's Turn to 2.
        /// </summary>
        private void SetSignatureValuesOfNotInverseAction(PermissionRequestSignature entity, PermissionRequestSignature permissionRequestsSignature)
        {
            if (entity.Approved != 3)
            {
                permissionRequestsSignature.SignatureComment = entity.SignatureComment;
                permissionRequestsSignature.Turn = entity.Turn;
            }
            permissionRequestsSignature.Approved = entity.Approved;
            permissionRequestsSignature.SignatureDate = entity.SignatureDate;
            permissionRequestsSignature.SignatureDateHijri = entity.SignatureDateHijri;
            permissionRequestsSignature.SignatureTime = entity.SignatureTime;
            _context.Entry(permissionRequestsSignature).State = EntityState.Modified;
        }

        /// <summary>
        /// Copies the decision to the request's DepartmentApproval, so 1 finishes it as approved
        /// and 2 as refused; an approval also closes the request it cancels.
        /// </summary>
        private void HandleLastStepPermissionRequestEffect(PermissionRequestSignature entity)
        {
            var request = _context.PermissionRequests.FirstOrDefault(p => p.PermissionRequestId == entity.PermissionRequestId);
            request.DepartmentApproval = entity.Approved;
            if (entity.Approved == 1)
                CancelPermissionRequest(request);
            _context.Entry(request).State = EntityState.Modified;
        }

        /// <summary>
        /// When one user may not sign several rows separately, the decision is copied to that
        /// user's other rows of the request, each set to Turn 1 and added to the settled list. If
        /// no unsettled row remains, the request is approved. Then, if WFAllUserMustApprove is
        /// present and false, this single approval finishes the request.
        /// </summary>
        private void HandleNextApprovedUnOrderedStep(PermissionRequestSignature entity, List<long> permissionRequestSignatureCodes, bool allowDoMultiSignatureForSameRequest, PermissionRequestSignature permissionRequestsSignature)
        {
            if (!allowDoMultiSignatureForSameRequest)
            {
                var otherPermissionRequestsSignatures = _context.PermissionRequestSignatures.Where(p => p.PermissionRequestSignatureId != entity.PermissionRequestSignatureId && p.PermissionRequestId == entity.PermissionRequestId && p.UserId == entity.UserId).ToList();
                permissionRequestSignatureCodes.Add(entity.PermissionRequestSignatureId);
                otherPermissionRequestsSignatures.ForEach(delegate (PermissionRequestSignature otherPermissionRequestSignature)
                {
                    otherPermissionRequestSignature.SignatureComment = permissionRequestsSignature.SignatureComment;
                    otherPermissionRequestSignature.Approved = permissionRequestsSignature.Approved;
                    otherPermissionRequestSignature.SignatureDate = permissionRequestsSignature.SignatureDate;
                    otherPermissionRequestSignature.SignatureTime = permissionRequestsSignature.SignatureTime;
                    otherPermissionRequestSignature.SignatureDateHijri = permissionRequestsSignature.SignatureDateHijri;
                    otherPermissionRequestSignature.Turn = 1;
                    _context.Entry(otherPermissionRequestSignature).State = EntityState.Modified;
                    permissionRequestSignatureCodes.Add(otherPermissionRequestSignature.PermissionRequestSignatureId);
                });
                _context.ChangeTracker.DetectChanges();
                // The current row and every mirrored row are in the settled list, so a result of 0
                // means no other signer is still open.
                if (_context.PermissionRequestSignatures.Count(b => b.PermissionRequestId == entity.PermissionRequestId
                    && b.Turn != 1 && !permissionRequestSignatureCodes.Contains(b.PermissionRequestSignatureId)) == 0)
                {
                    var request = _context.PermissionRequests.FirstOrDefault(p => p.PermissionRequestId == entity.PermissionRequestId);
                    request.DepartmentApproval = 1;
                    CancelPermissionRequest(request);
                }
            }
            // An empty config value skips the early finish, so every signer is then still
            // required.
            var allUserMustApprove = _context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFAllUserMustApprove)).ToString();
            if (!string.IsNullOrEmpty(allUserMustApprove) && !Convert.ToBoolean(allUserMustApprove))
                HandleLastStepPermissionRequestEffect(entity);
        }

        /// <summary>
        /// Opens step StepNumber + 1 for its user, or for the delegate found by
        /// GetDelegatorUserCode, with Turn 0 and Approved 0. If that user must not sign twice
        /// separately, or already approved another step while AutoApproveSigSequence is on, the
        /// opened step takes over the decision and SaveSignature is called again, which can carry
        /// the approval on through several steps.
        /// </summary>
        private void HandleNextApprovedOrderedStep(RequestType requestType, PermissionRequest permissionRequest, out int nextUserCode, PermissionRequestSignature permissionRequestsSignature, bool allowDoMultiSignatureForSameRequest, List<long> permissionRequestSignatureCodes, out long nextSignId)
        {
            // First throws InvalidOperationException when no row has the next step number for this
            // request.
            var permissionRequestsSignatures = _context.PermissionRequestSignatures.First(p => p.StepNumber == permissionRequestsSignature.StepNumber + 1 && p.PermissionRequestId == permissionRequestsSignature.PermissionRequestId);
            nextUserCode = permissionRequestsSignatures.UserId;
            int delegatorUserCode = GetDelegatorUserCode(requestType, permissionRequest, nextUserCode);
            if (delegatorUserCode > 0)
                nextUserCode = delegatorUserCode;
            permissionRequestsSignatures.Turn = 0;
            permissionRequestsSignatures.Approved = 0;
            permissionRequestsSignatures.UserId = nextUserCode;
            _context.Entry(permissionRequestsSignatures).State = EntityState.Modified;
            nextSignId = permissionRequestsSignatures.PermissionRequestSignatureId;
            // Example: user 7 approves step 2 and also holds step 3, so step 3 gets the same
            // decision and time, and the recursive call goes on to step 4.
            if (nextUserCode == permissionRequestsSignature.UserId && !allowDoMultiSignatureForSameRequest)
            {
                _context.ChangeTracker.DetectChanges();
                permissionRequestsSignatures.Approved = permissionRequestsSignature.Approved;
                permissionRequestsSignatures.SignatureDate = permissionRequestsSignature.SignatureDate;
                permissionRequestsSignatures.SignatureTime = permissionRequestsSignature.SignatureTime;
                permissionRequestsSignatures.SignatureDateHijri = permissionRequestsSignature.SignatureDateHijri;
                permissionRequestsSignatures.Turn = 1;
                permissionRequestsSignatures.UserId = nextUserCode;
                // Marks the step just signed as settled so the recursive call's count does not
                // treat its stored row as still open.
                permissionRequestSignatureCodes.Add(permissionRequestsSignature.PermissionRequestSignatureId);
                // The recursive call overwrites nextSignId, but its return value is not used, so
                // nextUserCode keeps the user of the immediately next step.
                SaveSignature(permissionRequestsSignatures, RequestType.PermissionRequest, out nextSignId, permissionRequestSignatureCodes);
            }
            // Out parameters cannot be captured in a lambda, so the query below uses this local
            // copy.
            int userCode = nextUserCode;
            // The Any query reads stored rows, so only approvals already saved, or marked settled
            // earlier, count as a prior approval by this user on another step.
            if (permissionRequest.TrackCodeNavigation.AutoApproveSigSequence && userCode > 0
                && _context.PermissionRequestSignatures.Any(p => p.PermissionRequestId == permissionRequestsSignature.PermissionRequestId && p.UserId == userCode && p.Approved == 1 && p.StepNumber != permissionRequestsSignature.StepNumber))
            {
                _context.ChangeTracker.DetectChanges();
                // No step filter here, so the copied comment and decision come from whichever
                // approved row of this user the database returns first.
                var otherPermissionRequestsSignatures = _context.PermissionRequestSignatures.FirstOrDefault(p => p.PermissionRequestId == permissionRequestsSignature.PermissionRequestId && p.UserId == userCode && p.Approved == 1);
                permissionRequestsSignatures.SignatureComment = otherPermissionRequestsSignatures.SignatureComment;
                permissionRequestsSignatures.Approved = otherPermissionRequestsSignatures.Approved;
                permissionRequestsSignatures.SignatureDate = permissionRequestsSignature.SignatureDate;
                permissionRequestsSignatures.SignatureTime = permissionRequestsSignature.SignatureTime;
                permissionRequestsSignatures.SignatureDateHijri = permissionRequestsSignature.SignatureDateHijri;
                permissionRequestsSignatures.Turn = 1;
                permissionRequestsSignatures.UserId = userCode;
                permissionRequestSignatureCodes.Add(permissionRequestsSignature.PermissionRequestSignatureId);
                SaveSignature(permissionRequestsSignatures, RequestType.PermissionRequest, out nextSignId, permissionRequestSignatureCodes);
            }
        }

        /// <summary>
        /// Looks up the employee of nextUserCode, then a delegation with RowStatusCode not 0 for
        /// that employee whose FromDate to ToDate range, both inclusive, contains the request's
        /// AddDate and that has a detail for this request type. Returns the security user code of
        /// that delegation's DelegatorId employee, or 0 when no delegation or no matching user
        /// exists. First throws if nextUserCode has no security user.
        /// </summary>
        private int GetDelegatorUserCode(RequestType requestType, PermissionRequest permissionRequest, int nextUserCode)
        {
            int delegatorUserCode = 0;
            var employeeId = _context.SecurityUsers.First(p => p.SecurityUserCode == nextUserCode).EmployeeCode;
            var delegatorEmployee = _context.EmpDelegations.Where(p => p.RowStatusCode != 0).Where(w => w.EmployeeId == employeeId
            && permissionRequest.AddDate >= w.FromDate && permissionRequest.AddDate <= w.ToDate
            && w.EmpDelegationDetails.Any(p => p.DelegationTypeId == (int)requestType)).FirstOrDefault();
            if (delegatorEmployee != null)
            {
                var userCode = _context.SecurityUsers.FirstOrDefault(p => p.EmployeeCode == delegatorEmployee.DelegatorId);
                if (userCode != null)
                    delegatorUserCode = userCode.SecurityUserCode;
            }
            return delegatorUserCode;
        }

        /// <summary>
        /// Reopens the previous step with Turn 0 and Approved 0, stores the returner's comment in
        /// its SignatureCommentInverse and stamps the return time. The current row gets Turn 2,
        /// which drops it from the inbox query; SetSignatureValuesOfNotInverseAction then marks it
        /// modified.
        /// </summary>
        private void InverseSignature(PermissionRequestSignature entity, PermissionRequestSignature permissionRequestsSignature, PermissionRequestSignature permissionRequestsSignaturePrevious)
        {
            permissionRequestsSignaturePrevious.SignatureCommentInverse = entity.SignatureComment;
            permissionRequestsSignaturePrevious.Turn = 0;
            permissionRequestsSignaturePrevious.Approved = 0;
            permissionRequestsSignaturePrevious.SignatureDate = entity.SignatureDate;
            permissionRequestsSignaturePrevious.SignatureDateHijri = entity.SignatureDateHijri;
            permissionRequestsSignaturePrevious.SignatureTime = entity.SignatureTime;
            permissionRequestsSignature.Turn = 2;
            _context.Entry(permissionRequestsSignaturePrevious).State = EntityState.Modified;
        }

        /// <summary>
        /// Returns null when no request has this id; the includes supply the track and signatures
        /// SaveSignature relies on.
        /// </summary>
        public PermissionRequest GetById(long id)
        {
            return _context.PermissionRequests.Include(p => p.TrackCodeNavigation).Include(p => p.PermissionRequestSignatures).Include(p => p.CreatedByNavigation).Include(p => p.ModifiedByNavigation).FirstOrDefault(p => p.PermissionRequestId == id);
        }

        /// <summary>
        /// Keeps the employee's requests in the optional date range. With no status given only
        /// decided requests (DepartmentApproval not 0) are returned; otherwise exactly the given
        /// status.
        /// </summary>
        public List<PermissionRequest> GetRequestHistory(RequestSearchModel requestSearchModel)
        {
            return _context.PermissionRequests.Include(p => p.EmployeeCodeNavigation).Include(p => p.WfRequestStatus)
                .Where(p => !requestSearchModel.FromRequestDate.HasValue || p.PermissionsDate >= requestSearchModel.FromRequestDate)
                .Where(p => !requestSearchModel.ToRequestDate.HasValue || p.PermissionsDate <= requestSearchModel.ToRequestDate)
                .Where(p => p.EmployeeId == requestSearchModel.SrchEmployeeId)
                .Where(p => requestSearchModel.SrchRequestStatus == null ? p.DepartmentApproval != 0
                    : (int)p.DepartmentApproval == requestSearchModel.SrchRequestStatus)
                .ToList();
        }

        /// <summary>
        /// Loads every signature of one request with the request's kind, type and mission place,
        /// the row's status, and the signer's employee.
        /// </summary>
        public List<PermissionRequestSignature> GetPermissionRequestsSignatures(long id)
        {
            try
            {
                return _context.PermissionRequestSignatures
                    .Where(p => p.PermissionRequestId == id)
                    .Include(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.TimePermissionsKindNavigation)
                    .Include(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.TimePermissionTypeCodeNavigation)
                    .Include(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.PermissionRequestCodeNavigation).ThenInclude(p => p.MissionPlaceCodeNavigation)
                    .Include(p => p.WfRequestStatus)
                    .Include(p => p.UserCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                    .ToList();
            }
            catch (Exception)
            {
                // Rethrows unchanged, so the original exception and stack trace reach the caller.
                throw;
            }
        }

        /// <summary>
        /// Counts only Turn 0 rows on still-pending requests, so rows with Turn 1 that the inbox
        /// query also lists are not counted.
        /// </summary>
        public int GetCountByUser(int userId)
        {
            int count = _context.PermissionRequestSignatures.Count(p => p.Turn == 0 && p.UserId == userId && p.PermissionRequestCodeNavigation.DepartmentApproval == 0);
            return count;
        }

        /// <summary>
        /// Acts only on requests with MainType 1 that name a CancelRequestNumber; the named request
        /// is marked Closed. Single throws unless exactly one request has that id.
        /// </summary>
        public void CancelPermissionRequest(PermissionRequest permissionRequest)
        {
            if (permissionRequest.MainType == 1)
            {
                if (permissionRequest.CancelRequestNumber.HasValue)
                {
                    PermissionRequest cancelledPermissionRequest = _context.PermissionRequests.Single(p => p.PermissionRequestId == permissionRequest.CancelRequestNumber);
                    cancelledPermissionRequest.Closed = true;
                    _context.Entry(cancelledPermissionRequest).State = EntityState.Modified;
                }
            }
        }

    }
}
