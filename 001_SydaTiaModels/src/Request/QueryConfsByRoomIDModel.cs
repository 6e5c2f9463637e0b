/*
 * Signed request for the meetings of one room in a period; the start time, end time and room id
 * are strings passed as given.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class QueryConfsByRoomIDModel : BaseTokenDataModel
    {
        public QueryConfsByRoomIDModel() { }

        public QueryConfsByRoomIDModel(string userName, string password) : base(userName, password)
        {

        }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public string RoomId { get; set; }
    }
}
