/*
 * Describes the TypeResidencyFee repository contract, which adds only a listing of all records to
 * IDisposable and IDomainRepository.
 */
using DALTATO.ArchitectureBase.IRepositories;
using System.Collections.Generic;
using DAL.Workflow.Entities.BasicData;

using System;
using DAL.Workflow.Entities;

namespace DAL.Workflow.IRepositories.BasicData
{
    public interface ITypeResidencyFeeRepo : IDisposable, IDomainRepository<TypeResidencyFee>
    {
        IEnumerable<TypeResidencyFee> GetAll();
    }
}
