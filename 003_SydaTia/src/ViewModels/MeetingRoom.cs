/*
 * A meeting room with its seat count and the appointments booked in it. The constructor creates an
 * empty observable list, so AppointmentList is not null unless it is replaced.
 */
using System;
using System.Collections.ObjectModel;

namespace SydaTia.ViewModels
{
    public class MeetingRoom
    {
        public MeetingRoom()
        {
            AppointmentList = new ObservableCollection<Appointment>();
        }

        public string Name { get; set; }

        public int SeatNumber { get; set; }

        public ObservableCollection<Appointment> AppointmentList { get; set; }
        /// <summary>
        /// 会议室ID
        /// </summary>
        public int ID { get; set; }

        public DateTime StartTime { get; set; }
    }
}
