using DALTATO.ArchitectureBase.IRepositories;
using DAL.Workflow.Entities.BasicData;
using System;
using System.Collections.Generic;
using DALTATO.ExtensionMethods.Paging;
using DAL.Workflow.Entities;

namespace DAL.Workflow.IRepositories.BasicData
{
    /// <summary>
    /// Allowance type reference data, built on the generic domain repository and disposable.
    /// </summary>
    public interface ICompensationAllowanceTypeRepo : IDomainRepository<CompensationAllowanceType>,IDisposable
    {
        /// <summary>
        /// To get all valid compensation allowance types
        /// </summary>
        /// <returns>List of compensation allowance types</returns>
        IEnumerable<CompensationAllowanceType> GetAll();
        CompensationAllowanceType GetById(int id);
        /// <summary>
        /// Returns the vacation type linked to the allowance type, as a byte.
        /// </summary>
        byte GetCompensationAllowanceTypeVacationType(int id);
    }
}
