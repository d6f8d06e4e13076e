namespace DALTATO.ExtensionMethods.Paging
{
    /// <summary>
    /// The page a search asks for. PageIndex counts from 1; a PageSize of 0 or less returns every
    /// row. SortColumn names a property of the queried entity; empty keeps the query's own order.
    /// </summary>
    public class PagingRequest
    {
        public int PageIndex { get; set; } = 1;
        public int PageSize { get; set; }
        public string SortColumn { get; set; }
        public SortDirection SortDirection { get; set; }
    }
}
