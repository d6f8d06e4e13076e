/*
 * Maps WfClientMasterRequest to WF_ClientMasterRequests keyed by MasterRequestCode, with a link to
 * a parent request.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfClientMasterRequestConfig : IEntityTypeConfiguration<WfClientMasterRequest>
    {
        public void Configure(EntityTypeBuilder<WfClientMasterRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);

            builder.ToTable("WF_ClientMasterRequests");

            // ParentRequestCode holds the parent's code; no collection of child requests is
            // exposed.
            builder.HasOne(d => d.ParentRequestNavigation)
                .WithMany()
                .HasForeignKey(d => d.ParentRequestCode);
        }
    }
}
