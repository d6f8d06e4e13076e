/*
 * Reads and stages changes to ResignationReason rows through a WorkflowContext that this
 * repository disposes. Add, Edit and Remove only change tracked state, and the context writes them
 * when it is saved. GetAll loads the whole table into a list, and GetById matches ResignationCode
 * and returns null when none matches.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories.BasicData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.BasicData
{
    public class ResignationReasonRepo : IResignationReasonRepo
    {
        private WorkflowContext _context;
        public ResignationReasonRepo(WorkflowContext context)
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
        public void Add(ResignationReason entity)
        {
            _context.Set<ResignationReason>().Add(entity);
        }

        public IEnumerable<ResignationReason> GetAll()
        {
            return _context.Set<ResignationReason>().ToList();
        }

        public ResignationReason GetById(int id)
        {
            return _context.Set<ResignationReason>().FirstOrDefault(p => p.ResignationCode == id);
        }

        public void Edit(ResignationReason entity)
        {
            // Update attaches the given object and marks all of its properties modified, so saving
            // writes every column.
            _context.Set<ResignationReason>().Update(entity);
        }

        public void Remove(ResignationReason entity)
        {
            _context.Set<ResignationReason>().Remove(entity);
        }
    }
}
