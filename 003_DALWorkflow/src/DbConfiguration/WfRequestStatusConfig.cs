/*
 * Maps WfRequestStatus to WF_RequestStatus keyed by RequestStatusCode.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfRequestStatusConfig : IEntityTypeConfiguration<WfRequestStatus>
    {
        public void Configure(EntityTypeBuilder<WfRequestStatus> builder)
        {
            builder.HasKey(e => e.RequestStatusCode);

            builder.ToTable("WF_RequestStatus");

            // Codes are never generated by the database, so each status row needs an explicit
            // RequestStatusCode.
            builder.Property(e => e.RequestStatusCode).ValueGeneratedNever();
        }
    }
}
