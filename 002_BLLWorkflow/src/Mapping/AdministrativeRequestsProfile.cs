/*
 * Registers AutoMapper maps between the administrative and academic request entities and their
 * DTOs, all by matching member names with no custom member rules. Most maps are two-way through
 * ReverseMap, so services can map in both directions. EmployeeDataType,
 * MedicalInsuranceRequestStatus, SaveAirTicket and TargetAchievementStatus map one way only,
 * entity to DTO.
 */
using AutoMapper;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Entities.AdministrativeRequests;
using Models.Workflow.AdministrativeRequests.AcademicSupport.Dto;
using Models.Workflow.AdministrativeRequests.Dto;

namespace BLL.Workflow.Mapping
{
    /// <summary>
    /// Maps of the administrative and academic support requests and their signatures.
    /// </summary>
    public class AdministrativeRequestsProfile : Profile
    {
        /// <summary>
        /// All maps are declared in the constructor, and AutoMapper pairs nested members with these
        /// maps when the configuration is built, so their order does not matter.
        /// </summary>
        public AdministrativeRequestsProfile()
        {
            CreateMap<Academic_ProgramTitleType, ProgramTitleTypeDto>().ReverseMap();
            CreateMap<Academic_SchoolTitleType, SchoolTitleTypeDto>().ReverseMap();
            CreateMap<AirlinesCompany, AirlinesCompanyDto>().ReverseMap();
            CreateMap<BackToWorkRequest, BackToWorkRequestDto>().ReverseMap();
            CreateMap<ChangeEmployeeDataRequest, ChangeEmployeeDataRequestDto>().ReverseMap();
            CreateMap<DisclaimerRequestSignature, DisclaimerSignatureDto>().ReverseMap();
            // One-way only: mapping an EmployeeDataTypeDto back to the entity has no map and
            // AutoMapper throws.
            CreateMap<EmployeeDataType, EmployeeDataTypeDto>();
            CreateMap<GeneralRequestType, GeneralRequestTypeDto>().ReverseMap();
            CreateMap<GeneralsRequest, GeneralsRequestDto>().ReverseMap();
            CreateMap<HousingEmployeeRequest, HousingEmployeeRequestDto>().ReverseMap();
            CreateMap<IntroductionletterRequest, IntroductionletterRequestDto>().ReverseMap();
            CreateMap<MaintenancesRequest, MaintenancesRequestDto>().ReverseMap();
            CreateMap<MedicalInquiryRequest, MedicalInquiryRequestDto>().ReverseMap();
            CreateMap<MedicalInsuranceRequest, MedicalInsuranceRequestDto>().ReverseMap();
            CreateMap<MedicalInsuranceRequestFamilyMember, MedicalInsuranceRequestFamilyMemberDto>().ReverseMap();
            CreateMap<MedicalInsuranceRequestStatus, MedicalInsuranceRequestStatusDto>();
            CreateMap<OverTimeRequest, OverTimeRequestDto>().ReverseMap();
            CreateMap<OverTimeRequestFinalSignature, OverTimeRequestFinalSignatureDto>().ReverseMap();
            CreateMap<OverTimeRequestSignature, OverTimeRequestSignatureDto>().ReverseMap();
            CreateMap<PenaltyRequest, PenaltyRequestDto>().ReverseMap();
            CreateMap<PenaltyRequestSignature, PenaltyRequestSignatureDto>().ReverseMap();
            CreateMap<PrintBusinessCardRequest, PrintBusinessCardRequestDto>().ReverseMap();
            CreateMap<ResidenceRequest, ResidenceRequestDto>().ReverseMap();
            CreateMap<ResignationRequest, ResignationRequestDto>().ReverseMap();
            CreateMap<ResignationRequestSignature, ResignationRequestSignatureDto>().ReverseMap();
            // One-way only, like EmployeeDataType: there is no map from the DTO back to
            // SaveAirTicket.
            CreateMap<SaveAirTicket, SaveAirTicketDto>();
            CreateMap<ChangeSectionDepartRequest, ChangeSectionDepartRequestDto>().ReverseMap();
            CreateMap<NewSectionDepartRequest, NewSectionDepartRequestDto>().ReverseMap();
            CreateMap<ScholarshipRequest, ScholarshipRequestDto>().ReverseMap();
            CreateMap<TargetAchievementStatus, TargetAchievementStatusDto>();
            CreateMap<TargetRequest, TargetRequestDto>().ReverseMap();
            CreateMap<VehiclesRequest, VehiclesRequestDto>().ReverseMap();
            // Entity type names with a WF_ or Wf prefix differ from their DTO names; that is
            // allowed because each map pairs the types explicitly, but the members inside must
            // still match by name.
            CreateMap<WF_AirTicketOffer, AirTicketOfferDto>().ReverseMap();
            CreateMap<WF_AirTicketRequest, AirTicketRequestDto>().ReverseMap();
            CreateMap<WF_AirTicketRequestSignature, AirTicketRequestSignatureDto>().ReverseMap();
            CreateMap<WfAirTicketOfferFile, AirTicketOfferFileDto>().ReverseMap();
        }
    }
}
