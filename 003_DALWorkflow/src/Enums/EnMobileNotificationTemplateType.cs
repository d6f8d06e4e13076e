/*
 * Push template types 1 to 3 for accepted, rejected and new order.
 */
namespace DAL.Workflow
{
    public enum EnMobileNotificationTemplateType
    {
        RequestAccepted = 1,
        RequestRejected = 2,
        RequestNewOrder = 3
    }
}
