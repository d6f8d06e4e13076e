/*
 * Declares one service plan value, Plan1, set explicitly to 1 rather than the default 0.
 */
namespace SharedKernel.BLL
{
    public enum AzureServicePlanEnum
    {
        Plan1 = 1
    }
}
