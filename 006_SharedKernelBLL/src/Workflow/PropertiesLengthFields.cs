namespace SharedKernel.Workflow
{
    /// <summary>
    /// Column lengths shared by the lookup tables' name columns.
    /// </summary>
    public static class PropertiesLengthFields
    {
        public const int NameMaxLength = 150;
        public const int Arabic_NameMaxLength = 150;
    }
}
