/*
 * Carries an air ticket request through the workflow: the employee, travel dates with Hijri text,
 * the condition, the going and optional back airline, passenger counts, payment fields and audit
 * data. It extends EmployeeDetailsDto, adds names and flags used only for display, and links
 * related records through navigation properties. AirTicketRequestValidator checks its input, and
 * the two audit methods fill the creation or modification fields from a CreateModifyDto.
 */
using System;
using System.Collections.Generic;
using SharedKernel.Global;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public  class AirTicketRequestDto:EmployeeDetailsDto
    {
        #region Parameters

        /// <summary>
        /// A null code marks a request that has no code yet, and SetAuditProperties relies on that
        /// to choose between the creation and the modification fields.
        /// </summary>
        public int? AirTicketRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime TicketFromDate { get; set; }
        public string TicketFromDateHijri { get; set; }

        public DateTime TicketToDate { get; set; }
        public string TicketToDateHijri { get; set; }
        /// <summary>
        /// طلب السبب
        /// </summary>
        public string Comment { get; set; }
         
        /// <summary>
        /// المسار
        /// </summary>
        public int TrackCode { get; set; }
        public byte DepartmentApproval { get; set; }
        public int? CancelRequestNumber { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public bool? Closed { get; set; }
        public short PYear { get; set; }
        public byte Period { get; set; }
        public byte MainType { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public int AirTicketConditionCode { get; set; }
        public int GoingAirlineCode { get; set; }
        /// <summary>
        /// Unlike GoingAirlineCode this is nullable, so a request may name no back airline; the
        /// validator checks it only when it is set.
        /// </summary>
        public int? BackAirlineCode { get; set; }
        /// <summary>
        /// 1 - عدد البالغين
        /// </summary>
        public int AdultsCount { get; set; }

        /// <summary>
        ///1- عدد الأطفال 
        /// </summary>
        public int ChildrensCount { get; set; }

        /// <summary>
        /// 1- عدد الرضع 
        /// </summary>
        public int InfantsCount { get; set; }


        public bool IsVoucher { get; set; }

        public decimal? AmountBalance { get; set; }
        public decimal? AmountAgreement { get; set; }
        public byte? PaymentPeriod { get; set; }
        public short? PaymentYear { get; set; }
        public double? UnitVacationNumber { get; set; }

        /// <summary>
        /// هل الطلب من خارج النظام؟
        /// </summary>
        public bool IsFromMobile { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// يوجد مسار للطلب المراد الغائه
        /// </summary>
        public bool TrackCanceledExist { get; set; }
        public string FileBase64 { get; set; }

        #endregion

        #region AdditionalProperties

        public string EmployeeName { get; set; }
        public string CreatorName { get; set; }
        public string DepartmentApprovalName { get; set; }
        public string HRApprovalName { get; set; }
        public string HRApprovalUserName { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool IsEdit { get; set; }
        /// <summary>
        /// Computed on each read, and true only when the request is being edited and has no
        /// approval yet: IsEdit true with HaveAnyApproval false gives true, and any approval gives
        /// false.
        /// </summary>
        public bool CanTakeAction => IsEdit && !HaveAnyApproval;
        public string AirTicketConditionName { get; set; }

        public string GoingAirlineName { get; set; }
        public string BackAirlineName { get; set; }

        #endregion

        #region Navigational Properties        
        public virtual AirTicketConditionDto AirTicketConditionCodeNavigation { get; set; }
        public virtual AirlineDto BackAirlineCodeNavigation { get; set; }        
        /// <summary>
        /// A self-reference: CancelRequestNumber points at another request of this type, and
        /// InverseCancelRequestNumberNavigation lists the requests that point back at this one.
        /// </summary>
        public virtual AirTicketRequestDto CancelRequestNumberNavigation { get; set; }
        public virtual SecurityUserDto CreatedByNavigation { get; set; }
        public virtual WfRequestStatusDto DepartmentApprovalNavigation { get; set; }
        public virtual EmployeeDto EmployeeCodeNavigation { get; set; }
        public virtual AirlineDto GoingAirlineCodeNavigation { get; set; }
        public virtual SecurityUserDto ModifiedByNavigation { get; set; }
        public virtual WfTrackDto TrackCodeNavigation { get; set; }
        public virtual ICollection<AirTicketRequestDto> InverseCancelRequestNumberNavigation { get; set; }
        public virtual ICollection<AirTicketOfferDto> AirTicketOffers { get; set; }
        public virtual ICollection<AirTicketRequestSignatureDto> AirTicketRequestSignatures { get; set; }
        #endregion 
    /// <summary>
    /// Fills the audit fields from createModifyDto, choosing creation or modification by whether
    /// the request already has a code.
    /// </summary>
    public void SetAuditProperties(CreateModifyDto createModifyDto)
        {
            if (AirTicketRequestCode == null)
            {
                // GetValueOrDefault turns a missing creation date into DateTime.MinValue and a
                // missing creator into 0, and the early return keeps a new request from getting
                // modification fields.
                CreationDate = createModifyDto.CreationDate.GetValueOrDefault();
                CreatedBy = createModifyDto.CreatedBy.GetValueOrDefault();
                return;
            }
            // An existing request keeps its creation fields and gets only the modifier and
            // modification date, which stay null if createModifyDto left them unset.
            ModificationDate = createModifyDto.ModificationDate;
            ModifiedBy = createModifyDto.ModifiedBy;

        }

        /// <summary>
        /// Sets only the modification fields whatever the code is, so CreatedBy and CreationDate
        /// stay unchanged.
        /// </summary>
        public void SetEditAuditProperties(CreateModifyDto createModifyDto)
        {
            ModificationDate = createModifyDto.ModificationDate;
            ModifiedBy = createModifyDto.ModifiedBy;
        }


    }
}
