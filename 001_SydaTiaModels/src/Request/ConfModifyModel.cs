/*
 * Signed request to change a meeting, chosen by MeetingNumber, carrying the new name, host key,
 * option flags, start time and duration.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class ConfModifyModel : BaseTokenDataModel {
        public ConfModifyModel() { }

        public ConfModifyModel(string userName, string password) : base(userName, password) { }

        /// <summary>
        /// 会议ID
        /// </summary>
        public string MeetingNumber { get; set; }

        public string ConfName { get; set; }

        /// <summary>
        /// The option fields are plain ints with no range check here.
        /// </summary>
        public int OptionJbh { get; set; }

        public string HostKey { get; set; }

        public int OptionVideoParticipants { get; set; }

        public int OptionVideoHost { get; set; }

        /// <summary>
        /// StartTime is a string, so its format is whatever the caller writes; nothing here parses
        /// it.
        /// </summary>
        public string StartTime { get; set; }

        public int Duration { get; set; }
    }
}
