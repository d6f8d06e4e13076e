using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.AttendanceRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    /// <summary>
    /// Permission request contract, with lookups that check for requests by date.
    /// </summary>
    public interface IPermissionRequestRepo
    {
        /// <summary>
        /// To get all valid permission requests based on the sent search parameters
        /// </summary>
        /// <param name="search">The search parameters, it is of type RequestSearchModel</param>
        /// <returns>List of permission requests</returns>
        PagingResult<PermissionRequest> GetAll(RequestSearchModel search);
        PermissionRequest GetById(long id);
        PermissionRequest GetDetails(long id);
        PermissionRequest GetWithOutSigById(long id);
		void SetBaseRequestCanceled(long permissionRequestId);
		void Add(PermissionRequest entity);
        void Edit(PermissionRequest entity);
        void Remove(PermissionRequest entity);
        List<PermissionRequest> GetEmployeePermissionRequests(int employeeId);
        void SaveRequestSignatures(PermissionRequest entity);
        /// <summary>
        /// Returns the employee's permission request on that date, if any.
        /// </summary>
        PermissionRequest checkIfEmpHavePermissionsRequest(int empCode, DateTime requestDate);
        bool TrackCanceledExist(long requestCode);
        /// <summary>
        /// Finds a permission request on that date that carries overtime.
        /// </summary>
        PermissionRequest CheckIfEmpHavePermissionHaveOverTime(int employeeId, DateTime requestDate);
    }
}
