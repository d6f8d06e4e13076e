/*
 * A keeping type's integer code with its Name and Arabic_Name.
 */
namespace Models.Workflow
{
    public class KeepingTypeDTO
    {
        public int KeepingTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
