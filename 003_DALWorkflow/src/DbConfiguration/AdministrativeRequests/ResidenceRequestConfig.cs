/*
 * Maps ResidenceRequest one-to-one onto its master request through the shared MasterRequestCode
 * key and many-to-one onto a residence type.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ResidenceRequestConfig : IEntityTypeConfiguration<ResidenceRequest>
    {
        public void Configure(EntityTypeBuilder<ResidenceRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.ResidenceRequestNavigations).HasForeignKey<ResidenceRequest>(d => d.MasterRequestCode);
            // Several residence requests may share a type; the type has no collection pointing
            // back.
            builder.HasOne(d => d.ResidenceTypeCodeNavigation).WithMany().HasForeignKey(d => d.ResidenceTypeCode);
        }
    }
}
