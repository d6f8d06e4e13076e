/*
 * Queries and changes workflow master requests and their chain of signatures through one
 * WorkflowContext, which is given to the constructor and disposed by Dispose. Read methods build
 * on shared includes (WithMainIncludes) and shared filters (Search), and many return
 * unmaterialized queries so subclasses can add includes or paging. Write methods only stage
 * changes in the change tracker; none calls SaveChanges. SaveSignature runs the approval flow: it
 * records one decision, then closes the request or hands the turn on, through
 * HandleNextOrderedStep or HandleNextUnOrderedStep, recursing when the next step is signed
 * automatically. The state lives in Turn and Approved on each signature and in DepartmentApproval
 * on the request.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DAL.Workflow.Repositories
{
    public partial class MasterRequestRepo
    {
        /// <summary>
        /// This field is protected so subclasses such as TimeSheetRequestDetailRepo query the same
        /// context. Dispose sets it to null.
        /// </summary>
        protected WorkflowContext _context;

        public MasterRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When disposing is false, the call comes from finalization, where the managed context is
        /// left alone. The null check makes a second Dispose do nothing.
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
        /// These are the reference navigations loaded for every list and by-id query here.
        /// </summary>
        private IQueryable<WfMasterRequest> WithMainIncludes(IQueryable<WfMasterRequest> query)
        {
            return query.Include(p => p.RequestTypeCodeNavigation)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.CostCenterNavigation);
        }

        /// <summary>
        /// The filters of the search model shared by the request lists, newest first.
        /// </summary>
        private IQueryable<WfMasterRequest> Search(RequestSearchModel search)
        {
            // Each WhereIf is given the condition under which its filter applies. Creation dates
            // are compared on their date part, so a ToCreationDate includes that whole day, while
            // request dates are compared as stored. The department flags combine with OR:
            // DeptPending together with DeptRefused keeps requests with DepartmentApproval 0 or 2.
            return WithMainIncludes(_context.Set<WfMasterRequest>())
                .WhereIf(search.SrchRequestType > 0, p => p.RequestTypeCode == search.SrchRequestType)
                .WhereIf(search.SrchMasterRequestCode.HasValue, p => p.MasterRequestCode == search.SrchMasterRequestCode)
                .WhereIf(search.SrchMainType.HasValue, p => p.MainType == search.SrchMainType)
                .WhereIf(search.FromCreationDate.HasValue, p => p.CreationDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.CreationDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.RequestDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.RequestDate <= search.ToRequestDate)
                .WhereIf(search.DeptPending || search.DeptAccepted || search.DeptRefused, p => (search.DeptPending && p.DepartmentApproval == 0)
                    || (search.DeptAccepted && p.DepartmentApproval == 1)
                    || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeCode == search.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeeCodeNavigation.SectionCode == search.SrchSection)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDepartment), p => p.EmployeeCodeNavigation.DepartmentCode == search.SrchDepartment)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDivision), p => p.EmployeeCodeNavigation.DivisionCode == search.SrchDivision)
                .WhereIf(search.SrcGeneralTypeCode.HasValue, p => p.EmployeeCodeNavigation.GeneralTypeCode == search.SrcGeneralTypeCode)
                .OrderByDescending(p => p.CreationDate);
        }

        /// <summary>
        /// Requests the searching user created, or of employees he is linked to.
        /// </summary>
        public IQueryable<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // Both subqueries stay IQueryable, so they become part of the main query's SQL instead
            // of running on their own.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => (int?)p.EmployeeCode);
            // A request passes if the user created it, if it belongs to the user's own employee,
            // or if it belongs to an employee linked to the user. Without SrchUserId, no user
            // filter is added.
            return Search(search)
                .WhereIf(search.SrchUserId.HasValue, p => p.CreatedBy == search.SrchUserId || secUser.Contains(p.EmployeeCode) || secUserEmployees.Contains(p.EmployeeCode));
        }

        public IQueryable<WfMasterRequest> GetAll(RequestSearchModel search, Expression<Func<WfMasterRequest, bool>> predicate)
        {
            // A null predicate gives the same result as the one-argument overload.
            return predicate == null ? GetAll(search) : GetAll(search).Where(predicate);
        }

        /// <summary>
        /// Requests of the searched employee, or the searching user's own employee when none is given.
        /// </summary>
        public IQueryable<WfMasterRequest> GetAllByEmployee(RequestSearchModel search)
        {
            // When SrchEmployeeId is set, Search already filters on it and this user filter is
            // skipped.
            var userEmployee = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            return Search(search)
                .WhereIf(!search.SrchEmployeeId.HasValue, p => userEmployee.Contains(p.EmployeeCode));
        }

        public IQueryable<WfMasterRequest> GetMasterRequestById(int id)
        {
            // This loads each signature with its signer user and that user's employee, plus the
            // request's files.
            return WithMainIncludes(_context.Set<WfMasterRequest>())
                .Include(p => p.WfMasterRequestsSignatures).ThenInclude(p => p.UserCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .Include(p => p.WfMasterRequestsFiles)
                .Where(p => p.MasterRequestCode == id);
        }

        public int GetSignatureIdForNotificationFirstSign(int masterRequestCode)
        {
            // The result is the code of the step-1 signature, or 0 when the request has none.
            return _context.Set<WfMasterRequestsSignature>()
                .Where(p => p.MasterRequestCode == masterRequestCode && p.StepNumber == 1)
                .Select(p => p.MasterRequestSignatureCode).FirstOrDefault();
        }

        public WfMasterRequest GetById(int id)
        {
            // This is the fullest by-id load: main includes, signatures, files, parent request and
            // condition rows.
            return GetQueryableMasterRequestById(id).FirstOrDefault();
        }

        public IQueryable<WfMasterRequest> GetQueryableMasterRequestById(int id)
        {
            return GetMasterRequestById(id)
                .Include(p => p.ParentRequestNavigation)
                .Include(p => p.WfMasterRequestsConditionNaviagtions);
        }

        public IQueryable<WfMasterRequest> GetMasterRequestWithOutSigById(int id)
        {
            // This loads the same main includes but leaves out signatures and files.
            return WithMainIncludes(_context.Set<WfMasterRequest>()).Where(p => p.MasterRequestCode == id);
        }

        public IQueryable<WfMasterRequest> GetDetails(int id)
        {
            // EmployeeCodeNavigation is already included; repeating the Include here only serves
            // to chain EmployeesExtend.
            return GetQueryableMasterRequestById(id)
                .Include(p => p.EmployeeCodeNavigation).ThenInclude(p => p.EmployeesExtend);
        }

        /// <summary>
        /// True when another open request of the same type exists for the employee on the same
        /// day; with cantAddOtherReqWhenHavePending any pending one of that type counts.
        /// </summary>
        public bool ValidateDuplicateRequest(int? masterRequestCode, int requestTypeCode, int? employeeCode, DateTime? requestDate, bool cantAddOtherReqWhenHavePending = false)
        {
            // For a new request, null becomes 0. For an edit, the request's own code is excluded
            // so it does not count as its own duplicate.
            var code = masterRequestCode ?? 0;
            // Only requests with MainType 0 count, and only if they are not cancelled (Canceled
            // null or false) and not refused by the department.
            var requests = _context.Set<WfMasterRequest>().Where(p => p.MasterRequestCode != code
                && p.RequestTypeCode == requestTypeCode
                && p.EmployeeCode == employeeCode
                && p.MainType == 0
                && p.Canceled != true
                && p.DepartmentApproval != 2);
            // With the flag set, any pending request of this type blocks a new one, whatever its
            // date.
            if (cantAddOtherReqWhenHavePending && requests.Any(p => p.DepartmentApproval == 0))
                return true;
            // Dates are compared by day, so requests at 09:00 and 17:00 on the same day are
            // duplicates. A null requestDate without the flag gives false.
            return requestDate.HasValue && requests.Any(p => p.RequestDate.Date == requestDate.Value.Date);
        }

        /// <summary>
        /// The request type's SubmitBeforRequestDate and SubmitAfterRequestDate bound, in days
        /// from today, how far back or ahead the request date may lie; null or 0 bounds are open.
        /// </summary>
        public bool ValidateBeforeAndAfterRequestDate(DateTime? requestDateTime, int requestTypeCode)
        {
            // An unknown request type or a missing date passes.
            var requestType = GetRequestTypeById(requestTypeCode);
            if (requestType == null || !requestDateTime.HasValue)
                return true;
            var requestDate = requestDateTime.Value.Date;
            // Example: today is the 10th, SubmitBeforRequestDate is 3 and SubmitAfterRequestDate
            // is 5. The 7th through the 15th pass, the 6th fails the first check and the 16th
            // fails the second.
            if (requestType.SubmitBeforRequestDate > 0 && requestDate < DateTime.Today.AddDays(-requestType.SubmitBeforRequestDate.Value))
                return false;
            if (requestType.SubmitAfterRequestDate > 0 && requestDate > DateTime.Today.AddDays(requestType.SubmitAfterRequestDate.Value))
                return false;
            return true;
        }

        public WfRequestType GetRequestTypeById(int id)
        {
            return _context.Set<WfRequestType>().FirstOrDefault(p => p.RequestTypeId == id);
        }

        public void Add(WfMasterRequest entity)
        {
            _context.Set<WfMasterRequest>().Add(entity);
        }

        /// <summary>
        /// Only the Canceled column is marked as modified.
        /// </summary>
        public void SetBaseRequestCanceled(int masterRequestCode)
        {
            // A code with no request leaves request null, and the next line then throws
            // NullReferenceException.
            var request = _context.Set<WfMasterRequest>().FirstOrDefault(p => p.MasterRequestCode == masterRequestCode);
            request.Canceled = true;
            _context.Entry(request).Property(x => x.Canceled).IsModified = true;
        }

        public void Edit(WfMasterRequest entity)
        {
            var request = _context.Set<WfMasterRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            // SetValues copies the entity's scalar values, key included, onto the tracked row.
            // Navigation collections are not copied.
            _context.Entry(request).CurrentValues.SetValues(entity);
        }

        public void Remove(WfMasterRequest entity)
        {
            // The signature, file and condition rows are staged for deletion before the request
            // itself. All of them reach the database at the caller's save.
            _context.Set<WfMasterRequestsSignature>().RemoveRange(_context.Set<WfMasterRequestsSignature>().Where(p => p.MasterRequestCode == entity.MasterRequestCode));
            RemoveOldMasterRequestsFiles(entity.MasterRequestCode);
            RemoveOldWfMasterRequestsCondition(entity.MasterRequestCode);
            _context.Set<WfMasterRequest>().Remove(entity);
        }

        /// <summary>
        /// Replaces the stored signatures of the request with the entity's.
        /// </summary>
        public void SaveRequestSignatures(WfMasterRequest entity)
        {
            // This deletes all stored rows and inserts the entity's rows. An empty collection
            // leaves the request with no signatures.
            var signatures = _context.Set<WfMasterRequestsSignature>().Where(p => p.MasterRequestCode == entity.MasterRequestCode);
            _context.Set<WfMasterRequestsSignature>().RemoveRange(signatures);
            _context.Set<WfMasterRequestsSignature>().AddRange(entity.WfMasterRequestsSignatures);
        }

        /// <summary>
        /// Records one decision (1 approve, 2 refuse, 3 send back a step) and returns the user of
        /// the next signer, 0 when none; nextSignId is the next signature code.
        /// masterRequestSignatureCodes holds the codes already handled across recursive calls.
        /// Files sent with the decision replace the signature's file rows.
        /// </summary>
        public int SaveSignature(WfMasterRequestsSignature entity, RequestType requestType, out int nextSignId, List<int> masterRequestSignatureCodes = null)
        {
            // A top-level caller passes null. Recursive calls from HandleNextOrderedStep pass the
            // growing list, so signatures already decided in this chain do not count as pending.
            if (masterRequestSignatureCodes == null)
                masterRequestSignatureCodes = new List<int>();
            // A missing or unparsable config value counts as false here.
            var allowMultiSignature = GetConfigFlag("WFAllowDoMultiSignatureForSameRequest") == true;
            // First throws when the request does not exist. The track is loaded because IsOrdered
            // and AutoApproveSigSequence are read below.
            var masterRequest = _context.Set<WfMasterRequest>().Include(p => p.TrackCodeNavigation).First(p => p.MasterRequestCode == entity.MasterRequestCode);
            int nextUserCode = 0;
            nextSignId = 0;
            var signatures = _context.Set<WfMasterRequestsSignature>();
            // Find returns the tracked instance when there is one. In a recursive call, this is
            // the next step that HandleNextOrderedStep has just changed in memory.
            var signature = signatures.Find(entity.MasterRequestSignatureCode);
            // This is the signature one step lower; at step 1 it is null.
            var previous = signatures.FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode && p.StepNumber == signature.StepNumber - 1);
            // Approved 3 sends the request back. Example: step 3 sends back, so step 2 is reset to
            // Turn 0 and Approved 0 and becomes the next signer, and step 3 gets Turn 2. At step 1
            // there is no previous step, so the else branch runs and Turn becomes 1.
            if (entity.Approved == 3 && previous != null)
            {
                nextSignId = previous.MasterRequestSignatureCode;
                nextUserCode = previous.UserCode;
                previous.Turn = 0;
                previous.Approved = 0;
                previous.SignatureDate = entity.SignatureDate;
                previous.SignatureDateHijri = entity.SignatureDateHijri;
                signature.Turn = 2;
            }
            else
            {
                signature.SignatureComment = entity.SignatureComment;
                signature.Turn = 1;
            }
            // Together with the else branch, this records the comment for every decision.
            if (entity.Approved == 3)
                signature.SignatureComment = entity.SignatureComment;
            signature.Approved = entity.Approved;
            signature.SignatureDate = entity.SignatureDate;
            signature.SignatureDateHijri = entity.SignatureDateHijri;
            if (entity.Approved == 1)
            {
                // Count runs in SQL and cannot see unsaved changes, so the current signature still
                // counts there even though its Turn of 1 is only in memory. That is why the test
                // is > 1. Example: three steps, step 2 approving, step 1 stored as Turn 1: the
                // count is 2, so the flow moves on. When the last step approves, the count is 1
                // and the request is approved.
                bool moreSignatures = signatures.Count(b => b.MasterRequestCode == entity.MasterRequestCode && b.Turn != 1
                    && !masterRequestSignatureCodes.Contains(b.MasterRequestSignatureCode)) > 1;
                if (!moreSignatures)
                    SetRequestApproval(masterRequest, entity.Approved);
                else if (masterRequest.TrackCodeNavigation.IsOrdered)
                    nextUserCode = HandleNextOrderedStep(requestType, masterRequest, signature, allowMultiSignature, masterRequestSignatureCodes, out nextSignId);
                else
                    HandleNextUnOrderedStep(masterRequest, signature, allowMultiSignature, masterRequestSignatureCodes);
            }
            else if (entity.Approved == 2)
                SetRequestApproval(masterRequest, entity.Approved);
            // Files are replaced only when the decision carries some; otherwise the stored files
            // stay.
            if (entity.MasterRequestsSignatureFiles.Any())
            {
                var files = _context.Set<MasterRequestsSignatureFile>();
                files.RemoveRange(files.Where(p => p.MasterRequestSignatureCode == signature.MasterRequestSignatureCode));
                files.AddRange(entity.MasterRequestsSignatureFiles.Select(p => new MasterRequestsSignatureFile { MasterRequestSignatureCode = signature.MasterRequestSignatureCode, FileName = p.FileName, FileType = p.FileType }));
            }
            // Property changes made on tracked entities in this call and its recursive calls are
            // recorded in the tracker now.
            _context.ChangeTracker.DetectChanges();
            return nextUserCode;
        }

        private bool? GetConfigFlag(string key)
        {
            bool flag;
            // A missing key gives a null value, which TryParse rejects, so the method returns
            // null. Callers compare with == true or == false, so null matches neither.
            var value = _context.Set<ConfigParameter>().Where(p => p.ConfigKey == key).Select(p => p.ConfigValue).FirstOrDefault();
            return bool.TryParse(value, out flag) ? flag : (bool?)null;
        }

        private void SetRequestApproval(WfMasterRequest masterRequest, byte approved)
        {
            // The value stored here is 1 (approved) or 2 (refused). Only this column is marked as
            // modified.
            masterRequest.DepartmentApproval = approved;
            _context.Entry(masterRequest).Property(p => p.DepartmentApproval).IsModified = true;
        }

        private void HandleNextUnOrderedStep(WfMasterRequest masterRequest, WfMasterRequestsSignature signature, bool allowMultiSignature, List<int> masterRequestSignatureCodes)
        {
            var signatures = _context.Set<WfMasterRequestsSignature>();
            // With repeated signing off, the user's other signatures on this request take the same
            // decision. Their codes are added to the list because their Turn of 1 is not yet
            // saved.
            if (!allowMultiSignature)
            {
                masterRequestSignatureCodes.Add(signature.MasterRequestSignatureCode);
                foreach (var other in signatures.Where(p => p.MasterRequestSignatureCode != signature.MasterRequestSignatureCode && p.MasterRequestCode == signature.MasterRequestCode && p.UserCode == signature.UserCode).ToList())
                {
                    CopyDecision(signature, other);
                    masterRequestSignatureCodes.Add(other.MasterRequestSignatureCode);
                }
                _context.ChangeTracker.DetectChanges();
                // The request is approved when every signature is either Turn 1 in the database or
                // listed as handled in this chain.
                if (!signatures.Any(b => b.MasterRequestCode == signature.MasterRequestCode && b.Turn != 1 && !masterRequestSignatureCodes.Contains(b.MasterRequestSignatureCode)))
                    SetRequestApproval(masterRequest, 1);
            }
            // When WFAllUserMustApprove is explicitly false, the one signer's decision settles the
            // request. A missing or unparsable value leaves the request open for the other
            // signers.
            if (GetConfigFlag("WFAllUserMustApprove") == false)
                SetRequestApproval(masterRequest, signature.Approved);
        }

        /// <summary>
        /// Hands the turn to the next step (or its delegate); a next step of the same user is
        /// signed at once when repeated signing is off, as is one the user already approved when
        /// the track approves signature sequences automatically.
        /// </summary>
        private int HandleNextOrderedStep(RequestType requestType, WfMasterRequest masterRequest, WfMasterRequestsSignature signature, bool allowMultiSignature, List<int> masterRequestSignatureCodes, out int nextSignId)
        {
            var signatures = _context.Set<WfMasterRequestsSignature>();
            // First throws when no step StepNumber + 1 exists.
            var next = signatures.First(p => p.StepNumber == signature.StepNumber + 1 && p.MasterRequestCode == signature.MasterRequestCode);
            int nextUserCode = next.UserCode;
            // When an active delegation exists, the delegate's user is written onto the next step
            // in place of the original signer.
            int delegatorUserCode = GetDelegatorUserCode(requestType, masterRequest, nextUserCode);
            if (delegatorUserCode > 0)
                nextUserCode = delegatorUserCode;
            next.Turn = 0;
            next.Approved = 0;
            next.UserCode = nextUserCode;
            nextSignId = next.MasterRequestSignatureCode;
            // Example: step 2 is approved by user 7 and step 3 also belongs to user 7. With
            // WFAllowDoMultiSignatureForSameRequest off, step 3 is approved at once.
            bool sameUser = nextUserCode == signature.UserCode && !allowMultiSignature;
            // With AutoApproveSigSequence, a next signer who approved an earlier step of this
            // request is also approved at once.
            bool alreadyApproved = masterRequest.TrackCodeNavigation.AutoApproveSigSequence
                && signatures.Any(p => p.MasterRequestCode == signature.MasterRequestCode && p.UserCode == nextUserCode && p.Approved == 1 && p.StepNumber != next.StepNumber);
            if (sameUser || alreadyApproved)
            {
                _context.ChangeTracker.DetectChanges();
                // This decision reuses the next step's code. The recursive SaveSignature therefore
                // updates that tracked step and may go on to the following step. The returned user
                // and nextSignId come from the last step the chain reaches.
                var decision = new WfMasterRequestsSignature
                {
                    MasterRequestSignatureCode = next.MasterRequestSignatureCode,
                    MasterRequestCode = next.MasterRequestCode,
                    UserCode = nextUserCode,
                    Approved = 1,
                    Turn = 1,
                    SignatureComment = signature.SignatureComment,
                    SignatureDate = signature.SignatureDate,
                    SignatureDateHijri = signature.SignatureDateHijri
                };
                // The current code goes into the list because its Turn of 1 is only in memory, and
                // the recursive count must not see it as pending.
                masterRequestSignatureCodes.Add(signature.MasterRequestSignatureCode);
                return SaveSignature(decision, requestType, out nextSignId, masterRequestSignatureCodes);
            }
            return nextUserCode;
        }

        private void CopyDecision(WfMasterRequestsSignature from, WfMasterRequestsSignature to)
        {
            to.SignatureComment = from.SignatureComment;
            to.Approved = from.Approved;
            to.SignatureDate = from.SignatureDate;
            to.SignatureDateHijri = from.SignatureDateHijri;
            to.Turn = 1;
        }

        /// <summary>
        /// The user of the active delegate of the next signer's employee on the request's creation
        /// date, or 0.
        /// </summary>
        private int GetDelegatorUserCode(RequestType requestType, WfMasterRequest masterRequest, int nextUserCode)
        {
            // A user with no employee has no delegation, so the method returns 0.
            var employeeId = _context.SecurityUsers.Where(p => p.SecurityUserCode == nextUserCode).Select(p => p.EmployeeCode).FirstOrDefault();
            if (employeeId == null)
                return 0;
            // A delegation qualifies when its RowStatusCode is not 0, the request's creation date
            // lies within FromDate to ToDate (both ends included), and one of its details matches
            // the request type's numeric value.
            var delegatorId = _context.EmpDelegations.Where(p => p.RowStatusCode != 0 && p.EmployeeId == employeeId
                    && masterRequest.CreationDate >= p.FromDate && masterRequest.CreationDate <= p.ToDate
                    && p.EmpDelegationDetails.Any(d => d.DelegationTypeId == (int)requestType))
                .Select(p => (int?)p.DelegatorId).FirstOrDefault();
            if (delegatorId == null)
                return 0;
            // A delegate employee with no security user gives 0.
            return _context.SecurityUsers.Where(p => p.EmployeeCode == delegatorId).Select(p => p.SecurityUserCode).FirstOrDefault();
        }

        /// <summary>
        /// The employee's other requests of the searched type, newest first.
        /// </summary>
        public List<WfMasterRequest> GetRequestHistory(RequestSearchModel requestSearchModel)
        {
            var employeeCode = requestSearchModel.SrchEmployeeId;
            // With no employee given, the employee is taken from the searched request. With
            // neither given, employeeCode stays null.
            if (!employeeCode.HasValue && requestSearchModel.SrchMasterRequestCode.HasValue)
                employeeCode = _context.Set<WfMasterRequest>().Where(p => p.MasterRequestCode == requestSearchModel.SrchMasterRequestCode).Select(p => p.EmployeeCode).FirstOrDefault();
            // The searched request itself is excluded, so only the employee's other requests are
            // listed.
            return WithMainIncludes(_context.Set<WfMasterRequest>())
                .Include(p => p.WfMasterRequestsSignatures)
                .Where(p => p.EmployeeCode == employeeCode)
                .WhereIf(requestSearchModel.SrchRequestType > 0, p => p.RequestTypeCode == requestSearchModel.SrchRequestType)
                .WhereIf(requestSearchModel.SrchMasterRequestCode.HasValue, p => p.MasterRequestCode != requestSearchModel.SrchMasterRequestCode)
                .OrderByDescending(p => p.RequestDate)
                .ToList();
        }

        /// <summary>
        /// The signatures of SrchUserId with Turn 0 or 1, filtered on their request, with the
        /// detail rows of the searched request type loaded.
        /// </summary>
        public IQueryable<WfMasterRequestsSignature> GetMasterRequestSignaturesByUser(RequestSearchModel searchModel)
        {
            // Turn 0 or 1 excludes signatures with Turn 2, the value SaveSignature gives a step
            // that sent its request back. SignaturePendingHaveOldSignature keeps undecided
            // signatures whose user already approved another step of the same request.
            // SignaturePending counts only requests still pending at the department.
            var query = _context.Set<WfMasterRequestsSignature>()
                .Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation)
                .Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.WfRequestStatus)
                .Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.CreatedByNavigation)
                .Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.RequestTypeCodeNavigation)
                .Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation)
                .Where(p => p.Turn == 0 || p.Turn == 1)
                .Where(p => p.UserCode == searchModel.SrchUserId)
                .WhereIf(searchModel.SrchRequestType > 0, p => p.MasterRequestCodeNavigation.RequestTypeCode == searchModel.SrchRequestType)
                .WhereIf(searchModel.SrchMasterRequestCode.HasValue, p => p.MasterRequestCode == searchModel.SrchMasterRequestCode)
                .WhereIf(searchModel.SrchMainType.HasValue, p => p.MasterRequestCodeNavigation.MainType == searchModel.SrchMainType)
                .WhereIf(searchModel.FromCreationDate.HasValue, p => p.MasterRequestCodeNavigation.CreationDate.Date >= searchModel.FromCreationDate)
                .WhereIf(searchModel.ToCreationDate.HasValue, p => p.MasterRequestCodeNavigation.CreationDate.Date <= searchModel.ToCreationDate)
                .WhereIf(searchModel.FromRequestDate.HasValue, p => p.MasterRequestCodeNavigation.RequestDate >= searchModel.FromRequestDate)
                .WhereIf(searchModel.ToRequestDate.HasValue, p => p.MasterRequestCodeNavigation.RequestDate <= searchModel.ToRequestDate)
                .WhereIf(searchModel.SrchSignatureFromDate.HasValue, p => p.SignatureDate >= searchModel.SrchSignatureFromDate)
                .WhereIf(searchModel.SrchSignatureToDate.HasValue, p => p.SignatureDate <= searchModel.SrchSignatureToDate)
                .WhereIf(searchModel.DeptPending || searchModel.DeptAccepted || searchModel.DeptRefused, p => (searchModel.DeptPending && p.MasterRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.DeptAccepted && p.MasterRequestCodeNavigation.DepartmentApproval == 1)
                    || (searchModel.DeptRefused && p.MasterRequestCodeNavigation.DepartmentApproval == 2))
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.MasterRequestCodeNavigation.EmployeeCode == searchModel.SrchEmployeeId)
                .WhereIf(!string.IsNullOrEmpty(searchModel.SrchSection), p => p.MasterRequestCodeNavigation.EmployeeCodeNavigation.SectionCode == searchModel.SrchSection)
                .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == 0
                    && p.MasterRequestCodeNavigation.WfMasterRequestsSignatures.Where(x => x.UserCode == p.UserCode).Any(x => x.Approved == 1))
                .WhereIf(searchModel.SignaturePending || searchModel.SignatureAccepted || searchModel.SignatureRefused, p => (searchModel.SignaturePending && p.Approved == 0 && p.MasterRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .OrderByDescending(p => p.MasterRequestCodeNavigation.CreationDate);
            return GetBusinessRequest(searchModel, query);
        }

        public PagingResult<WfMasterRequestsSignature> GetPagingMasterRequestSignaturesByUser(RequestSearchModel searchModel)
        {
            // Paging is applied to the query after GetBusinessRequest has processed it.
            return GetMasterRequestSignaturesByUser(searchModel).ToPagingResult(searchModel.PagingRequest);
        }

        public List<WfMasterRequestsSignature> GetMasterRequestsSignatures(int id)
        {
            return _context.Set<WfMasterRequestsSignature>().Include(p => p.UserCodeNavigation)
                .Where(p => p.MasterRequestCode == id).OrderBy(p => p.StepNumber).ToList();
        }

        public WfMasterRequestsSignature GetSignatureById(int masterRequestSignatureCode)
        {
            return _context.Set<WfMasterRequestsSignature>()
                .Include(p => p.UserCodeNavigation)
                .Include(p => p.MasterRequestCodeNavigation)
                .Include(p => p.MasterRequestsSignatureFiles)
                .FirstOrDefault(p => p.MasterRequestSignatureCode == masterRequestSignatureCode);
        }

        /// <summary>
        /// The last signature already acted on in the request, by step.
        /// </summary>
        public WfMasterRequestsSignature GetPrevSignatureById(int masterRequestCode)
        {
            // This picks the highest decided step; signatures on the same step are ordered by
            // latest SignatureDate.
            return _context.Set<WfMasterRequestsSignature>().Include(p => p.UserCodeNavigation)
                .Where(p => p.MasterRequestCode == masterRequestCode && p.Approved != 0)
                .OrderByDescending(p => p.StepNumber).ThenByDescending(p => p.SignatureDate)
                .FirstOrDefault();
        }

        public bool CheckHaveAnySignatureDone(int masterRequestCode)
        {
            return _context.Set<WfMasterRequestsSignature>().Any(p => p.MasterRequestCode == masterRequestCode && p.Approved != 0);
        }

        /// <summary>
        /// Signatures of the type waiting for the user on requests still in progress.
        /// </summary>
        public int GetCountByUser(int userId, int requestType)
        {
            // A signature counts only when its Turn and Approved are both 0 and its request's
            // DepartmentApproval is still 0.
            return _context.Set<WfMasterRequestsSignature>().Count(p => p.UserCode == userId && p.Turn == 0 && p.Approved == 0
                && p.MasterRequestCodeNavigation.RequestTypeCode == requestType && p.MasterRequestCodeNavigation.DepartmentApproval == 0);
        }

        public List<WfMasterRequestsFile> GetMasterRequestsFile(int masterRequestCode)
        {
            return _context.Set<WfMasterRequestsFile>().Where(p => p.MasterRequestCode == masterRequestCode).ToList();
        }

        public List<WfMasterRequestsCondition> GetMasterRequestsCondition(int masterRequestCode)
        {
            return _context.Set<WfMasterRequestsCondition>().Include(p => p.PositionConditionCodeNavigaton).ThenInclude(p => p.ConditionCodeNavgation)
                .Where(p => p.MasterRequestCode == masterRequestCode).ToList();
        }

        public void RemoveOldMasterRequestsFiles(int id)
        {
            _context.Set<WfMasterRequestsFile>().RemoveRange(_context.Set<WfMasterRequestsFile>().Where(p => p.MasterRequestCode == id));
        }

        /// <summary>
        /// True when a cancellation request already points at this request.
        /// </summary>
        public bool TrackCanceledExist(int masterRequestCode)
        {
            // CancelRequestNumber on a request holds the code of the request it cancels.
            return _context.Set<WfMasterRequest>().Any(p => p.CancelRequestNumber == masterRequestCode);
        }

        public List<WfMasterRequest> GetMasterRequestNumbersByIdz(List<int> masterRequestCodes)
        {
            // An empty list gives an empty result.
            return _context.Set<WfMasterRequest>().Where(p => masterRequestCodes.Contains(p.MasterRequestCode)).ToList();
        }

        public IQueryable<WfMasterRequest> GetMasterRequestByRequestType(int requestType)
        {
            return _context.Set<WfMasterRequest>().Where(p => p.RequestTypeCode == requestType);
        }

        public List<WfMasterRequest> GetMasterRequestNumbersByRequestType(int requestType)
        {
            return GetMasterRequestByRequestType(requestType).ToList();
        }

        public void AddMasterRequestsFiles(ICollection<WfMasterRequestsFile> entity)
        {
            _context.Set<WfMasterRequestsFile>().AddRange(entity);
        }

        public void AddWfMasterRequestsConditions(ICollection<WfMasterRequestsCondition> entity)
        {
            _context.Set<WfMasterRequestsCondition>().AddRange(entity);
        }

        public void RemoveOldWfMasterRequestsCondition(int id)
        {
            _context.Set<WfMasterRequestsCondition>().RemoveRange(_context.Set<WfMasterRequestsCondition>().Where(p => p.MasterRequestCode == id));
        }

        public int GetSignatureStepNumber(long signatureCode)
        {
            // An unknown code gives 0.
            return _context.Set<WfMasterRequestsSignature>().Where(p => p.MasterRequestSignatureCode == signatureCode).Select(p => p.StepNumber).FirstOrDefault();
        }

        public List<MasterRequestsSignatureFile> GetMasterRequestsSignatureFiles(int materRequestCode)
        {
            // Files are matched through their signature's request code.
            return _context.Set<MasterRequestsSignatureFile>().Include(p => p.MasterRequestsSignature).Where(p => p.MasterRequestsSignature.MasterRequestCode == materRequestCode).ToList();
        }
    }
}
