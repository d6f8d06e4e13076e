/*
 * Generic, disposable repository contract for a single entity type, extending IDomainRepository
 * with a method that lists every entity and one that fetches an entity by integer id.
 */
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicProfDevCommunityServiceTypeRepo<TAcademicProfDevCommunityServiceType> : IDisposable, IDomainRepository<TAcademicProfDevCommunityServiceType>
    {
        IEnumerable<TAcademicProfDevCommunityServiceType> GetAll();

        TAcademicProfDevCommunityServiceType GetById(int id);
    }
}
