/*
 * Lists, fetches and adds financial payment types through a WorkflowContext that the repository
 * owns and disposes. Edit and Remove throw NotSupportedException.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories.BasicData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.BasicData
{
    public class FinancialPaymentTypeRepo : IFinancialPaymentTypeRepo
    {
        private WorkflowContext _context;

        public FinancialPaymentTypeRepo(WorkflowContext context)
        {
            _context = context;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Ignores calls with disposing false, and clearing _context after disposal keeps a second
        /// Dispose from touching it again.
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
        public void Add(FinancialPaymentType entity)
        {
            _context.FinancialPaymentTypes.Add(entity);
        }

        public IEnumerable<FinancialPaymentType> GetAll()
        {
            // ToList runs the query at once and returns every row, unfiltered.
            return _context.FinancialPaymentTypes.ToList();

        }

        public FinancialPaymentType GetById(int id)
        {
            // Yields null when no row has the given FinancialPaymentTypeCode.
            return _context.FinancialPaymentTypes.FirstOrDefault(p => p.FinancialPaymentTypeCode == id);
        }

        public void Edit(FinancialPaymentType entity)
        {
            throw new NotSupportedException();
        }

        public void Remove(FinancialPaymentType entity)
        {
            throw new NotSupportedException();
        }
    }
}
