/*
 * Declares the signing side of air ticket requests. It saves a signature, pages a user's
 * signatures, reads a request's signatures and history, and loads the common data a signing form
 * needs. It also handles the ticket offers on a request, which can be saved, read, removed,
 * recommended and selected.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    /// <summary>
    /// Air ticket signatures, and the ticket offers that the signatories add and choose from.
    /// </summary>
    public interface IAirTicketRequestSignaturesAppService : ILogData, ISendMailData
    {
        int SaveSignature(AirTicketRequestSignatureDto dto);
        PagingResult<AirTicketRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto);
        AirTicketRequestSignatureDto GetSignatureById(int airTicketRequestSignatureId);
        Task<List<AirTicketRequestSignatureDto>> GetAirTicketRequestsSignatures(int id);
        List<AirTicketRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto);
        AirTicketRequestSignAllCommonDto GetAllCommonAirTicketRequestSign(int airTicketRequestCode);
        /// <summary>
        /// Keyed by the request code, whereas the method of the same name on
        /// IAirTicketRequestAppService takes an employee code and a date.
        /// </summary>
        SaveAirTicketDto GetConsumedAirTicketRequest(int airTicketRequestCode);
        AirTicketOfferAllCommonDto GetAllCommonAirTicketOffer(int airTicketRequestCode);
        List<AirlinesCompanyDto> GetAirlinesCompanies();
        Task<AirTicketOfferDto> AirTicketOfferGetById(int id);
        IList<AirTicketOfferDto> AirTicketOfferGetAll();
        /// <summary>
        /// id defaults to 0 when the caller leaves it out.
        /// </summary>
        Task<int> AirTicketOfferSave(AirTicketOfferDto model, int id = default);
        int AirTicketOfferRecommend(int id, bool isRecommended);
        int AirTicketOfferSelect(int id);
        Task<int> AirTicketOfferRemove(int id);
        Task<AirTicketOfferDto> AirTicketOfferGetDetails(int id);
    }
}
