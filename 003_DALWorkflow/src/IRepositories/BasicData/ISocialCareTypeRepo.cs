/*
 * Describes the SocialCareType repository contract; GetAll returns IQueryable, so callers can add
 * filters or projections before the query is enumerated.
 */
using DAL.Workflow.Entities.BasicData;
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Linq;


using DAL.Workflow.Entities;

namespace DAL.Workflow.IRepositories.BasicData
{
    public interface ISocialCareTypeRepo : IDisposable, IDomainRepository<SocialCareType>
    {
        IQueryable<SocialCareType> GetAll();
        SocialCareType GetById(int id);
    }

}
