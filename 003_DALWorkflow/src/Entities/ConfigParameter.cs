/*
 * A configuration entry: string key and value, grouped by an integer ConfigCategoryCode.
 */
namespace DAL.Workflow.Entities
{
    public partial class ConfigParameter
    {
        public string ConfigKey { get; set; }
        public string ConfigValue { get; set; }
        public int ConfigCategoryCode { get; set; }
    }
}
