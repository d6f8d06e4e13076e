/*
 * Saves one master request together with its statuses, employee and request-type rows, then reads
 * it back in a second service scope and checks the employee name and the request type name reached
 * through the track. The factory is the xUnit collection fixture, so its database is shared with
 * the other classes in the "Workflow" collection, and this class keeps to its own code, 901.
 */
using System;
using System.Linq;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Workflow.Tests
{
    [Collection("Workflow")]
    public class DataLayerTests
    {
        private readonly WorkflowFactory _factory;

        public DataLayerTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public void TheCreatedModelReadsARequestBackThroughItsNavigations()
        {
            var saved = new WfMasterRequest { RequestTypeCode = 901, TrackCode = 901, EmployeeCode = 901, CreatedBy = 901, RequestDate = DateTime.Today, CreationDate = DateTime.Now };
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Statuses(context);
                TestData.Employee(context, 901);
                TestData.RequestType(context, 901, 901);
                context.Add(saved);
                context.SaveChanges();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Looks the row up by the key SaveChanges wrote back into saved. This scope's
                // context has loaded nothing yet, so the navigations are filled only by the
                // Include and ThenInclude calls.
                var request = context.WfMasterRequests.Include(p => p.EmployeeCodeNavigation).Include(p => p.TrackCodeNavigation).ThenInclude(p => p.RequestType).Single(p => p.MasterRequestCode == saved.MasterRequestCode);
                Assert.Equal("Employee 901", request.EmployeeCodeNavigation.Name);
                Assert.Equal("Type 901", request.TrackCodeNavigation.RequestType.RequestTypeName);
            }
        }
    }
}
