/*
 * Full meeting row on top of MeetingBasicDataModel; the JSON keys conf_status, t_userId and
 * t_token map to ConfStatus, TUserID and TToken.
 */
using Newtonsoft.Json;
using System;

namespace SydaTia.Models.Response
{
    public class MeetingDataModel : MeetingBasicDataModel {
        public String MeetingNumber { get; set; }

        /// <summary>
        /// The numeric status becomes a ConfStatus value, where 2 reads as Progressing or
        /// InMeeting.
        /// </summary>
        [JsonProperty(PropertyName = "conf_status")]
        public ConfStatus ConfStatus { get; set; }

        public int ConfType { get; set; }

        [JsonProperty(PropertyName = "t_userId")]
        public string TUserID { get; set; }

        [JsonProperty(PropertyName = "t_token")]
        public string TToken { get; set; }
    }
}
