/*
 * Reads and adds compensation allowance types through a WorkflowContext that the repository owns
 * and releases in Dispose. Lookups go by CompensationAllowanceTypeCode: GetById also loads the
 * FactorTypeCodeNavigation reference, while the vacation-type lookup projects a single column.
 * Edit and Remove throw NotSupportedException.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories.BasicData;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.BasicData
{
    public class CompensationAllowanceTypeRepo : ICompensationAllowanceTypeRepo
    {
        private WorkflowContext _context;

        public CompensationAllowanceTypeRepo(WorkflowContext context)
        {
            _context = context;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only acts when disposing is true, and setting the context to null makes later calls
        /// return early.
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
        public void Add(CompensationAllowanceType entity)
        {
            // Add only marks the entity as added in the context, and it is written when
            // SaveChanges runs on that context.
            _context.CompensationAllowanceTypes.Add(entity);
        }

        public IEnumerable<CompensationAllowanceType> GetAll()
        {
            return _context.CompensationAllowanceTypes.ToList();

        }

        public CompensationAllowanceType GetById(int id)
        {
            return _context.CompensationAllowanceTypes.Include(p => p.FactorTypeCodeNavigation).FirstOrDefault(p => p.CompensationAllowanceTypeCode == id);
        }

        public void Edit(CompensationAllowanceType entity)
        {
            throw new NotSupportedException();
        }

        public void Remove(CompensationAllowanceType entity)
        {
            throw new NotSupportedException();
        }

        public byte GetCompensationAllowanceTypeVacationType(int id)
        {
           // Projects only VacationType, so an unknown id yields the byte default 0 rather than
           // null.
           return _context.CompensationAllowanceTypes.Where(p => p.CompensationAllowanceTypeCode == id).Select(p => p.VacationType).FirstOrDefault();
        }
    }
}
