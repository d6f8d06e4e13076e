/*
 * Generic, disposable repository contract for a single entity type, extending IDomainRepository
 * with a full listing and a lookup by integer id.
 */
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicPGSupervisionStatusRepo<TAcademicPGSupervisionStatus> : IDisposable, IDomainRepository<TAcademicPGSupervisionStatus>
    {
        IEnumerable<TAcademicPGSupervisionStatus> GetAll();

        TAcademicPGSupervisionStatus GetById(int id);
    }
}
