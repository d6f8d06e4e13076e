/*
 * Holds a request type's id and names in two forms, plus the three NotifSignCount strings Area,
 * Controller and Action.
 */
namespace Models.Workflow
{
    public class WfRequestTypeDto
    {
        public int RequestTypeId { get; set; }
        public string RequestTypeName { get; set; }
        public string RequestTypeNameEn { get; set; }
        public string NotifSignCountArea { get; set; }
        public string NotifSignCountController { get; set; }
        public string NotifSignCountAction { get; set; }
    }
}
