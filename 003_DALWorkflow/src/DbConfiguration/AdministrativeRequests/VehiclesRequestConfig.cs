/*
 * Makes a vehicles request a one-to-one extension of its master request and links it one-way to
 * direction and vehicle type lookups.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class VehiclesRequestConfig : IEntityTypeConfiguration<VehiclesRequest>
    {
        public void Configure(EntityTypeBuilder<VehiclesRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            // With MasterRequestCode as both key and foreign key, the master's
            // VehiclesRequestNavigations is a single reference, not a collection.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.VehiclesRequestNavigations).HasForeignKey<VehiclesRequest>(d => d.MasterRequestCode);
            builder.HasOne(d => d.DirectionCodeNavigation).WithMany().HasForeignKey(d => d.DirectionCode);
            builder.HasOne(d => d.VehicleTypeCodeNavigation).WithMany().HasForeignKey(d => d.VehicleTypeCode);
        }
    }
}
