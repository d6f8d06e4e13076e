/*
 * Entity Framework Core mapping for MasterRequestsSignatureFile in the
 * WF_MasterRequestsSignatureFiles table, with files attached to a master request signature.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class MasterRequestsSignatureFileConfig : IEntityTypeConfiguration<MasterRequestsSignatureFile>
    {
        public void Configure(EntityTypeBuilder<MasterRequestsSignatureFile> builder)
        {
            builder.HasKey(e => e.MasterRequestSignatureFileCode);

            builder.ToTable("WF_MasterRequestsSignatureFiles");

            // Two-way link on MasterRequestSignatureCode: the file reaches its signature through
            // MasterRequestsSignature, and the signature lists files in
            // MasterRequestsSignatureFiles.
            builder.HasOne(d => d.MasterRequestsSignature)
                .WithMany(p => p.MasterRequestsSignatureFiles)
                .HasForeignKey(d => d.MasterRequestSignatureCode);
        }
    }
}
