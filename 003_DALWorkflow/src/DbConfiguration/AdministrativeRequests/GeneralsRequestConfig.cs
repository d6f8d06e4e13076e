/*
 * Maps GeneralsRequest as a one-to-one dependent of its master request, sharing MasterRequestCode
 * as key, and as a many-to-one reference to a GeneralRequestType.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class GeneralsRequestConfig : IEntityTypeConfiguration<GeneralsRequest>
    {
        public void Configure(EntityTypeBuilder<GeneralsRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.GeneralsRequestNavigations).HasForeignKey<GeneralsRequest>(d => d.MasterRequestCode);
            // Many general requests may share one type; the type side exposes no collection back
            // to them.
            builder.HasOne(d => d.GeneralRequestTypeCodeNavigation).WithMany().HasForeignKey(d => d.GeneralRequestTypeCode);
        }
    }
}
