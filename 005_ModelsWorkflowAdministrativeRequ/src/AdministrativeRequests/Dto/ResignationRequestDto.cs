/*
 * Carries one resignation request: dates, reason, approval and disclaimer state, audit fields, an
 * attachment and its signatures. It holds both flat display names and full navigation objects for
 * the employee, creator, approval statuses and reason. The flat names and the navigations describe
 * the same things, and nothing here keeps them in step.
 */
using System;
using System.Collections.Generic;
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ResignationRequestDto
    {
        /// <summary>
        /// A nullable int here, while the signature DTO stores ResignationRequestCode as a
        /// non-nullable int. CancelRequestNumber is an int? here but a long? on the overtime and
        /// penalty requests.
        /// </summary>
        public int? ResignationRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime ResignationDate { get; set; }
        public string ResignationDateHijri { get; set; }
        public DateTime? PostingDate { get; set; }
        public string PostingDateHijri { get; set; }
        public int? ResignationReasonCode { get; set; }
        public string Comment { get; set; }
        public int TrackCode { get; set; }
        /// <summary>
        /// The disclaimer track and approval are nullable, so a request can carry no disclaimer
        /// data at all.
        /// </summary>
        public int? DisclaimerTrackCode { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte? HRApproval { get; set; }
        public byte? DisclaimerDepartmentApproval { get; set; }
        public string HRApprovalComment { get; set; }
        public DateTime? HrapprovalDate { get; set; }
        public string HRApprovalDateHijri { get; set; }
        public int? CancelRequestNumber { get; set; }
        public bool? Closed { get; set; }
        public byte MainType { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string AttachementFilePath { get; set; }
        public string FileBase64 { get; set; }
        public bool IsFromMobile { get; set; }
        public string EmployeeName { get; set; }
        public string PositionName { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
        public string CreatorName { get; set; }
        public string DepartmentApprovalName { get; set; }
        public string HRApprovalName { get; set; }
        public string ResignationReasonName { get; set; }
        /// <summary>
        /// These flags default to false until set.
        /// </summary>
        public bool HaveAnyApproval { get; set; }
        public bool IsEdit { get; set; }
        public bool TrackCanceledExist { get; set; }
        public EmployeeDto EmployeesCodeNavigation { get; set; }
        public SecurityUserDto CreatorUserNavigation { get; set; }
        public WfRequestStatusDto DepartmentApprovalStatusNavigation { get; set; }
        public WfRequestStatusDto HRApprovalStatusNavigation { get; set; }
        public ResignationReasonDto ResignationReasonCodeNavigation { get; set; }
        /// <summary>
        /// The signature list has no initializer and stays null until assigned.
        /// </summary>
        public ICollection<ResignationRequestSignatureDto> ResignationRequestSignatures { get; set; }
    }
}
