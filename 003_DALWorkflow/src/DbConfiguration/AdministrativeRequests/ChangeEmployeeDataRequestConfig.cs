/*
 * Maps ChangeEmployeeDataRequest with its own key, ChangeEmployeeDataCode, and a many-to-one link
 * to a master request.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ChangeEmployeeDataRequestConfig : IEntityTypeConfiguration<ChangeEmployeeDataRequest>
    {
        public void Configure(EntityTypeBuilder<ChangeEmployeeDataRequest> builder)
        {
            builder.HasKey(e => e.ChangeEmployeeDataCode);
            // WithMany lets one master request hold several change rows through its
            // ChangeEmployeeDataRequest collection, unlike the one-to-one request types.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithMany(p => p.ChangeEmployeeDataRequest).HasForeignKey(d => d.MasterRequestCode);
        }
    }
}
