using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using DAL.Workflow.Entities.AttendanceRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRrequests
{
    /// <summary>
    /// Day-off change request contract, keyed by long ids.
    /// </summary>
    public interface IChangeDayOffRequestRepo
    {
        /// <summary>
        /// To get all valid change day off requests based on the sent search parameters
        /// </summary>
        /// <param name="search">The search parameters, it is of type RequestSearchModel</param>
        /// <returns>List of change day off requests</returns>
        PagingResult<Wf_ChangeDayoffRequest> GetAll(RequestSearchModel search);
        Wf_ChangeDayoffRequest GetById(long id);
        Wf_ChangeDayoffRequest GetDetails(long id);
        Wf_ChangeDayoffRequest GetWithOutSigById(long id);
        /// <summary>
        /// Marks the request cancelled by its code.
        /// </summary>
        void SetBaseRequestCanceled(long requestCode);
        void Add(Wf_ChangeDayoffRequest entity);
        void Edit(Wf_ChangeDayoffRequest entity);
        void Remove(Wf_ChangeDayoffRequest entity);
        List<Wf_ChangeDayoffRequest> GetEmployeeChangeDayOffRequests(int employeeId);
        /// <summary>
        /// Saves the signature chain built on the given request.
        /// </summary>
        void SaveRequestSignatures(Wf_ChangeDayoffRequest entity);
        /// <summary>
        /// Reports whether a cancellation has already been tracked for the request.
        /// </summary>
        bool TrackCanceledExist(long requestCode);
    }
}
