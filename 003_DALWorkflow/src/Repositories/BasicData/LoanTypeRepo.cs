/*
 * Serves loan types through a WorkflowContext that the repository disposes along with itself.
 * GetAll hides types not marked visible, and GetById eagerly loads the details and split
 * navigations. GetLoanTypeDetails reads the details row on its own, and Edit and Remove throw
 * NotSupportedException.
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
    public class LoanTypeRepo : ILoanTypeRepo
    {
        private WorkflowContext _context;
        public LoanTypeRepo(WorkflowContext context)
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
            _context = null;
        }
        public void Add(LoanType entity)
        {
            _context.LoanTypes.Add(entity);
        }

        public IEnumerable<LoanType> GetAll()
        {
            // Only rows whose IsVisible equals true are returned, so GetAll leaves hidden loan
            // types out.
            return _context.LoanTypes.Where(x=> x.IsVisible == true).ToList();

        }

        public LoanType GetById(int id)
        {
            // Both Include calls load the related details and split data with the loan type, and
            // null comes back when no LoanTypeCode matches.
            return _context.LoanTypes.Include(p => p.LoanTypeDetialsNavigation).Include(p=> p.LoanTypeSplitNavigation).FirstOrDefault(p => p.LoanTypeCode == id);
        }

        public LoanTypeDetials GetLoanTypeDetails(int id)
        {
            // Queries LoanTypeDetials directly, without the parent loan type, and returns the
            // first row for that LoanTypeCode or null.
            return _context.LoanTypeDetials.FirstOrDefault(p => p.LoanTypeCode == id);
        }
        
        public void Edit(LoanType entity)
        {
            throw new NotSupportedException();
        }

        public void Remove(LoanType entity)
        {
            throw new NotSupportedException();
        }
    }
}
