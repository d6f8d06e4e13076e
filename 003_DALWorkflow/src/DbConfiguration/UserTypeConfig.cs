/*
 * Maps UserType to the UserType table keyed by UserTypeCode.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class UserTypeConfig : IEntityTypeConfiguration<UserType>
    {
        public void Configure(EntityTypeBuilder<UserType> builder)
        {
            builder.HasKey(e => e.UserTypeCode);

            builder.ToTable("UserType");

            // Key values are never generated, so every user type must be inserted with an explicit
            // code.
            builder.Property(e => e.UserTypeCode).ValueGeneratedNever();
        }
    }
}
