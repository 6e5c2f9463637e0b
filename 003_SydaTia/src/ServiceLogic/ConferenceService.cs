/*
 * Manages meeting-room work for the client in three ways: it keeps a local join history in the
 * application settings, it sends requests to the web API, and it passes in-meeting actions to the
 * shared meeting instance. Each API method builds a request model, usually with App.UserName and
 * App.Password. It sends the model through a disposable BaseService bound to one endpoint and
 * checks the reply with HandleResult. On failure it returns an empty, null or sentinel value.
 * Local times are sent as UTC strings, and returned start times are converted back to local time.
 * Joining runs in order: a server check in GetJoinInfo, then App.PrepareMeeting, App.JoinMeeting,
 * App.PrepareInviteWindow, and finally SaveHistoryMeetingID.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Newtonsoft.Json.Linq;
using SydaTia.Models;
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.Properties;
using SydaTia.Service;
using SydaTia.ViewModels;

namespace SydaTia.ServiceLogic
{
    /// <summary>
    /// Gives the UI one object for joining, starting, booking and querying meetings and rooms. Most
    /// state it reads or writes lives in Settings.Default and in static members of App, not in
    /// fields of its own.
    /// </summary>
    public class ConferenceService : BaseService
    {
        public ConferenceService()
        {
            // Runs on every construction, so each new instance calls the bootstrap again before
            // any other method is used.
            Service.Bootstrap.Initialize();
        }

        /// <summary>
        /// 获取本地已保存的上次成功加入的会议室号码
        /// </summary>
        /// <returns>会议室号码</returns>
        public string GetLastSuccessStoredConferenceID()
        {
            // Null and empty stored values both come back as String.Empty, so callers never
            // receive null.
            if (!String.IsNullOrEmpty(Settings.Default.LastSuccessStoredConferenceID))
            {
                return Settings.Default.LastSuccessStoredConferenceID;
            }

            return String.Empty;
        }

        // 打开修改时区窗口
        public void DisplaySystemTimeZoneDialog()
        {
            // Opens the Windows Date and Time control panel applet. Process.Start returns without
            // waiting for the user to close it.
            Process.Start("timedate.cpl");
        }

        /// <summary>
        /// 获取系统支持的所有时区
        /// </summary>
        /// <returns>时区字典(key: id)</returns>
        public Dictionary<string, string> GetSystemTimeZones()
        {
            // Maps each time zone Id to a display label, so the caller can show the label and
            // store the Id.
            var allTimezones = new Dictionary<string, string>();

            foreach (TimeZoneInfo z in TimeZoneInfo.GetSystemTimeZones())
            {
                // The label is StandardName, a space, then DisplayName up to and including the
                // first ')'. A DisplayName of "(UTC+08:00) City" adds "(UTC+08:00)". If there is
                // no ')', IndexOf gives -1, Substring(0, 0) is empty, and the label ends in a bare
                // space.
                var formattedTimeZone = z.StandardName + " " + z.DisplayName.Substring(0, z.DisplayName.IndexOf(')') + 1);
                // The indexer assignment overwrites, so a repeated Id keeps the last label instead
                // of throwing as Add would.
                allTimezones[z.Id] = formattedTimeZone;
            }

            return allTimezones;
        }

        /// <summary>
        /// 显示设置窗口
        /// </summary>
        /// <param name="hParent">窗口窗口句柄</param>
        /// <param name="top">窗口顶部坐标</param>
        /// <param name="left">窗口左边边坐标</param>
        /// <param name="bShow">窗口是否显示</param>
        public void ShowSettingDlg(IntPtr hParent, int top, int left, bool bShow)
        {
            // Passes the parent handle and position straight to the meeting instance, which owns
            // the dialog.
            Service.Meeting.SharedInstance.ShowSettingDlg(hParent, top, left, bShow);
        }

        /// <summary>
        /// Reverses the "ID#Name" form written by SaveHistoryMeetingID, splitting at the first '#'
        /// only. "123#Team" gives ID "123" and Name "Team". "123" gives ID "123" and an empty Name.
        /// "123#A#B" gives Name "A#B". Empty input gives both parts empty and never null.
        /// </summary>
        private MeetingHistoryItem ParseHistoryItemString(string strItem)
        {
            if (String.IsNullOrEmpty(strItem))
            {
                return new MeetingHistoryItem { MeetingName = "", MeetingID = "" };
            }

            var indexSep = strItem.IndexOf('#');
            if (indexSep < 0)
            {
                return new MeetingHistoryItem { MeetingName = "", MeetingID = strItem };
            }

            // A trailing '#' means a meeting saved with no topic, so only the ID part is kept.
            if (indexSep == strItem.Length - 1)
            {
                return new MeetingHistoryItem { MeetingName = "", MeetingID = strItem.Substring(0, indexSep) };
            }

            var indexofName = indexSep + 1;
            return new MeetingHistoryItem { MeetingName = strItem.Substring(indexofName, strItem.Length - indexofName), MeetingID = strItem.Substring(0, indexSep) };
        }

        /// <summary>
        /// 获取最近成功加入过的会议室号
        /// </summary>
        /// <param name="filter">过滤器, 只获取以此为前缀的历史加入记录</param>
        /// <returns>会议室号</returns>
        public List<MeetingHistoryItem> GetHistoryConferenceIDs(string filter)
        {
            // The collection stays null until something has been saved, and an empty list is
            // returned for that case.
            if (Settings.Default.HistoryConferenceIDs != null)
            {
                List<String> conferenceList = null;
                if (String.IsNullOrEmpty(filter))
                {
                    // Entries are appended at the end when saved, so reversing puts the newest
                    // join first.
                    conferenceList = Settings.Default.HistoryConferenceIDs.Cast<string>().Reverse().ToList();
                }
                else
                {
                    // The prefix is matched against the whole stored "ID#Name" string, so in
                    // practice it filters by the start of the meeting ID.
                    conferenceList = Settings.Default.HistoryConferenceIDs.Cast<string>().Reverse().Where(c => c.StartsWith(filter)).ToList();
                }

                var items = new List<MeetingHistoryItem>();

                foreach (var strItem in conferenceList)
                {
                    items.Add(ParseHistoryItemString(strItem));
                }

                return items;
            }

            return new List<MeetingHistoryItem>();
        }

        /// <summary>
        /// 保存会议室号码到历史记录
        /// </summary>
        /// <param name="item">会议室号</param>
        public static void SaveHistoryMeetingID(MeetingHistoryItem item)
        {
            // An empty ID changes neither the last-joined value nor the history.
            if (String.IsNullOrEmpty(item.MeetingID))
            {
                return;
            }

            // 保存当前会议号, 以便下次启动时显示
            Settings.Default.LastSuccessStoredConferenceID = item.MeetingID;

            // The topic is part of the stored string, so the same ID joined under a different
            // topic counts as a separate entry.
            var strToSave = item.MeetingID + "#" + item.MeetingName;

            // 保存历史加入记录, 限制最大记录个数为10
            if (Settings.Default.HistoryConferenceIDs == null)
            {
                // Creates the collection on first save, so later steps can assume it is not null.
                Settings.Default.HistoryConferenceIDs = new StringCollection();
            }

            // 如果记录数已达10且不是重复的记录则移除最早的记录
            if (Settings.Default.HistoryConferenceIDs.Count == 10 && !Settings.Default.HistoryConferenceIDs.Contains(strToSave))
            {
                // Only a new entry needs room. At exactly 10 items the oldest, at index 0, is
                // dropped, so the list stays at 10. An existing entry is moved instead, which
                // leaves the count unchanged.
                Settings.Default.HistoryConferenceIDs.RemoveAt(0);
            }

            // 如果有重复的记录则移走, 使新记录出现在列表最上方
            if (!Settings.Default.HistoryConferenceIDs.Contains(strToSave))
            {
                // Save also writes LastSuccessStoredConferenceID, which was set above, so this
                // path persists both values.
                Settings.Default.HistoryConferenceIDs.Add(strToSave);
                Settings.Default.Save();
                return;
            }

            // Removes the entry and appends it again, which moves an existing entry to the end.
            // The newest-first read in GetHistoryConferenceIDs then shows it on top.
            Settings.Default.HistoryConferenceIDs.RemoveAt(Settings.Default.HistoryConferenceIDs.IndexOf(strToSave));
            Settings.Default.HistoryConferenceIDs.Add(strToSave);
            Settings.Default.Save();
        }

        /// <summary>
        /// 清空历史加入记录
        /// </summary>
        public void ClearMeetingIDHistory()
        {
            // A null collection means nothing was ever saved, so there is nothing to clear or
            // persist.
            if (Settings.Default.HistoryConferenceIDs != null)
            {
                Settings.Default.HistoryConferenceIDs.Clear();
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// 开始登录会议
        /// </summary>
        /// <param name="conferenceID">会议室号</param>
        /// <param name="userName">用户呢称</param>
        /// <param name="connectVoice">是否连接音频</param>
        /// <param name="startVideo">是否开启视频</param>
        /// <param name="onMeetingEnd">会议结束回调</param>
        /// <param name="password">密码</param>
        public void JoinConference(string conferenceID, string userName, bool connectVoice, bool startVideo, LibsHelper.CallbackDelegateOnMeetingStatusEnd onMeetingEnd = null, String password = "")
        {
            // The trimmed ID is used for the server check, the join and the history entry, so
            // surrounding spaces never reach the server or the saved list.
            conferenceID = conferenceID.Trim();
            String message = String.Empty;
            String topic = String.Empty;
            // The join proceeds only when the server reports status 100. Otherwise nothing is
            // prepared and nothing is saved to history; GetJoinInfo's message output receives the
            // local variable message, which is then discarded.
            if (App.ConferenceService.GetJoinInfo(conferenceID, ref message, ref topic))
            {
                // 准备会议参数
                App.PrepareMeeting(conferenceID);

                // 加入会议
                if (App.AccountType == AccountType.NonMeetingLogin) // 非登录用户
                {
                    // The URL-like and token-like slots are passed as empty strings, and only the
                    // name, number, password and end callback are filled in. The name is then
                    // remembered for the next join.
                    App.JoinMeeting(userName, conferenceID, "", "", password, "", onMeetingEnd);
                    App.LoginService.RemeberJoinName(userName);
                }
                else    // 会议用户
                {
                    App.JoinMeeting(userName, conferenceID, "", "", password, "", onMeetingEnd);
                    App.LoginService.RemeberJoinName(userName);
                }

                // Runs only after JoinMeeting returns. The topic saved into history is the
                // confName returned by GetJoinInfo.
                App.PrepareInviteWindow();
                SaveHistoryMeetingID(new MeetingHistoryItem { MeetingID = conferenceID, MeetingName = topic });
            }
        }

        /// <summary>
        /// Returns true only when App.StartMeeting succeeds. False comes back when no meeting is
        /// found, or when a non-login account tries to start before the scheduled time; that second
        /// case also sets errorMsg to the key "notAllowStartConf".
        /// </summary>
        public bool StartConference(string conferenceNumber, ref string errorMsg, LibsHelper.CallbackDelegateOnMeetingStatusEnd onMeetingEnd = null, bool connectVoice = false, bool startVideo = false)
        {
            if (onMeetingEnd != null)
            {
                // The end callback is registered before the meeting starts, so an early end still
                // reaches it. A null callback leaves any earlier registration in place.
                LibsHelper.SetMeetingStatusEndFunc(onMeetingEnd);
            }

            ConfigDataModel meeting = null;
            // An Exclusive account starting its own private number reuses the cached
            // App.PrivateMeeting and skips the server lookup.
            if (App.AccountType == AccountType.Exclusive && App.PrivateMeetingNumber.Equals(conferenceNumber) && App.PrivateMeeting != null)
            {
                meeting = App.PrivateMeeting;
            }
            else
            {
                meeting = GetConfBymeetingNumber(conferenceNumber);
                if (App.AccountType == AccountType.Exclusive && App.PrivateMeetingNumber.Equals(conferenceNumber))
                {
                    // Caches the lookup result for the private number. If the lookup returned
                    // null, the cache stays null and the next call fetches again.
                    App.PrivateMeeting = meeting;
                }
            }

            if (meeting != null)
            {
                // StartTime is already local here, because GetConfBymeetingNumber converts it, so
                // the comparison with DateTime.Now is local against local.
                if ((App.AccountType == AccountType.NonMeetingLogin) && (meeting.StartTime > DateTime.Now))
                {
                    errorMsg = "notAllowStartConf";
                    return false;
                }

                // Starts with the meeting's own UserId and Token, not the logged-in user's, and
                // with App.NickName as the display name.
                return App.StartMeeting(meeting.UserId, App.NickName, meeting.Token, conferenceNumber, "");
            }

            return false;
        }

        /// <summary>
        /// Applies the same time rule as the overload above to an Appointment, using its TUserID
        /// and TToken. Nothing is registered and nothing is fetched from the server.
        /// </summary>
        public bool StartConference(Appointment meeting, ref string errorMsg)
        {
            if (meeting != null)
            {
                if ((App.AccountType == AccountType.NonMeetingLogin) && (meeting.StartTime > DateTime.Now))
                {
                    errorMsg = "notAllowStartConf";
                    return false;
                }

                return App.StartMeeting(meeting.TUserID, App.NickName, meeting.TToken, meeting.MeetingNumber, "");
            }

            return false;
        }

        public bool ExclusiveUserQuickStartConference()
        {
            // All four App values must be non-empty, otherwise the method returns false before any
            // meeting preparation starts.
            if (String.IsNullOrEmpty(App.UserID)
                || String.IsNullOrEmpty(App.NickName)
                || String.IsNullOrEmpty(App.TokenID)
                || String.IsNullOrEmpty(App.PrivateMeetingNumber))
            {
                return false;
            }

            // Prepares with an empty meeting number, and the private number is passed only to
            // StartMeeting.
            App.PrepareMeeting("");

            var success = App.StartMeeting(App.UserID, App.NickName, App.TokenID, App.PrivateMeetingNumber, "");

            if (success)
            {
                // The invite window is prepared only after a successful start.
                App.PrepareInviteWindow();
            }

            return success;
        }

        public List<MeetingDataModel> GetConfsByLoginNameAndTime(DateTime startTime, DateTime endTime)
        {
            using (var service = new BaseService<ResultWithListData<MeetingDataModel>>("appapi/getConfsByLoginNameAndTime"))
            {
                // Start and end go out as UTC to minute precision ("yyyy-MM-dd HH:mm"). Seconds
                // are dropped, so a 10:00:59 end is sent as 10:00.
                var queryData = new QueryConfsModel(App.UserName, App.Password)
                {
                    StartTime = startTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm"),
                    EndTime = endTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm")
                };
                var ret = service.GetData(queryData);
                if (ret.HandleResult() && ret.Data != null)
                {
                    foreach (var it in ret.Data)
                    {
                        // Converts returned times back to local in place, inside the list that is
                        // returned to the caller.
                        it.StartTime = it.StartTime.ToLocalTime();
                    }

                    return ret.Data;
                }

                return new List<MeetingDataModel>();
            }
        }

        public List<MeetingDataModel> GetRoomConfs(DateTime startDate)
        {
            using (var service = new BaseService<ResultWithListData<MeetingDataModel>>("appapi/getConfsByLoginNameAndTime"))
            {
                var queryData = new QueryConfsModel(App.UserName, App.Password);
                // The window starts at the UTC date of startDate, not the local date, and runs to
                // one second before two days later. For UTC day D it covers D 00:00:00 through D+1
                // 23:59:59.
                startDate = startDate.ToUniversalTime();
                queryData.StartTime = startDate.Date.ToString("yyyy-MM-dd HH:mm:ss");
                queryData.EndTime = startDate.Date.AddDays(2).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");

                var ret = service.GetData(queryData);
                if (ret.HandleResult() && ret.Data != null)
                {
                    foreach (var it in ret.Data)
                    {
                        it.StartTime = it.StartTime.ToLocalTime();
                    }

                    return ret.Data;
                }

                return new List<MeetingDataModel>();
            }
        }

        /// <summary>
        /// Uses the same two-day UTC window as the overload above, limited to one room, and returns
        /// only the Confs list from the reply.
        /// </summary>
        public List<MeetingBasicDataModel> GetRoomConfs(string roomId, DateTime startDate)
        {
            using (var service = new BaseService<ResultWithData<RoomMeetingListDataModel>>("appapi/getConfsByRoomId"))
            {
                var queryData = new QueryConfsByRoomIDModel(App.UserName, App.Password);
                queryData.RoomId = roomId;
                startDate = startDate.ToUniversalTime();
                queryData.StartTime = startDate.Date.ToString("yyyy-MM-dd HH:mm:ss");
                queryData.EndTime = startDate.Date.AddDays(2).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");
                var ret = service.GetData(queryData);
                if (ret.HandleResult() && ret.Data != null)
                {
                    foreach (var it in ret.Data.Confs)
                    {
                        it.StartTime = it.StartTime.ToLocalTime();
                    }

                    return ret.Data.Confs;
                }

                return new List<MeetingBasicDataModel>();
            }
        }

        /// <summary>
        /// Orders rooms by RoomParties ascending, using the CompareTo of that property's type.
        /// </summary>
        private class RoomComparer : IComparer<RoomBasicDataModel>
        {
            public int Compare(RoomBasicDataModel d1, RoomBasicDataModel d2)
            {
                return d1.RoomParties.CompareTo(d2.RoomParties);
            }
        }

        /// <summary>
        /// Queries the room for the current UTC day and the next. The conference times are
        /// converted to local in the reply, but only the Room part is returned, and null comes back
        /// on failure.
        /// </summary>
        public RoomBasicDataModel GetRoomDetails(string roomId)
        {
            using (var service = new BaseService<ResultWithData<RoomMeetingListDataModel>>("appapi/getConfsByRoomId"))
            {
                var queryData = new QueryConfsByRoomIDModel(App.UserName, App.Password);
                queryData.RoomId = roomId;
                var now = DateTime.Now.ToUniversalTime();
                queryData.StartTime = now.Date.ToString("yyyy-MM-dd HH:mm:ss");
                queryData.EndTime = now.Date.AddDays(2).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");

                var ret = service.GetData(queryData);
                if (ret.HandleResult() && ret.Data != null)
                {
                    foreach (var it in ret.Data.Confs)
                    {
                        it.StartTime = it.StartTime.ToLocalTime();
                    }
                    return ret.Data.Room;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the whole pager result, or a new empty one on failure, so the caller always gets
        /// a non-null object.
        /// </summary>
        public ResultWithListPagerData<RoomBasicMeetingListDataModel> GetRoomsAndConfs(DateTime theStartTime, DateTime expectedTime, int duration, int pageIndex, int pageSize, int numberParticipant = 0)
        {
            using (var service = new BaseService<ResultWithListPagerData<RoomBasicMeetingListDataModel>>("appapi/getRoomsAndConfs"))
            {
                var queryData = new QueryRoomsWithConfsModel(App.UserName, App.Password);
                // dayEnd is midnight at the end of theStartTime's calendar day, taken before the
                // UTC conversion. The window therefore runs from theStartTime to the end of that
                // day and is then converted to UTC.
                var dayEnd = theStartTime.Date.AddHours(24);
                queryData.StartTime = theStartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
                queryData.EndTime = dayEnd.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
                // DateTime.MinValue means no expected time, so the field is left unset.
                if (expectedTime != DateTime.MinValue)
                {
                    queryData.ExpectedTime = expectedTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
                }

                // A zero or negative duration or participant count leaves that filter out of the
                // request.
                if (duration > 0)
                {
                    queryData.Duration = duration;
                }

                queryData.PageNo = pageIndex;
                queryData.PageSize = pageSize;
                if (numberParticipant > 0)
                {
                    queryData.NumberParticipant = numberParticipant.ToString();
                }

                var ret = service.GetData(queryData);
                if (ret.HandleResult() && ret.Data != null)
                {
                    foreach (var it in ret.Data)
                    {
                        foreach (var conf in it.Confs)
                        {
                            conf.StartTime = conf.StartTime.ToLocalTime();
                        }
                    }
                    // Sorts only the rooms on the returned page, ascending by RoomParties. Order
                    // across pages is whatever the server gives.
                    ret.Data.Sort(new RoomComparer());
                    return ret;
                }

                return new ResultWithListPagerData<RoomBasicMeetingListDataModel>();
            }
        }

        /// <summary>
        /// Never returns null. Failure yields a default-constructed RoomNumParties.
        /// </summary>
        public RoomNumParties GetRoomNumParties()
        {
            using (var service = new BaseService<ResultWithData<RoomNumParties>>("appapi/getRoomNumParties"))
            {
                var queryData = new BaseTokenDataModel(App.UserName, App.Password);
                var ret = service.GetData(queryData);
                if (ret.HandleResult() && ret.Data != null)
                {
                    return ret.Data;
                }

                return new RoomNumParties();
            }
        }

        /// <summary>
        /// Returns the new room's id. -1 means the request failed or the reply had no data.
        /// </summary>
        public int CreateRoom(int roomParties)
        {
            using (var service = new BaseService<ResultWithData<RoomLightBasicDataModel>>("appapi/creatRoom"))
            {
                var queryData = new CreateRoomModel(App.UserName, App.Password) { RoomParties = roomParties };
                var ret = service.PostData(queryData);
                if (ret.HandleResult() && ret.Data != null)
                {
                    return ret.Data.RoomId;
                }

                return -1;
            }
        }

        /// <summary>
        /// meetingNumber is left unchanged when the booking fails, and errorInfo always carries the
        /// server status.
        /// </summary>
        public bool ShareUserConfReservation(AppointmentDetails info, ref string meetingNumber, out string errorInfo)
        {
            ConfigDataModel newInfo = null;
            bool success = ShareUserConfReservation(info, out newInfo, out errorInfo);
            if (success)
            {
                meetingNumber = newInfo.MeetingNumber;
            }
            return success;
        }

        /// <summary>
        /// conf and errorInfo are set from the reply whether or not HandleResult succeeds, so conf
        /// can be null on failure.
        /// </summary>
        public bool ShareUserConfReservation(AppointmentDetails info, out ConfigDataModel conf, out string errorInfo)
        {
            using (var service = new BaseService<ResultWithData<ConfigDataModel>>("appapi/shareUserconfReservation"))
            {
                var queryData = new ShareUserConfReservationModel(App.UserName, App.Password);
                queryData.ConfName = info.ConfName;
                queryData.HostKey = info.HostKey;
                // 与TGW确定使用UTC时间
                queryData.StartTime = info.StartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");

                // Duration is sent in whole minutes, and seconds are discarded. 1 day 2 h 30 min
                // gives ((1*24)+2)*60+30 = 1590.
                queryData.Duration = ((info.Duration.Days * 24) + info.Duration.Hours) * 60 + info.Duration.Minutes;
                queryData.OptionJbh = info.OptionJbh;
                queryData.OptionVideoHost = info.OptionVideoHost;
                queryData.OptionVideoParticipants = info.OptionVideoParticipants;
                // Of the booking methods, only this shared variant sends a party count.
                queryData.ConfNumParties = info.ConfNumParties;                

                var ret = service.PostData(queryData);
                bool success = ret.HandleResult();
                conf = ret.Data;
                errorInfo = ret.Status;
                return success;
            }
        }

        /// <summary>
        /// Differs from the shared booking in two ways: it sends IsCycle, and it sends no party
        /// count. errorNumber is set from the status before the result is checked, so it holds a
        /// value on both outcomes.
        /// </summary>
        public bool ConfReservation(AppointmentDetails info, ref string meetingNumber, out string errorNumber)
        {
            using (var service = new BaseService<ResultWithData<ConfigDataModel>>("appapi/confReservation"))
            {
                var queryData = new ConfReservationModel(App.UserName, App.Password);
                queryData.ConfName = info.ConfName;
                queryData.HostKey = info.HostKey;
                // 与TGW确定使用UTC时间
                queryData.StartTime = info.StartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");

                queryData.Duration = ((info.Duration.Days * 24) + info.Duration.Hours) * 60 + info.Duration.Minutes;
                queryData.OptionJbh = info.OptionJbh;
                queryData.IsCycle = info.IsCycle;
                queryData.OptionVideoHost = info.OptionVideoHost;
                queryData.OptionVideoParticipants = info.OptionVideoParticipants;

                var ret = service.PostData(queryData);
                errorNumber = ret.Status;

                var success = ret.HandleResult();
                if (success)
                {
                    // Read only on success, so ret.Data is accessed only when HandleResult
                    // returned true.
                    meetingNumber = ret.Data.MeetingNumber;
                }
                return success;
            }
        }

        /// <summary>
        /// HandleResult is called, but its result is not returned. Callers get the raw status
        /// string and must judge success from it themselves.
        /// </summary>
        public String CancelConf(string meetingNumber)
        {
            using (var service = new BaseService<ResultWithData<DataModel>>("appapi/cancelConf"))
            {
                var queryData = new QueryConfModel(App.UserName, App.Password);
                queryData.MeetingNumber = meetingNumber;
                var ret = service.PostData(queryData);
                ret.HandleResult();
                return ret.Status;
            }
        }

        // for common user
        public ConfigDataModel GetConfBymeetingNumber(string meetingRoom)
        {
            // Converts StartTime to local before returning, which StartConference relies on for
            // its time check. Returns null when HandleResult fails.
            using (var service = new BaseService<ResultWithData<ConfigDataModel>>("appapi/getConfBymeetingNumber"))
            {
                var queryData = new QueryConfModel(App.UserName, App.Password);
                queryData.MeetingNumber = meetingRoom;

                var ret = service.GetData(queryData);
                if (ret.HandleResult())
                {
                    ret.Data.StartTime = ret.Data.StartTime.ToLocalTime();
                    return ret.Data;
                }

                return null;
            }
        }

        // for common user
        public MeetingWithoutLoginModel GetConfByMeetingNumberWithoutLogin(string meetingNumber)
        {
            // Sends no account credentials. On failure it throws a UI business exception with the
            // key "MeetingNumberNotExists" instead of returning null.
            using (var service = new BaseService<ResultWithData<MeetingWithoutLoginModel>>("appapi/getEmailInfoandAccountAbility"))
            {
                var queryData = new QueryConfWithoutLoginModel { MeetingNumber = meetingNumber };
                // Any culture starting with "en" asks for English, and every other culture asks
                // for Chinese.
                queryData.Language = Settings.Default.Culture.StartsWith("en") ? "en" : "zh";
                var ret = service.PostData(queryData);
                if (ret.HandleResult())
                {
                    return ret.Data;
                }

                // No meeting associated with meetingNumber, user can't find meeting by meetingNumber, so we should't put meetingNumber into exception.
                throw new RalbeVikUIBizException("MeetingNumberNotExists");
            }
        }

        /// <summary>
        /// Sends the full schedule, including a UTC start time and a duration in whole minutes.
        /// </summary>
        public bool ConfModify(AppointmentDetails info)
        {
            using (var service = new BaseService<ResultWithData<MeetingNumberBasicDataModel>>("appapi/confModify"))
            {
                var queryData = new ConfModifyModel(App.UserName, App.Password);
                queryData.MeetingNumber = info.MeetingNumber;
                queryData.ConfName = info.ConfName;
                queryData.HostKey = info.HostKey;
                //与TGW确定使用UTC时间
                queryData.StartTime = info.StartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
                queryData.Duration = ((info.Duration.Days * 24) + info.Duration.Hours) * 60 +
                                     info.Duration.Minutes;
                queryData.OptionJbh = info.OptionJbh;
                queryData.OptionVideoHost = info.OptionVideoHost;
                queryData.OptionVideoParticipants = info.OptionVideoParticipants;
                var ret = service.PostData(queryData);
                return ret.HandleResult();
            }
        }

        /// <summary>
        /// Uses the same request model as ConfModify but sets no StartTime or Duration, so only the
        /// name, host key and options are sent.
        /// </summary>
        public bool ShareconfModify(AppointmentDetails info)
        {
            using (var service = new BaseService<ResultWithData<MeetingNumberBasicDataModel>>("appapi/shareconfModify"))
            {
                var queryData = new ConfModifyModel(App.UserName, App.Password);
                queryData.MeetingNumber = info.MeetingNumber;
                queryData.ConfName = info.ConfName;
                queryData.HostKey = info.HostKey;
                queryData.OptionJbh = info.OptionJbh;
                queryData.OptionVideoHost = info.OptionVideoHost;
                queryData.OptionVideoParticipants = info.OptionVideoParticipants;
                var ret = service.PostData(queryData);
                return ret.HandleResult();
            }
        }

        /// <summary>
        /// Returns the SMS text with "${startTime}" filled in, or an empty string when the request
        /// fails.
        /// </summary>
        public string SMSInfo(string meetingNum, string language)
        {
            using (var service = new BaseService<ResultWithData<ContentModel>>("appapi/getSMSInfo"))
            {
                var queryData = new QuerySMSInfoModel(App.UserName, App.Password);
                queryData.MeetingNumber = meetingNum;
                queryData.Language = language;
                var ret = service.GetData(queryData);
                if (ret.HandleResult())
                {
                    return FormatEmailContent(ret.Data.StartTime, ret.Data.Content);
                }

                return "";
            }
        }

        public bool SendMSM(string meetingNum, string language, ConfStatus confStatus, List<String> phoneNumberList)
        {
            using (var service = new BaseService<ResultWithData<ResultMessageModel>>("appapi/sendMSM"))
            {
                var queryData = new SendSMSModel(App.UserName, App.Password);
                queryData.Language = language;
                queryData.MeetingNumber = meetingNum;
                // The offset is the local zone's current UTC offset in milliseconds. UTC+08:00
                // gives 28,800,000, and a zone west of UTC gives a negative value.
                var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
                queryData.Offset = offset.TotalMilliseconds;
                // ConfStatus.Start maps to 0, and every other status maps to 1.
                queryData.MessagesType = confStatus == ConfStatus.Start ? 0 : 1;
                // Numbers are joined with commas and no spaces. An empty list sends an empty
                // string.
                queryData.PhoneNumbers = string.Join(",", phoneNumberList);
                return service.PostData(queryData).HandleResult();
            }
        }

        /// <summary>
        /// ToLocalTime treats a time of Unspecified kind as UTC and leaves a Local one unchanged.
        /// The default ToString follows the current culture. Replace fills every "${startTime}" in
        /// the text.
        /// </summary>
        private String FormatEmailContent(DateTime startTime, String content)
        {
            var localTime = startTime.ToLocalTime();
            content = content.Replace("${startTime}", localTime.ToString());
            return content;
        }

        /// <summary>
        /// Builds its query from the SMS request model. meetingUrl stays empty unless the request
        /// succeeds.
        /// </summary>
        public String EmailInfo(string meetingNum, string language, out String meetingUrl)
        {
            meetingUrl = String.Empty;
            using (var service = new BaseService<ResultWithData<ContentModel>>("appapi/getEmailInfo"))
            {
                var queryData = new SendSMSModel(App.UserName, App.Password);
                queryData.Language = language;
                queryData.MeetingNumber = meetingNum;
                var ret = service.GetData(queryData);
                if (ret.HandleResult())
                {
                    meetingUrl = ret.Data.JoinUrl;
                    return FormatEmailContent(ret.Data.StartTime, ret.Data.Content);
                }

                return "";
            }
        }

        /// <summary>
        /// Returns null when the request fails.
        /// </summary>
        public GetAccountAblityResult GetAccountAblityResult(string meetingNumber)
        {
            using (var service = new BaseService<ResultWithData<GetAccountAblityResult>>("appapi/getAccountAbility"))
            {
                var queryData = new QueryConfModel(App.UserName, App.Password);
                queryData.MeetingNumber = meetingNumber;
                var ret = service.PostData(queryData);
                if (ret.HandleResult())
                {
                    return ret.Data;
                }

                return null;
            }
        }

        /// <summary>
        /// Duration is passed as given. The reply's NumParties list is returned, or an empty list
        /// on failure.
        /// </summary>
        public List<RoomCapacityModel> GetAvailableRooms(DateTime startTime, int duration)
        {
            using (var service = new BaseService<ResultWithData<RoomCapacityResponseModel>>("appapi/getAvailableRooms"))
            {
                var queryData = new GetAvailableRoomsModel(App.UserName, App.Password);
                queryData.StartTime = startTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
                queryData.Duration = duration;
                var ret = service.GetData(queryData);
                if (ret.HandleResult() && ret.Data != null)
                {
                    return ret.Data.NumParties;
                }

                return new List<RoomCapacityModel>();
            }
        }

        /// <summary>
        /// Sends only the meeting number and a timestamp, with no account credentials, and reads
        /// the raw JSON reply. Status "100" means the meeting can be joined, and confName is then
        /// written to meetingTopic. Any other status writes a message picked by culture and returns
        /// false. An empty reply returns false and leaves both ref values unchanged.
        /// </summary>
        public bool GetJoinInfo(string meetingNumber, ref string message, ref string meetingTopic)
        {
            using (var service = new BaseService<SimpleResult>("appapi/checkIstimeOn"))
            {
                var queryData = new GetJoinInfoModel();
                queryData.MeetingNumber = meetingNumber;
                queryData.TimeStamp = BaseTokenDataModel.GetActiveTimeStamp().ToString();

                var jsonResult = service.PostDataEx(queryData);

                if (string.IsNullOrEmpty(jsonResult))
                {
                    return false;
                }

                JObject jObject = JObject.Parse(jsonResult);
                // The status is compared as text, so only the exact string "100" counts as
                // joinable.
                if (jObject["status"].ToString() == "100")
                {
                    meetingTopic = jObject["confName"].ToString();
                    return true;
                }

                // Only a culture that trims and lowercases to exactly "zh-cn" gets message_cn.
                // Every other culture, including other Chinese variants, gets message_en.
                if (Settings.Default.Culture.Trim().ToLower() == "zh-cn")
                {
                    message = jObject["message_cn"].ToString();
                }
                else
                {
                    message = jObject["message_en"].ToString();
                }

                return false;
            }
        }

        /// <summary>
        /// From here to the end, each method forwards its arguments to the shared meeting instance
        /// and adds no checks of its own.
        /// </summary>
        public void SendMeetingParingCode(UInt64 meetingNum, string paringCode)
        {
            Service.Meeting.SharedInstance.SendMeetingParingCode(meetingNum, paringCode);
        }

        public string GetInviteEmailTeamplate()
        {
            return Service.Meeting.SharedInstance.GetInviteEmailTeamplate();
        }

        public String  GetInviteEmailTitle()
        {
            return Service.Meeting.SharedInstance.GetInviteEmailTitle();
        }

        public void InviteCallOutUser(String countryCode, string phoneNumber, string name)
        {
            Service.Meeting.SharedInstance.InviteCallOutUser(countryCode, phoneNumber, name);
        }

        public void CancelCallOut()
        {
            Service.Meeting.SharedInstance.CancelCallOut();
        }

        public void CallMe(string countryCode, string phoneNumber)
        {
            Service.Meeting.SharedInstance.CallMe(countryCode, phoneNumber);
        }

        public void Hangup()
        {
            Service.Meeting.SharedInstance.Hangup();
        }

        public void CallOutH323(string IPOrE164num, int type)
        {
            // Fixes the first argument to "ID_H323_INVITE" and passes null as the third, so
            // callers supply only the address or number and the type.
            Service.Meeting.SharedInstance.CallOutH323("ID_H323_INVITE", IPOrE164num, null, type);
        }

        public void CancelCallOutH323()
        {
            Service.Meeting.SharedInstance.CancelCallOutH323();
        }

        public List<String> GetH323Address()
        {
            return Service.Meeting.SharedInstance.GetH323Address();
        }

        public string GetH323Password()
        {
            return Service.Meeting.SharedInstance.GetH323Password();
        }

        public int GetMeetingStatus()
        {
            return Service.Meeting.SharedInstance.GetMeetingStatus();
        }
    }
}
