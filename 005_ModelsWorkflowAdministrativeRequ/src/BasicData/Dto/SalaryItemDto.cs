/*
 * A salary band item with its name, a current value and a new value, both nullable.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class SalaryItemDto
    {
        public int BandCode { get; set; }
        public string ItemName { get; set; }
        public double? ItemValue { get; set; }
        public double? NewItemValue { get; set; }
    }
}
