/*
 * Registers AutoMapper maps for attendance requests and their signatures, almost all of them
 * two-way. The finger print request renames its signature collection between singular and plural.
 * The day-off change signature entity maps to two DTO shapes.
 */
using AutoMapper;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Models;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AttendanceRequests.Dto;

namespace BLL.Workflow.Mapping
{
    /// <summary>
    /// Maps of the attendance requests (vacations, permissions, finger prints, compensation days, day-off changes) and their signatures.
    /// </summary>
    public class AttendanceRequestsProfile : Profile
    {
        public AttendanceRequestsProfile()
        {
            CreateMap<CompensationRequestFinalDayRestSignature, CompensationRequestFinalDayRestSignatureDto>().ReverseMap();
            CreateMap<CompensationRequestForADayOfRest, CompensationRequestForADayOfRestDto>().ReverseMap();
            CreateMap<CompensationRequestForADayOfRestSignature, CompensationRequestForADayOfRestSignatureDto>().ReverseMap();
            // The entity's FingerPrintRequestSignature and the DTO's FingerPrintRequestSignatures
            // differ by one letter. Without the explicit MapFrom in both directions, the signature
            // collection would be left unmapped.
            CreateMap<FingerPrintRequest, FingerPrintRequestDto>()
                .ForMember(d => d.FingerPrintRequestSignatures, o => o.MapFrom(s => s.FingerPrintRequestSignature))
                .ReverseMap()
                .ForMember(d => d.FingerPrintRequestSignature, o => o.MapFrom(s => s.FingerPrintRequestSignatures));
            CreateMap<FingerPrintRequestSignature, FingerPrintRequestSignatureDto>().ReverseMap();
            CreateMap<PermissionRequestSignature, PermissionRequestSignatureDto>().ReverseMap();
            CreateMap<VacationRequest, CombinedVacationRequestDto>().ReverseMap();
            CreateMap<VacationRequestSignature, CombinedVacationRequestSignatureDto>().ReverseMap();
            CreateMap<WF_ChangeDayoffRequestSignature, ChangeDayoffRequestSignatureDto>().ReverseMap();
            // One entity has two DTO shapes, plain and with navigation, and each reverse map turns
            // either one back into the entity.
            CreateMap<WF_ChangeDayoffRequestSignature, ChangeDayoffRequestSignatureWithNavigationDto>().ReverseMap();
            CreateMap<Wf_ChangeDayoffRequest, ChangeDayoffRequestDto>().ReverseMap();
            // A day-off request can also be mapped straight into a signature DTO, one way, copying
            // its same-named members.
            CreateMap<Wf_ChangeDayoffRequest, ChangeDayoffRequestSignatureDto>();
            CreateMap<PermissionRequest, PermissionRequestDto>().ReverseMap();
        }
    }
}
