/*
 * Holds the SQL data type name "datetime" as a constant.
 */
namespace SharedKernel.Global
{
    public static class PropertiesDataTypeSQL
    {
        public const string DataTypeDateTime = "datetime";
    }
}
