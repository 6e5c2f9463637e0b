/*
 * Room summary that also carries its meetings; Confs stays null when the response has none.
 */
using System.Collections.Generic;

namespace SydaTia.Models.Response
{
    public class RoomBasicMeetingListDataModel:RoomBasicDataModel
    {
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
