/*
 * Declares access to maintenance requests. Reads return WfMasterRequest, Add and Edit take
 * MaintenancesRequest, and Remove takes the master request.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IMaintenancesRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        /// <summary>
        /// requestDate is required here, but masterRequestCode is nullable and has no default, so
        /// callers must pass it explicitly, even as null.
        /// </summary>
        bool IsRequestDuplicateByMaintenanceTypeAndRequestDate(int maintenanceTypeCode, DateTime requestDate, int? masterRequestCode);
        void Add(MaintenancesRequest entity);
        void Edit(MaintenancesRequest entity);
        void Remove(WfMasterRequest entity);
    }
}
