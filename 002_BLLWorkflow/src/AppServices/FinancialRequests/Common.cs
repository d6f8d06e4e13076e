using DAL.Workflow;

namespace BLL.Workflow.AppServices.FinancialRequests
{
    /// <summary>Codes shared by the promotion request services.</summary>
    public static class Common
    {
        public const int PromotionRequestTypeId = (int)RequestType.PromotionRequest;

        /// <summary>Security privilege that lets a user skip the promotion submission window.</summary>
        public const int SuperPromotionPermission = 3;
    }
}
