/*
 * Data access for client master requests, their signature steps and attached files in the workflow
 * context. Reads filter requests by the search model or by code, and the write members only stage
 * inserts, updates and deletes, leaving the save to the caller. SaveSignature moves a request
 * along its signature chain: it records a decision, picks the next step by step number, and on
 * ordered tracks swaps in the user found by GetDelegatorUserCode. It sets the request's
 * DepartmentApproval when no step remains or one refuses. Cancellation adds a child request of
 * main type Canceled, and CanceledRequest flags the parent.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories
{
    /// <summary>
    /// The write members return the resulting change-tracker state of what they touched.
    /// </summary>
    public class ClientMasterRequestRepo : IClientMasterRequestRepo<WfClientMasterRequest>
    {
        /// <summary>
        /// Injected context; Dispose disposes it and clears the field, after which every other
        /// member fails on null.
        /// </summary>
        private WorkflowContext _context;

        public ClientMasterRequestRepo(WorkflowContext context)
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

        /// <summary>
        /// Expression-bodied, so the set is taken from the current context on each use.
        /// </summary>
        private DbSet<WfClientMasterRequest> Requests => _context.Set<WfClientMasterRequest>();

        private DbSet<WfClientMasterRequestsSignature> Signatures => _context.Set<WfClientMasterRequestsSignature>();

        public List<WfClientMasterRequest> GetAll(RequestSearchModel search)
        {
            // Each WhereIf adds its filter only when its condition holds, so an empty search model
            // returns every request with its signatures. The three department flags are OR-ed:
            // DeptPending with DeptRefused keeps DepartmentApproval 0 or 2. CreationDate is cut to
            // its date before comparing, so its time of day cannot drop a request created on the
            // last searched day.
            return Requests.Include(p => p.WfClientMasterRequestsSignatures)
                .WhereIf(search.SrchRequestType > 0, p => p.RequestTypeCode == search.SrchRequestType)
                .WhereIf(search.SrchMasterRequestCode.HasValue, p => p.MasterRequestCode == search.SrchMasterRequestCode)
                .WhereIf(search.SrchMainType.HasValue, p => p.MainType == search.SrchMainType)
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeCode == search.SrchEmployeeId)
                .WhereIf(search.SrchUserId.HasValue, p => p.CreatedBy == search.SrchUserId)
                .WhereIf(search.FromCreationDate.HasValue, p => p.CreationDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.CreationDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.RequestDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.RequestDate <= search.ToRequestDate)
                .WhereIf(search.DeptPending || search.DeptAccepted || search.DeptRefused, p => (search.DeptPending && p.DepartmentApproval == 0)
                    || (search.DeptAccepted && p.DepartmentApproval == 1)
                    || (search.DeptRefused && p.DepartmentApproval == 2))
                .OrderByDescending(p => p.CreationDate)
                .ToList();
        }

        public int GetSignatureIdForNotificationFirstSign(int masterRequestCode)
        {
            // Code of the step-1 signature of the request; 0 when the request has no such step.
            return (int)Signatures.Where(p => p.MasterRequestCode == masterRequestCode && p.StepNumber == 1)
                .Select(p => p.MasterRequestSignatureCode).FirstOrDefault();
        }

        public WfClientMasterRequest GetById(int id)
        {
            return Requests.Include(p => p.WfClientMasterRequestsSignatures)
                .Include(p => p.WfClientMasterRequestsFiles)
                .Include(p => p.ParentRequestNavigation)
                .FirstOrDefault(p => p.MasterRequestCode == id);
        }

        public WfClientMasterRequest GetMasterRequestWithOutSigById(int id)
        {
            // Loads the request alone, without signatures, files or parent.
            return Requests.FirstOrDefault(p => p.MasterRequestCode == id);
        }

        public bool ValidateDuplicateRequest(int? masterRequestCode, int requestTypeCode, int? employeeCode, DateTime? requestDate, bool cantAddOtherReqWhenHavePending = false)
        {
            // Returns true when the request counts as a duplicate. The comparison covers only
            // other requests (a null code becomes 0 for this exclusion) of the same type and
            // employee, with main type 0, not canceled and not refused (DepartmentApproval 2).
            // With cantAddOtherReqWhenHavePending, any pending one (approval 0) is a duplicate.
            // Otherwise only one on the same calendar day is, and without a requestDate nothing
            // is.
            var code = masterRequestCode ?? 0;
            var requests = Requests.Where(p => p.MasterRequestCode != code && p.RequestTypeCode == requestTypeCode
                && p.EmployeeCode == employeeCode && p.MainType == 0 && p.Canceled != true && p.DepartmentApproval != 2);
            if (cantAddOtherReqWhenHavePending && requests.Any(p => p.DepartmentApproval == 0))
                return true;
            return requestDate.HasValue && requests.Any(p => p.RequestDate.Date == requestDate.Value.Date);
        }

        public bool ValidateBeforeAndAfterRequestDate(DateTime? requestDateTime, int requestTypeCode)
        {
            // Returns true when the date is allowed, which includes an unknown type or a missing
            // date.
            var requestType = GetRequestTypeById(requestTypeCode);
            if (requestType == null || !requestDateTime.HasValue)
                return true;
            var requestDate = requestDateTime.Value.Date;
            // Example with today the 10th: SubmitBeforRequestDate 3 rejects dates before the 7th,
            // and SubmitAfterRequestDate 5 rejects dates after the 15th. A limit that is null or 0
            // does not apply.
            return !(requestType.SubmitBeforRequestDate > 0 && requestDate < DateTime.Today.AddDays(-requestType.SubmitBeforRequestDate.Value))
                && !(requestType.SubmitAfterRequestDate > 0 && requestDate > DateTime.Today.AddDays(requestType.SubmitAfterRequestDate.Value));
        }

        public WfRequestType GetRequestTypeById(int id)
        {
            return _context.Set<WfRequestType>().FirstOrDefault(p => p.RequestTypeId == id);
        }

        public string Add(WfClientMasterRequest entity)
        {
            // Returns the entry state after staging, "Added" for a new entity.
            return Requests.Add(entity).State.ToString();
        }

        /// <summary>
        /// The cancellation is a new request of main type Canceled whose parent is the cancelled one.
        /// </summary>
        public string AddCancelRequest(WfClientMasterRequest entity)
        {
            // Overwrites whatever MainType the caller set.
            entity.MainType = (int)MainTypes.Canceled;
            return Requests.Add(entity).State.ToString();
        }

        public string SetBaseRequestCanceled(int masterRequestCode)
        {
            return CanceledRequest(masterRequestCode, true);
        }

        public string Edit(WfClientMasterRequest entity)
        {
            // Loads the tracked row and copies the incoming scalar values onto it, so only
            // properties whose values differ are marked modified. The state string stays
            // "Unchanged" when nothing differs, and navigation collections are not copied. A
            // missing row leaves request null, and Entry then throws.
            var request = Requests.FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            var entry = _context.Entry(request);
            entry.CurrentValues.SetValues(entity);
            return entry.State.ToString();
        }

        public string Remove(WfClientMasterRequest entity)
        {
            // The request's signatures and files are marked for deletion before the request
            // itself, all in the same pending change set.
            Signatures.RemoveRange(Signatures.Where(p => p.MasterRequestCode == entity.MasterRequestCode));
            RemoveOldMasterRequestsFiles(entity.MasterRequestCode);
            return Requests.Remove(entity).State.ToString();
        }

        public string SaveRequestSignatures(WfClientMasterRequest entity)
        {
            // Replaces the whole signature list: existing rows are deleted and the entity's
            // collection is inserted. The returned string is always "Added", whatever the entries'
            // states.
            Signatures.RemoveRange(Signatures.Where(p => p.MasterRequestCode == entity.MasterRequestCode));
            Signatures.AddRange(entity.WfClientMasterRequestsSignatures);
            return EntityState.Added.ToString();
        }

        /// <summary>
        /// Records one decision (1 approve, 2 refuse, 3 send back a step) and returns the user of
        /// the next signer, 0 when none; a next ordered step goes to the active delegate of its
        /// signer.
        /// </summary>
        public int SaveSignature(WfClientMasterRequestsSignature entity, RequestType requestType, out int nextSignId, List<int> masterRequestSignatureCodes = null)
        {
            // Callers may pass codes of signatures to be treated as already handled; an approval
            // extends this list in place.
            if (masterRequestSignatureCodes == null)
                masterRequestSignatureCodes = new List<int>();
            nextSignId = 0;
            int nextUserCode = 0;
            // First throws when the request does not exist. An unknown signature code makes
            // signature null, which fails on its StepNumber below.
            var request = Requests.First(p => p.MasterRequestCode == entity.MasterRequestCode);
            // False when the track row is missing, so the request then follows the unordered path.
            var isOrdered = _context.Set<WfTrack>().Where(p => p.TrackId == request.TrackCode).Select(p => p.IsOrdered).FirstOrDefault();
            var signature = Signatures.Find(entity.MasterRequestSignatureCode);
            // The signature one step earlier, used only when sending back; null for step 1.
            var previous = Signatures.FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode && p.StepNumber == signature.StepNumber - 1);
            signature.Approved = entity.Approved;
            signature.SignatureDate = entity.SignatureDate;
            signature.SignatureComment = entity.SignatureComment;
            signature.Turn = entity.Turn;
            // Send-back: the previous step becomes the active signer again (Turn 0, Approved 0),
            // the current one gets Turn 2, and that previous signer's user is returned. For step
            // 1, previous is null and only the copied fields change.
            if (entity.Approved == 3 && previous != null)
            {
                previous.Turn = 0;
                previous.Approved = 0;
                signature.Turn = 2;
                nextSignId = (int)previous.MasterRequestSignatureCode;
                nextUserCode = previous.UserCode;
            }
            else if (entity.Approved == 1)
            {
                // The current approval is not saved yet, so the database query below would still
                // see it as unapproved. Adding its code here keeps it out of the remaining steps.
                masterRequestSignatureCodes.Add((int)signature.MasterRequestSignatureCode);
                // Steps that are neither approved nor at Turn 1, minus the listed codes, ordered
                // by step number. Example: steps 1 to 3, step 1 already approved, step 2 now
                // approving; remaining holds only step 3, which becomes the next signer on an
                // ordered track.
                var remaining = Signatures.Where(b => b.MasterRequestCode == entity.MasterRequestCode && b.Turn != 1 && b.Approved != 1)
                    .AsEnumerable().Where(b => !masterRequestSignatureCodes.Contains((int)b.MasterRequestSignatureCode)).OrderBy(b => b.StepNumber).ToList();
                // With no step left, the approval value 1 becomes the request's
                // DepartmentApproval. On an unordered track with steps left, nothing else changes
                // and 0 is returned.
                if (remaining.Count == 0)
                    request.DepartmentApproval = entity.Approved;
                else if (isOrdered)
                {
                    var next = remaining.First();
                    // A positive result replaces the step's user in place, so the stored signature
                    // row points to that user.
                    var delegatorUserCode = GetDelegatorUserCode(requestType, request, next.UserCode);
                    next.UserCode = delegatorUserCode > 0 ? delegatorUserCode : next.UserCode;
                    next.Turn = 0;
                    next.Approved = 0;
                    nextSignId = (int)next.MasterRequestSignatureCode;
                    nextUserCode = next.UserCode;
                }
            }
            else if (entity.Approved == 2)
                request.DepartmentApproval = entity.Approved;
            // Makes the tracker pick up the property edits made above before the caller saves; a
            // refusal (2) has already set DepartmentApproval 2 on the request.
            _context.ChangeTracker.DetectChanges();
            return nextUserCode;
        }

        private int GetDelegatorUserCode(RequestType requestType, WfClientMasterRequest request, int userCode)
        {
            // Maps the signer's user to an employee and finds that employee's active delegation
            // (RowStatusCode not 0). The delegation's range must hold the request's creation date,
            // and its details must include the request type. Its DelegatorId is then mapped back
            // to a user code. Returns 0 when no delegation matches or the delegator has no user.
            var employeeId = _context.SecurityUsers.Where(p => p.SecurityUserCode == userCode).Select(p => p.EmployeeCode).FirstOrDefault();
            var delegatorId = _context.EmpDelegations.Where(p => p.RowStatusCode != 0 && p.EmployeeId == employeeId
                    && request.CreationDate >= p.FromDate && request.CreationDate <= p.ToDate
                    && p.EmpDelegationDetails.Any(d => d.DelegationTypeId == (int)requestType))
                .Select(p => (int?)p.DelegatorId).FirstOrDefault();
            return delegatorId == null ? 0 : _context.SecurityUsers.Where(p => p.EmployeeCode == delegatorId).Select(p => p.SecurityUserCode).FirstOrDefault();
        }

        public List<WfClientMasterRequest> GetRequestHistory(RequestSearchModel requestSearchModel)
        {
            // History of the searched employee, ordered by request date; here
            // SrchMasterRequestCode excludes that request instead of selecting it.
            return Requests.Include(p => p.WfClientMasterRequestsSignatures)
                .Where(p => p.EmployeeCode == requestSearchModel.SrchEmployeeId)
                .WhereIf(requestSearchModel.SrchRequestType > 0, p => p.RequestTypeCode == requestSearchModel.SrchRequestType)
                .WhereIf(requestSearchModel.SrchMasterRequestCode.HasValue, p => p.MasterRequestCode != requestSearchModel.SrchMasterRequestCode)
                .OrderByDescending(p => p.RequestDate)
                .ToList();
        }

        public List<WfClientMasterRequestsSignature> GetMasterRequestSignaturesByUser(RequestSearchModel searchModel)
        {
            // Signatures of the user at Turn 0 or 1, so sent-back steps at Turn 2 are left out.
            // Pending means unsigned on a request the department has not decided; the three flags
            // are OR-ed as in GetAll.
            return Signatures.Include(p => p.MasterRequestCodeNavigation)
                .Where(p => (p.Turn == 0 || p.Turn == 1) && p.UserCode == searchModel.SrchUserId)
                .WhereIf(searchModel.SrchRequestType > 0, p => p.MasterRequestCodeNavigation.RequestTypeCode == searchModel.SrchRequestType)
                .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.MasterRequestCodeNavigation.EmployeeCode == searchModel.SrchEmployeeId)
                .WhereIf(searchModel.SignaturePending || searchModel.SignatureAccepted || searchModel.SignatureRefused, p => (searchModel.SignaturePending && p.Approved == 0 && p.MasterRequestCodeNavigation.DepartmentApproval == 0)
                    || (searchModel.SignatureAccepted && p.Approved == 1)
                    || (searchModel.SignatureRefused && p.Approved == 2))
                .OrderByDescending(p => p.MasterRequestCodeNavigation.CreationDate)
                .ToList();
        }

        public List<WfClientMasterRequestsSignature> GetMasterRequestsSignatures(int id)
        {
            // Ordered by step number, the same order SaveSignature uses to pick the next step.
            return Signatures.Where(p => p.MasterRequestCode == id).OrderBy(p => p.StepNumber).ToList();
        }

        public WfClientMasterRequestsSignature GetSignatureById(long masterRequestSignatureCode)
        {
            return Signatures.Include(p => p.MasterRequestCodeNavigation).FirstOrDefault(p => p.MasterRequestSignatureCode == masterRequestSignatureCode);
        }

        public bool CheckHaveAnySignatureDone(int masterRequestCode)
        {
            // True once any step holds a value other than 0, a send-back (3) included.
            return Signatures.Any(p => p.MasterRequestCode == masterRequestCode && p.Approved != 0);
        }

        public int GetCountByUser(int userId, int requestType)
        {
            // Counts the user's unsigned steps at Turn 0 on undecided requests of the given type.
            return Signatures.Count(p => p.UserCode == userId && p.Turn == 0 && p.Approved == 0
                && p.MasterRequestCodeNavigation.RequestTypeCode == requestType && p.MasterRequestCodeNavigation.DepartmentApproval == 0);
        }

        public List<WfClientMasterRequestsFile> GetMasterRequestsFile(int masterRequestCode)
        {
            return _context.Set<WfClientMasterRequestsFile>().Where(p => p.MasterRequestCode == masterRequestCode).ToList();
        }

        public void RemoveOldMasterRequestsFiles(int id)
        {
            // Only stages the deletion; Remove calls this before removing the request.
            _context.Set<WfClientMasterRequestsFile>().RemoveRange(_context.Set<WfClientMasterRequestsFile>().Where(p => p.MasterRequestCode == id));
        }

        public bool TrackCanceledExist(int masterRequestCode)
        {
            // True when a cancellation request, as made by AddCancelRequest, already names this
            // request as its parent.
            return Requests.Any(p => p.ParentRequestCode == masterRequestCode && p.MainType == (int)MainTypes.Canceled);
        }

        public List<WfClientMasterRequest> GetMasterRequestNumbersByIdz(List<int> masterRequestCodes)
        {
            // The code list becomes an IN filter; an empty list returns no rows.
            return Requests.Where(p => masterRequestCodes.Contains(p.MasterRequestCode)).ToList();
        }

        public List<WfClientMasterRequest> GetMasterRequestNumbersByRequestType(int requestType)
        {
            return Requests.Where(p => p.RequestTypeCode == requestType).ToList();
        }

        public string AddMasterRequestsFiles(ICollection<WfClientMasterRequestsFile> entity)
        {
            _context.Set<WfClientMasterRequestsFile>().AddRange(entity);
            // Reports "Added" for the whole batch, whatever the entries' states.
            return EntityState.Added.ToString();
        }

        public int GetSignatureStepNumber(long signatureCode)
        {
            // 0 when the signature does not exist.
            return Signatures.Where(p => p.MasterRequestSignatureCode == signatureCode).Select(p => p.StepNumber).FirstOrDefault();
        }

        /// <summary>
        /// Only the Canceled column is marked as modified.
        /// </summary>
        public string CanceledRequest(int masterRequestCode, bool canceled)
        {
            // Throws when no request has the code, because request is then null.
            var request = Requests.FirstOrDefault(p => p.MasterRequestCode == masterRequestCode);
            request.Canceled = canceled;
            var entry = _context.Entry(request);
            // Setting IsModified moves an unchanged entry to Modified right away, so the returned
            // state is "Modified" without a change-detection pass.
            entry.Property(x => x.Canceled).IsModified = true;
            return entry.State.ToString();
        }
    }
}
