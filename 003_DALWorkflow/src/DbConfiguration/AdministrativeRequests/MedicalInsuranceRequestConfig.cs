/*
 * Keys MedicalInsuranceRequest on MasterRequestCode, the same value that links it one-to-one to
 * its master request.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class MedicalInsuranceRequestConfig : IEntityTypeConfiguration<MedicalInsuranceRequest>
    {
        public void Configure(EntityTypeBuilder<MedicalInsuranceRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            // Family member rows reference this key, so they hang off the insurance request rather
            // than off the master request directly.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.MedicalInsuranceRequest).HasForeignKey<MedicalInsuranceRequest>(d => d.MasterRequestCode);
        }
    }
}
