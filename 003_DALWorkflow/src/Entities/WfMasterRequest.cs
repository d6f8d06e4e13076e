/*
 * Holds the header of a workflow request: type, employee, track, parent, main type, Gregorian
 * dates with Hijri strings, creator and modifier, notes, approval byte, cancel state, cost center
 * and request number. Its details are reached through single-valued navigations, one per detail
 * kind such as general, vehicle, job offer or purchase requests, and through collections of
 * signatures, files, conditions, employee-data changes, targets and time-sheet lines.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.Entities.PurchasesRequests;

namespace DAL.Workflow.Entities
{
    public partial class WfMasterRequest
    {
        public WfMasterRequest()
        {
            // All six collections start empty so children can be added to a new request at once;
            // the single detail navigations below are not set and start as null, so a reader of
            // one must check for null.
            WfMasterRequestsSignatures = new HashSet<WfMasterRequestsSignature>();
            WfMasterRequestsFiles = new HashSet<WfMasterRequestsFile>();
            WfMasterRequestsConditionNaviagtions = new HashSet<WfMasterRequestsCondition>();
            ChangeEmployeeDataRequest = new HashSet<ChangeEmployeeDataRequest>();
            TargetRequestNavigations = new HashSet<TargetRequest>();
            TimeSheetRequestDetail = new HashSet<TimeSheetRequestDetail>();
        }

        public int MasterRequestCode { get; set; }
        public int RequestTypeCode { get; set; }
        /// <summary>
        /// EmployeeCode is nullable, while RequestTypeCode and TrackCode are required ints.
        /// </summary>
        public int? EmployeeCode { get; set; }
        public int TrackCode { get; set; }
        /// <summary>
        /// ParentRequestCode pairs with ParentRequestNavigation, a link to another WfMasterRequest;
        /// being nullable, it lets a request stand without a parent.
        /// </summary>
        public int? ParentRequestCode { get; set; }
        public int MainType { get; set; }
        /// <summary>
        /// Each Gregorian date has a Hijri string beside it; these are plain auto-properties, so
        /// setting RequestDate does not update RequestDateHijri and callers must set both.
        /// </summary>
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        /// <summary>
        /// CreatedBy is required and pairs with CreatedByNavigation, typed SecurityUser; ModifiedBy
        /// and ModificationDate are nullable.
        /// </summary>
        public int CreatedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public string Notes { get; set; }
        public byte DepartmentApproval { get; set; }
        /// <summary>
        /// Canceled is a nullable bool, so readers face three states, true, false and null;
        /// CancelRequestNumber is a separate nullable int.
        /// </summary>
        public bool? Canceled { get; set; }
        public int? CancelRequestNumber { get; set; }
        /// <summary>
        /// CostCenter is a string code paired with CostCenterNavigation.
        /// </summary>
        public string CostCenter { get; set; }
        public string MasterRequestNo { get; set; }
        public string ModificationDateHijri { get; set; }
        /// <summary>
        /// IsFromMobile and DepartmentApproval are not nullable, so a new instance starts with
        /// false and 0.
        /// </summary>
        public bool IsFromMobile { get; set; }
        public string FileName { get; set; }

        public virtual WfRequestType RequestTypeCodeNavigation { get; set; }
        public virtual Employee EmployeeCodeNavigation { get; set; }
        public virtual WfTrack TrackCodeNavigation { get; set; }
        public virtual SecurityUser CreatedByNavigation { get; set; }
        public virtual WfRequestStatus WfRequestStatus { get; set; }
        public virtual CostCenter CostCenterNavigation { get; set; }
        public virtual WfMasterRequest ParentRequestNavigation { get; set; }
        /// <summary>
        /// Each single navigation from here through EmployeeDelegationRequestNavigations refers to
        /// the detail row of one request kind; several of these kinds, such as general, vehicle and
        /// maintenance, are listed in BusinessRequest by their RequestType codes.
        /// </summary>
        public virtual GeneralsRequest GeneralsRequestNavigations { get; set; }
        public virtual VehiclesRequest VehiclesRequestNavigations { get; set; }
        public virtual JobOfferRequest JobOfferRequest { get; set; }
        public virtual MaintenancesRequest MaintenancesRequestNavigations { get; set; }
        public virtual BackToWorkRequest BackToWorkRequest { get; set; }
        public virtual IntroductionletterRequest IntroductionletterRequest { get; set; }
        public virtual MedicalInquiryRequest MedicalInquiryRequest { get; set; }
        public virtual PrintBusinessCardRequest PrintBusinessCardRequest { get; set; }
        public virtual ResidenceRequest ResidenceRequestNavigations { get; set; }
        public virtual BonusesRequest BonusesRequestNavigations { get; set; }
        public virtual FinancialPaymentHrRequest FinancialPaymentHrRequestNavigations { get; set; }
        public virtual FinancialPaymentRequest FinancialPaymentRequestNavigations { get; set; }
        public virtual WF_NewJobRequest NewJobRequestNavigations { get; set; }
        public virtual TransferRequest TransferRequestNavigations { get; set; }
        public virtual AssignmentRequest AssignmentRequestNavigations { get; set; }
        public virtual RenewContractRequest RenewContractRequestNavigations { get; set; }
        public virtual HousingEmployeeRequest HousingEmployeeRequestNavigations { get; set; }
        public virtual SocialCareRequest SocialCareRequestNavigations { get; set; }
        public virtual MedicalInsuranceRequest MedicalInsuranceRequest { get; set; }
        public virtual ScholarshipRequest ScholarshipRequest { get; set; }
        public virtual ReimbursementRequest ReimbursementRequest { get; set; }
        public virtual PurchasesRequest PurchasesRequest { get; set; }
        public virtual ConslidatedPurchasesRequest ConslidatedPurchasesRequest { get; set; }
        public virtual ChangeSectionDepartRequest ChangeSectionDepartRequest { get; set; }
        public virtual NewSectionDepartRequest NewSectionDepartRequest { get; set; }
        public virtual EmployeeDelegationRequest EmployeeDelegationRequestNavigations { get; set; }
        /// <summary>
        /// Signatures, files and conditions are collections, so a request can carry any number of
        /// each, including none.
        /// </summary>
        public virtual ICollection<WfMasterRequestsSignature> WfMasterRequestsSignatures { get; set; }
        public virtual ICollection<WfMasterRequestsFile> WfMasterRequestsFiles { get; set; }
        public virtual ICollection<WfMasterRequestsCondition> WfMasterRequestsConditionNaviagtions { get; set; }
        /// <summary>
        /// These last three are collections, unlike the single detail navigations above, so one
        /// request can hold many employee-data changes, targets or time-sheet lines.
        /// </summary>
        public virtual ICollection<ChangeEmployeeDataRequest> ChangeEmployeeDataRequest { get; set; }
        public virtual ICollection<TargetRequest> TargetRequestNavigations { get; set; }
        public virtual ICollection<TimeSheetRequestDetail> TimeSheetRequestDetail { get; set; }
    }
}
