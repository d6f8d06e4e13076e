/*
 * Generic repository over one academic reference table of the workflow context. It reads all rows
 * or one row by int key, and records adds, edits and removals in the context's change tracker.
 * None of its methods save, so whoever holds the context saves. Disposing the repository disposes
 * the context it was given.
 */
using DAL.Workflow.ApplicationContext;
using DALTATO.ArchitectureBase.IRepositories;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.Academic
{
    /// <summary>
    /// Shared body of the academic reference tables; each row is found by its int primary key.
    /// </summary>
    public class AcademicLookupRepo<T> : IDisposable, IDomainRepository<T> where T : class
    {
        protected WorkflowContext _context;

        public AcademicLookupRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the shared context and clears the field, so a second Dispose does nothing,
        /// while any later call to the other methods fails on the null context.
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

        public IEnumerable<T> GetAll()
        {
            return _context.Set<T>().ToList();
        }

        public T GetById(int id)
        {
            return _context.Set<T>().Find(id);
        }

        public void Add(T entity)
        {
            _context.Set<T>().Add(entity);
        }

        public void Edit(T entity)
        {
            // Marks every column of the entity as modified, so the next save writes all of them,
            // not only the changed ones.
            _context.Entry(entity).State = EntityState.Modified;
        }

        public void Remove(T entity)
        {
            _context.Set<T>().Remove(entity);
        }
    }
}
