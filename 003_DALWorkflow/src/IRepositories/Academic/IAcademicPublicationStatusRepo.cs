/*
 * Lookup contract for publication statuses, generic over the row type, combining IDisposable and
 * IDomainRepository with GetAll and an int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicPublicationStatusRepo<TAcademicPublicationStatus> : IDisposable, IDomainRepository<TAcademicPublicationStatus>
    {
        IEnumerable<TAcademicPublicationStatus> GetAll();
        TAcademicPublicationStatus GetById(int id);
    }
}
