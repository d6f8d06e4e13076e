/*
 * Generic, disposable repository contract for a single entity type, adding a full listing and an
 * integer-id lookup to IDomainRepository.
 */
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicCommitteeCategoryRepo<TAcademicCommitteeCategory> : IDisposable, IDomainRepository<TAcademicCommitteeCategory>
    {
        IEnumerable<TAcademicCommitteeCategory> GetAll();

        TAcademicCommitteeCategory GetById(int id);
    }
}
