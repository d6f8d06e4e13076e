using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.Entities.AdministrativeRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    /// <summary>
    /// Penalty request contract. It is the only one that also exposes an IQueryable of every
    /// request.
    /// </summary>
    public interface IPenaltyRequestRepo
    {
        /// <summary>
        /// To get all valid penalty requests based on the sent search parameters
        /// </summary>
        /// <param name="search">The search parameters, it is of type RequestSearchModel</param>
        /// <returns>List of penalty requests</returns>
        PagingResult<PenaltyRequest> GetAll(RequestSearchModel search);
        /// <summary>
        /// Not paged or filtered, so callers compose the query and choose when it runs.
        /// </summary>
        IQueryable<PenaltyRequest> GetAll();
        PenaltyRequest GetById(long id);
        PenaltyRequest GetDetails(long id);
        PenaltyRequest GetWithOutSigById(long id);
        /// <summary>
        /// Marks the penalty request cancelled by its code.
        /// </summary>
        void SetBaseRequestCanceled(long PenaltyRequestCode);
        void Add(PenaltyRequest entity);
        void Edit(PenaltyRequest entity);
        void Remove(PenaltyRequest entity);
        List<PenaltyRequest> GetEmployeePenaltyRequests(int employeeId);
        void SaveRequestSignatures(PenaltyRequest entity);
        bool TrackCanceledExist(long requestCode);
    }
}
