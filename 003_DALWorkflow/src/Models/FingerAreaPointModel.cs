/*
 * One latitude and longitude point of the finger area with this code.
 */
namespace DAL.Workflow.Models
{
    public class FingerAreaPointModel
    {
        public int FingerAreaCode { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
