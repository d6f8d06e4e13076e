/*
 * Lookup contract for publication types, generic over the row type, that is disposable and extends
 * IDomainRepository with GetAll and an int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicPublicationTypeRepo<TAcademicPublicationType> : IDisposable, IDomainRepository<TAcademicPublicationType>
    {
        IEnumerable<TAcademicPublicationType> GetAll();
        TAcademicPublicationType GetById(int id);
    }
}
