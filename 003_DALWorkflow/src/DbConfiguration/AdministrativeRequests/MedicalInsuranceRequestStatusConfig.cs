/*
 * Sets MedicalInsuranceRequestStatusCode as the primary key of MedicalInsuranceRequestStatus; no
 * relationships are declared in this configuration.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class MedicalInsuranceRequestStatusConfig : IEntityTypeConfiguration<MedicalInsuranceRequestStatus>
    {
        public void Configure(EntityTypeBuilder<MedicalInsuranceRequestStatus> builder)
        {
            builder.HasKey(e => e.MedicalInsuranceRequestStatusCode);
        }
    }
}
