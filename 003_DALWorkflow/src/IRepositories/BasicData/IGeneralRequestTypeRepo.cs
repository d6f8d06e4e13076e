/*
 * Describes the repository contract for GeneralRequestType records, pairing IDisposable and
 * IDomainRepository with a listing of every record and an integer-id lookup.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;


using DAL.Workflow.Entities;
namespace DAL.Workflow.IRepositories.BasicData
{
    public interface IGeneralRequestTypeRepo : IDisposable, IDomainRepository<GeneralRequestType>
    {
        IEnumerable<GeneralRequestType> GetAll();
        GeneralRequestType GetById(int id);
    }
}
