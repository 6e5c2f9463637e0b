/*
 * Signed paged room query; PageNo and PageSize are sent as set, and default to zero when left
 * unset.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class QueryRoomsModel : BaseTokenDataModel
    {
        public QueryRoomsModel() { }

        public QueryRoomsModel(string userName, string password) : base(userName, password)
        {

        }

        public string QueryTime { get; set; }

        public int ShareFlag { get; set; }

        public int PageNo { get; set; }

        public int PageSize { get; set; }
    }
}
