/*
 * Makes LetterTypeCode the primary key of LetterType; this class does not change the table name or
 * the columns.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class LetterTypeConfig : IEntityTypeConfiguration<LetterType>
    {
        public void Configure(EntityTypeBuilder<LetterType> builder)
        {
            builder.HasKey(e => e.LetterTypeCode);
        }
    }
}
