/*
 * Computes the budgeted headcount, actual headcount and their difference for one position, summed
 * over a set of sections, and returns them in a BudgetDto. The sections are either the single
 * section code supplied or, when it is empty, the acting user's sections at that user's location.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.BasicData;
using Models.Workflow.BasicData.Dto;
using DAL.Workflow;
using System;
using System.Collections.Generic;

namespace BLL.Workflow.AppServices.BasicData
{
    public class BudgetService : IBudgetService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public BudgetService(IUnitOfWork unitOfWork, IMapper mapper)
        {
            this._unitOfWork = unitOfWork;
            this._mapper = mapper;
        }

        public BudgetDto GetPostionBudgetDetails(string positionCode, string sectionCode, int actionBy)
        {
            List<string> sections = new List<string>();
            if (!String.IsNullOrEmpty(sectionCode))
            {
                sections.Add(sectionCode);
            }
            else
            {
                // With no section code, the user's location code selects which of the user's
                // sections are used; a missing location code becomes 0 through GetValueOrDefault.
                var userDetails =_unitOfWork.WfCommenRepo.GetEmployeeByUserCode(actionBy);
                sections = _unitOfWork.WfCommenRepo.GetUserSectionsBysecurityUser(actionBy, userDetails.LocationCode.GetValueOrDefault());
            }

            var budget = _unitOfWork.BudgetRepo.GetBudgetBySectionsAndPosition(sections, positionCode);

            var actual = _unitOfWork.BudgetRepo.GetActualBySectionsAndPosition(sections, positionCode);


            // Vacancies are budget minus actual. For example, budget 10 and actual 7 give 3, and
            // actual 12 against budget 10 gives -2, because nothing limits the result.
            var vacanciesCount = budget - actual;

            return new BudgetDto { Budget1 = budget, Actual = actual, VacanciesCount = vacanciesCount };
        }

    }
}
