/*
 * Maps each resignation signature to its resignation request, which lists signatures in
 * ResignationRequestSignatures, and to the signing user through UserCode.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ResignationRequestSignatureConfig : IEntityTypeConfiguration<ResignationRequestSignature>
    {
        public void Configure(EntityTypeBuilder<ResignationRequestSignature> builder)
        {
            builder.HasKey(e => e.ResignationRequestSignatureCode);
            builder.HasOne(d => d.ResignationRequestCodeNavigation).WithMany(p => p.ResignationRequestSignatures).HasForeignKey(d => d.ResignationRequestCode);
            // WithMany() is empty, so the user side keeps no collection of signatures.
            builder.HasOne(d => d.SecurityUserNavigation).WithMany().HasForeignKey(d => d.UserCode);
        }
    }
}
