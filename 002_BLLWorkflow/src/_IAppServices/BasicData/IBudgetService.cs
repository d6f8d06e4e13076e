using Models.Workflow.BasicData.Dto;

namespace BLL.Workflow._IAppServices.BasicData
{
    /// <summary>
    /// Budget lookup; it carries no logging or mail contract.
    /// </summary>
    public interface IBudgetService
    {
        /// <summary>
        /// GetPostion Budget Details
        /// </summary>
        /// <param name="positionCode"></param>
        /// <param name="sectionCode"></param>
        /// <returns></returns>
        BudgetDto GetPostionBudgetDetails(string positionCode,string sectionCode,int actionBy);
    }
}
