using System;

namespace SharedKernel.Global
{
    /// <summary>
    /// The creation and modification stamps a controller hands to a DTO's audit setters.
    /// </summary>
    public class CreateModifyDto
    {
        /// <summary>
        /// Create fills the creation stamps, Modify and FillEditAudit the modification stamps,
        /// CreateEditAudit both.
        /// </summary>
        public enum FillOptions
        {
            Create,
            Modify,
            CreateEditAudit,
            FillEditAudit
        }

        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }

        public static CreateModifyDto CreateFactory(int actionBy, DateTime actionDate, FillOptions options = FillOptions.Create)
        {
            var dto = new CreateModifyDto();
            if (options == FillOptions.Create || options == FillOptions.CreateEditAudit)
            {
                dto.CreatedBy = actionBy;
                dto.CreationDate = actionDate;
            }
            if (options != FillOptions.Create)
            {
                dto.ModifiedBy = actionBy;
                dto.ModificationDate = actionDate;
            }
            return dto;
        }
    }
}
