/*
 * Signed request for the SMS template of one meeting in a chosen language, using the inherited
 * token.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class QuerySMSInfoModel : BaseTokenDataModel
    {
        public QuerySMSInfoModel() { }

        public QuerySMSInfoModel(string userName, string password) : base(userName, password) { }

        public string MeetingNumber { get; set; }

        public string Language { get; set; }
    }
}
