/*
 * Registers AutoMapper maps between basic-data lookup entities and their DTOs by same-named
 * members. Seven types map one way, entity to DTO: CompensationAllowanceType, Establishment,
 * Nationality, OvertimeType, PenaltiesList, TimePermissionsType and TypeResidencyFee. The rest are
 * two-way.
 */
using AutoMapper;
using DAL.Workflow.Entities.BasicData;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.RecruitRequests.Dto;

namespace BLL.Workflow.Mapping
{
    /// <summary>
    /// Maps of the lookup tables that the requests show or edit.
    /// </summary>
    public class BasicDataProfile : Profile
    {
        public BasicDataProfile()
        {
            CreateMap<AirTicketCondition, AirTicketConditionDto>().ReverseMap();
            CreateMap<Airlines, AirlineDto>().ReverseMap();
            CreateMap<BonusType, BonusTypeDto>().ReverseMap();
            CreateMap<BonusTypePenalty, BonusTypePenaltyDto>().ReverseMap();
            CreateMap<CompensationAllowanceType, CompensationAllowanceTypeDto>();
            CreateMap<Currency, CurrencyDto>().ReverseMap();
            CreateMap<EmployeeGrades, EmployeeGradesDto>().ReverseMap();
            CreateMap<EmployeesSubContract, EmployeesSubContractDto>().ReverseMap();
            CreateMap<Establishment, EstablishmentDto>();
            CreateMap<FinancialPaymentType, FinancialPaymentTypeDto>().ReverseMap();
            CreateMap<FingerPrintType, FingerPrintTypeDto>().ReverseMap();
            CreateMap<GeneralTypes, GeneralTypesDto>().ReverseMap();
            CreateMap<LetterAuthority, LetterAuthorityDto>().ReverseMap();
            // The DTO type is named letterTypeDto, and the map pairs it explicitly, so the name's
            // case does not matter here.
            CreateMap<LetterType, letterTypeDto>().ReverseMap();
            CreateMap<Levels, LevelsDto>().ReverseMap();
            CreateMap<MaintenanceType, MaintenanceTypeDto>().ReverseMap();
            CreateMap<Nationality, NationalityDto>();
            // OvertimeType and OverTimeTypeDto differ only in the type names, which the map pairs
            // explicitly; this map is one-way.
            CreateMap<OvertimeType, OverTimeTypeDto>();
            CreateMap<PenaltiesList, PenaltiesListDto>();
            CreateMap<ResidenceType, ResidenceTypeDto>().ReverseMap();
            CreateMap<ResignationReason, ResignationReasonDto>().ReverseMap();
            CreateMap<ScholarshipType, ScholarshipTypeDto>().ReverseMap();
            CreateMap<SocialCareType, SocialCareTypeDto>().ReverseMap();
            CreateMap<TimePermissionsType, TimePermissionsTypeDto>();
            CreateMap<TypeResidencyFee, TypeResidencyFeesDto>();
            // WfCostCenter maps both ways to CostCenterDto, so cost center rows can be shown and
            // saved.
            CreateMap<WfCostCenter, CostCenterDto>().ReverseMap();
        }
    }
}
