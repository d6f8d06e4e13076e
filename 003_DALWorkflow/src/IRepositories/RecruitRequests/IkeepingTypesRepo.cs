/*
 * Describes the WF_KeepingTypes repository contract, adding a listing of all records and an
 * integer-id lookup to IDisposable and IDomainRepository.
 */
using DAL.Workflow.Entities.RecruitRequests;
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

using DAL.Workflow.Entities;
namespace DAL.Workflow.IRepositories.RecruitRequests
{
    public interface IkeepingTypesRepo : IDisposable, IDomainRepository<WF_KeepingTypes>
    {
        IEnumerable<WF_KeepingTypes> GetAll();
        WF_KeepingTypes GetById(int id);
    }
}
