using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using DAL.Workflow.Entities.AttendanceRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    /// <summary>
    /// Fingerprint request contract, keyed by long ids, with cancellation tracking.
    /// </summary>
    public interface IFingerPrintRequestRepo
    {
        /// <summary>
        /// To get all valid finger print requests based on the sent search parameters
        /// </summary>
        /// <param name="search">The search parameters, it is of type RequestSearchModel</param>
        /// <returns>List of finger print requests</returns>
        PagingResult<FingerPrintRequest> GetAll(RequestSearchModel search);
        FingerPrintRequest GetById(long id);
        FingerPrintRequest GetDetails(long id);
        FingerPrintRequest GetWithOutSigById(long id);

		/// <summary>
		/// Marks the request cancelled by its id, without loading the entity.
		/// </summary>
		void SetBaseRequestCanceled(long FingerPrintRequestId);
		void Add(FingerPrintRequest entity);
        void Edit(FingerPrintRequest entity);
        void Remove(FingerPrintRequest entity);
        List<FingerPrintRequest> GetEmployeeFingerPrintRequests(int employeeId);
        void SaveRequestSignatures(FingerPrintRequest entity);
        /// <summary>
        /// Reports whether a cancellation has already been tracked for the request.
        /// </summary>
        bool TrackCanceledExist(long requestCode);
    }
}
