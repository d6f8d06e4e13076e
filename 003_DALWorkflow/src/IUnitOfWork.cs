/*
 * Declares one contract that puts the workflow data layer behind a single object. It holds a
 * settable LogData value and get-only repository properties for academic lookup tables and
 * records, workflow master requests and tracks, security users, employees and delegations, the
 * many request kinds with their signature repositories, and configuration parameters. Besides the
 * properties it declares only Commit, and IDisposable adds Dispose. Commit takes no arguments, so
 * whatever it acts on has to be state held by the implementing instance, and a caller reaches the
 * repositories and Commit through that same instance. What Commit returns is left to the
 * implementation.
 */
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
using System;
using SharedKernel.Global;

namespace DAL.Workflow
{
    /// <summary>
    /// Extending IDisposable means every implementation must provide Dispose, so a caller that owns
    /// an instance can scope it with a using statement; the interface itself says nothing about
    /// which members stay usable after disposal.
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        /// <summary>
        /// LogData is the only property here with a setter; every repository property is get-only,
        /// so callers can replace this value on an instance but can never swap out a repository
        /// through the interface. Its type comes from SharedKernel.Global.
        /// </summary>
        LogData LogData { get; set; }

        /// <summary>
        /// Each academic lookup repository interface takes its entity type as a generic argument,
        /// always a type from Entities.Academic, and each property fixes that argument to one
        /// entity, for example Academic_Semester for AcademicSemesterRepo. Entity spellings such as
        /// Academic_Partener and Academic_PgsupervisionStatus have to match the entity types
        /// exactly as declared.
        /// </summary>
        IAcademicAgencyNatureRepo<Entities.Academic.Academic_AgencyNature> AcademicAgencyNatureRepo { get; }
        IAcademicAgencyTypeRepo<Entities.Academic.Academic_AgencyType> AcademicAgencyTypeRepo { get; }
        IAcademicAwardTypeRepo<Entities.Academic.Academic_AwardType> AcademicAwardTypeRepo { get; }
        IAcademicBeneficiaryTypeRepo<Entities.Academic.Academic_BeneficiaryType> AcademicBeneficiaryTypeRepo { get; }
        IAcademicCoExtraCurricularLocationRepo<Entities.Academic.Academic_CoExtraCurricularLocation> AcademicCoExtraCurricularLocationRepo { get; }
        IAcademicCommitteeAuthorizationRepo<Entities.Academic.Academic_CommitteeAuthorization> AcademicCommitteeAuthorizationRepo { get; }
        IAcademicCommitteeCategoryRepo<Entities.Academic.Academic_CommitteeCategory> AcademicCommitteeCategoryRepo { get; }
        IAcademicCommitteeLevelRepo<Entities.Academic.Academic_CommitteeLevel> AcademicCommitteeLevelRepo { get; }
        IAcademicCommitteeRoleRepo<Entities.Academic.Academic_CommitteeRole> AcademicCommitteeRoleRepo { get; }
        IAcademicCommitteeTypeRepo<Entities.Academic.Academic_CommitteeType> AcademicCommitteeTypeRepo { get; }
        IAcademicCourseLevelRepo<Entities.Academic.Academic_CourseLevel> AcademicCourseLevelRepo { get; }
        IAcademicCurricularActivityCategoryRepo<Entities.Academic.Academic_CurricularActivityCategory> AcademicCurricularActivityCategoryRepo { get; }
        IAcademicCurricularActivityTypeRepo<Entities.Academic.Academic_CurricularActivityType> AcademicCurricularActivityTypeRepo { get; }
        IAcademicFundStatusRepo<Entities.Academic.Academic_FundStatus> AcademicFundStatusRepo { get; }
        IAcademicInstituteRepo<Entities.Academic.Academic_Institute> AcademicInstituteRepo { get; }
        IAcademicLogisticRepo<Entities.Academic.Academic_Logistic> AcademicLogisticRepo { get; }
        IAcademicNURoleRepo<Entities.Academic.Academic_NURole> AcademicNURoleRepo { get; }
        IAcademicOnCampusLocationRepo<Entities.Academic.Academic_OnCampusLocation> AcademicOnCampusLocationRepo { get; }
        IAcademicOutcomeTypeRepo<Entities.Academic.Academic_OutComeType> AcademicOutcomeTypeRepo { get; }
        IAcademicPartnerRepo<Entities.Academic.Academic_Partener> AcademicPartnerRepo { get; }
        IAcademicPGSupervisionStatusRepo<Entities.Academic.Academic_PgsupervisionStatus> AcademicPGSupervisionStatusRepo { get; }
        IAcademicProfDevCommunityServiceStatusRepo<Entities.Academic.Academic_ProfDevCommunityServiceStatus> AcademicProfDevCommunityServiceStatusRepo { get; }
        IAcademicProfDevCommunityServiceTypeRepo<Entities.Academic.Academic_ProfDevCommunityServiceType> AcademicProfDevCommunityServiceTypeRepo { get; }
        IAcademicProjectTypeRepo<Entities.Academic.Academic_ProjectType> AcademicProjectTypeRepo { get; }
        IAcademicPublicationStatusRepo<Entities.Academic.Academic_PublicationStatus> AcademicPublicationStatusRepo { get; }
        IAcademicPublicationTypeRepo<Entities.Academic.Academic_PublicationType> AcademicPublicationTypeRepo { get; }
        IAcademicRecurrenceTypeRepo<Entities.Academic.Academic_RecurrenceType> AcademicRecurrenceTypeRepo { get; }
        IAcademicResearchProfileTypeRepo<Entities.Academic.Academic_ResearchProfileType> AcademicResearchProfileTypeRepo { get; }
        IAcademicScientificActivityTypeRepo<Entities.Academic.Academic_ScientificActivityType> AcademicScientificActivityTypeRepo { get; }
        IAcademicSemesterRepo<Entities.Academic.Academic_Semester> AcademicSemesterRepo { get; }
        IAcademicSponserRoleRepo<Entities.Academic.Academic_SponserRole> AcademicSponserRoleRepo { get; }
        IAcademicSubmissionStatusRepo<Entities.Academic.Academic_SubmissionStatus> AcademicSubmissionStatusRepo { get; }
        IAcademicThesisTypeRepo<Entities.Academic.Academic_ThesisType> AcademicThesisTypeRepo { get; }
        IAcademicRelevanceTypeRepo<Entities.Academic.Academic_RelevanceType> AcademicRelevanceTypeRepo { get; }
        IAcademicActivityTypeRepo<Entities.Academic.Academic_ActivityType> AcademicActivityTypeRepo { get; }
        IAcademicExpansionItemRepo<Entities.Academic.Academic_ExpansionItem> AcademicExpansionItemRepo { get; }
        IAcademicScopusCategoryRepo<Entities.Academic.Academic_ScopusCategory> AcademicScopusCategoryRepo { get; }
        IAcademicProgramTitleTypeRepo<Entities.Academic.Academic_ProgramTitleType> AcademicProgramTitleTypeRepo { get; }
        IAcademicSchoolTitleTypeRepo<Entities.Academic.Academic_SchoolTitleType> AcademicSchoolTitleTypeRepo { get; }
        IAcademicAuthorOrderRepo<Entities.Academic.Academic_AuthorOrder> AcademicAuthorOrderRepo { get; }

        /// <summary>
        /// From here the academic record repositories are non-generic, so the entity each one
        /// serves is fixed by its own interface rather than by a type argument at this declaration.
        /// </summary>
        IAcademicCommitteeRepo AcademicCommitteeRepo { get; }

        IAcademicResearchProfileRepo AcademicResearchProfileRepo { get; }

        /// <summary>
        /// The property is named AcademicPublicationsRepo in the plural while its interface
        /// IAcademicPublicationRepo is singular; callers must use the property name as spelled.
        /// </summary>
        IAcademicPublicationRepo AcademicPublicationsRepo { get; }

        IAcademicScientificActivityRepo AcademicScientificActivityRepo { get; }

        IAcademicProfDevCommunityServiceRepo AcademicProfDevCommunityServiceRepo { get; }

        IAcademicAwardRepo AcademicAwardRepo { get; }

        IAcademicSponserRepo AcademicSponserRepo { get; }

        IAcademicCoExtraCurricularActivityRepo AcademicCoExtraCurricularActivityRepo { get; }

        IAcademicPGSupervisionRepo AcademicPGSupervisionRepo { get; }

        IAcademicStructInstCapBuildExpansionRepo AcademicStructInstCapBuildExpansionRepo { get; }

        /// <summary>
        /// The public modifier on these members changes nothing, because interface members are
        /// public by default, so members with and without it, such as FingerAreaRepo below, are
        /// accessed the same way. These repositories take their entity types as generic arguments
        /// from the Entities namespace.
        /// </summary>
        public IMasterRequestRepo<Entities.WfMasterRequest> MasterRequestRepo { get; }
        public ISecurityUserRepo<Entities.SecurityUser> SecurityUserRepo { get; }

        public ITrackRepo<Entities.WfTrack> TrackRepo { get; }

        public IEmployeeRepo<Entities.Employee> EmployeeRepo { get; }

        public IEmployeeDelegationRepo<Entities.EmpDelegation> EmployeeDelegationRepo { get; }

        /// <summary>
        /// Accessed as WfCommenRepo although its interface is IWfCommonRepo; callers must use the
        /// property spelling.
        /// </summary>
        public IWfCommonRepo WfCommenRepo { get; }
        IFingerAreaRepo FingerAreaRepo { get; }

        public ITimeSheetRequestDetailRepo TimeSheetRequestDetailRepo { get; }

        public IPrintBusinessCardRequestRepo PrintBusinessCardRequestRepo { get; }

        public IScholarshipRequestRepo ScholarshipRequestRepo { get; }

        public INewSectionDepartRequestRepo NewSectionDepartRequestRepo { get; }

        public IChangeSectionDepartRequestRepo ChangeSectionDepartRequestRepo { get; }

        public IScholarshipTypeRepo<Entities.BasicData.ScholarshipType> ScholarshipTypeRepo { get; }

        public IkeepingTypesRepo KeepingTypeRepo { get; }
        IMedicalInsuranceRequestRepo MedicalInsuranceRequestRepo { get; }

        public IBackToWorkRequestRepo BackToWorkRequestRepo { get; }

        public IIntroductionletterRequestRepo IntroductionletterRequestRepo { get; }

        public IMedicalInquiryRequestRepo MedicalInquiryRequestRepo { get; }

        public IReimbursementRequestRepo ReimbursementRequestRepo { get; }

        /// <summary>
        /// Several request kinds come as a pair of properties, a request repository with a
        /// signature repository beside it: permission, combined vacation, finger print, loan,
        /// overtime, penalty, promotion, compensation day, resignation, air ticket, change day off
        /// and new employees requests. Others, such as general or vehicle requests, have only the
        /// request repository here.
        /// </summary>
        public IPermissionRequestRepo PermissionRequestRepo { get; }
        public IPermissionRequestSignatureRepo PermissionRequestSignatureRepo { get; }

        public ICombinedVacationRequestRepo CombinedVacationRequestRepo { get; }
        public ICombinedVacationsRequestSignatureRepo CombinedVacationsRequestSignatureRepo { get; }

        public IFingerPrintRequestRepo FingerPrintRequestRepo { get; }
        public IFingerPrintRequestSignatureRepo FingerPrintRequestSignatureRepo { get; }

        public ILoanRequestRepo LoanRequestRepo { get; }
        public ILoanRequestSignatureRepo LoanRequestSignatureRepo { get; }
        public ILoanTypeRepo LoanTypeRepo { get; }

        public IOverTimeRequestRepo OverTimeRequestRepo { get; }
        public IOverTimeRequestSignatureRepo OverTimeRequestSignatureRepo { get; }
        /// <summary>
        /// Overtime requests, and compensation day requests further down, each have a third,
        /// final-signature repository; this parallels the separate FinalApprovalForOvertimeRequest
        /// and FinalApprovalForCompensationRequest codes in NotificationTemplateCodes.
        /// </summary>
        public IOverTimeRequestFinalSignatureRepo OverTimeRequestFinalSignatureRepo { get; }

        public IBonusesRequestRepo BonusesRequestRepo { get; }

        public IPenaltyRequestRepo PenaltyRequestRepo { get; }
        public IPenaltyRequestSignaturesRepo PenaltyRequestSignaturesRepo { get; }

        public IChangeEmployeeDataRequestRepo ChangeEmployeeDataRequestRepo { get; }

        public IPromotionRequestRepo PromotionRequestRepo { get; }
        public IPromotionRequestSignaturRepo PromotionRequestSignaturRepo { get; }

        public ICompensationAllowanceTypeRepo CompensationAllowanceTypeRepo { get; }
        public ICompensationDayOfRequestRepo CompensationDayOfRequestRepo { get; }
        public ICompensationDayOfRequestSignatureRepo CompensationDayOfRequestSignatureRepo { get; }
        public ICompensationDayOfRequestFinalSignatureRepo CompensationDayOfRequestFinalSignatureRepo { get; }

        public IMaintenancesRequestRepo MaintenancesRequestRepo { get; }

        public IVehicleRequestRepo VehicleRequestRepo { get; }

        public ITargetRequestRepo TargetRequestRepo { get; }

        public IGeneralRequestRepo GeneralRequestRepo { get; }

        public IResignationRequestRepo ResignationRequestRepo { get; }
        public IResignationRequestSignatureRepo ResignationRequestSignatureRepo { get; }

        public IResidenceRequestRepo ResidenceRequestRepo { get; }

        public ITransferRequestFromDepartmentRepo TransferRequestFromDepartmentRepo { get; }

        public IFinancialPaymentHrRequestRepo FinancialPaymentHrRequestRepo { get; }

        public IFinancialPaymentRequestRepo FinancialPaymentRequestRepo { get; }

        public IAirTicketRequestRepo AirTicketRequestRepo { get; }
        public IAirTicketRequestSignatureRepo AirTicketRequestSignatureRepo { get; }
        public IAirTicketOfferRepo AirTicketOfferRepo { get; }

        public INotificationRepo NotificationRepo { get; }

        public IChangeDayOffRequestRepo ChangeDayOffRequestRepo { get; }
        public IChangeDayOffRequestSignatureRepo ChangeDayOffRequestSignatureRepo { get; }

        public IEmployeeDelegationRequestRepo EmployeeDelegationRequestRepo { get; }

        public ISocialCareRequestRepo SocialCareRequestRepo { get; }

        public IOverTimeTypeRepo OverTimeTypeRepo { get; }

        public IGeneralRequestTypeRepo GeneralRequestTypeRepo { get; }

        public IResignationReasonRepo ResignationReasonRepo { get; }

        /// <summary>
        /// This is the only signature repository here without a request repository of the same kind
        /// beside it.
        /// </summary>
        public IDisclaimerRequestSignatureRepo DisclaimerRequestSignatureRepo { get; }

        public IResidenceTypeRepo ResidenceTypeRepo { get; }

        public ITypeResidencyFeeRepo TypeResidencyFeeRepo { get; }

        public IFinancialPaymentTypeRepo FinancialPaymentTypeRepo { get; }

        public ICostCenterRepo CostCenterRepo { get; }

        public ISocialCareTypeRepo SocialCareTypeRepo { get; }

        public IPurchasesRequestRepo PurchasesRequestRepo { get; }

        public IConslidatedPurchasesRequestRepo ConslidatedPurchasesRequestRepo { get; }

        public INewEmployeesRequestRepo NewEmployeesRequestRepo { get; }

        public INewEmployeesRequestSignatureRepo NewEmployeesRequestSignatureRepo { get; }

        public INewJobRequestRepo NewJobRequestRepo { get; }

        /// <summary>
        /// JobOfferRequestRepo is generic over Entities.RecruitRequests.JobOfferRequest, while the
        /// other recruitment repositories around it are non-generic.
        /// </summary>
        public IJobOfferRequestRepo<Entities.RecruitRequests.JobOfferRequest> JobOfferRequestRepo { get; }

        public IAssignmentRequestRepo AssignmentRequestRepo { get; }

        public IRenewContractRequestRepo RenewContractRequestRepo { get; }

        public IHousingEmployeeRequestRepo HousingEmployeeRequestRepo { get; }

        public IBudgetRepo BudgetRepo { get; }

        /// <summary>
        /// Client requests have their own master repository, generic over
        /// Entities.WfClientMasterRequest and separate from MasterRequestRepo over
        /// Entities.WfMasterRequest; the client transfer and task force repositories follow it.
        /// </summary>
        public IClientMasterRequestRepo<Entities.WfClientMasterRequest> ClientMasterRequestRepo { get; }

        public IClientTransferRequestRepo ClientTransferRequestRepo { get; }

        public IClientTaskForceRequestRepo ClientTaskForceRequestRepo { get; }


        public IConfigParametersRepo ConfigParametersRepo { get; }

        /// <summary>
        /// Commit is declared to return int, but the interface gives the value no meaning and
        /// declares no asynchronous variant; whether the number counts saved rows and how failures
        /// surface depend on the implementing class.
        /// </summary>
        int Commit();

    }
}
