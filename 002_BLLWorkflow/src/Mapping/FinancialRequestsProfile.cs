/*
 * Registers two-way AutoMapper maps for financial requests, mostly by same-named members. Loan and
 * promotion signatures store SignatureTime as a nullable TimeSpan while their DTOs carry a string,
 * so those maps format and parse it explicitly. The promotion signature also renames its key.
 */
using System;
using AutoMapper;
using DAL.Workflow.Entities.FinancialRequests;
using Models.Workflow.FinancialRequests.Dto;

namespace BLL.Workflow.Mapping
{
    /// <summary>
    /// Maps of the financial requests (loans, promotions, bonuses, payments, social care, time sheets) and their signatures.
    /// </summary>
    public class FinancialRequestsProfile : Profile
    {
        public FinancialRequestsProfile()
        {
            CreateMap<BonusesRequest, BonusesRequestDto>().ReverseMap();
            CreateMap<FinancialPaymentHrRequest, FinancialPaymentHrRequestDto>().ReverseMap();
            CreateMap<FinancialPaymentRequest, FinancialPaymentRequestDto>().ReverseMap();
            CreateMap<LoanRequest, LoanRequestDto>().ReverseMap();
            // Forward, a time of 9 h 5 m 3 s becomes "09:05:03" and no time becomes null; hh shows
            // only the hours part, so any whole days are dropped. Back, null or empty text gives
            // null, and other text goes through TimeSpan.Parse, which throws FormatException on
            // text it cannot read.
            CreateMap<LoanRequestSignature, LoanRequestSignatureDto>()
                .ForMember(d => d.SignatureTime, o => o.MapFrom(s => s.SignatureTime.HasValue ? s.SignatureTime.Value.ToString(@"hh\:mm\:ss") : null))
                .ReverseMap()
                .ForMember(d => d.SignatureTime, o => o.MapFrom(s => string.IsNullOrEmpty(s.SignatureTime) ? (TimeSpan?)null : TimeSpan.Parse(s.SignatureTime)));
            CreateMap<LoanRequestSplitDetail, LoanRequestSplitDetailDto>().ReverseMap();
            CreateMap<PromotionRequest, PromotionRequestDto>().ReverseMap();
            CreateMap<PromotionRequestCondition, PromotionRequestConditionDto>().ReverseMap();
            CreateMap<PromotionRequestDetail, PromotionRequestDetailDto>().ReverseMap();
            // Time handling is the same as for loan signatures. In addition, the entity's
            // PromotionRequestSignatureId is the DTO's PromotionRequestSignatureCode in both
            // directions.
            CreateMap<PromotionRequestSignature, PromotionRequestSignatureDto>()
                .ForMember(d => d.SignatureTime, o => o.MapFrom(s => s.SignatureTime.HasValue ? s.SignatureTime.Value.ToString(@"hh\:mm\:ss") : null))
                .ForMember(d => d.PromotionRequestSignatureCode, o => o.MapFrom(s => s.PromotionRequestSignatureId))
                .ReverseMap()
                .ForMember(d => d.SignatureTime, o => o.MapFrom(s => string.IsNullOrEmpty(s.SignatureTime) ? (TimeSpan?)null : TimeSpan.Parse(s.SignatureTime)))
                .ForMember(d => d.PromotionRequestSignatureId, o => o.MapFrom(s => s.PromotionRequestSignatureCode));
            CreateMap<SocialCareRequest, SocialCareRequestDto>().ReverseMap();
            CreateMap<TimeSheetRequestDetail, TimeSheetRequestDetailDto>().ReverseMap();
        }
    }
}
