using System.Collections.Generic;

namespace DAL.Workflow.Entities
{
    public partial class UserType
    {
        public UserType()
        {
            WfTrackDetails = new HashSet<WfTrackDetail>();
        }

        /// <summary>
        /// Codes of the user types that the services name by role when they walk a track.
        /// </summary>
        public const int Employee = (int)PersonalUserType.Employee;
        public const int EmployeeManager = (int)PersonalUserType.DirectManager;
        public const int Finance = 48;
        public const int Custom = (int)PersonalUserType.SpecifiedUser;
        public const int InHand = (int)PersonalUserType.GeneralType;
        public const int RequestOwner = (int)PersonalUserType.EmployeeRequest;
        public const int Creator = (int)PersonalUserType.EmployeeRequest;

        public int UserTypeCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
        public bool? HaveEmployee { get; set; }

        public virtual ICollection<WfTrackDetail> WfTrackDetails { get; set; }
    }
}
