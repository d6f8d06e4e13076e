/*
 * Read-only lookups over reference data for workflow requests. Most methods return a whole table
 * through All<T>. Others filter one table by a code, a list of codes or a nullable code, and a few
 * filter through navigations. The ByBranch methods and the overloads that take conn run
 * hand-written SQL through Query<T> against the database of a connection string rather than
 * _context, so they do not see changes pending on the context.
 */
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;

namespace DAL.Workflow.Repositories
{
    public partial class WfCommonRepo
    {
        /// <summary>
        /// Loads every row of the table with no includes, so navigation properties stay unloaded,
        /// and each call reads the full table again.
        /// </summary>
        private List<T> All<T>() where T : class
        {
            return _context.Set<T>().ToList();
        }

        public List<Academic_TrackType> GetAcademicTrackType(int employeeCode, int requestType) => All<Academic_TrackType>();

        public List<SubContractGroup> GetSubContractGroupForEmployee(int employeeId, int requestTypeId, System.DateTime requestDate)
        {
            // Returns the groups linked to the request type through WfRequestTypeSubContractGroups
            // rows; Any becomes an EXISTS subquery.
            return _context.Set<SubContractGroup>().Where(p => p.WfRequestTypeSubContractGroups.Any(g => g.RequestTypeId == requestTypeId)).ToList();
        }

        /// <summary>The contracts of the group that the employee holds through an assignment.</summary>
        public List<EmployeesSubContract> GetAssignmentForEmployee(int employeeId, int subContractGroupCode)
        {
            // Both conditions must hold: the contract belongs to the group, and at least one of
            // its assignment requests belongs to the employee.
            return _context.Set<EmployeesSubContract>()
                .Where(p => p.SubContractGroupCode == subContractGroupCode && p.AssignmentRequestNavigations.Any(a => a.MasterRequestCodeNavigation.EmployeeCode == employeeId))
                .ToList();
        }

        public List<TimePermissionsKind> GetTimePermissionsKind() => All<TimePermissionsKind>();

        public List<TimePermissionsType> GetTimePermissionsType() => All<TimePermissionsType>();

        /// <summary>The permission types that affect a vacation balance in payroll.</summary>
        public List<TimePermissionsType> GetPermissionTypesByPayrollConfig()
        {
            // Types with a null or zero VacationAffectionCode are left out. Example: among types
            // with codes null, 0 and 2, only the type with 2 is kept.
            return _context.Set<TimePermissionsType>().Where(p => p.VacationAffectionCode != null && p.VacationAffectionCode > 0).ToList();
        }

        public List<InsteadOFTimeSign> GetInsteadTimeSign() => All<InsteadOFTimeSign>();

        public List<PartShift> GetPartShift() => All<PartShift>();

        public List<MissionPlace> GetMissionPlace() => All<MissionPlace>();

        public List<VacationType> GetVacationType() => All<VacationType>();

        public List<FingerPrintType> GetFingerPrintType() => All<FingerPrintType>();

        public FingerPrintType GetFingerPrintTypeById(int id)
        {
            return _context.Set<FingerPrintType>().FirstOrDefault(p => p.FingerPrintTypeCode == id);
        }

        public List<BonusType> GetBonusTypes() => All<BonusType>();

        /// <summary>The bonus type that requests coming from appraisal use.</summary>
        public int GetBonusTypesRelatedToAppraisal()
        {
            // Returns 0 when no appraisal bonus request exists; with several, no order is given,
            // so whichever row the database returns first decides.
            return _context.Set<BonusesRequest>().Where(p => p.IsFromAppraisal).Select(p => p.BonusTypeCode).FirstOrDefault();
        }

        public BonusType GetBonusTypeByCode(int id)
        {
            // The bonus type comes with its BonusTypePenaltyNavigations loaded.
            return _context.Set<BonusType>().Include(p => p.BonusTypePenaltyNavigations).FirstOrDefault(p => p.BonusTypeCode == id);
        }

        public List<PenaltiesList> GetPenaltiesList() => All<PenaltiesList>();

        public List<PenaltiesList> PenaltiesList() => All<PenaltiesList>();

        public PenaltiesList GetPenaltiesListById(short id)
        {
            return _context.Set<PenaltiesList>().FirstOrDefault(p => p.PenaltyCode == id);
        }

        public List<PenaltyCategories> GetPenaltyCategories() => All<PenaltyCategories>();

        /// <summary>The penalties given to employees: their approved penalty requests.</summary>
        public List<Penalties> GetPenalties()
        {
            // The enum is cast to byte to match the column, and the projection runs in SQL, so
            // only these three values are read per row.
            return _context.Set<PenaltyRequest>().Where(p => p.DepartmentApproval == (byte)DepartmentApproval.Approved)
                .Select(p => new Penalties { PenaltyCode = p.PenaltyCode, EmployeeCode = p.EmployeeCode, Date = p.PenaltyDate })
                .ToList();
        }

        public List<GeneralTypes> GetGeneralType() => All<GeneralTypes>();

        public List<Position> GetPositionsByBranch(int branchId)
        {
            // Reads the database of the branch's connection string rather than _context.
            return Query<Position>(ConnectionManager.GetConnectionStringByBranch(branchId), "SELECT PositionCode, Name, ArabicName FROM Positions", null);
        }

        public List<Section> GetSectionsByBranch(int branchId, string departmentCode)
        {
            // A null departmentCode makes the WHERE true for every row, so all sections come back;
            // "D1" returns only the sections of D1.
            return Query<Section>(ConnectionManager.GetConnectionStringByBranch(branchId),
                "SELECT SectionCode, Name, ArabicName, DepartmentCode, ManagerCode FROM Sections WHERE @DepartmentCode IS NULL OR DepartmentCode = @DepartmentCode",
                new { DepartmentCode = departmentCode });
        }

        public List<Department> GetDepartmentsByBranch(int branchId)
        {
            return Query<Department>(ConnectionManager.GetConnectionStringByBranch(branchId), "SELECT DepartmentCode, Name, ArabicName, DivisionCode FROM Departments", null);
        }

        public List<WfTrack> GetBranchTrack(int branchId, int requestTypeId)
        {
            // Returns the tracks of the request type from the branch database, with every column
            // selected.
            return Query<WfTrack>(ConnectionManager.GetConnectionStringByBranch(branchId), "SELECT * FROM WF_Track WHERE RequestTypeId = @RequestTypeId", new { RequestTypeId = requestTypeId });
        }

        public List<Division> GetDivisionByCods(List<string> divisionsCods)
        {
            // Contains becomes an IN clause, so an empty list matches nothing.
            return _context.Set<Division>().Where(p => divisionsCods.Contains(p.DivisionCode)).ToList();
        }

        public List<Division> GetAllDivision() => All<Division>();

        public Division GetDivision(string divisionsCods)
        {
            return _context.Set<Division>().FirstOrDefault(p => p.DivisionCode == divisionsCods);
        }

        public List<EmployeeLaborOffice> GetAllEmployeeLaborOffices() => All<EmployeeLaborOffice>();

        public List<Position> GetPositionByCods(List<string> PositionsCods)
        {
            // Uses the same IN filter on position codes; codes with no position are simply absent
            // from the result.
            return _context.Set<Position>().Where(p => PositionsCods.Contains(p.PositionCode)).ToList();
        }

        public List<Section> GetSectionByCodes(List<string> sectionCodes)
        {
            return _context.Set<Section>().Where(p => sectionCodes.Contains(p.SectionCode)).ToList();
        }

        public List<Department> GetDepartmentByCodes(List<string> departmentCodes)
        {
            return _context.Set<Department>().Where(p => departmentCodes.Contains(p.DepartmentCode)).ToList();
        }

        public Position GetPositionByCode(string positionCode)
        {
            return _context.Set<Position>().FirstOrDefault(p => p.PositionCode == positionCode);
        }

        public Position GetPositionByCode(string positionCode, string conn)
        {
            // Each conn overload reads another database by connection string and takes the first
            // match, or null when none exists.
            return Query<Position>(conn, "SELECT PositionCode, Name, ArabicName FROM Positions WHERE PositionCode = @Code", new { Code = positionCode }).FirstOrDefault();
        }

        public Department GetDepartmentByCode(string departmentCode)
        {
            return _context.Set<Department>().FirstOrDefault(p => p.DepartmentCode == departmentCode);
        }

        public Department GetDepartmentByCode(string departmentCode, string conn)
        {
            return Query<Department>(conn, "SELECT DepartmentCode, Name, ArabicName, DivisionCode FROM Departments WHERE DepartmentCode = @Code", new { Code = departmentCode }).FirstOrDefault();
        }

        public Section GetSectionByCode(string sectionCode)
        {
            // The section comes with its department loaded; the conn overload below does not load
            // it.
            return _context.Set<Section>().Include(p => p.DepartmentCodeNavigation).FirstOrDefault(p => p.SectionCode == sectionCode);
        }

        public Section GetSectionByCode(string sectionCode, string conn)
        {
            return Query<Section>(conn, "SELECT SectionCode, Name, ArabicName, DepartmentCode, ManagerCode FROM Sections WHERE SectionCode = @Code", new { Code = sectionCode }).FirstOrDefault();
        }

        /// <summary>
        /// Both wrappers call the context overloads, not the connection-string ones.
        /// </summary>
        public Section GetSection(string SectionCode) => GetSectionByCode(SectionCode);

        public Position GetPosition(string PositionCode) => GetPositionByCode(PositionCode);

        public List<Section> GetSectionUsersByCode(string sectionCode)
        {
            // Returns the Section rows with that code as a list, with no navigations loaded.
            return _context.Set<Section>().Where(p => p.SectionCode == sectionCode).ToList();
        }

        public List<Position> GetPositionsBySection(string sectionCode)
        {
            // The codes query is not run on its own but becomes a subquery of the next one. In one
            // round trip, each position held by an employee of the section comes back once, even
            // when several employees share it.
            var codes = _context.Employees.Where(p => p.SectionCode == sectionCode).Select(p => p.PositionCode);
            return _context.Set<Position>().Where(p => codes.Contains(p.PositionCode)).ToList();
        }

        public List<Position> GetAllPositions() => All<Position>();

        public List<CostCenter> GetCostCenter() => All<CostCenter>();

        public CostCenter GetCostCenterbyCostCenter(string costCenter)
        {
            // Matches on CostCenter1 and returns null when none matches.
            return _context.Set<CostCenter>().FirstOrDefault(p => p.CostCenter1 == costCenter);
        }

        public Lookup GetCostCenterById(string costCenter)
        {
            // Only the two names are selected into a Lookup, and null is returned when no cost
            // center matches.
            return _context.Set<CostCenter>().Where(p => p.CostCenter1 == costCenter)
                .Select(p => new Lookup { LookupName = p.Name, LookupNameAr = p.Arabic_Name }).FirstOrDefault();
        }

        public List<Bank> GetBank() => All<Bank>();

        public List<MaritalStatus> GetMaritalStatus() => All<MaritalStatus>();

        public List<PromotionReasons> GetPromotionResons() => All<PromotionReasons>();

        public List<Levels> GetLevel(byte? LevelCode)
        {
            // A null LevelCode returns every level; a value returns just that level.
            return _context.Set<Levels>().Where(p => LevelCode == null || p.LevelCode == LevelCode).ToList();
        }

        public List<Levels> GetLevels() => All<Levels>();

        public Levels GetLevelByCode(byte? LevelCode)
        {
            return _context.Set<Levels>().FirstOrDefault(p => p.LevelCode == LevelCode);
        }

        public List<Location> GetLocation(byte? LocationCode)
        {
            // Follows the same pattern: null gives all locations, and a value gives just one.
            return _context.Set<Location>().Where(p => LocationCode == null || p.LocationCode == LocationCode).ToList();
        }

        public List<Location> GetLocationByUserCode(List<byte> LocationCode)
        {
            // Contains on the byte list becomes an IN clause, so an empty list gives no locations.
            return _context.Set<Location>().Where(p => LocationCode.Contains(p.LocationCode)).ToList();
        }

        public List<Location> GetLocations() => All<Location>();

        public List<Basis> GetAllBands() => All<Basis>();

        public List<PromotionRequestCondition> GetPromotionPositionConditionEdit(int? promotionRequestCode)
        {
            // Returns the saved conditions of the promotion request, each with its position
            // condition and that condition's Condition loaded.
            return _context.Set<PromotionRequestCondition>().Include(p => p.PositionConditionCodeNavgation).ThenInclude(p => p.ConditionCodeNavgation)
                .Where(p => p.PromotionRequestCode == promotionRequestCode).ToList();
        }

        /// <summary>The position's conditions, less those already saved on the promotion request.</summary>
        public List<PositionCondition> GetPromotionPositionConditionAdd(string positionCode, int? promotionRequestCode)
        {
            // saved stays a query and becomes a NOT IN subquery. Example: position P has
            // conditions 1, 2 and 3 and the request saved 2, so 1 and 3 come back.
            var saved = _context.Set<PromotionRequestCondition>().Where(p => p.PromotionRequestCode == promotionRequestCode).Select(p => p.PositionConditionCode);
            return _context.Set<PositionCondition>().Include(p => p.ConditionCodeNavgation)
                .Where(p => p.PositionCode == positionCode && !saved.Contains(p.PositionConditionCode)).ToList();
        }

        public List<FactorType> GetFactorTypes() => All<FactorType>();

        public FactorType GetFactorTypeById(int factorTypeCode)
        {
            return _context.Set<FactorType>().FirstOrDefault(p => p.FactorTypeCode == factorTypeCode);
        }

        public List<Nationality> GetNationality() => All<Nationality>();

        public List<Establishment> GetEstablishment() => All<Establishment>();

        public ShiftType GetShiftsType(int ShiftCode)
        {
            return _context.Set<ShiftType>().FirstOrDefault(p => p.ShiftCode == ShiftCode);
        }

        public MaintenanceType GetMaintenanceTypeById(int? MaintenanceTypeCode)
        {
            return _context.Set<MaintenanceType>().FirstOrDefault(p => p.MaintenanceTypeCode == MaintenanceTypeCode);
        }

        public List<MaintenanceType> GetMaintenanceType() => All<MaintenanceType>();

        public List<Direction> GetDirections() => All<Direction>();

        public List<RelativeType> GetRelativeType() => All<RelativeType>();

        public RelativeType GetRelativeTypeByCode(int relativeTypeCode)
        {
            return _context.Set<RelativeType>().FirstOrDefault(p => p.RelativeTypeCode == relativeTypeCode);
        }

        public List<VehicleType> GetVehicleTypes() => All<VehicleType>();

        public List<EmailNotificationLog> GetGetEmailNotificationLog() => All<EmailNotificationLog>();

        public List<Airlines> GetAirline() => All<Airlines>();

        public List<SecurityPrivilege> GetWorkFlowPrivilage() => All<SecurityPrivilege>();

        public List<Rec_JobType> GetJobTypes() => All<Rec_JobType>();

        public List<Currency> GetCurrencies() => All<Currency>();

        public List<RecommendationType> GetRecommendationType() => All<RecommendationType>();

        public List<AirTicketCondition> GetAirTicketCondition() => All<AirTicketCondition>();

        public List<int> GetHRStatusCodes()
        {
            // Only the codes are selected, not whole status rows.
            return _context.Set<HRStatus>().Select(p => p.HRStatusCode).ToList();
        }

        public List<HRStatus> GetHRStatus() => All<HRStatus>();

        public List<EmployeeGrades> GetEmployeeGrade() => All<EmployeeGrades>();

        public List<WF_NewJobRequestCondition> GetNewJobRequestCondition(int? masterRequestCode)
        {
            // Loads the conditions with their Condition, but not its category.
            return _context.Set<WF_NewJobRequestCondition>().Include(p => p.ConditionCodeNavigation)
                .Where(p => p.MasterRequestCode == masterRequestCode).ToList();
        }

        /// <summary>The given conditions, or when none are given those saved on the request.</summary>
        public List<Condition> GetCondition(List<int> conditionCodes, int? masterRequestCode)
        {
            // Example: codes [4, 5] return conditions 4 and 5. A null or empty list uses the
            // request's saved codes, which are materialized first and then sent as an IN list;
            // each result comes with its category loaded.
            var codes = conditionCodes != null && conditionCodes.Count > 0
                ? conditionCodes
                : _context.Set<WF_NewJobRequestCondition>().Where(p => p.MasterRequestCode == masterRequestCode).Select(p => p.ConditionCode).ToList();
            return _context.Set<Condition>().Include(p => p.ConditionCategoryCodeNavgation).Where(p => codes.Contains(p.ConditionCode)).ToList();
        }

        public List<ConditionCategory> GetAllConditionCategory() => All<ConditionCategory>();
    }
}
