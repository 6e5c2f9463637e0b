/*
 * Signed request for the mail template of one meeting in a chosen language, using the inherited
 * login name and token.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class QueryEmailInfoModel : BaseTokenDataModel {
        public QueryEmailInfoModel() { }

        public QueryEmailInfoModel(string userName, string password) : base(userName, password) { }

        public string MeetingNumber { get; set; }

        public string Language { get; set; }
    }
}
