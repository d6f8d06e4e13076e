/*
 * Disposable, generic lookup contract for school title types over IDomainRepository, with GetAll
 * and an int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicSchoolTitleTypeRepo<TAcademicSchoolTitleType> : IDisposable, IDomainRepository<TAcademicSchoolTitleType>
    {
        IEnumerable<TAcademicSchoolTitleType> GetAll();
        TAcademicSchoolTitleType GetById(int id);
    }
}
