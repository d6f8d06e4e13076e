/*
 * One signature on a resignation request: user, approval byte, comment, date with its Hijri
 * string, time as a string, turn and the signer navigation. Its own code is nullable, so an
 * instance can be built without one.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ResignationRequestSignatureDto
    {
        public int? ResignationRequestSignatureCode { get; set; }
        public int ResignationRequestCode { get; set; }
        public int UserCode { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        public byte Turn { get; set; }
        public SecurityUserDto UserCodeNavigation { get; set; }
    }
}
