/*
 * Maps IntroductionletterRequest one-to-one onto its master request through the shared
 * MasterRequestCode key and many-to-one onto a letter type and an authority.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class IntroductionletterRequestConfig : IEntityTypeConfiguration<IntroductionletterRequest>
    {
        public void Configure(EntityTypeBuilder<IntroductionletterRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.IntroductionletterRequest).HasForeignKey<IntroductionletterRequest>(d => d.MasterRequestCode);
            // LetterTypeCode and AuthorityCode are plain foreign keys; many requests may share one
            // letter type or authority, and neither principal exposes a collection back.
            builder.HasOne(d => d.letterTypeCodeNavigation).WithMany().HasForeignKey(d => d.LetterTypeCode);
            builder.HasOne(d => d.AuthorityCodeNavigation).WithMany().HasForeignKey(d => d.AuthorityCode);
        }
    }
}
