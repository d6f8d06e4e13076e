/*
 * Generic, disposable lookup contract for Scopus categories over IDomainRepository, exposing
 * GetAll and an int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicScopusCategoryRepo<TAcademicScopusCategory> : IDisposable, IDomainRepository<TAcademicScopusCategory>
    {
        IEnumerable<TAcademicScopusCategory> GetAll();
        TAcademicScopusCategory GetById(int id);
    }
}
