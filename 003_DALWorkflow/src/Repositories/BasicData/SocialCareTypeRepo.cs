/*
 * Repository over the SocialCareType set of the workflow context. Reads load each type with its
 * SocialCareTypeDetialsNavigation. Add, Edit and Remove only stage changes in the change tracker,
 * so nothing reaches the database until the caller saves the context.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories.BasicData;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;

namespace DAL.Workflow.Repositories.BasicData
{
    public class SocialCareTypeRepo : ISocialCareTypeRepo
    {
        private WorkflowContext _context;
        public SocialCareTypeRepo(WorkflowContext context)
        {
            _context = context;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposing the repository also disposes the context it was given, and then clears the
        /// field. A second Dispose call returns early, but any other member called afterwards fails
        /// on the null context.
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
        public void Add(SocialCareType entity)
        {
            _context.Set<SocialCareType>().Add(entity);
        }

        public IQueryable<SocialCareType> GetAll()
        {
            // The query is not run here, so callers can add filters to it. It executes only when
            // enumerated, and that has to happen before the context is disposed.
            return _context.Set<SocialCareType>().Include(p => p.SocialCareTypeDetialsNavigation);
        }

        public SocialCareType GetById(int id)
        {
            // Returns null when no row has that SocialCareTypeCode.
            return _context.Set<SocialCareType>().Include(p => p.SocialCareTypeDetialsNavigation).FirstOrDefault(p => p.SocialCareTypeCode == id);
        }

        public void Edit(SocialCareType entity)
        {
            _context.Set<SocialCareType>().Update(entity);
        }

        public void Remove(SocialCareType entity)
        {
            _context.Set<SocialCareType>().Remove(entity);
        }
    }
}
