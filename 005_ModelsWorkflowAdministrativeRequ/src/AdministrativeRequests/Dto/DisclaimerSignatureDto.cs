/*
 * One signature step on a disclaimer. Its RequestCode works together with RequestTypeId, and the
 * DTO has navigation properties for both a resignation request and a vacation request.
 */
using System;
using Models.Workflow.AttendanceRequests.Dto;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class DisclaimerSignatureDto
    {
        public int DisclaimerRequestSignatureCode { get; set; }
        public int RequestCode { get; set; }
        public byte RequestTypeId { get; set; }
        public int UserCode { get; set; }
        /// <summary>
        /// Approved is a byte, so it can hold more than two states.
        /// </summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        public byte Turn { get; set; }
        /// <summary>
        /// Both navigations are reference types, so either one may be null.
        /// </summary>
        public ResignationRequestDto ResignationRequestNavigation { get; set; }
        public CombinedVacationRequestDto VacationRequestNavigation { get; set; }
        public SecurityUserDto SecurityUserNavigation { get; set; }
    }
}
