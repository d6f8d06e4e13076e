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
        // Employee, EmployeeManager, Finance, Custom and Creator name the steps that the chains
        // leave out, so they take codes that no signer type uses (PersonalUserType ends at 40,
        // UserTypes at 46, where Creator is the creator's step that chains leave out).
        public const int Employee = 50;
        public const int EmployeeManager = 49;
        public const int Finance = 48;
        public const int Custom = 47;
        public const int InHand = (int)PersonalUserType.GeneralType;
        public const int RequestOwner = (int)PersonalUserType.EmployeeRequest;
        public const int Creator = (int)UserTypes.Creator;

        public int UserTypeCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
        public bool? HaveEmployee { get; set; }

        public virtual ICollection<WfTrackDetail> WfTrackDetails { get; set; }
    }
}
