/*
 * Reads and stages changes to ResidenceType rows through a WorkflowContext that this repository
 * disposes. Add, Edit and Remove only change tracked state, and the context writes them when it is
 * saved. GetAll loads the whole table into a list, and GetById matches ResidenceTypeCode and
 * returns null when none matches.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories.BasicData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.BasicData
{
    public class ResidenceTypeRepo : IResidenceTypeRepo
    {
        private WorkflowContext _context;
        public ResidenceTypeRepo(WorkflowContext context)
        {
            _context = context;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The context is set to null after the first disposal, so later calls, and calls with
        /// disposing false, do nothing.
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
        public void Add(ResidenceType entity)
        {
            _context.Set<ResidenceType>().Add(entity);
        }

        public IEnumerable<ResidenceType> GetAll()
        {
            return _context.Set<ResidenceType>().ToList();
        }

        public ResidenceType GetById(int id)
        {
            return _context.Set<ResidenceType>().FirstOrDefault(p => p.ResidenceTypeCode == id);
        }

        public void Edit(ResidenceType entity)
        {
            // Update attaches the given object and marks all of its properties modified, so saving
            // writes every column.
            _context.Set<ResidenceType>().Update(entity);
        }

        public void Remove(ResidenceType entity)
        {
            _context.Set<ResidenceType>().Remove(entity);
        }
    }
}
