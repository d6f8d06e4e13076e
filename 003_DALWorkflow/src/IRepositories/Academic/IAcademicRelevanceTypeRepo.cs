/*
 * Generic, disposable lookup contract for relevance types over IDomainRepository, adding GetAll
 * and an int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicRelevanceTypeRepo<TAcademicRelevanceType> : IDisposable, IDomainRepository<TAcademicRelevanceType>
    {
        IEnumerable<TAcademicRelevanceType> GetAll();
        TAcademicRelevanceType GetById(int id);
    }
}
