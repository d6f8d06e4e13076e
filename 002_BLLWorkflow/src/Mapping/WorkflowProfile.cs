/*
 * Registers AutoMapper maps for the master request and the shared types around it, plus one-way
 * maps for search and finger-area models. The open generic PagingResult map lets services turn a
 * paged entity result into a paged DTO result, with the items mapped by their own maps. Employee
 * and position rename ArabicName to Arabic_Name in both directions. The master request turns its
 * target collection into the DTO's single target and back, so a two-target entity yields the
 * first, and a null DTO target maps back to an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.PurchasesRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.AcademicSupport.Dto;
using Models.Workflow.MasterRequest.Dto;
using Models.Workflow.Models;
using Models.Workflow.PurchasesRequests.Dto;
using Models.Workflow.RecruitRequests.Dto;

namespace BLL.Workflow.Mapping
{
    /// <summary>
    /// Maps of the master request, its shared members (employee, track, status, files, templates) and the search and finger area models.
    /// </summary>
    public class WorkflowProfile : Profile
    {
        public WorkflowProfile()
        {
            // Open generic: PagingResult of WfMasterRequest to PagingResult of WfMasterRequestDto,
            // as in the reimbursement GetAll, uses this map, and each item goes through the
            // WfMasterRequest map below.
            CreateMap(typeof(PagingResult<>), typeof(PagingResult<>));
            CreateMap<CostCenter, CostCenterDto>().ReverseMap();
            CreateMap<Department, DepartmentDto>().ReverseMap();
            CreateMap<Division, DivisionDto>().ReverseMap();
            CreateMap<EmailTemplate, EmailTemplateDto>();
            // The entity's ArabicName and the DTO's Arabic_Name differ by an underscore, so each
            // direction names the member explicitly; Position below does the same.
            CreateMap<Employee, EmployeeDto>()
                .ForMember(d => d.Arabic_Name, o => o.MapFrom(s => s.ArabicName))
                .ReverseMap()
                .ForMember(d => d.ArabicName, o => o.MapFrom(s => s.Arabic_Name));
            CreateMap<MasterRequestsSignatureFile, WfMasterRequestsSignatureFilesDto>().ReverseMap();
            CreateMap<MobileNotificationTemplate, MobileNotificationTemplateDto>();
            CreateMap<Position, PositionDto>()
                .ForMember(d => d.Arabic_Name, o => o.MapFrom(s => s.ArabicName))
                .ReverseMap()
                .ForMember(d => d.ArabicName, o => o.MapFrom(s => s.Arabic_Name));
            CreateMap<ConslidatedPurchasesRequest, ConslidatedPurchasesRequestDto>().ReverseMap();
            CreateMap<PurchasesRequest, PurchasesRequestDto>().ReverseMap();
            CreateMap<RequestsFile, RequestsFileDto>().ReverseMap();
            CreateMap<Section, SectionDto>().ReverseMap();
            CreateMap<SecurityUser, SecurityUserDto>().ReverseMap();
            // The DTO carries the request's one target row; the entity holds it as a collection.
            CreateMap<WfMasterRequest, WfMasterRequestDto>()
                .ForMember(d => d.TargetRequestNavigations, o => o.MapFrom(s => s.TargetRequestNavigations.FirstOrDefault()))
                .ReverseMap()
                .ForMember(d => d.TargetRequestNavigations, o => o.MapFrom(s => s.TargetRequestNavigations == null ? new List<TargetRequestDto>() : new List<TargetRequestDto> { s.TargetRequestNavigations }));
            CreateMap<WfMasterRequestsCondition, MasterRequestsConditionDto>().ReverseMap();
            CreateMap<WfMasterRequestsFile, WfMasterRequestsFileDto>().ReverseMap();
            CreateMap<WfMasterRequestsSignature, WfMasterRequestsSignatureDto>().ReverseMap();
            CreateMap<WfRequestStatus, WfRequestStatusDto>().ReverseMap();
            CreateMap<WfRequestType, WfRequestTypeDto>().ReverseMap();
            CreateMap<WfTrack, WfTrackDto>().ReverseMap();
            // From here on the maps are one-way, from the data-layer models to DTOs.
            CreateMap<EmployeeFingerAreaPointgModel, EmployeeFingerAreaPointDto>();
            CreateMap<EmployeeInfo, EmployeeInfoDto>();
            CreateMap<FingerAreaModel, FingerAreaDto>();
            // This map runs DTO to model, the opposite direction of the finger-area maps around
            // it.
            CreateMap<FingerAreaCheckPointLogDto, FingerAreaCheckPointLogModel>();
            // ReimbursementRequestAppService.GetAll uses this map to turn its search DTO into the
            // repository's RequestSearchModel.
            CreateMap<RequestSearchDto, RequestSearchModel>();
        }
    }
}
