/*
 * Entity Framework Core mapping for ResignationReason whose primary key is ResignationCode, with
 * table and column names left to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ResignationReasonConfig : IEntityTypeConfiguration<ResignationReason>
    {
        public void Configure(EntityTypeBuilder<ResignationReason> builder)
        {
            builder.HasKey(e => e.ResignationCode);
        }
    }
}
