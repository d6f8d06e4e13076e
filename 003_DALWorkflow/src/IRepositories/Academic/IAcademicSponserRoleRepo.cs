/*
 * Generic, disposable lookup contract for Sponser roles over IDomainRepository, with GetAll and an
 * int GetById.
 */
using System;
using System.Collections.Generic;
using DALTATO.ArchitectureBase.IRepositories;
namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicSponserRoleRepo<TAcademicSponserRole> : IDisposable, IDomainRepository<TAcademicSponserRole>
    {
        IEnumerable<TAcademicSponserRole> GetAll();
        TAcademicSponserRole GetById(int id);
    }
}
