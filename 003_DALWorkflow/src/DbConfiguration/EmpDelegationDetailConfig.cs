/*
 * Entity Framework Core mapping for EmpDelegationDetail in the EmpDelegationDetails table, keyed
 * by DelegationDetailId.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EmpDelegationDetailConfig : IEntityTypeConfiguration<EmpDelegationDetail>
    {
        public void Configure(EntityTypeBuilder<EmpDelegationDetail> builder)
        {
            builder.HasKey(e => e.DelegationDetailId);

            builder.ToTable("EmpDelegationDetails");

            // Two-way relationship: each detail reaches its EmpDelegation through Delegation, and
            // the delegation lists its details in EmpDelegationDetails, both matched on
            // DelegationId.
            builder.HasOne(d => d.Delegation)
                .WithMany(p => p.EmpDelegationDetails)
                .HasForeignKey(d => d.DelegationId);
        }
    }
}
