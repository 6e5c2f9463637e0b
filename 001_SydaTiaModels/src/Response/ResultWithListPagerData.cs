/*
 * List result with paging values; TotalPage, CurrentPage, TotalNumber and PageSize are ints that
 * stay zero when omitted.
 */
using SydaTia.Models;
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    public class ResultWithListPagerData<T> : ResultWithListData<T>
        where T : DataModel
    {
        public int TotalPage { get; set; }

        public int CurrentPage { get; set; }

        public int TotalNumber { get; set; }

        public int PageSize { get; set; }
    }
}
