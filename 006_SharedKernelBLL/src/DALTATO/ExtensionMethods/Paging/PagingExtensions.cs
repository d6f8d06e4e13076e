using System;
using System.Linq;
using System.Linq.Expressions;

namespace DALTATO.ExtensionMethods.Paging
{
    public static class PagingExtensions
    {
        /// <summary>
        /// Sets the sort of the search's page request, creating the request when there is none.
        /// </summary>
        public static void SetSortByCustomColumn(this IPagingSearch search, string column, SortDirection direction)
        {
            search.PagingRequest = search.PagingRequest ?? new PagingRequest();
            search.PagingRequest.SortColumn = column;
            search.PagingRequest.SortDirection = direction;
        }

        /// <summary>
        /// Counts every matching row, then sorts by the requested column (if any) and reads only
        /// the requested page; a null request reads all rows.
        /// </summary>
        public static PagingResult<T> ToPagingResult<T>(this IQueryable<T> query, PagingRequest paging)
        {
            paging = paging ?? new PagingRequest();
            int pageIndex = Math.Max(paging.PageIndex, 1);
            var result = new PagingResult<T> { Count = query.Count() };
            if (!string.IsNullOrEmpty(paging.SortColumn))
            {
                query = OrderBy(query, paging.SortColumn, paging.SortDirection);
            }
            if (paging.PageSize > 0)
            {
                query = query.Skip((pageIndex - 1) * paging.PageSize).Take(paging.PageSize);
            }
            result.Items = query.ToList();
            return result;
        }

        private static IQueryable<T> OrderBy<T>(IQueryable<T> query, string column, SortDirection direction)
        {
            var parameter = Expression.Parameter(typeof(T), "p");
            var property = Expression.PropertyOrField(parameter, column);
            var keySelector = Expression.Lambda(property, parameter);
            string method = direction == SortDirection.Ascending ? nameof(Queryable.OrderBy) : nameof(Queryable.OrderByDescending);
            var call = Expression.Call(typeof(Queryable), method, new[] { typeof(T), property.Type }, query.Expression, Expression.Quote(keySelector));
            return query.Provider.CreateQuery<T>(call);
        }
    }
}
