/*
 * Keys target requests by TargetRequestCode and ties many of them to one master request through
 * MasterRequestCode; the master lists them in TargetRequestNavigations.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class TargetRequestConfig : IEntityTypeConfiguration<TargetRequest>
    {
        public void Configure(EntityTypeBuilder<TargetRequest> builder)
        {
            builder.HasKey(e => e.TargetRequestCode);
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithMany(p => p.TargetRequestNavigations).HasForeignKey(d => d.MasterRequestCode);
        }
    }
}
