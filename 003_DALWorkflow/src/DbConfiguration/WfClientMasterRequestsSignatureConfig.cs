/*
 * Maps WfClientMasterRequestsSignature to WF_ClientMasterRequestsSignatures keyed by
 * MasterRequestSignatureCode, with many signatures per client master request.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfClientMasterRequestsSignatureConfig : IEntityTypeConfiguration<WfClientMasterRequestsSignature>
    {
        public void Configure(EntityTypeBuilder<WfClientMasterRequestsSignature> builder)
        {
            builder.HasKey(e => e.MasterRequestSignatureCode);

            builder.ToTable("WF_ClientMasterRequestsSignatures");

            // MasterRequestCode is the foreign key; the request lists its signatures in
            // WfClientMasterRequestsSignatures.
            builder.HasOne(d => d.MasterRequestCodeNavigation)
                .WithMany(p => p.WfClientMasterRequestsSignatures)
                .HasForeignKey(d => d.MasterRequestCode);
        }
    }
}
