/*
 * Maps Academic_OutComeType with OutComeTypeCode as its primary key, the value EF Core uses to
 * identify and track each instance.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_OutComeTypeConfig : IEntityTypeConfiguration<Academic_OutComeType>
    {
        public void Configure(EntityTypeBuilder<Academic_OutComeType> builder)
        {
            builder.HasKey(e => e.OutComeTypeCode);
        }
    }
}
