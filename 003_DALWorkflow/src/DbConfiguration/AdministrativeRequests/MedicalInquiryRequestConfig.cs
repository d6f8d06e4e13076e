/*
 * Makes MedicalInquiryRequest a one-to-one dependent of its master request, with MasterRequestCode
 * as primary and foreign key and MedicalInquiryRequest as the master's navigation back to it.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class MedicalInquiryRequestConfig : IEntityTypeConfiguration<MedicalInquiryRequest>
    {
        public void Configure(EntityTypeBuilder<MedicalInquiryRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.MedicalInquiryRequest).HasForeignKey<MedicalInquiryRequest>(d => d.MasterRequestCode);
        }
    }
}
