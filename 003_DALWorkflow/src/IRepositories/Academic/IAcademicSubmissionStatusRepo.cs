/*
 * Lookup contract for submission statuses: generic, disposable, built on IDomainRepository, adding
 * GetAll and an int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicSubmissionStatusRepo<TAcademicSubmissionStatus> : IDisposable, IDomainRepository<TAcademicSubmissionStatus>
    {
        IEnumerable<TAcademicSubmissionStatus> GetAll();
        TAcademicSubmissionStatus GetById(int id);
    }
}
