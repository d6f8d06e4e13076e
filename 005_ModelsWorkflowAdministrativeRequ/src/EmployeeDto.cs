/*
 * Holds codes, three name forms, e-mail, level, delegation, division, position, nationality,
 * establishment, hiring and contract dates, total salary and residence data. Most of these are
 * nullable, so a row can be only partly filled.
 */
using System;

namespace Models.Workflow
{
    /// <summary>
    /// An employee or user as a mail recipient, signatory or list row.
    /// </summary>
    public class EmployeeDto
    {
        public int EmployeeCode { get; set; }
        /// <summary>
        /// These are two separate ids, and nothing in this type links one to the other.
        /// </summary>
        public int UserId { get; set; }
        public string Name { get; set; }
        public string English_Name { get; set; }
        public string Arabic_Name { get; set; }
        public string EMail { get; set; }
        public byte? LevelCode { get; set; }
        public int? DelegationId { get; set; }
        public string DivisionCode { get; set; }
        public string DivisionName { get; set; }
        public string PositionName { get; set; }
        public int? NationalityCode { get; set; }
        public string NationalityName { get; set; }
        public int? EstablishmentCode { get; set; }
        /// <summary>
        /// Dates come as a nullable DateTime with a separate Hijri string, and that string is not
        /// derived from the date here.
        /// </summary>
        public DateTime? HiringDate { get; set; }
        public string HiringDateHijri { get; set; }
        public DateTime? ContractExpireDate { get; set; }
        public double? TotalSalary { get; set; }
        public string ResidenceNumber { get; set; }
        public DateTime? ResidenceExpireDate { get; set; }
        public string ResidenceExpireDateHijiri { get; set; }
    }
}
