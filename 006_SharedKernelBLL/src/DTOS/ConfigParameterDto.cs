/*
 * Holds one configuration entry's key, names, value, category, order and visibility as plain
 * settable properties, with no logic of its own.
 */
using System;

namespace SharedKernel.BLL.DTOS
{
    public class ConfigParameterDto
    {
        public string ConfigKey { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string ConfigValue { get; set; }
        public int ConfigCategoryCode { get; set; }
        public int OrderNo { get; set; }
        public byte ConfigType { get; set; }
        public bool IsVisible { get; set; }
        /// <summary>
        /// Nullable, like ModificationDate, so an entry with no recorded change can leave both
        /// unset.
        /// </summary>
        public int? ModifiedBy { get; set; }
        public int? RequestTypeId { get; set; }
        public DateTime? ModificationDate { get; set; }
    }
}
