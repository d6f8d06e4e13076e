/*
 * Validates an AirTicketRequestDto with FluentValidation, using the shared workflow message for
 * the employee and air ticket messages for the other fields. It requires positive employee,
 * condition and going airline codes, set travel dates and at least one adult.
 */
using FluentValidation;
using Models.Workflow.AdministrativeRequests.Resource;
using Models.Workflow.Resource;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public  class AirTicketRequestValidator:AbstractValidator<AirTicketRequestDto>
    {
        public AirTicketRequestValidator()
        {
            RuleFor(x => x.EmployeeCode).NotNull().WithMessage(WorkflowCommonRes.EmployeeCodeRequired).GreaterThan(0).WithMessage(WorkflowCommonRes.EmployeeCodeRequired);
            // A DateTime that was never set equals default (DateTime.MinValue), so the default
            // check is what rejects a missing from or to date.
            RuleFor(x => x.TicketFromDate).Must(x => x != null && x != default).WithMessage(AirTicketRequestRes.AirTicketFromDateRequired);
            RuleFor(x => x.TicketToDate).Must(x => x != null && x != default).WithMessage(AirTicketRequestRes.AirTicketToDateRequired);
            RuleFor(x => x.AirTicketConditionCode).NotNull().WithMessage(AirTicketRequestRes.AirTicketConditionRequired).GreaterThan(0).WithMessage(AirTicketRequestRes.AirTicketConditionRequired);
            RuleFor(x => x.GoingAirlineCode).NotNull().WithMessage(AirTicketRequestRes.GoingAirlineRequired).GreaterThan(0).WithMessage(AirTicketRequestRes.GoingAirlineRequired);

            // The back airline is checked only when it has a value: null passes as no back
            // airline, while 0 or a negative code fails.
            When(x => x.BackAirlineCode.HasValue, () =>
            {
                RuleFor(x => x.BackAirlineCode).GreaterThan(0).WithMessage(AirTicketRequestRes.BackAirlineRequired);
            });

            // AdultsCount must be at least 1, so a request with 0 adults fails even when it counts
            // children or infants.
            RuleFor(x => x.AdultsCount).NotNull().WithMessage(AirTicketRequestRes.AdultsCountRequired).GreaterThan(0).WithMessage(AirTicketRequestRes.AdultsCountRequired);
            // Each count may be 0, so a request with no children or no infants passes
            // validation.
            RuleFor(x => x.ChildrensCount).NotNull().WithMessage(AirTicketRequestRes.ChildrensCountRequired).GreaterThanOrEqualTo(0).WithMessage(AirTicketRequestRes.ChildrensCountRequired);
            RuleFor(x => x.InfantsCount).NotNull().WithMessage(AirTicketRequestRes.InfantsCountRequired).GreaterThanOrEqualTo(0).WithMessage(AirTicketRequestRes.InfantsCountRequired);
        }
    }

}
