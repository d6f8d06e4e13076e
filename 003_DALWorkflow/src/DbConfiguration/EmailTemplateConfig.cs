/*
 * Entity Framework Core mapping for EmailTemplate, keyed by EmailTemplateCode and stored in the
 * EmailTemplate table.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EmailTemplateConfig : IEntityTypeConfiguration<EmailTemplate>
    {
        public void Configure(EntityTypeBuilder<EmailTemplate> builder)
        {
            builder.HasKey(e => e.EmailTemplateCode);

            builder.ToTable("EmailTemplate");
        }
    }
}
