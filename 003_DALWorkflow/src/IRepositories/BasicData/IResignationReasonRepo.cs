/*
 * Describes the ResignationReason repository contract, adding a listing and an integer-id lookup
 * to IDisposable and the generic IDomainRepository.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.BasicData;
using DALTATO.ArchitectureBase.IRepositories;
using DAL.Workflow.Entities;

namespace DAL.Workflow.IRepositories.BasicData
{
    public interface IResignationReasonRepo : IDisposable, IDomainRepository<ResignationReason>
    {
        IEnumerable<ResignationReason> GetAll();
        ResignationReason GetById(int id);
    }

}
