/*
 * Plain create, read, update and delete over WF_KeepingTypes on the injected WorkflowContext, with
 * no filters or includes. Changes are staged, not saved.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories.RecruitRequests;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.RecruitRequests
{
    public class KeepingTypesRepo : IkeepingTypesRepo
    {
        private WorkflowContext _context;
        public KeepingTypesRepo(WorkflowContext context)
        {
            _context = context;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposes the injected context, so the repository can't be used afterwards. A repeated
        /// call finds _context null and returns.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            if (_context == null)
                return;

            _context.Dispose();
            _context = null;
        }
        public void Add(WF_KeepingTypes entity)
        {
            _context.Set<WF_KeepingTypes>().Add(entity);
        }

        public IEnumerable<WF_KeepingTypes> GetAll()
        {
            return _context.Set<WF_KeepingTypes>().ToList();
        }

        public WF_KeepingTypes GetById(int id)
        {
            // Returns null when no row has that KeepingTypeCode.
            return _context.Set<WF_KeepingTypes>().FirstOrDefault(p => p.KeepingTypeCode == id);
        }

        public void Edit(WF_KeepingTypes entity)
        {
            // Update attaches the entity if it isn't tracked and marks every property modified, so
            // the whole row is written on save.
            _context.Set<WF_KeepingTypes>().Update(entity);
        }

        public void Remove(WF_KeepingTypes entity)
        {
            _context.Set<WF_KeepingTypes>().Remove(entity);
        }
    }
}
