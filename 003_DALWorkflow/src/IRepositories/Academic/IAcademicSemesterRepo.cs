/*
 * Lookup contract for semesters: generic, disposable, over IDomainRepository, with GetAll and an
 * int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicSemesterRepo<TAcademicSemester> : IDisposable, IDomainRepository<TAcademicSemester>
    {
        IEnumerable<TAcademicSemester> GetAll();
        TAcademicSemester GetById(int id);
    }
}
