using System.Collections.Generic;

namespace DALTATO.ExtensionMethods.Paging
{
    /// <summary>
    /// One page of rows. Count is the number of rows the whole query matched, not the page's.
    /// </summary>
    public class PagingResult<T>
    {
        public List<T> Items { get; set; } = new List<T>();
        public int Count { get; set; }
    }
}
