/*
 * Lookup contract for research profile types: generic over the row type, disposable, based on
 * IDomainRepository, and adding GetAll plus an int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicResearchProfileTypeRepo<TAcademicResearchProfileType> : IDisposable, IDomainRepository<TAcademicResearchProfileType>
    {
        IEnumerable<TAcademicResearchProfileType> GetAll();
        TAcademicResearchProfileType GetById(int id);
    }
}
