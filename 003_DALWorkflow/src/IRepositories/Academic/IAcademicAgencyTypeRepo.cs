/*
 * Generic, disposable repository contract for one entity type that adds a full listing and an
 * integer-id lookup to IDomainRepository.
 */
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicAgencyTypeRepo<TAcademicAgencyType> : IDisposable, IDomainRepository<TAcademicAgencyType>
    {
        IEnumerable<TAcademicAgencyType> GetAll();

        TAcademicAgencyType GetById(int id);
    }
}
