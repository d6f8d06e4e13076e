/*
 * A disposable contract for employee lookups used by workflow requests. It covers profile and name
 * details, employee type resolution by user, section or academic assignment, replacement and
 * guarantor candidate searches, salary items, and attendance checks for overtime, days off and
 * holidays. Several members come as overload pairs where one version adds a connection string, so
 * callers can supply their own connection.
 */
using System;
using DAL.Workflow.Models;
using DAL.Workflow.Entities;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories
{
    public interface IEmployeeRepo<TEmployee> : IDisposable
    {
        TEmployee GetById(int id);
        Employee GetByIdWithEmpExtend(int id);

        /// <summary>
        /// The hierarchy code is optional, and the result is a nullable int, so callers must handle
        /// a missing type.
        /// </summary>
        int? GetEmployeeType(int employeeId, int userType, int? userId, string hirarchyCode = "");
        int? GetEmployeeTypeForClient(int employeeId, int userType, int? userId,string connection);

        int? GetEmployeeTypeAcadmicSection(int employeeId, int userType, int? userId, int assignmentCode);

        int? GetEmployeeTypeBySection(int userType, int? userId, string sectionCode, string connection);

        SecurityUser GetEmployeeTargetByUser(int? userId);
        SecurityUser GetEmployeeTargetByUser(int? userId, string connection);

        Employee GetEmployeeTargetByEmployee(int? employeeTypeId);

        Employee GetEmployeeTargetByEmployee(int? employeeTypeId, string connection);

        EmployeeInfo GetEmployeeInfo(int employeeId, string connection);
        EmployeeInfo GetEmployeeInfo(int employeeId, Languages LanguageId);

        DateTime? GetEmployeeHiringDate(int employeeId);

        bool? GetEmployeeGender(int employeeId);

        List<Employee> GetEmployeesByReplacementEmployeeCode(List<int> rplacementEmployeeCode);
        string GetEmpInfoByVacReplacement(int? empCode, byte vacEmployeeReplacementType);

        /// <summary>
        /// The country and location-mandatory arguments are passed alongside the search model and
        /// shape the candidate list.
        /// </summary>
        List<Employee> GetEmployeesReplacement(EmployeeSearch employeeSearch, string country, bool isLocationMandatory);

        List<Employee> GetEmployeesGuarantor(EmployeeSearch employeeSearch, string country, bool isByLocation, bool isLocationMandatory);
        List<byte> GetEmpLocations(int empCode,byte empLocation,bool isLocationMandatory);

        List<SalaryItem> GetEmployeeSalaryDetails(int? empCode, Languages LanguageId);

        string GetEmpInfoByWFGuarantor(int? empCode, byte EmpGuarantorType);

        string GetEmployeeSectionCode(int employeeId);

        double GetEmployeeOverMinutes(int employeeCode, DateTime attendanceDate, int startPeriod);

        /// <summary>
        /// Returns the minutes as a string and reports the overtime end and shift code through out
        /// parameters; the out parameters are what let this overload share its inputs with the one
        /// below.
        /// </summary>
        string GetEmployeeOverTimeMinutes(int employeeCode, DateTime attendanceDate, int startPeriod, out string overTimeTo, out int ShiftCode);

        /// <summary>
        /// Same inputs as the overload above, but the results come back together in one
        /// EmployeeOverTimeAttandace object instead of out parameters.
        /// </summary>
        EmployeeOverTimeAttandace GetEmployeeOverTimeMinutes(int employeeCode, DateTime attendanceDate, int startPeriod);

        bool CheckDayOff(int employeeCode, DateTime overtimedate);

        bool CheckDayOffAttendance(int employeeCode, DateTime attendanceDate, int startPeriod);

        bool CheckHoliday(DateTime overtimedate);

        int? GetEmployeeTypeBySection(int userType, int? userId, string sectionCode);

        /// <summary>
        /// Work minutes come back as a double, and the actual in and out times come back as strings
        /// through out parameters.
        /// </summary>
        double GetEmployeeWorkMinutes(int employeeCode, DateTime attendanceDate, int startPeriod , out string acTimeIn, out string acTimeOut);

        Employee GetEmployeeName(int employeeId);
        EmployeeInfo GetEmployeeInfoForPromotionRequest(int employeeId, Languages LanguageId);

        EmployeeInfo GetDetailsEmployee(int employeeCode, Languages LanguageId);
        byte? GetEmployeeLevelCode(int employeeCode);
    }
}
