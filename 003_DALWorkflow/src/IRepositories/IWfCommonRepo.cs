/*
 * Declares one disposable data-access contract for the workflow layer's shared lookups and checks:
 * vacation, penalty, bonus and fingerprint types, organisation structure by branch, section,
 * position and department, employee queries scoped by security user and location, approval track
 * resolution, monthly vacation balances, email and mobile templates, config parameters and request
 * files. Several results feed other members, as a VacationDue fetched per year and employee is the
 * input to most per-month balance queries. The interface extends IDisposable, so holders of an
 * implementation can release it with Dispose or a using block.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.Entities.RecruitRequests;

using DAL.Workflow.Models;

namespace DAL.Workflow.IRepositories
{
    public interface IWfCommonRepo : IDisposable
    {
        List<Academic_TrackType> GetAcademicTrackType(int employeeCode, int requestType);

        /// <summary>
        /// Results depend on the request date as well as on employee and request type;
        /// GetAssignmentForEmployee below then takes one subContractGroupCode at a time.
        /// </summary>
        List<SubContractGroup> GetSubContractGroupForEmployee(int employeeId, int requestTypeId, DateTime requestDate);

        List<EmployeesSubContract> GetAssignmentForEmployee(int employeeId, int subContractGroupCode);

        Section GetSectionByCode(string sectionCode);

        List<TimePermissionsKind> GetTimePermissionsKind();

        List<TimePermissionsType> GetTimePermissionsType();

        List<TimePermissionsType> GetPermissionTypesByPayrollConfig();

        List<InsteadOFTimeSign> GetInsteadTimeSign();

        List<PartShift> GetPartShift();
        
        List<MissionPlace> GetMissionPlace();

        List<VacationType> GetVacationType();

        List<FingerPrintType> GetFingerPrintType();

        FingerPrintType GetFingerPrintTypeById(int id);

        List<BonusType> GetBonusTypes();
        /// <summary>
        /// Returns a single int rather than a list, unlike the neighbouring bonus type queries.
        /// </summary>
        int GetBonusTypesRelatedToAppraisal();
        BonusType GetBonusTypeByCode(int id);

        List<PenaltiesList> GetPenaltiesList();

        /// <summary>
        /// Penalty lists are keyed by short here, and vacation types by byte further down, so
        /// callers holding an int id must narrow it first.
        /// </summary>
        PenaltiesList GetPenaltiesListById(short id);

        List<PenaltyCategories> GetPenaltyCategories();

        List<Penalties> GetPenalties();

        List<Employee> GetEmployeesNotActice(int securityUserCode, string country, bool isLocationMandatory);

        Employee GetEmployeeByUserCode(int securityUserCode);

        int GetEmployeeCodeByUserCode(int securityUserCode);

        List<GeneralTypes> GetGeneralType();

        VacationType GetVacationTypeById(byte id);

        /// <summary>
        /// Chains with its neighbours: GetVacationCollectCode takes a byte type id and returns a
        /// byte collect code, this takes that code and returns a byte list, and
        /// GetVacationTypesByIdz accepts such a list.
        /// </summary>
        List<byte> GetVacationTypeCodsByVacationCollectCode(byte vacationCollectCode);

        List<VacationType> GetVacationTypesByIdz(List<byte> idZ);

        byte GetVacationCollectCode(byte id);

        int GetClosingYear();
        /// <summary>
        /// Takes the year as a parameter, so the int result of GetClosingYear can be passed
        /// straight in.
        /// </summary>
        int GetClosingMonth(int closingYear);

        List<Position> GetPositionsByBranch(int branchId);

        List<Section> GetSectionsByBranch(int branchId, string departmentCode);

        List<Department> GetDepartmentsByBranch(int branchId);

        List<WfTrack> GetBranchTrack(int branchId, int requestTypeId);

        /// <summary>
        /// The track lookup has three forms: the full WfEmployeeTrack, its int code, and an int
        /// code by levels whose isOverloadBudget flag defaults to false when omitted.
        /// </summary>
        WfEmployeeTrack GetEmployeeTrack(int employeeId, int requestTypeId);
        int GetEmployeeTrackCode(int employeeId, int requestTypeId);
        int GetEmployeeTrackCodeByLevels(int employeeId, int requestTypeId, bool isOverloadBudget = false);

        bool CheckEmployeeTrack(int employeeId, int requestTypeId, int trackId);

        bool CheckIsValidTrack(int employeeId, int requestTypeId, int trackId);

        /// <summary>
        /// The overload with vacationTypeId adds one int to the same three arguments; other callers
        /// use the three-argument form.
        /// </summary>
        bool RequestDateIsValid(DateTime requestDate, DateTime dateAdded,int requestTypeId);
        bool RequestDateIsValid(DateTime requestDate, DateTime dateAdded, int requestTypeId, int vacationTypeId);

        /// <summary>
        /// Takes the request date twice, as a DateTime and as a Hijri date string, along with
        /// employee code and vacation type.
        /// </summary>
        double GetEmployeeVacationBalanceSeperated(int employeeCode, DateTime requestDate,string requestDateHijri, int vacationType);
        List<Employee> GetEmployees(int employeeCode);


        List<Employee> GetEmployeesByUserCode(int securityUserCode);

        /// <summary>
        /// The employee search methods take an isLocationMandatory flag, and the user-scoped ones
        /// also a security user code; GetAllEmployeesByLocation has the flag but no user code.
        /// </summary>
        List<Employee> GetEmployeesByUserSearch(EmployeeSearch search, bool isLocationMandatory,int securityUserCode);


        List<Employee> GetAllEmployeesByLocation(EmployeeSearch search, bool isLocationMandatory);


        List<Employee> GetEmployeesFullOptionByUserCode(int securityUserCode);

        List<Employee> GetEmployeesFullOptionByUserCodeSearch(EmployeeSearch search, bool isLocationMandatory,int securityUserCode);

        List<Division> GetDivisionByCods(List<string> divisionsCods);

        List<Division> GetAllDivision();

        List<EmployeeLaborOffice> GetAllEmployeeLaborOffices();
        Division GetDivision(string divisionsCods);

        List<Position> GetPositionByCods(List<string> PositionsCods);

        List<Section> GetSectionByCodes(List<string> sectionCodes);

        List<Department> GetDepartmentByCodes(List<string> departmentCodes);

        /// <summary>
        /// Level and general type codes are nullable and optional, so a call with only
        /// templateTypeCode passes null for both.
        /// </summary>
        EmailTemplate GetEmailTemplate(int templateTypeCode, byte? levelCode = null, byte? generalTypeCode = null);

        EmailTemplate GetEmailTemplateByCode(int EmailTemplateCode);

        WfRequestType GetRequestType(int RequestTypeCode);

        List<WfRequestType> GetRequestTypes();

        /// <summary>
        /// The VacationDue returned here, per year and employee, is what the per-month balance,
        /// consumed and discount queries below take together with a month.
        /// </summary>
        VacationDue GetEmployeeVacationDue(int year, int employeeCode);

        double GetAnnualBalanceByMonth(int month, VacationDue vacationDue);

        double GetDayoffBalanceByMonth(int month, VacationDue vacationDue);

        double GetAnnualByMonth(int month, VacationDue vacationDue);

        double GetConsumeAnnualByMonth(int month, VacationDue vacationDue);

        double GetDiscountAnnualByMonth(int month, VacationDue vacationDue);

        bool CheckSignatureRefusedComentMandatory(int requestTypeId);
        bool CheckSignatureApprovedComentMandatory(int requestTypeId);

        double GetDayoffByMonth(int month, VacationDue vacationDue);

        double GetConsumeDayoffByMonth(int month, VacationDue vacationDue);

        double GetDiscountDayoffByMonth(int month, VacationDue vacationDue);

        double GetHolidayBalanceByMonth(int month, VacationDue vacationDue);

        /// <summary>
        /// Unlike the surrounding month queries, this one takes a DateTime and no VacationDue.
        /// </summary>
        double GetHolidayByMonth(DateTime vacationToDate);

        double GetFourthBalanceByMonth(int month, VacationDue vacationDue);

        double GetFourthByMonth(int month, VacationDue vacationDue);

        double GetConsumeFourthByMonth(int month, VacationDue vacationDue);

        double GetDiscountFourthByMonth(int month, VacationDue vacationDue);

        List<ConfigParameter> GetConfigParameterByConfigCategory(int configCategoryCode);

        List<ConfigParameter> GetConfigParameterByConfigKeyListString(string configKey);

        /// <summary>
        /// The vacation code is nullable; both this and the code-only variant take the same three
        /// arguments.
        /// </summary>
        WfOtherEmployeeTrack GetVacationEmployeeTrack(int employeeId, int requestTypeId, byte? vacationCode);
        int GetVacationEmployeeTrackCode(int employeeId, int requestTypeId, byte? vacationCode);

        List<VacationType> GetVacationTypesByTime();

        VacationType GetVacationTypeInfo(int id);

        Position GetEmployeePosition(int empCode);

        Position GetPositionByCode(string positionCode);
        /// <summary>
        /// Position, department and section lookups by code each have an overload taking an extra
        /// conn string, alongside forms without it.
        /// </summary>
        Position GetPositionByCode(string positionCode, string conn);
        Department GetDepartmentByCode(string departmentCode, string conn);
        Department GetDepartmentByCode(string departmentCode);
        Section GetSectionByCode(string sectionCode, string conn);

        List<int> GetReplacementEmployeeCode(int employeeCode);

        bool CheckAuthorization(int userCode, int privilegeCode);

        List<CostCenter> GetCostCenter();

        CostCenter GetCostCenterbyCostCenter(string costCenter);

        Lookup GetCostCenterById(string costCenter);

        /// <summary>
        /// Returns the begin date and hands back the end date through the out parameter; the only
        /// input is the int srchPeriod.
        /// </summary>
        DateTime DtBeginDate(out DateTime dtEndDate, int srchPeriod);

        List<Bank> GetBank();

        List<MaritalStatus> GetMaritalStatus();

        List<PenaltiesList> PenaltiesList();

        List<EmployeeInfo> GetEmployeeOldData(List<int> employeeIdz);

        List<PromotionReasons> GetPromotionResons();

        List<Section> GetUserSectionsByLocation(int userSections, byte locationCode);

        List<DateTime> GetHolidaysForVacation(DateTime fromDate, DateTime toDate);

        List<int> GetDayoffForEmp(int employeeId);

       List<string> GetUserSectionsBysecurityUser(int securityUserCode, byte locationCode);

        List<string> GetUserSections(int securityUserCode);

        List<Position> GetPositionsBySection(string sectionCode);

        List<Levels> GetLevel(byte? LevelCode);

        Section GetSection(string SectionCode);

        Position GetPosition(string PositionCode);

        List<Location> GetLocation(byte? LocationCode);

        /// <summary>
        /// Returns the location code as a byte and the employee code through out empCode, so one
        /// call yields both for a user.
        /// </summary>
        byte GetLocationCodeByUserCode(int userCode, out int empCode);
      
        /// <summary>
        /// Takes a list of byte location codes rather than a user code.
        /// </summary>
        List<Location> GetLocationByUserCode(List<byte> LocationCode);

        List<Location> GetLocations();

        List<Levels> GetLevels();

        Levels GetLevelByCode(byte? LevelCode);

        List<Basis> GetAllBands();

        /// <summary>
        /// The edit form takes only a nullable request code, while the add form also needs a
        /// position code.
        /// </summary>
        List<PromotionRequestCondition> GetPromotionPositionConditionEdit(int? promotionRequestCode);

        List<PositionCondition> GetPromotionPositionConditionAdd(string positionCode, int? promotionRequestCode);

        List<FactorType> GetFactorTypes();

        FactorType GetFactorTypeById(int factorTypeCode);

        List<Nationality> GetNationality();

        List<Establishment> GetEstablishment();

        ShiftType GetShiftsType(int ShiftCode);

        MaintenanceType GetMaintenanceTypeById(int? MaintenanceTypeCode);

        List<MaintenanceType> GetMaintenanceType();

        List<Direction> GetDirections();

        List<RelativeType> GetRelativeType();

        RelativeType GetRelativeTypeByCode(int relativeTypeCode);

        List<VehicleType> GetVehicleTypes();

        List<EmailNotificationLog> GetGetEmailNotificationLog();
        List<Airlines> GetAirline();
        List<SecurityPrivilege> GetWorkFlowPrivilage();
        List<Position> GetAllPositions();

        List<Section> GetSectionUsersByCode(string sectionCode);

        List<Rec_JobType> GetJobTypes();

        List<Currency> GetCurrencies();

        List<RecommendationType> GetRecommendationType();

        List<AirTicketCondition> GetAirTicketCondition();
        /// <summary>
        /// Returns int?, so a caller has to handle null; GetOtherEmployeeTrack below does the same.
        /// </summary>
        int? GetAirlineEmplyee(int employeeCode);

        List<int> GetHRStatusCodes();

        List<HRStatus> GetHRStatus();

        int? GetOtherEmployeeTrack(int employeeId, int requestTypeId, int otherCode);

        int GetEmployeeTrackOverLoadBudget(int employeeId, int requestTypeId);

        List<EmployeeGrades> GetEmployeeGrade();

        List<WF_NewJobRequestCondition> GetNewJobRequestCondition(int? masterRequestCode);

        List<Condition> GetCondition(List<int> conditionCodes, int? masterRequestCode);

        List<ConditionCategory> GetAllConditionCategory();

        /// <summary>
        /// Returns a bool and reports an int status through the out parameter, computed from a
        /// position code and a total salary.
        /// </summary>
        bool CheckPositionIsOverloadBudget(string positionCode, double totalSalary, out int status);

        MobileNotificationTemplate GetTemplateByNotificationTypeForRequest(int notificationType, int requestTypeCode);

        /// <summary>
        /// Request files are addressed by a double request id together with the request type code;
        /// AddRequestsFiles takes a whole list in one call.
        /// </summary>
        void RemoveOldRequestsFiles(double id, int requestTypeCode);

        void AddRequestsFiles(List<RequestsFile> requestsFiles);

        List<RequestsFile> GetRequestsFiles(double requestId, int requestTypeCode);
    }
}
