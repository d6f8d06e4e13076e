/*
 * Maps the air ticket request: its key is AirTicketRequestCode, and it has one-way links to the
 * employee, the creating and modifying users, the DepartmentApproval value, the track, the ticket
 * condition and the outbound and return airlines.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_AirTicketRequestConfig : IEntityTypeConfiguration<WF_AirTicketRequest>
    {
        public void Configure(EntityTypeBuilder<WF_AirTicketRequest> builder)
        {
            builder.HasKey(e => e.AirTicketRequestCode);
            builder.HasOne(d => d.EmployeeCodeNavigation).WithMany().HasForeignKey(d => d.EmployeeCode);
            builder.HasOne(d => d.CreatedByNavigation).WithMany().HasForeignKey(d => d.CreatedBy);
            builder.HasOne(d => d.DepartmentApprovalNavigation).WithMany().HasForeignKey(d => d.DepartmentApproval);
            builder.HasOne(d => d.ModifiedByNavigation).WithMany().HasForeignKey(d => d.ModifiedBy);
            // Self-reference: CancelRequestNumber holds another air ticket request's key, and
            // InverseCancelRequestNumberNavigation on that request collects every request that
            // points at it.
            builder.HasOne(d => d.CancelRequestNumberNavigation).WithMany(p => p.InverseCancelRequestNumberNavigation).HasForeignKey(d => d.CancelRequestNumber);
            builder.HasOne(d => d.TrackCodeNavigation).WithMany().HasForeignKey(d => d.TrackCode);
            builder.HasOne(d => d.AirTicketConditionCodeNavigation).WithMany().HasForeignKey(d => d.AirTicketConditionCode);
            // GoingAirlineCode and BackAirlineCode are separate foreign keys, so each needs its
            // own relationship and navigation.
            builder.HasOne(d => d.GoingAirlineCodeNavigation).WithMany().HasForeignKey(d => d.GoingAirlineCode);
            builder.HasOne(d => d.BackAirlineCodeNavigation).WithMany().HasForeignKey(d => d.BackAirlineCode);
        }
    }
}
