/*
 * Sums budget and actual figures from the Budgets set for one position across several sections. It
 * reads through a WorkflowContext that the repository disposes along with itself.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.IRepositories.BasicData;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.BasicData
{
    public class BudgetRepo : IBudgetRepo
    {
        private WorkflowContext _context;
        public BudgetRepo(WorkflowContext context)
        {
            _context = context;
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Acts only when disposing is true, and nulling the context afterwards makes a repeat call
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

        public int GetActualBySectionsAndPosition(List<string> sectionCodes, string positionCode)
        {
            // A row counts when its SectionCode is in sectionCodes and its PositionCode equals
            // positionCode. For sections A and B with position P, rows (A,P) and (B,P) are added
            // and (C,P) is skipped.
            var actual = _context.Budgets.Where(p => sectionCodes.Contains(p.SectionCode) && p.PositionCode == positionCode).Select(p => p.Actual).Sum();
            return actual.Value;
        }

        public int GetBudgetBySectionsAndPosition(List<string> sectionCodes, string positionCode)
        {
            var budget = _context.Budgets.Where(p => sectionCodes.Contains(p.SectionCode) && p.PositionCode == positionCode).Select(p => p.Budget1).Sum();
            return budget.Value;
        }
    }
}
