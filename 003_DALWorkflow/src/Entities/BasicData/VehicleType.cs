/*
 * A vehicle type record that holds only its integer code.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class VehicleType
    {
        public int VehicleTypeCode { get; set; }
    }
}
