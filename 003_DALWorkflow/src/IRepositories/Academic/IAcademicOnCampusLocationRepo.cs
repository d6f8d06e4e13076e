/*
 * Generic, disposable repository contract for one entity type that extends IDomainRepository with
 * a full listing, a lookup by integer id and a lookup by room number string.
 */
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicOnCampusLocationRepo<TAcademicOnCampusLocation> : IDisposable, IDomainRepository<TAcademicOnCampusLocation>
    {
        IEnumerable<TAcademicOnCampusLocation> GetAll();

        TAcademicOnCampusLocation GetById(int id);

        TAcademicOnCampusLocation GetByRoomNO(string roomNO);
    }
}
