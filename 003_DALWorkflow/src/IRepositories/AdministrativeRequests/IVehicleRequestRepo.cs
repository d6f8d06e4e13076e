/*
 * Declares the vehicle request contract: paged search, reads and Remove work on WfMasterRequest
 * keyed by int, while Add and Edit take VehiclesRequest, so a caller adds the specific type and
 * reads back the master type.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using DAL.Workflow.Entities.AdministrativeRequests;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IVehicleRequestRepo 
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(VehiclesRequest entity);
        void Edit(VehiclesRequest entity);
        void Remove(WfMasterRequest entity);
    }
}
