/*
 * Entity Framework Core mapping for VacationType that sets VacationCode as its primary key and
 * leaves everything else to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class VacationTypeConfig : IEntityTypeConfiguration<VacationType>
    {
        public void Configure(EntityTypeBuilder<VacationType> builder)
        {
            builder.HasKey(e => e.VacationCode);
        }
    }
}
