/*
 * Generic, disposable repository contract for a single entity type, adding a full listing and an
 * integer-id lookup to IDomainRepository.
 */
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicProgramTitleTypeRepo<TAcademicProgramTitleType> : IDisposable, IDomainRepository<TAcademicProgramTitleType>
    {
        IEnumerable<TAcademicProgramTitleType> GetAll();

        TAcademicProgramTitleType GetById(int id);
    }
}
