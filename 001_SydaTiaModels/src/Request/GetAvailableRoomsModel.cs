/*
 * Signed query for rooms that can be booked for a start time, given as a string, and a duration in
 * whatever unit the server expects.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class GetAvailableRoomsModel : BaseTokenDataModel
    {
        public GetAvailableRoomsModel() { }

        public GetAvailableRoomsModel(string userName, string pswd) : base(userName,pswd) { }

        public string  StartTime { get; set; }

        /// <summary>
        /// 持续时长
        /// </summary>
        public int Duration { get; set; }
    }
}
