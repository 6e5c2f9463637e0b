/*
 * Signed request for the logged-in user's meetings between two times, both sent as strings without
 * parsing here.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class QueryConfsModel : BaseTokenDataModel
    {
        public QueryConfsModel() { }

        public QueryConfsModel(string userName, string password) : base(userName, password)
        {

        }

        public string StartTime { get; set; }

        public string EndTime { get; set; }
    }
}
