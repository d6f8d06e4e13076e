/*
 * Declares the data-access contract for combined vacation requests, where one unit number maps to
 * a list of VacationRequest rows: lookups by unit number or id, removal of a list, signature
 * saving and cancellation. It also declares balance, leave-transaction, day-off and duplicate
 * checks that callers can run before saving. Unit numbers appear as long in some members and as
 * double in others, so callers convert between them.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.Entities.AttendanceRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    public interface ICombinedVacationRequestRepo
    {
        /// <summary>
        /// To get all valid vacation requests based on the sent search parameters
        /// </summary>
        /// <param name="search">The search parameters, it is of type RequestSearchModel</param>
        /// <returns>List of vacation requests</returns>
        PagingResult<VacationRequest> GetAll(RequestSearchModel search);
        VacationRequest GetById(long unitNumber);
        VacationRequest GetByIdForCancel(long id);
        /// <summary>
        /// Returns a list for one unit number, as GetWithSigByUnitNum does, whereas GetById with a
        /// unit number returns a single request.
        /// </summary>
        List<VacationRequest> CombinedVacationsRequestDetails(double unitNumber);
        List<RequestsFile> GetRequestsFiles(double unitNumber);
        VacationRequest GetDetails(double id);
        VacationRequest GetWithOutSigById(long id);
        List<VacationRequest> GetWithSigByUnitNum(long unitNumber);
		void SetBaseRequestCanceled(long vacationRequestId);
		void Add(VacationRequest entity);
        void Edit(VacationRequest entity);
        /// <summary>
        /// Takes a list, so several vacation rows can be removed in one call.
        /// </summary>
        void Remove(List<VacationRequest> entity);
        List<VacationRequest> GetEmployeeVacationRequests(int employeeId);
        void SaveRequestSignatures(VacationRequest entity);
        double GetMaxUnitNumber();
        void DeleteVacationNotFound(List<long> vacationRequestId, double unitNumber);
        double? GetLeaveTransactionByEmpCodeAndVacationCode(int employeeCode, int vacationCode, DateTime fromDate, DateTime toDate);
        List<LeaveTransaction> GetLeaveTransactionByEmpCode(int employeeCode);
        /// <summary>
        /// Returns IQueryable rather than a list, so callers can add filters or paging before the
        /// query is enumerated.
        /// </summary>
        IQueryable<VacationRequest> PendingVacationRequest(int employeeId);
        /// <summary>
        /// Both the result and the request id are nullable, so the check can be called without a
        /// request id and may return no value.
        /// </summary>
        int? GetVacationResult(int employeeCode, long? vacationRequestId, byte vacationTypeId, DateTime fromDate, DateTime toDate);
        IQueryable<VacationRequest> GetVacationForCheckRepeat(long? vacationRequestId, int vacationCode, int empCode);
        List<ConfigParameter> GetConfigParameterForVacation();
        VacationsBalances GetVacationsBalances(int year, int employeeCode, int monthBalance);
        int? GetDayOffandHolidayCount(DateTime startDate, DateTime endDate, int employeeCode);
        /// <summary>
        /// The four duplicate checks return bool; the replacement-request and vacation-request
        /// checks also take a nullable request id, while the other two take only the model.
        /// </summary>
        bool CheckDuplicateReplacementRequest(VacationRequest model, long? vacationRequestId);
        bool CheckDuplicateReplacementVacation(VacationRequest model);
        bool CheckDuplicateVacationRequest(VacationRequest model, long? vacationRequestId);
        bool CheckDuplicateLeaveTransaction(VacationRequest model);
        bool CheckVacationRequestIdIsFound(long requestId);
        VacationRequest CheckIfEmpHaveVacationByTime(int empCode,DateTime requestFromDate, DateTime requestToDate);
        VacationCalculationWayModel GetVacationCalculationWayByCode(byte vacationCalcCode);
        List<VacationsBalancesModel> GetEmployeeVacationBalances(int employeeCode);
        bool TrackCanceledExist(long requestCode);
        bool CheckEmpHaveVacationRequestInDate(DateTime fromDate, DateTime toDate, int employeeId);
        /// <summary>
        /// The time-attendance table is named by a string argument, and the result is a list of
        /// dates for the employee.
        /// </summary>
        List<DateTime> CheckDateByEmployeeInTimeAttend(string timeAttendTable, int employeeId);
        bool TestImagesMobile(string ImageBase64, int RerquestType, string ImagesName, string ExceptionMessage, string ActionWhere);
    }
}
