/*
 * Reads air ticket offers and stages changes to them through the WorkflowContext it is given.
 * Reads eager-load the airline company; all reads except GetAll also load the offer files. Add,
 * Edit and Remove only change what the context tracks, so nothing reaches the database until the
 * caller saves the context. Dispose disposes that context and sets the field to null, so the
 * repository can't be used afterwards.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    public class AirTicketOfferRepo : IAirTicketOfferRepo
    {
        protected WorkflowContext _context;

        public AirTicketOfferRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The guards make a second call do nothing, and a call with disposing false leaves the
        /// context alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            if (_context == null) return;
            _context.Dispose();
            _context = null;
        }

        public IEnumerable<WF_AirTicketOffer> GetAll()
        {
            // Loads every offer into memory with no filter.
            return _context.Set<WF_AirTicketOffer>().Include(p => p.AirlinesCompanyCodeNavigation).ToList();
        }

        public List<WF_AirTicketOffer> GetAirTicketOfferByAirTicketRequestCode(int airTicketRequestCode)
        {
            return _context.Set<WF_AirTicketOffer>().Include(p => p.AirlinesCompanyCodeNavigation).Include(p => p.WfAirTicketOfferFiles)
                .Where(p => p.AirTicketRequestCode == airTicketRequestCode).ToList();
        }

        public WF_AirTicketOffer GetById(int id)
        {
            return _context.Set<WF_AirTicketOffer>().Include(p => p.AirlinesCompanyCodeNavigation).Include(p => p.WfAirTicketOfferFiles)
                .FirstOrDefault(p => p.AirTicketOfferCode == id);
        }

        public int GetAirTicketOfferCount(int airTicketRequestCode)
        {
            // Counts in the database without loading any rows; the result is 0 when the request
            // has no offers.
            return _context.Set<WF_AirTicketOffer>().Count(p => p.AirTicketRequestCode == airTicketRequestCode);
        }

        public void Add(WF_AirTicketOffer entity)
        {
            _context.Set<WF_AirTicketOffer>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values onto the stored offer unless the entity is that tracked offer.
        /// </summary>
        public void Edit(WF_AirTicketOffer entity)
        {
            var row = _context.Set<WF_AirTicketOffer>().First(p => p.AirTicketOfferCode == entity.AirTicketOfferCode);
            // First throws when no offer has the code. If the caller passes the tracked instance
            // itself, copying is skipped, since its changes are already tracked.
            if (!ReferenceEquals(row, entity))
                _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes the offer with its file rows; the files must be loaded, as GetById does.
        /// </summary>
        public void Remove(WF_AirTicketOffer entity)
        {
            // File rows are marked deleted together with the offer, so both go in the same save.
            _context.Set<WfAirTicketOfferFile>().RemoveRange(entity.WfAirTicketOfferFiles);
            _context.Set<WF_AirTicketOffer>().Remove(entity);
        }
    }
}
