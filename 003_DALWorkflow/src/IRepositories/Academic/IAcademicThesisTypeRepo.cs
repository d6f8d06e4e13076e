/*
 * Disposable, generic lookup contract for thesis types over IDomainRepository, adding GetAll and
 * an int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicThesisTypeRepo<TAcademicThesisType> : IDisposable, IDomainRepository<TAcademicThesisType>
    {
        IEnumerable<TAcademicThesisType> GetAll();
        TAcademicThesisType GetById(int id);
    }
}
