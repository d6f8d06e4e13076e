namespace DALTATO.ExtensionMethods.Paging
{
    /// <summary>
    /// A search model that carries its page request.
    /// </summary>
    public interface IPagingSearch
    {
        PagingRequest PagingRequest { get; set; }
    }
}
