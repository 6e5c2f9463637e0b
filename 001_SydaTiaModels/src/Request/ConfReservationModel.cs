/*
 * Signed meeting-booking request with name, host details, start time, duration, a cycle flag and
 * option flags; ShareUserConfReservationModel extends it with a party count.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class ConfReservationModel : BaseTokenDataModel {
        public ConfReservationModel() { }

        public ConfReservationModel(string userName, string password) : base(userName, password)
        {

        }

        public string ConfName { get; set; }

        public string HostKey { get; set; }

        /// <summary>
        ///主持人名称
        /// </summary>
        public string HostName { get; set; }


        public string StartTime { get; set; }

        /// <summary>
        /// 持续时长
        /// </summary>
        public int Duration { get; set; }

        public int OptionJbh { get; set; }

        /// <summary>
        /// IsCycle is a bool, while the option fields beside it are ints sent exactly as set, with
        /// no check on their range.
        /// </summary>
        public bool IsCycle { get; set; }

        public int OptionVideoParticipants { get; set; }

        public int OptionVideoHost { get; set; }

    }
}
