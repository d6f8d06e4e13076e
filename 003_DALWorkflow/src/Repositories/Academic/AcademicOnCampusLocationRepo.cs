/*
 * Repository for Academic_OnCampusLocation rows. To the shared int-key lookups it adds a search by
 * room number.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;
using System.Linq;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicOnCampusLocationRepo : AcademicLookupRepo<Academic_OnCampusLocation>, IAcademicOnCampusLocationRepo<Academic_OnCampusLocation>
    {
        public AcademicOnCampusLocationRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns the first row whose RoomNO equals the argument exactly, or null; with
        /// duplicates, no order decides which one comes back.
        /// </summary>
        public Academic_OnCampusLocation GetByRoomNO(string roomNO)
        {
            return _context.Set<Academic_OnCampusLocation>().FirstOrDefault(p => p.RoomNO == roomNO);
        }
    }
}
