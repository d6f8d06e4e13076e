/*
 * Sort order for paging; Desc has Descending's value, 1.
 */
namespace DALTATO.ExtensionMethods.Paging
{
    public enum SortDirection
    {
        Ascending = 0,
        Descending = 1,
        Desc = Descending
    }
}
