/*
 * Plain data holders for a booked meeting. Appointment carries list-level fields, and
 * AppointmentDetails adds the room, host key and option settings for one meeting.
 */
using System;
using System.Windows;
using SydaTia.Models.Response;

namespace SydaTia.ViewModels
{
    public class Appointment
    {
        /// <summary>
        /// 会议室ID
        /// </summary>
        public string MeetingNumber { get; set; }
        /// <summary>
        /// 会议标题
        /// </summary>
        public string ConfName { get; set; }
        /// <summary>
        /// 主持人名称
        /// </summary>
        public string HostName { get; set; }
        /// <summary>
        /// 是否当前用户预约的会议
        /// </summary>
        public bool IsMe { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 会议类型
        /// </summary>
        public AppointmentTypeEnum AppointmentType { get; set; }

        public bool IsCycleMeeting { get; set; }

        /// <summary>
        /// Computed on each read from the two times, e.g. 09:00 to 10:30 gives 1:30. It is negative
        /// if EndTime is earlier than StartTime.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return EndTime - StartTime;
            }
        }

        public string TToken { get; set; }

        public string TUserID { get; set; }



    }

    public class AppointmentDetails : Appointment
    {
        /// <summary>
        /// New details start with the three option fields at 1 and IsCycle false, so options that
        /// are never set do not stay at 0.
        /// </summary>
        public AppointmentDetails()
        {
            OptionVideoHost = 1;
            OptionVideoParticipants = 1;
            IsCycle = false;
            OptionJbh = 1;
        }

        public int RoomId { get; set; }

        public string HostKey { get; set; }

        public int OptionJbh { get; set; }

        public bool IsCycle { get; set; }

        public int OptionVideoHost { get; set; }

        public int OptionVideoParticipants { get; set; }

        public int ConfNumParties { get; set; }

        public ConfStatus ConfStatus { get; set; }
    }
}
