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
        // EmployeeManager, Finance and Custom name the steps that the chains leave out, so they
        // take codes that no signer type uses (PersonalUserType ends at 40, UserTypes at 46).
        public const int EmployeeManager = 49;
        public const int Finance = 48;
        public const int Custom = 47;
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
