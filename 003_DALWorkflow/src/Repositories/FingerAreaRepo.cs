/*
 * Reads and writes finger-area check-point data. Each call uses a new connection built from
 * ConnectionManager's branch connection string, or from its payroll string for the payroll copy.
 * Visible areas are loaded together with their points. Check-point logs are added, re-pointed to
 * another area, and listed either by employee and section or as punches outside any area. A log
 * that carries an area is also copied into the payroll punch table. Mobile device rows are looked
 * up, counted and inserted, and EmployeeFingerArea decides which areas apply to an employee. The
 * WorkflowContext is the only shared state, and only Dispose uses it.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using System.Linq;
using DAL.Workflow.ApplicationContext;
using DALTATO.Dapper;
using System.Data.SqlClient;
using Dapper;
using System.Text;

namespace DAL.Workflow.Repositories
{
    public class FingerAreaRepo : IFingerAreaRepo
    {
        /// <summary>
        /// Held only so Dispose can release it; it is set to null afterwards, so a second Dispose
        /// call does nothing.
        /// </summary>
        private WorkflowContext _context;

        public FingerAreaRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Standard dispose pattern: the virtual overload does the work, and finalization is
        /// suppressed so no finalizer pass runs it again.
        /// </summary>
        public void Dispose()
        {

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When disposing is false (the finalizer path), the managed context is left alone; the
        /// null check makes repeated calls no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            if (_context == null)
                return;

            _context.Dispose();
            _context = null;
        }

        /// <summary>
        /// Runs one query for the visible areas, then one query per area on the same open
        /// connection to fill FingerAreaPoints, so five visible areas cost six round trips.
        /// </summary>
        public List<FingerAreaModel> GetFingerArea()
        {

            using (var connection = new SqlConnection(ConnectionManager.BranchConnectionString))
            {

                string sql = "SELECT * FROM [dbo].[FingerArea] WHERE IsVisible=1";
                var query = connection.Query<FingerAreaModel>(sql).ToList();
                query.ForEach(fingerArea => {
                             sql = string.Format("SELECT * FROM [dbo].[FingerAreaPoint] WHERE FingerAreaCode = {0}", fingerArea.FingerAreaCode);
                              fingerArea.FingerAreaPoints= connection.Query<FingerAreaPointModel>(sql).ToList();

                             });
                return query.ToList();
            }
        }
         

        /// <summary>
        /// Any exception gives false, but a missing log code also gives true, because the affected
        /// row count is never checked.
        /// </summary>
        public bool EditFingerAreaCheckPointLogModel(FingerAreaCheckPointLogModel model)
        {
            try
            {
                using (var connection = new SqlConnection(ConnectionManager.BranchConnectionString))
                {

                    string sql = string.Format("UPDATE FingerAreaCheckPointLogs set FingerAreaCode= {0}  WHERE FingerAreaCheckPointLogCode= {1} ",
                        model.FingerAreaCode, model.FingerAreaCheckPointLogCode);
                    // Dapper buffers Query results by default, so the UPDATE runs inside this call
                    // even though the returned sequence is unused.
                    var query = connection.Query<FingerAreaPointModel>(sql);
                    return true;
                }
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        /// <summary>
        /// The VALUES list has no column names, so the table's column order must be EmployeeCode,
        /// DirectionType, CheckDateTime, DeviceMacAddress, FingerAreaCode, Latitude, Longitude. The
        /// dictionary order does not matter because parameters bind by name. The return value is
        /// the first insert's row count only.
        /// </summary>
        public int AddFingerAreaCheckPointLogModel(FingerAreaCheckPointLogModel model)
        {
            string sql = "INSERT INTO FingerAreaCheckPointLogs VALUES (@EmployeeCode,@DirectionType,@CheckDateTime,@DeviceMacAddress,@FingerAreaCode," +
                "@Latitude,@Longitude)";
            int affectedRow = DapperDataLayer.Execute(ConnectionManager.BranchConnectionString, sql, new Dictionary<string, object>()
            {
                {"EmployeeCode",model.EmployeeCode},
                {"DirectionType",model.DirectionType},
                {"CheckDateTime",model.CheckDateTime },
                {"DeviceMacAddress",model.DeviceMacAddress },
                {"FingerAreaCode",model.FingerAreaCode },
                {"Longitude",model.Longitude},
                {"Latitude",model.Latitude}

            });
            // Only a single inserted row that carries an area is copied to payroll. Punches with a
            // null FingerAreaCode stay only in the log table, which is what
            // GetEmployeeFingerPrintOutSideArea lists.
            if (affectedRow == 1)
            {
                if (model.FingerAreaCode != null)
                {
                    sql = "INSERT INTO TimeCheckInOutPureData(EmployeeCode,MyDate,CHECKTIMEText,MyTime,MachineNumber,InOut,AddBy,MDT) " +
                        "VALUES (@EmployeeCode,@MyDate,@CHECKTIMEText,@MyTime,@MachineNumber,@InOut,@AddBy,@MDT)";
                    // This insert uses a different connection string and no shared transaction,
                    // and its count is ignored. If it throws, the exception reaches the caller
                    // after the log row is already stored. MyDate is midnight of the check day,
                    // CHECKTIMEText is day/month/year with 24-hour time, MyTime is the time part,
                    // InOut is DirectionType's ToString text, and MDT is the server's local time
                    // at insert.
                    DapperDataLayer.Execute(ConnectionManager.PayrollConnectionString, sql, new Dictionary<string, object>()
                {
                    {"EmployeeCode",model.EmployeeCode},
                    {"MyDate",model.CheckDateTime.Date},
                    {"CHECKTIMEText",model.CheckDateTime.ToString("dd/MM/yyyy HH:mm:ss")},
                    {"MyTime",model.CheckDateTime.ToString("HH:mm:ss") },
                    {"MachineNumber","0" },
                    {"InOut",model.DirectionType.ToString() },
                    {"AddBy","GPS" },
                    {"MDT",DateTime.Now}

                    });
                }
            }
            return affectedRow;
        }

        /// <summary>
        /// Returns the first device row for the user; no matching row and any exception both give
        /// null.
        /// </summary>
        public MobileDeviceModel GetMobileDeviceBySecurityUserCode(int securityUserCode)
        {
            try
            {
                using (var connection = new SqlConnection(ConnectionManager.BranchConnectionString))
                {

                    StringBuilder queryBuilder = new StringBuilder();
                    queryBuilder.Append("Select * ");
                    queryBuilder.Append(string.Format("from MobileDevices where SecurityUserCode= {0}", securityUserCode));
                    return connection.Query<MobileDeviceModel>(queryBuilder.ToString()).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Counts rows with the given id, sending null as an empty string. Any exception gives
        /// false, the same as not found.
        /// </summary>
        public bool MobileDeviceIsExist(string deviceId)
        {
            try
            {
                using (var connection = new SqlConnection(ConnectionManager.BranchConnectionString))
                {

                    StringBuilder queryBuilder = new StringBuilder();
                    queryBuilder.Append("Select count(DeviceId)  ");
                    queryBuilder.Append("from MobileDevices where DeviceId= @DeviceId");
                    return connection.Query<int>(queryBuilder.ToString(), new { DeviceId = deviceId ?? string.Empty }).FirstOrDefault() > 0;
                }
            }
            catch (Exception ex)
            {
                return false;

            }
        }

        /// <summary>
        /// Does no duplicate check; MobileDeviceIsExist is the separate check. A null DeviceId is
        /// stored as an empty string, and exceptions are swallowed, so the caller cannot tell
        /// whether the row was written.
        /// </summary>
        public void SaveMobileDeviceId(MobileDeviceModel mobileDevice)
        {
            try
            {
                using (var connection = new SqlConnection(ConnectionManager.BranchConnectionString))
                {

                    StringBuilder queryBuilder = new StringBuilder();
                    queryBuilder.Append(string.Format(
                     "INSERT [dbo].[MobileDevices] ( [SecurityUserCode], [DeviceId]) VALUES ( {0}, @DeviceId)",
                     mobileDevice.SecurityUserCode));
                    
                    connection.Execute(queryBuilder.ToString(), new { DeviceId = mobileDevice.DeviceId ?? string.Empty });
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Returns the area codes assigned directly to the employee, plus the areas whose
        /// AreaConditions match that employee. An empty list means none applied; a query failure
        /// is rethrown to the caller.
        /// </summary>
        public List<int?> EmployeeFingerArea(int employeeCode)
        {
            try
            {
                using (var connection = new SqlConnection(ConnectionManager.BranchConnectionString))
                {
                    List<int?> fingerAreaCodeLst = new List<int?>();

                    StringBuilder queryBuilder = new StringBuilder();
                    queryBuilder.Append("Select FingerAreaCode ");
                    queryBuilder.Append(string.Format("from FingerAreaEmployee where EmployeeCode={0}", employeeCode));
                    // Direct assignments come first and seed the result list.
                    fingerAreaCodeLst = connection.Query<int?>(queryBuilder.ToString()).ToList();
                    queryBuilder.Clear();
                    queryBuilder.Append("Select FingerAreaCode,AreaConditions ");
                    queryBuilder.Append("from FingerArea where AreaConditions Is not null");
                    // Only areas that have a stored condition fragment can match by condition.
                    var lstFingerAreaWhereLst = connection.Query<FingerAreaModel>(queryBuilder.ToString()).ToList();

                    // Areas already assigned directly are skipped, so their condition is not
                    // evaluated and their code is not added a second time.
                    foreach (var fingerAreaWhere in lstFingerAreaWhereLst.Where(x => !fingerAreaCodeLst.Contains(x.FingerAreaCode)).ToList())
                    {
                        queryBuilder.Clear();
                        queryBuilder.Append(string.Format("select Count(*) from Employees where EmployeeCode={0}  ", employeeCode));
                        // The stored fragment is appended verbatim after the employee filter, so
                        // it must itself start with a connective such as AND. For employee 7, the
                        // text becomes select Count(*) from Employees where EmployeeCode=7
                        // followed by the fragment, and a count above zero means the employee
                        // satisfies it. This costs one query per remaining conditional area.
                        queryBuilder.Append(" " + fingerAreaWhere.AreaConditions + " ");
                        var result = connection.Query<int>(queryBuilder.ToString()).FirstOrDefault() > 0;
                        if (result)
                        {
                            fingerAreaCodeLst.Add(fingerAreaWhere.FingerAreaCode);
                        }
                    }

                    return fingerAreaCodeLst;
                }
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            return new List<int?>();
        }

        /// <summary>
        /// Lists logs that have an area. The left join keeps areas without a cost center, with null
        /// cost-center columns, while the inner joins drop logs whose area or employee row is
        /// missing. The employee filter is added only when a code is given, and the section filter
        /// is added only for a non-empty section, which is bound as a parameter.
        /// </summary>
        public List<EmployeeFingerAreaPointgModel> GetEmployeeFingerAreaPoint(int? employeeCode, string sectionCode = null)
        {
            using (var connection = new SqlConnection(ConnectionManager.BranchConnectionString))
            {
                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append(" SELECT empFingerArea.EmployeeCode,DirectionType,CheckDateTime,DeviceMacAddress,Latitude,Longitude");
                queryBuilder.Append(" ,fingerArea.FingerAreaCode,fingerArea.Arabic_Name as FingerAreaNameAr,fingerArea.Name as FingerAreaNameEn");
                queryBuilder.Append(" ,CostCenter.CostCenter,CostCenter.Name as CostCenterNameEn,CostCenter.Arabic_Name as CostCenterNameAr");
                queryBuilder.Append(" ,emp.Name EmployeeNameEn,emp.Arabic_Name EmployeeNameAr,emp.SectionCode");
                queryBuilder.Append(" FROM [dbo].[FingerAreaCheckPointLogs] as empFingerArea");
                queryBuilder.Append(" inner join FingerArea as fingerArea on fingerArea.FingerAreaCode=empFingerArea.FingerAreaCode");
                queryBuilder.Append(" left outer join CostCenter as CostCenter on fingerArea.CostCenter=CostCenter.CostCenter");
                queryBuilder.Append(" inner join Employees as emp on emp.EmployeeCode=empFingerArea.EmployeeCode");
                queryBuilder.Append(" WHERE empFingerArea.FingerAreaCode is not null");
                if (employeeCode.HasValue)
                queryBuilder.Append(string.Format(" and emp.EmployeeCode={0}", employeeCode));
                if (!string.IsNullOrEmpty(sectionCode))
                    queryBuilder.Append(" and emp.SectionCode=@SectionCode");

                return connection.Query<EmployeeFingerAreaPointgModel>(queryBuilder.ToString(), new { SectionCode = sectionCode }).ToList();
            }
        }
        /// <summary>
        /// Lists punches recorded outside any area: logs with a null FingerAreaCode and a positive
        /// employee code, joined to their employee row.
        /// </summary>
        public List<EmployeeFingerAreaPointgModel> GetEmployeeFingerPrintOutSideArea(int? employeeCode, DateTime? srchDate)
        {
            using (var connection = new SqlConnection(ConnectionManager.BranchConnectionString))
            {
                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append(" SELECT empFingerArea.EmployeeCode,empFingerArea.CheckDateTime, FingerAreaCheckPointLogCode,CheckDateTime");
                queryBuilder.Append(" ,DeviceMacAddress, emp.Name EmployeeNameEn,emp.Arabic_Name EmployeeNameAr");
                queryBuilder.Append(" FROM [dbo].[FingerAreaCheckPointLogs]  as empFingerArea ");
                queryBuilder.Append(" inner join Employees as emp on emp.EmployeeCode=empFingerArea.EmployeeCode");
                queryBuilder.Append(" WHERE empFingerArea.FingerAreaCode is Null and empFingerArea.EmployeeCode > 0 ");
                if (employeeCode.HasValue)
                    queryBuilder.Append(string.Format(" and empFingerArea.EmployeeCode={0}", employeeCode));
                // The date filter applies only when a date later than DateTime.MinValue is given.
                // It compares the date part of CheckDateTime with the yyyy-MM-dd text, so every
                // punch on that day matches whatever its time.
                if (srchDate != null && srchDate.Value > DateTime.MinValue)
                    queryBuilder.Append(" AND CONVERT(DATE, CheckDateTime) = '" + srchDate.GetValueOrDefault().ToString("yyyy-MM-dd") + "'");

                return connection.Query<EmployeeFingerAreaPointgModel>(queryBuilder.ToString()).ToList();
            }
        }
    }
}
