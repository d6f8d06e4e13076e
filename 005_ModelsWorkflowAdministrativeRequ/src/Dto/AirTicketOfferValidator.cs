/*
 * Validates an AirTicketOfferDto with FluentValidation, and each rule reports a localized resource
 * message when it fails. It requires a company code above 0, prices of at least 1 and remarks of
 * at most 250 characters.
 */
using FluentValidation;
using Models.Workflow.AdministrativeRequests.Resource;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class AirTicketOfferValidator : AbstractValidator<AirTicketOfferDto>
    {
        public AirTicketOfferValidator()
        {

            RuleFor(x => x.GoingFromDate).NotNull().WithMessage(AirTicketRequestRes.AirTicketAttachmentMandatory);
            RuleFor(x => x.GoingToDate).NotNull().WithMessage(AirTicketRequestRes.AirTicketAttachmentMandatory);
            RuleFor(x => x.AirlinesCompanyCode).GreaterThan(0).WithMessage(AirTicketRequestRes.AirlinesCompanyRequired);
            RuleFor(x => x.AdultPrice).GreaterThanOrEqualTo(1).WithMessage(AirTicketRequestRes.AdultPriceRange);
            // FluentValidation comparison rules skip null values, so a null child or infant price
            // passes, while a price of 0.5 fails.
            RuleFor(x => x.ChildPrice).GreaterThanOrEqualTo(1).WithMessage(AirTicketRequestRes.ChildPriceRange);
            RuleFor(x => x.InfantPrice).GreaterThanOrEqualTo(1).WithMessage(AirTicketRequestRes.InfantPriceRange);
            RuleFor(x => x.Remarks).MaximumLength(250).WithMessage(AirTicketRequestRes.CommentExceededMaxLength);
            // The same null handling applies here: a null back airline passes, and only a set
            // value below 1 fails.
            RuleFor(x => x.OfferBackAirlineCode).GreaterThanOrEqualTo(1).WithMessage(AirTicketRequestRes.BackAirlineRequired);

        }
    }

}
