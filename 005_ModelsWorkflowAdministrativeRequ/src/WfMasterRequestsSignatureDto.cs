/*
 * Carries one signature step of a master request: signer, nullable user type with its name, step
 * number, byte Turn and Approved values, date and comment, plus detail changes in
 * UpdateRequestExtraProperty and attached files.
 */
using System;
using System.Collections.Generic;

namespace Models.Workflow
{
    public class WfMasterRequestsSignatureDto
    {
        public int MasterRequestSignatureCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int RequestTypeCode { get; set; }
        public int UserCode { get; set; }
        public int? UserTypeCode { get; set; }
        public string UserTypeName { get; set; }
        public int StepNumber { get; set; }
        public byte Turn { get; set; }
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureComment { get; set; }
        public UpdateRequestExtraPropertyDto UpdateRequestExtraProperty { get; set; }
        public List<WfMasterRequestsSignatureFilesDto> MasterRequestsSignatureFiles { get; set; }
        /// <summary>
        /// The request and signature DTOs reference each other, so a graph holding both directions
        /// is cyclic.
        /// </summary>
        public virtual WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
        public virtual SecurityUserDto UserCodeNavigation { get; set; }
    }
}
