/*
 * LetterAuthority uses AuthorityCode as its primary key; this class makes no other settings.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class LetterAuthorityConfig : IEntityTypeConfiguration<LetterAuthority>
    {
        public void Configure(EntityTypeBuilder<LetterAuthority> builder)
        {
            builder.HasKey(e => e.AuthorityCode);
        }
    }
}
