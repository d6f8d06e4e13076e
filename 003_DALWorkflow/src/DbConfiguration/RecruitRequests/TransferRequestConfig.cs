/*
 * Maps TransferRequest, keyed by MasterRequestCode and joined one-to-one to the master request.
 * Eight one-to-many lookups record the old and new department, division, position and section of
 * the transfer, each through its own foreign key column.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class TransferRequestConfig : IEntityTypeConfiguration<TransferRequest>
    {
        public void Configure(EntityTypeBuilder<TransferRequest> builder)
        {
            // The key is also the foreign key in the next call, so each master request has at most
            // one transfer request.
            builder.HasKey(e => e.MasterRequestCode);

            builder.HasOne(d => d.MasterRequestCodeNavigation)
                .WithOne(p => p.TransferRequestNavigations)
                .HasForeignKey<TransferRequest>(d => d.MasterRequestCode);

            // Each old and new column gets its own HasOne call, which keeps the two foreign keys
            // as separate relationships. WithMany() with no argument adds no collection on the
            // lookup side.
            builder.HasOne(d => d.OldDepartmentCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.OldDepartmentCode);

            builder.HasOne(d => d.NewDepartmentCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.NewDepartmentCode);

            builder.HasOne(d => d.OldDivisionCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.OldDivisionCode);

            builder.HasOne(d => d.NewDivisionCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.NewDivisionCode);

            builder.HasOne(d => d.OldPositionCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.OldPositionCode);

            builder.HasOne(d => d.NewPositionCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.NewPositionCode);

            builder.HasOne(d => d.OldSectionCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.OldSectionCode);

            builder.HasOne(d => d.NewSectionCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.NewSectionCode);
        }
    }
}
