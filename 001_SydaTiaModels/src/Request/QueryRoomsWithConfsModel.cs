/*
 * Signed paged query for rooms with their meetings over a time span; NumberParticipant is a string
 * while Duration is an int, and neither is checked here.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class QueryRoomsWithConfsModel : BaseTokenDataModel
    {
        public QueryRoomsWithConfsModel() { }

        public QueryRoomsWithConfsModel(string userName, string password) : base(userName, password)
        {

        }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public int PageNo { get; set; }

        public int PageSize { get; set; }

        public string NumberParticipant { get; set; }//参会人数

        public string ExpectedTime { get; set; }

        //会议持续多久
        public int Duration { get; set; }
    }
}
