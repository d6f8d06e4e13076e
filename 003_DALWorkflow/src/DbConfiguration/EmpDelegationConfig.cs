/*
 * Entity Framework Core mapping for EmpDelegation in the EmpDelegation table, keyed by
 * DelegationId.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EmpDelegationConfig : IEntityTypeConfiguration<EmpDelegation>
    {
        public void Configure(EntityTypeBuilder<EmpDelegation> builder)
        {
            builder.HasKey(e => e.DelegationId);

            builder.ToTable("EmpDelegation");

            // DelegatorId points at the delegating employee, exposed as DelegatorEmployee; the
            // employee side has no collection of delegations.
            builder.HasOne(d => d.DelegatorEmployee)
                .WithMany()
                .HasForeignKey(d => d.DelegatorId);
        }
    }
}
