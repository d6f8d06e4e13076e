/*
 * Drives the finger-area flow first through the service and then over HTTP. A punch inside a
 * seeded square is stored with that area. A punch outside it throws, but it still shows up in the
 * employee's list of punches outside any area, while payroll receives only the accepted punch. The
 * API then lists the punch inside the area with its area, cost-centre and employee names, filters
 * the outside list by day, and moves the stray punch into the area. A second test expects the move
 * endpoint to reject a body that lacks an employee or an area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices;
using DAL.Workflow.ApplicationContext;
using DALTATO.Dapper;
using DAL.Workflow.Entities;
using DALTATO.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow;
using Xunit;

namespace Workflow.Tests
{
    [Collection("Workflow")]
    public class FingerAreaTests
    {
        private readonly WorkflowFactory _factory;

        public FingerAreaTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task PunchesAreListedInsideAndOutsideTheirAreaAndMovedIntoOne()
        {
            // Employee 1101 appears in no other test shown, so the counts asserted below see only
            // this test's punches.
            const int employee = 1101;
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // The section lets the list be filtered by sectionCode=S1101.
                context.Add(new Section { SectionCode = "S1101", Name = "Section 1101", ArabicName = "Section 1101" });
                TestData.Employee(context, employee, "S1101");
                // The cost centre is tied to the area below, so the list can show its name.
                context.Add(new CostCenter { CostCenter1 = "CC1100", Name = "Cost 1100", Arabic_Name = "Cost 1100" });
                context.SaveChanges();
                // The {n} placeholders become SQL parameters; {1} is used twice, so Name and
                // Arabic_Name both get "Area 1100".
                context.Database.ExecuteSqlRaw("INSERT INTO FingerArea (FingerAreaCode, Name, Arabic_Name, CostCenter, IsVisible) VALUES ({0}, {1}, {1}, {2}, 1)", 1100, "Area 1100", "CC1100");
                // The corners span latitude 10 to 11 and longitude 20 to 21, so 10.5, 20.5 is the
                // centre and 50, 50 is far outside.
                foreach (var (lat, lng) in new[] { (10.0, 20.0), (10.0, 21.0), (11.0, 21.0), (11.0, 20.0) })
                {
                    context.Database.ExecuteSqlRaw("INSERT INTO FingerAreaPoint (FingerAreaCode, Latitude, Longitude) VALUES ({0}, {1}, {2})", 1100, lat, lng);
                }
                var service = scope.ServiceProvider.GetRequiredService<IFingerAreaAppService>();
                var area = service.AddFingerAreaCheckPointLog(Punch(employee, 10.5, 20.5), employee);
                Assert.Equal(1100, area.FingerAreaCode);
                Assert.Throws<CustomException>(() => service.AddFingerAreaCheckPointLog(Punch(employee, 50, 50), employee));
                // Exactly one payroll row: the accepted punch. The refused one does not reach
                // TimeCheckInOutPureData.
                var payroll = DapperDataLayer.Query<int>(ConnectionManager.PayrollConnectionString, "SELECT EmployeeCode FROM TimeCheckInOutPureData WHERE EmployeeCode=@EmployeeCode", new Dictionary<string, object> { { "EmployeeCode", employee } });
                Assert.Single(payroll);
            }

            // The client calls the in-process test server, which shares the databases seeded
            // above.
            var client = _factory.CreateClient();
            var inside = await client.GetFromJsonAsync<EmployeeFingerAreaPointDto[]>($"/api/FingerArea/GetEmployeeFingerAreaPoint?employeeCode={employee}&sectionCode=S1101");
            var punch = Assert.Single(inside);
            Assert.Equal("Area 1100", punch.FingerAreaNameEn);
            Assert.Equal("Cost 1100", punch.CostCenterNameEn);
            // The expected name is the one TestData gives employee 1101.
            Assert.Equal("Employee 1101", punch.EmployeeNameEn);

            // srchDate is today, the day both punches were made, and only the refused punch is
            // listed as outside.
            var outside = await client.GetFromJsonAsync<EmployeeFingerAreaPointDto[]>($"/api/FingerArea/GetEmployeeFingerPrintOutSideArea?employeeCode={employee}&srchDate={DateTime.Today:yyyy-MM-dd}");
            var stray = Assert.Single(outside);
            // The same query for yesterday returns nothing, so the list is filtered by day.
            Assert.Empty(await client.GetFromJsonAsync<EmployeeFingerAreaPointDto[]>($"/api/FingerArea/GetEmployeeFingerPrintOutSideArea?employeeCode={employee}&srchDate={DateTime.Today.AddDays(-1):yyyy-MM-dd}"));

            // The log code goes in both the route and the body; the body also names the employee
            // and the target area 1100.
            var moved = await client.PutAsJsonAsync($"/api/FingerArea/{stray.FingerAreaCheckPointLogCode}", new FingerAreaCheckPointLogDto { FingerAreaCheckPointLogCode = stray.FingerAreaCheckPointLogCode.Value, EmployeeCode = employee, FingerAreaCode = 1100 });
            Assert.True(await moved.Content.ReadFromJsonAsync<bool>());
            // Without srchDate the query covers every day, and the moved punch is no longer
            // outside any area.
            Assert.Empty(await client.GetFromJsonAsync<EmployeeFingerAreaPointDto[]>($"/api/FingerArea/GetEmployeeFingerPrintOutSideArea?employeeCode={employee}"));
            // Two punches now fall in the area: the original one and the moved one.
            Assert.Equal(2, (await client.GetFromJsonAsync<EmployeeFingerAreaPointDto[]>($"/api/FingerArea/GetEmployeeFingerAreaPoint?employeeCode={employee}")).Length);
        }

        [Fact]
        public async Task MovingAPunchNeedsAnEmployeeAndAnArea()
        {
            var client = _factory.CreateClient();
            // The body leaves EmployeeCode unset.
            var noEmployee = await client.PutAsJsonAsync("/api/FingerArea/1", new FingerAreaCheckPointLogDto { FingerAreaCheckPointLogCode = 1, FingerAreaCode = 1100 });
            // The body leaves FingerAreaCode unset.
            var noArea = await client.PutAsJsonAsync("/api/FingerArea/1", new FingerAreaCheckPointLogDto { FingerAreaCheckPointLogCode = 1, EmployeeCode = 1101 });
            Assert.Equal(HttpStatusCode.BadRequest, noEmployee.StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, noArea.StatusCode);
        }

        private static FingerAreaCheckPointLogDto Punch(int employee, double latitude, double longitude)
        {
            return new FingerAreaCheckPointLogDto { EmployeeCode = employee, DirectionType = 1, CheckDateTime = DateTime.Now, DeviceId = "device-" + employee, DeviceMacAddress = "mac", Latitude = latitude, Longitude = longitude };
        }
    }
}
