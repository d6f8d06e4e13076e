/*
 * Makes GeneralRequestTypeCode the primary key of GeneralRequestType; GeneralsRequest rows refer
 * to this key through GeneralRequestTypeCode.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class GeneralRequestTypeConfig : IEntityTypeConfiguration<GeneralRequestType>
    {
        public void Configure(EntityTypeBuilder<GeneralRequestType> builder)
        {
            builder.HasKey(e => e.GeneralRequestTypeCode);
        }
    }
}
