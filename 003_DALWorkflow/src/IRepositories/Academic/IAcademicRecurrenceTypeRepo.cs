/*
 * Lookup contract for recurrence types: generic, disposable, built on IDomainRepository, and
 * adding GetAll plus an int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicRecurrenceTypeRepo<TAcademicRecurrenceType> : IDisposable, IDomainRepository<TAcademicRecurrenceType>
    {
        IEnumerable<TAcademicRecurrenceType> GetAll();
        TAcademicRecurrenceType GetById(int id);
    }
}
