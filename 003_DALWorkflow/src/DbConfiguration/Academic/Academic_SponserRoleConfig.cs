/*
 * Makes SponserRoleCode the primary key of Academic_SponserRole; no other rules for the entity are
 * declared here.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_SponserRoleConfig : IEntityTypeConfiguration<Academic_SponserRole>
    {
        public void Configure(EntityTypeBuilder<Academic_SponserRole> builder)
        {
            builder.HasKey(e => e.SponserRoleCode);
        }
    }
}
