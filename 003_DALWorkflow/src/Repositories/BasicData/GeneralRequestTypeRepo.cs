/*
 * Lists, fetches and adds general request types via a WorkflowContext that the repository disposes
 * along with itself. Editing and removing throw NotSupportedException.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.BasicData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.BasicData
{
    public class GeneralRequestTypeRepo: IGeneralRequestTypeRepo
    {
        private WorkflowContext _context;
        public GeneralRequestTypeRepo(WorkflowContext context)
        {
            _context = context;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The null check makes Dispose idempotent: the first call disposes and clears the context,
        /// and later calls return at once.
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
        public void Add(GeneralRequestType entity)
        {
            // The entity is only tracked as added, and nothing reaches the database until
            // SaveChanges runs on the context.
            _context.GeneralRequestTypes.Add(entity);
        }

        public IEnumerable<GeneralRequestType> GetAll()
        {
            return _context.GeneralRequestTypes.ToList();

        }

        public GeneralRequestType GetById(int id)
        {
            // Returns null if no GeneralRequestTypeCode matches id.
            return _context.GeneralRequestTypes.FirstOrDefault(p => p.GeneralRequestTypeCode == id);
        }

        public void Edit(GeneralRequestType entity)
        {
            throw new NotSupportedException();
        }

        public void Remove(GeneralRequestType entity)
        {
            throw new NotSupportedException();
        }
    }
}
