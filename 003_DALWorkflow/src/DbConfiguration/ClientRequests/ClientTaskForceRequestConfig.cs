/*
 * Entity Framework Core mapping for ClientTaskForceRequest, whose primary key MasterRequestCode is
 * also its link to a WfClientMasterRequest.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.ClientRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ClientTaskForceRequestConfig : IEntityTypeConfiguration<ClientTaskForceRequest>
    {
        public void Configure(EntityTypeBuilder<ClientTaskForceRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            // Because the key is also the foreign key, each row extends exactly one
            // WfClientMasterRequest one-to-one, and neither side has a navigation property.
            builder.HasOne<WfClientMasterRequest>().WithOne().HasForeignKey<ClientTaskForceRequest>(d => d.MasterRequestCode);
        }
    }
}
