/*
 * Describes a generic repository contract; TestType here is a type parameter, so it names whatever
 * type the implementer supplies rather than a fixed entity.
 */
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

using DAL.Workflow.Entities;
namespace DAL.Workflow.IRepositories.BasicData
{
    public interface ITestTypeRepo<TestType> : IDisposable, IDomainRepository<TestType>
    {
        IEnumerable<TestType> GetAll();
        TestType GetById(int id);
    }
}
