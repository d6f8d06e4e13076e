/*
 * Repository over the TypeResidencyFee set. GetAll reads the whole table, and Add, Edit and Remove
 * only stage changes in the workflow context for the caller to save.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories.BasicData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.BasicData
{
    public class TypeResidencyFeeRepo : ITypeResidencyFeeRepo
    {
        private WorkflowContext _context;
        public TypeResidencyFeeRepo(WorkflowContext context)
        {
            _context = context;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposes the injected context and clears the field, so repeated calls return early.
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
        public void Add(TypeResidencyFee entity)
        {
            _context.Set<TypeResidencyFee>().Add(entity);
        }

        public IEnumerable<TypeResidencyFee> GetAll()
        {
            // ToList runs the query at once and loads every row, without related data.
            return _context.Set<TypeResidencyFee>().ToList();
        }

        public void Edit(TypeResidencyFee entity)
        {
            _context.Set<TypeResidencyFee>().Update(entity);
        }

        public void Remove(TypeResidencyFee entity)
        {
            _context.Set<TypeResidencyFee>().Remove(entity);
        }
    }
}
