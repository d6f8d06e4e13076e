/*
 * Entity Framework Core mapping for SocialCareType that uses SocialCareTypeCode as the primary
 * key, leaving table and column names to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class SocialCareTypeConfig : IEntityTypeConfiguration<SocialCareType>
    {
        public void Configure(EntityTypeBuilder<SocialCareType> builder)
        {
            builder.HasKey(e => e.SocialCareTypeCode);
        }
    }
}
