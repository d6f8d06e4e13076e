using System;

namespace BLL.Workflow._IAppServices
{
    public interface IWfCommonAppService
    {
        /// <summary>
        /// True when the employee's gender matches the code (1 male, 2 female).
        /// </summary>
        bool CheckEmployeeGenderType(byte genderTypeCode, int employeeId);

        /// <summary>
        /// Whole calendar months from fromDate to toDate.
        /// </summary>
        int GetMonthsBetween(DateTime fromDate, DateTime toDate);
    }
}
