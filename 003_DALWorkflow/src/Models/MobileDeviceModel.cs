/*
 * Pairs a security user code with a device identifier string.
 */
namespace DAL.Workflow.Models
{
    public class MobileDeviceModel
    {
        public int SecurityUserCode { get; set; }
        public string DeviceId { get; set; }
    }
}
