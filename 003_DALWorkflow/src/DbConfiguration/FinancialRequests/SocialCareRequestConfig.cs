/*
 * Entity Framework Core mapping for SocialCareRequest, a one-to-one extension of a master request
 * that also refers to a social care type.
 */
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class SocialCareRequestConfig : IEntityTypeConfiguration<SocialCareRequest>
    {
        public void Configure(EntityTypeBuilder<SocialCareRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            // MasterRequestCode is both key and foreign key, so a master request has at most one
            // social care request, which it reaches through SocialCareRequestNavigations.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.SocialCareRequestNavigations).HasForeignKey<SocialCareRequest>(d => d.MasterRequestCode);
            // SocialCareTypeCode is a many-to-one reference with no navigation back from the type.
            builder.HasOne(d => d.SocialCareTypeCodeNavigation).WithMany().HasForeignKey(d => d.SocialCareTypeCode);
        }
    }
}
