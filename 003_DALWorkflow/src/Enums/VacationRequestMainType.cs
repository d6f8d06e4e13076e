/*
 * Main type codes: RequestHeader and WithoutTickets share 0, and the cancel header is 1.
 */
namespace DAL.Workflow
{
    public enum VacationRequestMainType
    {
        RequestHeader = 0,
        RequestHeaderCancel = 1,
        WithoutTickets = 0
    }
}
