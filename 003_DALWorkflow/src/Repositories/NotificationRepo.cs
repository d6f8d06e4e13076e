/*
 * Stages new notifications on the shared WorkflowContext and owns the disposal of that context.
 * Add only tracks the entity; nothing here saves.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.IRepositories;
using System;

namespace DAL.Workflow.Repositories
{
    public class NotificationRepo : INotificationRepo
    {
        private WorkflowContext _context;

        public NotificationRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing the repository disposes the injected context and then drops the reference, so
        /// a second call returns early. Any other holder of that context can no longer use it
        /// afterwards.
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

        /// <summary>
        /// The notification's users are added with it.
        /// </summary>
        public void Add(Notification entity)
        {
            _context.Set<Notification>().Add(entity);
        }
    }
}
