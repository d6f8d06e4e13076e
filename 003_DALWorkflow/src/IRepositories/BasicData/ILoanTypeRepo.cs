/*
 * Describes the LoanType repository contract: a listing, an integer-id lookup, and a query
 * returning a LoanTypeDetials object for an id.
 */
using DAL.Workflow.Entities.BasicData;
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

using DAL.Workflow.Entities;

namespace DAL.Workflow.IRepositories.BasicData
{
    public interface ILoanTypeRepo : IDisposable, IDomainRepository<LoanType>
    {
        IEnumerable<LoanType> GetAll();
        LoanType GetById(int id);
        LoanTypeDetials GetLoanTypeDetails(int id);
    }
}
