/*
 * Hands out every data repository of the workflow layer. Each one is built on first use around the
 * WorkflowContext given to the constructor and kept for the life of this object. Because all
 * repositories stage their changes in that one context, a single Commit saves them together. When
 * LogData turns auditing on, Commit also records each saved entity in an audit table through
 * Dapper on a separate connection. Dispose disposes the context, which ends the use of every
 * repository handed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.IRepositories;
using DAL.Workflow.IRepositories.Academic;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using DAL.Workflow.IRepositories.AttendanceRequests;
using DAL.Workflow.IRepositories.AttendanceRrequests;
using DAL.Workflow.IRepositories.BasicData;
using DAL.Workflow.IRepositories.ClientRequests;
using DAL.Workflow.IRepositories.FinancialRequests;
using DAL.Workflow.IRepositories.PurchasesRequests;
using DAL.Workflow.IRepositories.RecruitRequests;
using DAL.Workflow.Repositories;
using DAL.Workflow.Repositories.Academic;
using DAL.Workflow.Repositories.AdministrativeRequests;
using DAL.Workflow.Repositories.AttendanceRequests;
using DAL.Workflow.Repositories.AttendanceRrequests;
using DAL.Workflow.Repositories.BasicData;
using DAL.Workflow.Repositories.ClientRequests;
using DAL.Workflow.Repositories.FinancialRequests;
using DAL.Workflow.Repositories.PurchasesRequests;
using DAL.Workflow.Repositories.RecruitRequests;
using DALTATO.Dapper;
using Microsoft.EntityFrameworkCore;
using SharedKernel.Global;
using Entities = DAL.Workflow.Entities;

namespace DAL.Workflow.UnitOfWorks
{
    /// <summary>
    /// One WorkflowContext shared by every repository handed out; Commit saves all staged changes
    /// in one unit.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// Shared by every repository. It is passed in, yet Dispose here disposes it, so this class
        /// takes over its lifetime.
        /// </summary>
        private readonly WorkflowContext _context;
        /// <summary>
        /// Caches the repositories already created, keyed by each property's declared type. The
        /// values are the instances returned to callers.
        /// </summary>
        private readonly Dictionary<Type, object> _repositories = new Dictionary<Type, object>();

        public UnitOfWork(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Read only by Commit. When it is null, or IsAuditingDataEnabled is false, Commit skips
        /// auditing. Set it before calling Commit so each audit row carries the user, IP address,
        /// menu and Windows user name.
        /// </summary>
        public LogData LogData { get; set; }

        /// <summary>
        /// The first read of a property runs create with the shared context and stores the result;
        /// later reads return the same instance. The key is T, the property's interface type, so
        /// each property maps to one entry. Example: reading WfCommenRepo twice builds one
        /// WfCommonRepo and returns it both times.
        /// </summary>
        private T Repo<T>(Func<WorkflowContext, T> create)
        {
            if (!_repositories.TryGetValue(typeof(T), out object repository))
            {
                repository = create(_context);
                _repositories[typeof(T)] = repository;
            }
            // The cast holds for every entry, because each one was stored by this method as a T
            // under typeof(T).
            return (T)repository;
        }

        /// <summary>
        /// These are the lookup repositories of the academic module, each typed by its entity. Like
        /// every property here, a repository is only built when its property is read, so unread
        /// ones cost nothing.
        /// </summary>
        public IAcademicAgencyNatureRepo<Entities.Academic.Academic_AgencyNature> AcademicAgencyNatureRepo => Repo(c => new AcademicAgencyNatureRepo(c));
        public IAcademicAgencyTypeRepo<Entities.Academic.Academic_AgencyType> AcademicAgencyTypeRepo => Repo(c => new AcademicAgencyTypeRepo(c));
        public IAcademicAwardTypeRepo<Entities.Academic.Academic_AwardType> AcademicAwardTypeRepo => Repo(c => new AcademicAwardTypeRepo(c));
        public IAcademicBeneficiaryTypeRepo<Entities.Academic.Academic_BeneficiaryType> AcademicBeneficiaryTypeRepo => Repo(c => new AcademicBeneficiaryTypeRepo(c));
        public IAcademicCoExtraCurricularLocationRepo<Entities.Academic.Academic_CoExtraCurricularLocation> AcademicCoExtraCurricularLocationRepo => Repo(c => new AcademicCoExtraCurricularLocationRepo(c));
        public IAcademicCommitteeAuthorizationRepo<Entities.Academic.Academic_CommitteeAuthorization> AcademicCommitteeAuthorizationRepo => Repo(c => new AcademicCommitteeAuthorizationRepo(c));
        public IAcademicCommitteeCategoryRepo<Entities.Academic.Academic_CommitteeCategory> AcademicCommitteeCategoryRepo => Repo(c => new AcademicCommitteeCategoryRepo(c));
        public IAcademicCommitteeLevelRepo<Entities.Academic.Academic_CommitteeLevel> AcademicCommitteeLevelRepo => Repo(c => new AcademicCommitteeLevelRepo(c));
        public IAcademicCommitteeRoleRepo<Entities.Academic.Academic_CommitteeRole> AcademicCommitteeRoleRepo => Repo(c => new AcademicCommitteeRoleRepo(c));
        public IAcademicCommitteeTypeRepo<Entities.Academic.Academic_CommitteeType> AcademicCommitteeTypeRepo => Repo(c => new AcademicCommitteeTypeRepo(c));
        public IAcademicCourseLevelRepo<Entities.Academic.Academic_CourseLevel> AcademicCourseLevelRepo => Repo(c => new AcademicCourseLevelRepo(c));
        public IAcademicCurricularActivityCategoryRepo<Entities.Academic.Academic_CurricularActivityCategory> AcademicCurricularActivityCategoryRepo => Repo(c => new AcademicCurricularActivityCategoryRepo(c));
        public IAcademicCurricularActivityTypeRepo<Entities.Academic.Academic_CurricularActivityType> AcademicCurricularActivityTypeRepo => Repo(c => new AcademicCurricularActivityTypeRepo(c));
        public IAcademicFundStatusRepo<Entities.Academic.Academic_FundStatus> AcademicFundStatusRepo => Repo(c => new AcademicFundStatusRepo(c));
        public IAcademicInstituteRepo<Entities.Academic.Academic_Institute> AcademicInstituteRepo => Repo(c => new AcademicInstituteRepo(c));
        public IAcademicLogisticRepo<Entities.Academic.Academic_Logistic> AcademicLogisticRepo => Repo(c => new AcademicLogisticRepo(c));
        public IAcademicNURoleRepo<Entities.Academic.Academic_NURole> AcademicNURoleRepo => Repo(c => new AcademicNURoleRepo(c));
        public IAcademicOnCampusLocationRepo<Entities.Academic.Academic_OnCampusLocation> AcademicOnCampusLocationRepo => Repo(c => new AcademicOnCampusLocationRepo(c));
        public IAcademicOutcomeTypeRepo<Entities.Academic.Academic_OutComeType> AcademicOutcomeTypeRepo => Repo(c => new AcademicOutcomeTypeRepo(c));
        public IAcademicPartnerRepo<Entities.Academic.Academic_Partener> AcademicPartnerRepo => Repo(c => new AcademicPartnerRepo(c));
        public IAcademicPGSupervisionStatusRepo<Entities.Academic.Academic_PgsupervisionStatus> AcademicPGSupervisionStatusRepo => Repo(c => new AcademicPGSupervisionStatusRepo(c));
        public IAcademicProfDevCommunityServiceStatusRepo<Entities.Academic.Academic_ProfDevCommunityServiceStatus> AcademicProfDevCommunityServiceStatusRepo => Repo(c => new AcademicProfDevCommunityServiceStatusRepo(c));
        public IAcademicProfDevCommunityServiceTypeRepo<Entities.Academic.Academic_ProfDevCommunityServiceType> AcademicProfDevCommunityServiceTypeRepo => Repo(c => new AcademicProfDevCommunityServiceTypeRepo(c));
        public IAcademicProjectTypeRepo<Entities.Academic.Academic_ProjectType> AcademicProjectTypeRepo => Repo(c => new AcademicProjectTypeRepo(c));
        public IAcademicPublicationStatusRepo<Entities.Academic.Academic_PublicationStatus> AcademicPublicationStatusRepo => Repo(c => new AcademicPublicationStatusRepo(c));
        public IAcademicPublicationTypeRepo<Entities.Academic.Academic_PublicationType> AcademicPublicationTypeRepo => Repo(c => new AcademicPublicationTypeRepo(c));
        public IAcademicRecurrenceTypeRepo<Entities.Academic.Academic_RecurrenceType> AcademicRecurrenceTypeRepo => Repo(c => new AcademicRecurrenceTypeRepo(c));
        public IAcademicResearchProfileTypeRepo<Entities.Academic.Academic_ResearchProfileType> AcademicResearchProfileTypeRepo => Repo(c => new AcademicResearchProfileTypeRepo(c));
        public IAcademicScientificActivityTypeRepo<Entities.Academic.Academic_ScientificActivityType> AcademicScientificActivityTypeRepo => Repo(c => new AcademicScientificActivityTypeRepo(c));
        public IAcademicSemesterRepo<Entities.Academic.Academic_Semester> AcademicSemesterRepo => Repo(c => new AcademicSemesterRepo(c));
        public IAcademicSponserRoleRepo<Entities.Academic.Academic_SponserRole> AcademicSponserRoleRepo => Repo(c => new AcademicSponserRoleRepo(c));
        public IAcademicSubmissionStatusRepo<Entities.Academic.Academic_SubmissionStatus> AcademicSubmissionStatusRepo => Repo(c => new AcademicSubmissionStatusRepo(c));
        public IAcademicThesisTypeRepo<Entities.Academic.Academic_ThesisType> AcademicThesisTypeRepo => Repo(c => new AcademicThesisTypeRepo(c));
        public IAcademicRelevanceTypeRepo<Entities.Academic.Academic_RelevanceType> AcademicRelevanceTypeRepo => Repo(c => new AcademicRelevanceTypeRepo(c));
        public IAcademicActivityTypeRepo<Entities.Academic.Academic_ActivityType> AcademicActivityTypeRepo => Repo(c => new AcademicActivityTypeRepo(c));
        public IAcademicExpansionItemRepo<Entities.Academic.Academic_ExpansionItem> AcademicExpansionItemRepo => Repo(c => new AcademicExpansionItemRepo(c));
        public IAcademicScopusCategoryRepo<Entities.Academic.Academic_ScopusCategory> AcademicScopusCategoryRepo => Repo(c => new AcademicScopusCategoryRepo(c));
        public IAcademicProgramTitleTypeRepo<Entities.Academic.Academic_ProgramTitleType> AcademicProgramTitleTypeRepo => Repo(c => new AcademicProgramTitleTypeRepo(c));
        public IAcademicSchoolTitleTypeRepo<Entities.Academic.Academic_SchoolTitleType> AcademicSchoolTitleTypeRepo => Repo(c => new AcademicSchoolTitleTypeRepo(c));
        public IAcademicAuthorOrderRepo<Entities.Academic.Academic_AuthorOrder> AcademicAuthorOrderRepo => Repo(c => new AcademicAuthorOrderRepo(c));
        /// <summary>
        /// These repositories, for the academic activity records themselves, are typed by their
        /// interface alone and are cached under it.
        /// </summary>
        public IAcademicCommitteeRepo AcademicCommitteeRepo => Repo(c => new AcademicCommitteeRepo(c));
        public IAcademicResearchProfileRepo AcademicResearchProfileRepo => Repo(c => new AcademicResearchProfileRepo(c));
        public IAcademicPublicationRepo AcademicPublicationsRepo => Repo(c => new AcademicPublicationRepo(c));
        public IAcademicScientificActivityRepo AcademicScientificActivityRepo => Repo(c => new AcademicScientificActivityRepo(c));
        public IAcademicProfDevCommunityServiceRepo AcademicProfDevCommunityServiceRepo => Repo(c => new AcademicProfDevCommunityServiceRepo(c));
        public IAcademicAwardRepo AcademicAwardRepo => Repo(c => new AcademicAwardRepo(c));
        public IAcademicSponserRepo AcademicSponserRepo => Repo(c => new AcademicSponserRepo(c));
        public IAcademicCoExtraCurricularActivityRepo AcademicCoExtraCurricularActivityRepo => Repo(c => new AcademicCoExtraCurricularActivityRepo(c));
        public IAcademicPGSupervisionRepo AcademicPGSupervisionRepo => Repo(c => new AcademicPGSupervisionRepo(c));
        public IAcademicStructInstCapBuildExpansionRepo AcademicStructInstCapBuildExpansionRepo => Repo(c => new AcademicStructInstCapBuildExpansionRepo(c));
        /// <summary>
        /// These are the core workflow repositories for master requests, security users, tracks,
        /// employees and delegations. Changes staged through them and through the request
        /// repositories below are saved by the same Commit.
        /// </summary>
        public IMasterRequestRepo<Entities.WfMasterRequest> MasterRequestRepo => Repo(c => new MasterRequestRepo(c));
        public ISecurityUserRepo<Entities.SecurityUser> SecurityUserRepo => Repo(c => new SecurityUserRepo(c));
        public ITrackRepo<Entities.WfTrack> TrackRepo => Repo(c => new TrackRepo(c));
        public IEmployeeRepo<Entities.Employee> EmployeeRepo => Repo(c => new EmployeeRepo(c));
        public IEmployeeDelegationRepo<Entities.EmpDelegation> EmployeeDelegationRepo => Repo(c => new EmployeeDelegationRepo(c));
        /// <summary>
        /// Hands out the WfCommonRepo of this unit of work. Its Dispose disposes the context it
        /// holds, which is this shared context, so disposing it would leave every other repository
        /// and Commit working on a disposed context.
        /// </summary>
        public IWfCommonRepo WfCommenRepo => Repo(c => new WfCommonRepo(c));
        public IFingerAreaRepo FingerAreaRepo => Repo(c => new FingerAreaRepo(c));
        /// <summary>
        /// The request repositories start here. Each is a separate cache entry, yet all of them
        /// work over the same context.
        /// </summary>
        public ITimeSheetRequestDetailRepo TimeSheetRequestDetailRepo => Repo(c => new TimeSheetRequestDetailRepo(c));
        public IPrintBusinessCardRequestRepo PrintBusinessCardRequestRepo => Repo(c => new PrintBusinessCardRequestRepo(c));
        public IScholarshipRequestRepo ScholarshipRequestRepo => Repo(c => new ScholarshipRequestRepo(c));
        public INewSectionDepartRequestRepo NewSectionDepartRequestRepo => Repo(c => new NewSectionDepartRequestRepo(c));
        public IChangeSectionDepartRequestRepo ChangeSectionDepartRequestRepo => Repo(c => new ChangeSectionDepartRequestRepo(c));
        public IScholarshipTypeRepo<Entities.BasicData.ScholarshipType> ScholarshipTypeRepo => Repo(c => new ScholarshipTypeRepo(c));
        public IkeepingTypesRepo KeepingTypeRepo => Repo(c => new KeepingTypesRepo(c));
        public IMedicalInsuranceRequestRepo MedicalInsuranceRequestRepo => Repo(c => new MedicalInsuranceRequestRepo(c));
        public IBackToWorkRequestRepo BackToWorkRequestRepo => Repo(c => new BackToWorkRequestRepo(c));
        public IIntroductionletterRequestRepo IntroductionletterRequestRepo => Repo(c => new IntroductionletterRequestRepo(c));
        public IMedicalInquiryRequestRepo MedicalInquiryRequestRepo => Repo(c => new MedicalInquiryRequestRepo(c));
        public IReimbursementRequestRepo ReimbursementRequestRepo => Repo(c => new ReimbursementRequestRepo(c));
        /// <summary>
        /// Request and signature repositories come in pairs. A request added through one and its
        /// signatures added through the other are written by one SaveChanges, which EF runs in one
        /// transaction, so both are saved or neither is.
        /// </summary>
        public IPermissionRequestRepo PermissionRequestRepo => Repo(c => new PermissionRequestRepo(c));
        public IPermissionRequestSignatureRepo PermissionRequestSignatureRepo => Repo(c => new PermissionRequestSignatureRepo(c));
        public ICombinedVacationRequestRepo CombinedVacationRequestRepo => Repo(c => new CombinedVacationRequestRepo(c));
        public ICombinedVacationsRequestSignatureRepo CombinedVacationsRequestSignatureRepo => Repo(c => new CombinedVacationsRequestSignatureRepo(c));
        public IFingerPrintRequestRepo FingerPrintRequestRepo => Repo(c => new FingerPrintRequestRepo(c));
        public IFingerPrintRequestSignatureRepo FingerPrintRequestSignatureRepo => Repo(c => new FingerPrintRequestSignatureRepo(c));
        public ILoanRequestRepo LoanRequestRepo => Repo(c => new LoanRequestRepo(c));
        public ILoanRequestSignatureRepo LoanRequestSignatureRepo => Repo(c => new LoanRequestSignatureRepo(c));
        public ILoanTypeRepo LoanTypeRepo => Repo(c => new LoanTypeRepo(c));
        public IOverTimeRequestRepo OverTimeRequestRepo => Repo(c => new OverTimeRequestRepo(c));
        public IOverTimeRequestSignatureRepo OverTimeRequestSignatureRepo => Repo(c => new OverTimeRequestSignatureRepo(c));
        /// <summary>
        /// Some request types also have a final signature repository, again over the shared context
        /// and saved by the same Commit.
        /// </summary>
        public IOverTimeRequestFinalSignatureRepo OverTimeRequestFinalSignatureRepo => Repo(c => new OverTimeRequestFinalSignatureRepo(c));
        public IBonusesRequestRepo BonusesRequestRepo => Repo(c => new BonusesRequestRepo(c));
        public IPenaltyRequestRepo PenaltyRequestRepo => Repo(c => new PenaltyRequestRepo(c));
        public IPenaltyRequestSignaturesRepo PenaltyRequestSignaturesRepo => Repo(c => new PenaltyRequestSignaturesRepo(c));
        public IChangeEmployeeDataRequestRepo ChangeEmployeeDataRequestRepo => Repo(c => new ChangeEmployeeDataRequestRepo(c));
        public IPromotionRequestRepo PromotionRequestRepo => Repo(c => new PromotionRequestRepo(c));
        public IPromotionRequestSignaturRepo PromotionRequestSignaturRepo => Repo(c => new PromotionRequestSignaturRepo(c));
        public ICompensationAllowanceTypeRepo CompensationAllowanceTypeRepo => Repo(c => new CompensationAllowanceTypeRepo(c));
        public ICompensationDayOfRequestRepo CompensationDayOfRequestRepo => Repo(c => new CompensationDayOfRequestRepo(c));
        public ICompensationDayOfRequestSignatureRepo CompensationDayOfRequestSignatureRepo => Repo(c => new CompensationDayOfRequestSignatureRepo(c));
        public ICompensationDayOfRequestFinalSignatureRepo CompensationDayOfRequestFinalSignatureRepo => Repo(c => new CompensationDayOfRequestFinalSignatureRepo(c));
        public IMaintenancesRequestRepo MaintenancesRequestRepo => Repo(c => new MaintenancesRequestRepo(c));
        public IVehicleRequestRepo VehicleRequestRepo => Repo(c => new VehicleRequestRepo(c));
        public ITargetRequestRepo TargetRequestRepo => Repo(c => new TargetRequestRepo(c));
        public IGeneralRequestRepo GeneralRequestRepo => Repo(c => new GeneralRequestRepo(c));
        public IResignationRequestRepo ResignationRequestRepo => Repo(c => new ResignationRequestRepo(c));
        public IResignationRequestSignatureRepo ResignationRequestSignatureRepo => Repo(c => new ResignationRequestSignatureRepo(c));
        public IResidenceRequestRepo ResidenceRequestRepo => Repo(c => new ResidenceRequestRepo(c));
        public ITransferRequestFromDepartmentRepo TransferRequestFromDepartmentRepo => Repo(c => new TransferRequestFromDepartmentRepo(c));
        public IFinancialPaymentHrRequestRepo FinancialPaymentHrRequestRepo => Repo(c => new FinancialPaymentHrRequestRepo(c));
        public IFinancialPaymentRequestRepo FinancialPaymentRequestRepo => Repo(c => new FinancialPaymentRequestRepo(c));
        public IAirTicketRequestRepo AirTicketRequestRepo => Repo(c => new AirTicketRequestRepo(c));
        public IAirTicketRequestSignatureRepo AirTicketRequestSignatureRepo => Repo(c => new AirTicketRequestSignatureRepo(c));
        public IAirTicketOfferRepo AirTicketOfferRepo => Repo(c => new AirTicketOfferRepo(c));
        public INotificationRepo NotificationRepo => Repo(c => new NotificationRepo(c));
        public IChangeDayOffRequestRepo ChangeDayOffRequestRepo => Repo(c => new ChangeDayOffRequestRepo(c));
        public IChangeDayOffRequestSignatureRepo ChangeDayOffRequestSignatureRepo => Repo(c => new ChangeDayOffRequestSignatureRepo(c));
        public IEmployeeDelegationRequestRepo EmployeeDelegationRequestRepo => Repo(c => new EmployeeDelegationRequestRepo(c));
        public ISocialCareRequestRepo SocialCareRequestRepo => Repo(c => new SocialCareRequestRepo(c));
        public IOverTimeTypeRepo OverTimeTypeRepo => Repo(c => new OverTimeTypeRepo(c));
        public IGeneralRequestTypeRepo GeneralRequestTypeRepo => Repo(c => new GeneralRequestTypeRepo(c));
        public IResignationReasonRepo ResignationReasonRepo => Repo(c => new ResignationReasonRepo(c));
        public IDisclaimerRequestSignatureRepo DisclaimerRequestSignatureRepo => Repo(c => new DisclaimerRequestSignatureRepo(c));
        public IResidenceTypeRepo ResidenceTypeRepo => Repo(c => new ResidenceTypeRepo(c));
        public ITypeResidencyFeeRepo TypeResidencyFeeRepo => Repo(c => new TypeResidencyFeeRepo(c));
        public IFinancialPaymentTypeRepo FinancialPaymentTypeRepo => Repo(c => new FinancialPaymentTypeRepo(c));
        public ICostCenterRepo CostCenterRepo => Repo(c => new CostCenterRepo(c));
        public ISocialCareTypeRepo SocialCareTypeRepo => Repo(c => new SocialCareTypeRepo(c));
        public IPurchasesRequestRepo PurchasesRequestRepo => Repo(c => new PurchasesRequestRepo(c));
        public IConslidatedPurchasesRequestRepo ConslidatedPurchasesRequestRepo => Repo(c => new ConslidatedPurchasesRequestRepo(c));
        public INewEmployeesRequestRepo NewEmployeesRequestRepo => Repo(c => new NewEmployeesRequestRepo(c));
        public INewEmployeesRequestSignatureRepo NewEmployeesRequestSignatureRepo => Repo(c => new NewEmployeesRequestSignatureRepo(c));
        public INewJobRequestRepo NewJobRequestRepo => Repo(c => new NewJobRequestRepo(c));
        /// <summary>
        /// Generic over its entity like the academic lookup repositories. The closed generic
        /// interface type is its cache key.
        /// </summary>
        public IJobOfferRequestRepo<Entities.RecruitRequests.JobOfferRequest> JobOfferRequestRepo => Repo(c => new JobOfferRequestRepo(c));
        /// <summary>
        /// The class built here is AssignmentRequestRepository, but the cache still keys it by
        /// IAssignmentRequestRepo, the property's type.
        /// </summary>
        public IAssignmentRequestRepo AssignmentRequestRepo => Repo(c => new AssignmentRequestRepository(c));
        public IRenewContractRequestRepo RenewContractRequestRepo => Repo(c => new RenewContractRequestRepo(c));
        public IHousingEmployeeRequestRepo HousingEmployeeRequestRepo => Repo(c => new HousingEmployeeRequestRepo(c));
        public IBudgetRepo BudgetRepo => Repo(c => new BudgetRepo(c));
        /// <summary>
        /// Client requests have their own master request repository next to MasterRequestRepo. Both
        /// write through the same context and are saved by the same Commit.
        /// </summary>
        public IClientMasterRequestRepo<Entities.WfClientMasterRequest> ClientMasterRequestRepo => Repo(c => new ClientMasterRequestRepo(c));
        public IClientTransferRequestRepo ClientTransferRequestRepo => Repo(c => new ClientTransferRequestRepo(c));
        public IClientTaskForceRequestRepo ClientTaskForceRequestRepo => Repo(c => new ClientTaskForceRequestRepo(c));
        /// <summary>
        /// A new repository property follows the same shape: a lambda that builds the repository
        /// from the given context, passed to Repo so it is cached under the property's type.
        /// </summary>
        public IConfigParametersRepo ConfigParametersRepo => Repo(c => new ConfigParametersRepo(c));

        /// <summary>
        /// Saves the staged changes; with auditing on in LogData, then writes one row for each
        /// added, changed or removed entity into the branch log database (keys that the database
        /// generates are read after the save).
        /// </summary>
        public int Commit()
        {
            // Without auditing this is a plain SaveChanges, which returns the number of state
            // entries written.
            if (LogData == null || !LogData.IsAuditingDataEnabled)
                return _context.SaveChanges();
            // States are read before saving, because SaveChanges turns Added and Modified entries
            // into Unchanged and detaches Deleted ones. Action keeps the state name: Added,
            // Modified or Deleted. ToList fixes the list before the save changes those states.
            var changes = _context.ChangeTracker.Entries()
                .Where(e => e.State == EntityState.Added || e.State == EntityState.Modified || e.State == EntityState.Deleted)
                .Select(e => new { Entry = e, Action = e.State.ToString() })
                .ToList();
            // If SaveChanges throws, no audit rows are written. Once it succeeds the data is
            // saved, and the inserts below run as separate commands on another connection outside
            // the context's transaction. A failing insert therefore leaves the data saved and the
            // log incomplete.
            int result = _context.SaveChanges();
            // Writes one INSERT per changed entity, each as its own round trip to the log
            // database.
            foreach (var change in changes)
            {
                // KeyValues joins the primary key's current values with commas, read after the
                // save so database-generated keys are filled in; a composite key of 12 and 3 gives
                // "12,3". ActionDate comes from GETDATE on the log server. Each dictionary key
                // matches an @ name in the statement.
                DapperDataLayer.Execute(ConnectionManager.BranchLogConnectionString,
                    "INSERT INTO AuditLog (TableName, KeyValues, Action, UserCode, IPAddress, MenuCode, WinUserName, ActionDate) VALUES (@TableName, @KeyValues, @Action, @UserCode, @IPAddress, @MenuCode, @WinUserName, GETDATE())",
                    new Dictionary<string, object>
                    {
                        { "TableName", change.Entry.Metadata.GetTableName() },
                        { "KeyValues", string.Join(",", change.Entry.Metadata.FindPrimaryKey().Properties.Select(p => change.Entry.Property(p.Name).CurrentValue)) },
                        { "Action", change.Action },
                        { "UserCode", LogData.UserCode },
                        { "IPAddress", LogData.IPAddress },
                        { "MenuCode", LogData.MenuCode },
                        { "WinUserName", LogData.WinUserName }
                    });
            }
            // Returns the count from SaveChanges. Audit rows are not counted.
            return result;
        }

        public void Dispose()
        {
            // Disposes the shared context. The cached repositories are not cleared, and any later
            // use of them or of Commit fails on the disposed context.
            _context.Dispose();
        }
    }
}
