/*
 * Registers two-way AutoMapper maps for recruit requests, their conditions, staff replacements and
 * signatures, matching same-named members.
 */
using System;
using AutoMapper;
using DAL.Workflow.Entities.RecruitRequests;
using Models.Workflow.RecruitRequests.Dto;

namespace BLL.Workflow.Mapping
{
    /// <summary>
    /// Maps of the recruit requests (new employees, new jobs, transfers, contracts) and their signatures.
    /// </summary>
    public class RecruitRequestsProfile : Profile
    {
        public RecruitRequestsProfile()
        {
            CreateMap<AssignmentRequest, AssignmentRequestDto>().ReverseMap();
            CreateMap<JobOfferRequest, JobOfferRequestDto>().ReverseMap();
            CreateMap<RenewContractRequest, RenewContractRequestDto>().ReverseMap();
            CreateMap<TransferRequest, TransferRequestDto>().ReverseMap();
            CreateMap<WF_NewEmployeesRequest, NewEmployeesRequestDto>().ReverseMap();
            // The new-employee signature time is formatted to hh:mm:ss text and parsed back with
            // TimeSpan.Parse. Empty text maps back to no time, and unreadable text makes the
            // reverse mapping throw.
            CreateMap<WF_NewEmployeesRequestSignature, NewEmployeesRequestSignatureDto>()
                .ForMember(d => d.SignatureTime, o => o.MapFrom(s => s.SignatureTime.HasValue ? s.SignatureTime.Value.ToString(@"hh\:mm\:ss") : null))
                .ReverseMap()
                .ForMember(d => d.SignatureTime, o => o.MapFrom(s => string.IsNullOrEmpty(s.SignatureTime) ? (TimeSpan?)null : TimeSpan.Parse(s.SignatureTime)));
            CreateMap<WF_NewJobRequest, NewJobRequestDto>().ReverseMap();
            CreateMap<WF_NewJobRequestCondition, NewJobRequestConditionDto>().ReverseMap();
            CreateMap<WF_StaffReplacement, StaffReplacementDto>().ReverseMap();
        }
    }
}
