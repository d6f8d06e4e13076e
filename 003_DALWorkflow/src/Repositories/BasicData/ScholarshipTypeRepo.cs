/*
 * Reads and stages changes to ScholarshipType rows through a WorkflowContext that this repository
 * disposes. Add, Edit and Remove only change tracked state, and the context writes them when it is
 * saved. GetById also loads ScholarshipTypeContractNavigation, while GetAll loads the plain rows
 * only.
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
    public class ScholarshipTypeRepo : IScholarshipTypeRepo<ScholarshipType>
    {
        private WorkflowContext _context;
        public ScholarshipTypeRepo(WorkflowContext context)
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
        public void Add(ScholarshipType entity)
        {
            _context.Set<ScholarshipType>().Add(entity);
        }

        public IEnumerable<ScholarshipType> GetAll()
        {
            return _context.Set<ScholarshipType>().ToList();
        }

        public ScholarshipType GetById(int id)
        {
            // Returns null when no row has this ScholarshipTypeCode.
            return _context.Set<ScholarshipType>().Include(p => p.ScholarshipTypeContractNavigation).FirstOrDefault(p => p.ScholarshipTypeCode == id);
        }

        public void Edit(ScholarshipType entity)
        {
            // Update marks every property modified and also starts tracking the entities reachable
            // from this one, such as loaded contract navigations.
            _context.Set<ScholarshipType>().Update(entity);
        }

        public void Remove(ScholarshipType entity)
        {
            _context.Set<ScholarshipType>().Remove(entity);
        }
    }
}
