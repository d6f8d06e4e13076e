/*
 * Carries one signature step of a new employees request: the signer and step number, byte Approved
 * and Turn values, the comment, and the signing time as a nullable DateTime plus Hijri date and
 * time strings.
 */
using System;

namespace Models.Workflow.RecruitRequests.Dto
{
    public class NewEmployeesRequestSignatureDto
    {
        public long NewEmployeesRequestSignatureCode { get; set; }
        public long NewEmployeesRequestCode { get; set; }
        public int UserCode { get; set; }
        public int? UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        public byte Approved { get; set; }
        public byte Turn { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        public SecurityUserDto SecurityUserCodeNavigations { get; set; }
    }
}
