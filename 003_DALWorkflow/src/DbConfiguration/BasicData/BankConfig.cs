/*
 * Keys the Bank entity on BankCode alone; this class configures no relationships or column
 * details.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class BankConfig : IEntityTypeConfiguration<Bank>
    {
        public void Configure(EntityTypeBuilder<Bank> builder)
        {
            builder.HasKey(e => e.BankCode);
        }
    }
}
