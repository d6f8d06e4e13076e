/*
 * Reads workflow tracks: a single track with its request type, steps and levels, the tracks of a
 * request type, and the bridge track id stored in ConfigParameter. The repository owns the context
 * it is given and disposes it in Dispose.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.IRepositories;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories
{
    public class TrackRepo : ITrackRepo<WfTrack>
    {
        private WorkflowContext _context;

        public TrackRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            if (_context == null)
                return;

            _context.Dispose();
            // Nulling the field makes a second Dispose do nothing.
            _context = null;
        }

        /// <summary>
        /// Loads the track with its steps, their user types and users, and its levels.
        /// </summary>
        public WfTrack GetById(int id)
        {
            return _context.Set<WfTrack>()
                .Include(p => p.RequestType)
                .Include(p => p.WfTrackDetails).ThenInclude(p => p.UserType)
                .Include(p => p.WfTrackDetails).ThenInclude(p => p.User)
                .Include(p => p.WfTrackLevels)
                .FirstOrDefault(p => p.TrackId == id);
        }

        /// <summary>
        /// The bridge track id is held in the BridgeTrackId config parameter; 0 when it is not set.
        /// </summary>
        public int GetBridgeTrackId()
        {
            var value = _context.Set<ConfigParameter>().Where(p => p.ConfigKey == "BridgeTrackId").Select(p => p.ConfigValue).FirstOrDefault();
            int trackId;
            // Example: a stored value of "12" gives 12, and a non-numeric value also falls back to
            // 0.
            return int.TryParse(value, out trackId) ? trackId : 0;
        }

        public List<WfTrack> GetTraksByRequestType(int requestType)
        {
            // No navigations are included, so steps and levels are not loaded here; GetById loads
            // them.
            return _context.Set<WfTrack>().Where(p => p.RequestTypeId == requestType).ToList();
        }
    }
}
