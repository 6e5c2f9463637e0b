/*
 * Pairs one room with its meetings; Room and Confs stay null when the response leaves them out.
 */
using System.Collections.Generic;

namespace SydaTia.Models.Response
{
    public class RoomMeetingListDataModel : DataModel
    {
        /// <summary>
        /// 会议室
        /// </summary>
        public RoomBasicDataModel Room
        {
            get;
            set;
        }

        /// <summary>
        /// 会议
        /// </summary>
        public List<MeetingBasicDataModel> Confs
        {
            get;
            set;
        }
    }
}
