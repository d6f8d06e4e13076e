/*
 * Declares FinancialPaymentTypeCode as the primary key of FinancialPaymentType; any relationships
 * to it would be configured from the other entities.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class FinancialPaymentTypeConfig : IEntityTypeConfiguration<FinancialPaymentType>
    {
        public void Configure(EntityTypeBuilder<FinancialPaymentType> builder)
        {
            builder.HasKey(e => e.FinancialPaymentTypeCode);
        }
    }
}
