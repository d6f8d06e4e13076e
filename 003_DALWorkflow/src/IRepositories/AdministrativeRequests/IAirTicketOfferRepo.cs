/*
 * Repository contract for WF_AirTicketOffer rows. It is disposable, extends IDomainRepository, and
 * reads offers individually or grouped by their air ticket request.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IAirTicketOfferRepo : IDisposable, IDomainRepository<WF_AirTicketOffer>
    {
        IEnumerable<WF_AirTicketOffer> GetAll();
        List<WF_AirTicketOffer> GetAirTicketOfferByAirTicketRequestCode(int airTicketRequestCode);
        WF_AirTicketOffer GetById(int id);
        /// <summary>
        /// Returns a count keyed by the same request code used by
        /// GetAirTicketOfferByAirTicketRequestCode.
        /// </summary>
        int GetAirTicketOfferCount(int airTicketRequestCode);
    }
}
