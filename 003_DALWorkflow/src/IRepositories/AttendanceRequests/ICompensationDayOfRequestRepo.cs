/*
 * Declares the compensation day-off request contract keyed by long: paged search, reads,
 * add/edit/remove, cancellation, an employee's requests, saving of both signatures and final
 * signatures, and allowance-type lookups.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Entities.BasicData;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    public interface ICompensationDayOfRequestRepo
    {
        PagingResult<CompensationRequestForADayOfRest> GetAll(RequestSearchModel search);
        CompensationRequestForADayOfRest GetById(long id);
        CompensationRequestForADayOfRest GetDetails(long id);
        CompensationRequestForADayOfRest GetWithOutSigById(long id);
        void SetBaseRequestCanceled(long compensationRequestForADayOfRestId);
        void Add(CompensationRequestForADayOfRest entity);
        void Edit(CompensationRequestForADayOfRest entity);
        void Remove(CompensationRequestForADayOfRest entity);
        List<CompensationRequestForADayOfRest> GetEmployeeCompensationDayOfRequests(int employeeCode);
        void SaveRequestSignatures(CompensationRequestForADayOfRest entity);
        bool TrackCanceledExist(long requestCode);
        /// <summary>
        /// Takes the employee code as its own argument next to the entity and returns bool.
        /// </summary>
        bool CheckDuplicateCompensationRequestForADayOfRest(int empCode,CompensationRequestForADayOfRest entity);
        List<CompensationAllowanceType> GetCompensationAllowanceTypeByDate(int vacationType);
        /// <summary>
        /// Saves a list of final signatures in one call; this is the same entity type that the
        /// final-signature repository saves one at a time.
        /// </summary>
        void SaveRequestFinalSignatures(List<CompensationRequestFinalDayRestSignature> entities);
        /// <summary>
        /// Returns the int allowance type code for a long request id.
        /// </summary>
        int GetAllowanceTypeCode(long requestId);
    }
}
