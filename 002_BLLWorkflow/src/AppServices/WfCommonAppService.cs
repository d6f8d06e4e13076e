using System;
using BLL.Workflow._IAppServices;
using DAL.Workflow;

namespace BLL.Workflow.AppServices
{
    public class WfCommonAppService : IWfCommonAppService
    {
        private const byte MaleGenderTypeCode = 1;
        private const byte FemaleGenderTypeCode = 2;

        private readonly IUnitOfWork _unitOfWork;

        public WfCommonAppService(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// The employee's Gender flag is true for a male and false for a female; an employee with
        /// no gender matches neither code.
        /// </summary>
        public bool CheckEmployeeGenderType(byte genderTypeCode, int employeeId)
        {
            bool? gender = _unitOfWork.EmployeeRepo.GetEmployeeGender(employeeId);
            if (!gender.HasValue)
            {
                return false;
            }
            return gender.Value ? genderTypeCode == MaleGenderTypeCode : genderTypeCode == FemaleGenderTypeCode;
        }

        /// <summary>
        /// Calendar months between the two dates, days ignored (31 January to 1 March is 2).
        /// </summary>
        public int GetMonthsBetween(DateTime fromDate, DateTime toDate)
        {
            return (toDate.Year - fromDate.Year) * 12 + toDate.Month - fromDate.Month;
        }
    }
}
