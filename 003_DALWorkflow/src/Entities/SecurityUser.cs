/*
 * Represents a login user with names, email, image, mobile language, an optional employee and user
 * type, and the track steps that name this user through WfTrackDetail.User.
 */
using System.Collections.Generic;

namespace DAL.Workflow.Entities
{
    public partial class SecurityUser
    {
        public SecurityUser()
        {
            WfTrackDetails = new HashSet<WfTrackDetail>();
        }

        public int SecurityUserCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string Email { get; set; }
        public string UserImage { get; set; }
        /// <summary>
        /// EmployeeCode is nullable, so a user need not map to an employee; SecurityUserEmployee
        /// holds separate user-employee pairs.
        /// </summary>
        public int? EmployeeCode { get; set; }
        public int? UserTypeCode { get; set; }
        public string MobileLang { get; set; }

        public virtual Employee EmployeeCodeNavigation { get; set; }
        public virtual ICollection<WfTrackDetail> WfTrackDetails { get; set; }
    }
}
