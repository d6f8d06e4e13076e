/*
 * Makes PrintBusinessCardRequest a one-to-one dependent of its master request: MasterRequestCode
 * is both primary and foreign key, and the master reaches it through PrintBusinessCardRequest.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PrintBusinessCardRequestConfig : IEntityTypeConfiguration<PrintBusinessCardRequest>
    {
        public void Configure(EntityTypeBuilder<PrintBusinessCardRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.PrintBusinessCardRequest).HasForeignKey<PrintBusinessCardRequest>(d => d.MasterRequestCode);
        }
    }
}
