/*
 * Helpers that add the employee, user, request type, track and status rows the tests need, without
 * saving. The caller must call SaveChanges on the same context afterwards.
 */
using System;
using System.Linq;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;

namespace Workflow.Tests
{
    /// <summary>
    /// Rows that the tests need, written through the program's own WorkflowContext.
    /// </summary>
    public static class TestData
    {
        /// <summary>
        /// Adds the employee and a security user with the same code, so the code works both as
        /// employee and as ActionBy user.
        /// </summary>
        public static Employee Employee(WorkflowContext context, int code, string sectionCode = null)
        {
            var employee = new Employee { EmployeeCode = code, Name = "Employee " + code, ArabicName = "Employee " + code, Email = $"employee{code}@example.test", SectionCode = sectionCode };
            context.Add(employee);
            context.Add(new SecurityUser { SecurityUserCode = code, Name = "User " + code, Arabic_Name = "User " + code, EmployeeCode = code });
            return employee;
        }

        /// <summary>
        /// Adds the type and an ordered track with no steps, and returns the track so the caller
        /// can add its steps.
        /// </summary>
        public static WfTrack RequestType(WorkflowContext context, int requestTypeId, int trackId)
        {
            context.Add(new WfRequestType { RequestTypeId = requestTypeId, RequestTypeName = "Type " + requestTypeId, RequestTypeNameEn = "Type " + requestTypeId, SenderFrom = "workflow@example.test", SenderHostName = "127.0.0.1", SenderName = "Workflow", SenderPassword = "", SenderUserName = "" });
            var track = new WfTrack { TrackId = trackId, TrackName = "Track " + trackId, TrackNameEn = "Track " + trackId, RequestTypeId = requestTypeId, IsOrdered = true };
            context.Add(track);
            return track;
        }

        public static void Statuses(WorkflowContext context)
        {
            // Filters on Find before adding, so statuses 0 to 3 are written once however often
            // this runs against the shared database.
            foreach (byte code in new byte[] { 0, 1, 2, 3 }.Where(c => context.Find<WfRequestStatus>(c) == null))
            {
                context.Add(new WfRequestStatus { RequestStatusCode = code, RequestStatusName = "Status " + code, RequestStatusNameEn = "Status " + code });
            }
        }
    }
}
