/*
 * Maps WfMasterRequestsSignature to WF_MasterRequestsSignatures keyed by
 * MasterRequestSignatureCode. Each signature links to one master request and one signing user.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfMasterRequestsSignatureConfig : IEntityTypeConfiguration<WfMasterRequestsSignature>
    {
        public void Configure(EntityTypeBuilder<WfMasterRequestsSignature> builder)
        {
            builder.HasKey(e => e.MasterRequestSignatureCode);

            builder.ToTable("WF_MasterRequestsSignatures");

            // The request lists its signatures in WfMasterRequestsSignatures.
            builder.HasOne(d => d.MasterRequestCodeNavigation)
                .WithMany(p => p.WfMasterRequestsSignatures)
                .HasForeignKey(d => d.MasterRequestCode);

            // UserCode resolves the signer, and the user side keeps no collection.
            builder.HasOne(d => d.UserCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.UserCode);
        }
    }
}
