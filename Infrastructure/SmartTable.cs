/*
 * Request and response shapes for a paged, searchable grid: the client sends where to start, how
 * many rows and a filter object, and gets back one page of items with totals.
 */
using System.Collections.Generic;

namespace CALLANIX.Infrastructure.Web.SmartTable
{
    public class SmartTableParam
    {
        public Pagination Pagination { get; set; }
        public Search Search { get; set; }
    }

    public class Pagination
    {
        /// <summary>
        /// Start is the zero-based offset of the first row and Number is the page size, so start 2
        /// with number 2 asks for the third and fourth rows.
        /// </summary>
        public int Start { get; set; }
        public int Number { get; set; }
    }

    public class Search
    {
        /// <summary>
        /// Bound through the Newtonsoft formatter, this arrives as a JSON object whose shape
        /// depends on the filter the client sends.
        /// </summary>
        public dynamic PredicateObject { get; set; }
    }

    /// <summary>
    /// Serialized in camelCase by the Newtonsoft setup in Program, which is why the tests read
    /// items and numberOfPages.
    /// </summary>
    public class SmartTableResult<T>
    {
        public IEnumerable<T> Items { get; set; }
        public int TotalRecord { get; set; }
        public int NumberOfPages { get; set; }
    }
}
