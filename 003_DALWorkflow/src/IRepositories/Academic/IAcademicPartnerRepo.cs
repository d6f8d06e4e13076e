/*
 * Generic, disposable repository contract for one entity type, adding a full listing and
 * integer-id lookup to IDomainRepository.
 */
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicPartnerRepo<TAcademicPartner> : IDisposable, IDomainRepository<TAcademicPartner>
    {
        IEnumerable<TAcademicPartner> GetAll();
        TAcademicPartner GetById(int id);
    }
}
