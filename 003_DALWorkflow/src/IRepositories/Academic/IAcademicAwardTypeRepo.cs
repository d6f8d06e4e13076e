/*
 * Generic, disposable repository contract for one entity type that adds a full listing and an
 * integer-id lookup to IDomainRepository.
 */
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicAwardTypeRepo<TAcademicAwardType> : IDisposable, IDomainRepository<TAcademicAwardType>
    {
        IEnumerable<TAcademicAwardType> GetAll();

        TAcademicAwardType GetById(int id);
    }
}
