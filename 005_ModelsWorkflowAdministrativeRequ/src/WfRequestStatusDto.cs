/*
 * Holds a request status's name in two forms, RequestStatusName and RequestStatusNameEn.
 */
namespace Models.Workflow
{
    public class WfRequestStatusDto
    {
        public string RequestStatusName { get; set; }
        public string RequestStatusNameEn { get; set; }
    }
}
