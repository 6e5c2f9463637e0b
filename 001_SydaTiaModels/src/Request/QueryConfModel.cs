/*
 * Signed request for one meeting's details, chosen by MeetingNumber, using the inherited login
 * name and token.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class QueryConfModel : BaseTokenDataModel
    {
        public QueryConfModel() { }

        public QueryConfModel(string userName, string password) : base(userName, password)
        {

        }

        public string MeetingNumber { get; set; }
    }
}
