/*
 * Lookup contract for scientific activity types: generic, disposable, extending IDomainRepository,
 * and adding GetAll and an int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicScientificActivityTypeRepo<TAcademicScientificActivityType> : IDisposable, IDomainRepository<TAcademicScientificActivityType>
    {
        IEnumerable<TAcademicScientificActivityType> GetAll();
        TAcademicScientificActivityType GetById(int id);
    }
}
