/*
 * One meeting's settings as returned by the server, with enum-typed options, a parsed start time
 * and a status; only UserId and Token take JSON keys that differ from their property names.
 */
using Newtonsoft.Json;
using System;

namespace SydaTia.Models.Response
{
    public class ConfigDataModel : DataModel
    {
        public string MeetingNumber { get; set; }

        public string MeetingName { get; set; }

        public string HostName { get; set; }

        public string HostKey { get; set; }

        /// <summary>
        /// The option properties use the Response enums; an unset option keeps the enum's zero
        /// value, which OptionVideoParticipantsStatus, OptionVideoHostStatus and OptionStartType do
        /// not name.
        /// </summary>
        public OptionJbhStatus OptionJbh { get; set; }

        public OptionVideoParticipantsStatus optionVideoParticipants { get; set; }

        public OptionVideoHostStatus optionVideoHost { get; set; }

        public OptionStartType OptionStartType { get; set; }

        public DateTime StartTime { get; set; }

        public int Duration { get; set; }

        public ConfStatus ConfStatus { get; set; }

        public int ConfNumParties{get;set;}

        /// <summary>
        /// The JSON keys t_userId and t_token map to UserId and Token.
        /// </summary>
        [JsonProperty(PropertyName = "t_userId")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "t_token")]
        public string Token { get; set; }

        public int ConfType { get; set; }

    }
}
