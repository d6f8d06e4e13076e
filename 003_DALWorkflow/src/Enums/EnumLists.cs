namespace DAL.Workflow
{
    /// <summary>
    /// Enums imported with "using static".
    /// </summary>
    public static class EnumLists
    {
        /// <summary>
        /// Manager roles of a mail's recipient; SectionManager and DirectManager carry the
        /// <see cref="PersonalUserType"/> numbers.
        /// </summary>
        public enum WFEmployeeTypes
        {
            SectionManager = 1,
            DirectManager = 2,
            UnitManager = 3
        }

        /// <summary>
        /// Values of the WFHirarchyTypeRealated config parameter: which level HirarchyCode names.
        /// </summary>
        public enum WFHirarchyTypeRealated
        {
            CreatedFromDivision = 1,
            CreatedFromSection = 2,
            CreatedFromDepartment = 3
        }
    }
}
