/*
 * Entity Framework Core mapping for SocialCareTypeDetials, keyed by SocialCareTypeDetialCode,
 * where each row belongs to one SocialCareType.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class SocialCareTypeDetialsConfig : IEntityTypeConfiguration<SocialCareTypeDetials>
    {
        public void Configure(EntityTypeBuilder<SocialCareTypeDetials> builder)
        {
            builder.HasKey(e => e.SocialCareTypeDetialCode);

            // The detail row has no navigation back to its parent; the parent reaches its details
            // through SocialCareTypeDetialsNavigation, matched on SocialCareTypeCode.
            builder.HasOne<SocialCareType>()
                .WithMany(p => p.SocialCareTypeDetialsNavigation)
                .HasForeignKey(d => d.SocialCareTypeCode);
        }
    }
}
