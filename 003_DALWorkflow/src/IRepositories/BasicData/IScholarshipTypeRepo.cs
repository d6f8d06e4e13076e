/*
 * Describes a generic scholarship-type repository whose element type TScholarshipType is chosen by
 * the implementer, with a listing and an integer-id lookup.
 */
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

using DAL.Workflow.Entities;

namespace DAL.Workflow.IRepositories.BasicData
{
    public interface IScholarshipTypeRepo<TScholarshipType> : IDisposable, IDomainRepository<TScholarshipType>
    {
        IEnumerable<TScholarshipType> GetAll();
        TScholarshipType GetById(int id);
    }
}
