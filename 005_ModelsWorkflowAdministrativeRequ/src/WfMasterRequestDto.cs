/*
 * Carries a workflow request as one DTO built on AcademicTrackDto: header codes and dates, an
 * inline file, audit stamps, display values, child lists and a virtual navigation per request
 * kind. SetAuditProperties decides from MasterRequestCode and the factory's CreatedBy whether
 * creation stamps are written, then hands modification stamps to SetEditAuditProperties only when
 * ModifiedBy is set; SetEditAuditProperties can also be called alone. Both methods read
 * createModifyDto without a null check, so it must not be null.
 */
using System;
using System.Collections.Generic;
using Models.Workflow.AdministrativeRequests.AcademicSupport.Dto;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.FinancialRequests.Dto;
using Models.Workflow.MasterRequest.Dto;
using Models.Workflow.Models;
using Models.Workflow.PurchasesRequests.Dto;
using Models.Workflow.RecruitRequests.Dto;
using SharedKernel.Global;

namespace Models.Workflow
{
    /// <summary>
    /// A general workflow request; its type's details hang off the matching navigation.
    /// </summary>
    public class WfMasterRequestDto : AcademicTrackDto
    {
        /// <summary>
        /// Null or 0 until the request is saved.
        /// </summary>
        public int? MasterRequestCode { get; set; }
        /// <summary>
        /// A text number kept apart from the int MasterRequestCode; nothing in this class derives
        /// one from the other.
        /// </summary>
        public string MasterRequestNo { get; set; }
        public int RequestTypeCode { get; set; }
        public int TrackCode { get; set; }
        public int? EmployeeCode { get; set; }
        public DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public string Notes { get; set; }
        public byte DepartmentApproval { get; set; }
        /// <summary>
        /// Null is a third state besides true and false, so a test such as Canceled == true counts
        /// null as not canceled.
        /// </summary>
        public bool? Canceled { get; set; }
        public byte MainType { get; set; }
        public bool IsFromMobile { get; set; }
        /// <summary>
        /// A single file carried inline as Base64 text with its name, separate from the
        /// WfMasterRequestsFiles list.
        /// </summary>
        public string FileName { get; set; }
        public string Filebase64 { get; set; }
        /// <summary>
        /// Non-nullable, so an unstamped request reads CreatedBy 0 and CreationDate
        /// DateTime.MinValue; SetAuditProperties turns a null factory value into those same
        /// defaults.
        /// </summary>
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        /// <summary>
        /// Nullable and copied as given by SetEditAuditProperties, so null here can also come from
        /// a factory passed without modification values.
        /// </summary>
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }

        /// <summary>
        /// Skips the duplicate and overlap checks on save.
        /// </summary>
        public bool IsApplyDuplicate { get; set; }
        public string EmployeeName { get; set; }
        public string CreatedByUser { get; set; }
        public string DepartmentApprovalName { get; set; }
        public string UserPendingName { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool IsEdit { get; set; }
        public bool TrackCanceledExist { get; set; }
        public EmployeeInfoDto EmployeeInfo { get; set; }
        /// <summary>
        /// These lists are not created here and stay null until a caller sets them.
        /// </summary>
        public List<TypeResidencyFeesDto> ResidencyFees { get; set; }
        public List<WfMasterRequestsSignatureFilesDto> MasterRequestsSignatureFiles { get; set; }

        public virtual EmployeeDto EmployeeCodeNavigation { get; set; }
        public virtual SecurityUserDto CreatedByNavigation { get; set; }
        public virtual WfRequestTypeDto RequestTypeCodeNavigation { get; set; }
        public virtual WfRequestStatusDto WfRequestStatus { get; set; }
        public virtual WfTrackDto TrackCodeNavigation { get; set; }
        public virtual CostCenterDto CostCenterNavigation { get; set; }
        /// <summary>
        /// Points to another WfMasterRequestDto, so requests can chain parents to any depth.
        /// </summary>
        public virtual WfMasterRequestDto ParentRequestNavigation { get; set; }
        public virtual List<WfMasterRequestsSignatureDto> WfMasterRequestsSignatures { get; set; }
        public virtual List<WfMasterRequestsFileDto> WfMasterRequestsFiles { get; set; }
        public virtual List<MasterRequestsConditionDto> WfMasterRequestsConditionNaviagtions { get; set; }

        /// <summary>
        /// One navigation per request kind; all are single DTOs except ChangeEmployeeDataRequest
        /// and TimeSheetRequestDetail, which are lists.
        /// </summary>
        public virtual ResidenceRequestDto ResidenceRequestNavigations { get; set; }
        public virtual GeneralsRequestDto GeneralsRequestNavigations { get; set; }
        public virtual MaintenancesRequestDto MaintenancesRequestNavigations { get; set; }
        public virtual VehiclesRequestDto VehiclesRequestNavigations { get; set; }
        public virtual HousingEmployeeRequestDto HousingEmployeeRequestNavigations { get; set; }
        public virtual IntroductionletterRequestDto IntroductionletterRequest { get; set; }
        public virtual MedicalInquiryRequestDto MedicalInquiryRequest { get; set; }
        public virtual MedicalInsuranceRequestDto MedicalInsuranceRequest { get; set; }
        public virtual PrintBusinessCardRequestDto PrintBusinessCardRequest { get; set; }
        public virtual BackToWorkRequestDto BackToWorkRequest { get; set; }
        public virtual List<ChangeEmployeeDataRequestDto> ChangeEmployeeDataRequest { get; set; }
        public virtual ScholarshipRequestDto ScholarshipRequest { get; set; }
        public virtual TargetRequestDto TargetRequestNavigations { get; set; }
        public virtual FinancialPaymentRequestDto FinancialPaymentRequestNavigations { get; set; }
        public virtual FinancialPaymentHrRequestDto FinancialPaymentHrRequestNavigations { get; set; }
        public virtual BonusesRequestDto BonusesRequestNavigations { get; set; }
        public virtual SocialCareRequestDto SocialCareRequestNavigations { get; set; }
        public virtual List<TimeSheetRequestDetailDto> TimeSheetRequestDetail { get; set; }
        public virtual TransferRequestDto TransferRequestNavigations { get; set; }
        public virtual NewJobRequestDto NewJobRequestNavigations { get; set; }
        public virtual RenewContractRequestDto RenewContractRequestNavigations { get; set; }
        public virtual AssignmentRequestDto AssignmentRequestNavigations { get; set; }
        public virtual JobOfferRequestDto JobOfferRequest { get; set; }
        public virtual PurchasesRequestDto PurchasesRequest { get; set; }
        public virtual ConslidatedPurchasesRequestDto ConslidatedPurchasesRequest { get; set; }
        public virtual ChangeSectionDepartRequestDto ChangeSectionDepartRequest { get; set; }
        public virtual NewSectionDepartRequestDto NewSectionDepartRequest { get; set; }

        /// <summary>
        /// Creation stamps go to a new request and wherever the factory filled them (a cancellation
        /// is saved as a new request by the acting user); modification stamps are copied when filled.
        /// </summary>
        public void SetAuditProperties(CreateModifyDto createModifyDto)
        {
            // GetValueOrDefault folds null and 0 together. Example: a new request with code null
            // and CreatedBy null still gets CreatedBy 0 and CreationDate DateTime.MinValue; a
            // saved request with code 15 keeps its stamps unless CreatedBy has a value.
            if (MasterRequestCode.GetValueOrDefault() == 0 || createModifyDto.CreatedBy.HasValue)
            {
                CreatedBy = createModifyDto.CreatedBy.GetValueOrDefault();
                // CreationDate follows CreatedBy's test: if only CreatedBy was filled, a null
                // CreationDate becomes DateTime.MinValue and overwrites the old date.
                CreationDate = createModifyDto.CreationDate.GetValueOrDefault();
            }
            // Only ModifiedBy decides; a ModificationDate given without ModifiedBy is not copied.
            if (createModifyDto.ModifiedBy.HasValue)
            {
                SetEditAuditProperties(createModifyDto);
            }
        }

        /// <summary>
        /// Copies both modification values as given, nulls included, so a factory with ModifiedBy
        /// set and ModificationDate null leaves ModificationDate null.
        /// </summary>
        public void SetEditAuditProperties(CreateModifyDto createModifyDto)
        {
            ModificationDate = createModifyDto.ModificationDate;
            ModifiedBy = createModifyDto.ModifiedBy;
        }
    }
}
