/*
 * Declares access to overtime requests, keyed by long ids and using OverTimeRequest directly
 * rather than WfMasterRequest. Besides CRUD, it saves both regular and final signatures and runs
 * duplicate, date-conflict and day-off checks. It also tracks cancellation.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IOverTimeRequestRepo
    {
        PagingResult<OverTimeRequest> GetAll(RequestSearchModel search);
        OverTimeRequest GetById(long id);
        OverTimeRequest GetDetails(long id);
        OverTimeRequest GetWithOutSigById(long id);
        /// <summary>
        /// The parameter receives the overtime request id.
        /// </summary>
        void SetBaseRequestCanceled(long overTimeRequestId);
        void Add(OverTimeRequest entity);
        void Edit(OverTimeRequest entity);
        void Remove(OverTimeRequest entity);
        /// <summary>
        /// The employee filter is an int, while request ids are long.
        /// </summary>
        List<OverTimeRequest> GetEmployeeOverTimeRequests(int employeeId);

        /// <summary>
        /// Regular signatures are derived from the request entity, whereas final signatures below
        /// arrive as a prepared list.
        /// </summary>
        void SaveRequestSignatures(OverTimeRequest entity);
        void SaveRequestFinalSignatures(List<OverTimeRequestFinalSignature> entities);

        /// <summary>
        /// Returns an int rather than a bool, so callers must interpret the number themselves.
        /// </summary>
        int CheckDuplicateOverTimeRequest(OverTimeRequest entity);
        /// <summary>
        /// Returns an int, like CheckDuplicateOverTimeRequest.
        /// </summary>
        int CheckDateConflictOverTimeRequest(OverTimeRequest entity);

        /// <summary>
        /// Takes an int employee id and a required date, and returns a bool.
        /// </summary>
        bool CheckEmployeeChangeDayOff(int employeeId, DateTime requestDate);

        bool TrackCanceledExist(long requestCode);
    }
}
