/*
 * Checks the finger-area application service against rows seeded straight into the shared test
 * databases. A GPS check-in must land in the visible area whose four corners surround it. It is
 * refused outside every visible area, and refused when the device or the employee does not match.
 * Seeding runs and saves in one DI scope, and the service runs in a second scope, so the service
 * reads committed rows through a fresh context.
 */
using System;
using System.Linq;
using BLL.Workflow._IAppServices;
using DAL.Workflow.ApplicationContext;
using DALTATO.Dapper;
using DALTATO.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow;
using Xunit;

namespace Workflow.Tests
{
    /// <summary>
    /// Classes in the "Workflow" collection share one WorkflowFactory and xUnit never runs them in
    /// parallel, so the rows each test seeds stay in place for the others.
    /// </summary>
    [Collection("Workflow")]
    public class FingerAreaServiceTests
    {
        private readonly WorkflowFactory _factory;

        public FingerAreaServiceTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Uses the one device string as both DeviceId and DeviceMacAddress, so a single string
        /// names a test device; direction 1 and the current time are fixed.
        /// </summary>
        private static FingerAreaCheckPointLogDto CheckIn(int employee, string device, double latitude, double longitude)
        {
            return new FingerAreaCheckPointLogDto { EmployeeCode = employee, DirectionType = 1, CheckDateTime = DateTime.Now, DeviceId = device, DeviceMacAddress = device, Latitude = latitude, Longitude = longitude };
        }

        [Fact]
        public void APhoneCheckInIsPlacedInItsAreaOrRefusedOutsideAndADeviceStaysWithItsUser()
        {
            // The program runs with no branch configured (BranchId 0); GPS punches go to the payroll database.
            ConnectionManager.PayrollConnectionString ??= ConnectionStringData.GetConnectionString(null, _factory.DataFolder, "Payroll");
            bool byEmployee;
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Three employees: 4050 and 4051 are later linked to the visible area, and 4052 is
                // linked to none.
                TestData.Employee(context, 4050);
                TestData.Employee(context, 4051);
                TestData.Employee(context, 4052);
                context.SaveChanges();
                context.Database.ExecuteSqlRaw("INSERT INTO FingerArea (FingerAreaCode, Name, Arabic_Name, IsVisible) VALUES (4050, 'Area 4050', 'Area 4050', 1)");
                // The square spans latitude 40.0 to 40.1 and longitude 50.0 to 50.1, so the point
                // 40.05, 50.05 used below is its centre.
                context.Database.ExecuteSqlRaw("INSERT INTO FingerAreaPoint (FingerAreaCode, Latitude, Longitude) VALUES (4050, 40.0, 50.0), (4050, 40.0, 50.1), (4050, 40.1, 50.1), (4050, 40.1, 50.0)");
                // A hidden area is no area: a point inside it only is outside every area.
                context.Database.ExecuteSqlRaw("INSERT INTO FingerArea (FingerAreaCode, Name, Arabic_Name, IsVisible) VALUES (4060, 'Area 4060', 'Area 4060', 0)");
                context.Database.ExecuteSqlRaw("INSERT INTO FingerAreaPoint (FingerAreaCode, Latitude, Longitude) VALUES (4060, 60.0, 70.0), (4060, 60.0, 70.1), (4060, 60.1, 70.1), (4060, 60.1, 70.0)");
                // Employee 4050 belongs to both the visible and the hidden area, 4051 only to the
                // visible one, and 4052 to neither.
                context.Database.ExecuteSqlRaw("INSERT INTO FingerAreaEmployee (FingerAreaCode, EmployeeCode) VALUES (4050, 4050), (4050, 4051), (4060, 4050)");
                // The setting is inserted only when no row has that key, so a value that already
                // stands is left as it is.
                context.Database.ExecuteSqlRaw("INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode) SELECT 'CanAddEmployeesForFingerArea', 'true', 0 WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter WHERE ConfigKey = 'CanAddEmployeesForFingerArea')");
                // Reads back the stored value rather than assuming "true", so the last assertion
                // follows whatever the database holds.
                byEmployee = Convert.ToBoolean(context.Database.SqlQueryRaw<string>("SELECT ConfigValue AS Value FROM ConfigParameter WHERE ConfigKey = 'CanAddEmployeesForFingerArea'").AsEnumerable().First());
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IFingerAreaAppService>();
                // The centre of the square resolves to area 4050 for its own employee and device.
                Assert.Equal(4050, service.AddFingerAreaCheckPointLog(CheckIn(4050, "device-4050", 40.05, 50.05), 4050).FingerAreaCode);
                // 41.0, 51.0 lies outside the square and outside every other seeded area.
                Assert.Throws<CustomException>(() => service.AddFingerAreaCheckPointLog(CheckIn(4050, "device-4050", 41.0, 51.0), 4050));
                // The point lies in hidden area 4060, which 4050 is linked to, and the test
                // expects a refusal.
                Assert.Throws<CustomException>(() => service.AddFingerAreaCheckPointLog(CheckIn(4050, "device-4050", 60.05, 70.05), 4050));
                // Same employee and same point, but another device string; the test expects a
                // refusal.
                Assert.Throws<CustomException>(() => service.AddFingerAreaCheckPointLog(CheckIn(4050, "device-other", 40.05, 50.05), 4050));
                // Employee 4051 is linked to area 4050 but sends device-4050, which was used by
                // 4050; the test expects a refusal.
                Assert.Throws<CustomException>(() => service.AddFingerAreaCheckPointLog(CheckIn(4051, "device-4050", 40.05, 50.05), 4051));
                // Only when the setting ties areas to employees must 4052, who has no area link,
                // be refused inside the square.
                if (byEmployee)
                {
                    Assert.Throws<CustomException>(() => service.AddFingerAreaCheckPointLog(CheckIn(4052, "device-4052", 40.05, 50.05), 4052));
                }
            }
        }
    }
}
