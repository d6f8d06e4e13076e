using DALTATO.ExtensionMethods.Paging;

namespace SharedKernel.Global.Dto
{
    /// <summary>
    /// A free-text search over a lookup list, with its page.
    /// </summary>
    public class QuickSearchDto : IPagingSearch
    {
        public string SearchText { get; set; }
        public PagingRequest PagingRequest { get; set; }
    }
}
