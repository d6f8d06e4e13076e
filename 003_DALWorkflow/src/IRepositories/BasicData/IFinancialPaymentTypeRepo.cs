/*
 * Describes the repository contract for FinancialPaymentType records, adding a full listing and an
 * integer-id lookup to IDisposable and the generic IDomainRepository contract.
 */
using DAL.Workflow.Entities.BasicData;
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;


using DAL.Workflow.Entities;

namespace DAL.Workflow.IRepositories.BasicData
{
    public interface IFinancialPaymentTypeRepo : IDisposable, IDomainRepository<FinancialPaymentType>
    {
        IEnumerable<FinancialPaymentType> GetAll();
        FinancialPaymentType GetById(int id);
    }
}
