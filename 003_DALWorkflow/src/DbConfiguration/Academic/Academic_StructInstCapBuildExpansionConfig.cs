/*
 * Maps Academic_StructInstCapBuildExpansion onto WfMasterRequest one-to-one: MasterRequestCode
 * serves as primary key and foreign key, so each master request has zero or one such row and every
 * row needs a matching master request.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_StructInstCapBuildExpansionConfig : IEntityTypeConfiguration<Academic_StructInstCapBuildExpansion>
    {
        public void Configure(EntityTypeBuilder<Academic_StructInstCapBuildExpansion> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);

            builder.HasOne<WfMasterRequest>()
                .WithOne()
                .HasForeignKey<Academic_StructInstCapBuildExpansion>(d => d.MasterRequestCode);
        }
    }
}
