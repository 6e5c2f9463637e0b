/*
 * Signed request for room suggestions from a start time, a duration and a number of parties; the
 * two ints have no range check here.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class QueryRecommendRoomsModel : BaseTokenDataModel
    {
        public QueryRecommendRoomsModel() { }

        public QueryRecommendRoomsModel(string userName, string password) : base(userName, password)
        {

        }

        public string StartTime { get; set; }

        /// <summary>
        /// 持续时长
        /// </summary>
        public int Duration { get; set; }
        /// <summary>
        /// 参会人数
        /// </summary>
        public int ConfParties { get; set; }
    }
}
