/*
 * Describes the ResidenceType repository contract: IDisposable, IDomainRepository, a listing of
 * all records, and lookup by integer id.
 */
using DAL.Workflow.Entities.BasicData;
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;


using DAL.Workflow.Entities;
namespace DAL.Workflow.IRepositories.BasicData
{
    public interface IResidenceTypeRepo : IDisposable, IDomainRepository<ResidenceType>
    {
        IEnumerable<ResidenceType> GetAll();
        ResidenceType GetById(int id);
    }
}
