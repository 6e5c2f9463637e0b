// STAND-IN for the meeting backend API, which can't be had here: the handlers of the paths the client calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SydaTia.Backend
{
    public partial class ApiServer
    {
        // The fixed keys of AuthLoginModel/GetJoinInfoModel and of QueryConfWithoutLoginModel (001).
        private const string AuthKey = "YOUR_VIRTUAL_USER_AUTH_KEY";
        private const string EmailInfoKey = "YOUR_EMAIL_INFO_AUTH_KEY";

        private Dictionary<string, Func<Request, object>> Routes()
        {
            return new Dictionary<string, Func<Request, object>>
            {
                ["appapi/login"] = Login,
                ["appapi/authlogin"] = AuthLogin,
                ["appsso"] = Sso,
                ["clientapi/checkVersion"] = CheckVersion,
                ["appapi/checkIstimeOn"] = CheckIsTimeOn,
                ["appapi/getConfRemaindTime"] = RemaindTime,
                ["appapi/getEmailInfoandAccountAbility"] = MeetingInfoWithoutLogin,
                ["appapi/getConfBymeetingNumber"] = Authed(GetConf),
                ["appapi/getConfsByLoginNameAndTime"] = Authed(ListConfs),
                ["appapi/getConfsByRoomId"] = Authed(RoomConfs),
                ["appapi/getRoomsAndConfs"] = Authed(RoomsAndConfs),
                ["appapi/getRoomNumParties"] = Authed((r, a) => Ok(new { numParties = Shared().Select(x => x.RoomParties).Distinct().OrderBy(x => x) })),
                ["appapi/getAvailableRooms"] = Authed(AvailableRooms),
                ["appapi/creatRoom"] = Authed(CreateRoom),
                ["appapi/confReservation"] = Authed((r, a) => Reserve(r, a, state.Rooms.Where(x => x.RoomId.ToString() == a.PersonalRoom))),
                ["appapi/shareUserconfReservation"] = Authed((r, a) => Reserve(r, a, Shared().Where(x => x.RoomParties == Int(r["confNumParties"])))),
                ["appapi/confModify"] = Authed((r, a) => Modify(r, a, true)),
                ["appapi/shareconfModify"] = Authed((r, a) => Modify(r, a, false)),
                ["appapi/zsconfModify"] = Authed(PersonalRoomModify),
                ["appapi/cancelConf"] = Authed(Cancel),
                ["appapi/modifyUserInfo"] = Authed(ModifyUserInfo),
                ["appapi/changePassword"] = Authed(ChangePassword),
                ["appapi/uploadUserLogo"] = Authed(UploadLogo),
                ["appapi/getUserLogo"] = Authed((r, a) => Ok(new { imgFile = LogoUrl(r, a) })),
                ["appapi/getSMSInfo"] = Authed((r, a) => Content(r, "sms")),
                ["appapi/getEmailInfo"] = Authed((r, a) => Content(r, "email")),
                ["appapi/sendMSM"] = Authed(SendSms),
            };
        }

        #region Helpers

        private static object Ok(object data = null)
        {
            return new { status = "100", message = "success", data };
        }

        private static object Fail(string status, string message)
        {
            return new { status, message };
        }

        private static object Refuse(string status, string cn, string en)
        {
            return new { status, message = en, message_cn = cn, message_en = en };
        }

        private static string Fmt(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static DateTime? Time(string text)
        {
            return DateTime.TryParseExact(text, new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm" }, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var time) ? time : (DateTime?)null;
        }

        private static int Int(string text)
        {
            return int.TryParse(text, out var value) ? value : 0;
        }

        private static bool Expired(Account a)
        {
            return a.Expires.HasValue && a.Expires.Value < DateTime.UtcNow;
        }

        private static bool Same(string token, string expected)
        {
            return string.Equals(token, expected, StringComparison.OrdinalIgnoreCase);
        }

        // Every logged-in request carries token = MD5(loginName|MD5(password)|timeStamp).
        private Func<Request, object> Authed(Func<Request, Account, object> handler)
        {
            return r =>
            {
                var a = state.Account(r["loginName"]);
                if (a == null || !Same(r["token"], Md5(a.LoginName + "|" + a.PwdMd5 + "|" + r["timeStamp"])))
                {
                    return Fail("102", "token check failed");
                }
                return Expired(a) ? Fail("301", "account expired") : handler(r, a);
            };
        }

        private IEnumerable<Room> Shared()
        {
            return state.Rooms.Where(x => x.ShareFlag == 1);
        }

        private Account Host(Meeting m)
        {
            return state.Account(m.Host);
        }

        private string LogoUrl(Request r, Account a)
        {
            return a.Logo == null ? "" : r.Root + "logo/" + a.Logo;
        }

        private string JoinUrl(Meeting m)
        {
            return state.JoinUrl + m.MeetingNumber;
        }

        private object LoginData(Request r, Account a)
        {
            var room = state.Rooms.FirstOrDefault(x => x.RoomId.ToString() == a.PersonalRoom);
            return new
            {
                loginName = a.LoginName, loginPass = a.PwdMd5, nickName = a.NickName, isShareUser = a.IsShareUser,
                isSupportCreateNewUser = a.IsSupportCreateNewUser, personalRoom = a.PersonalRoom, numParties = room == null ? 0 : room.RoomParties,
                pmiId = a.PmiId, t_userId = a.SdkUserId, t_token = a.SdkToken, imgFile = LogoUrl(r, a)
            };
        }

        private object ConfigData(Meeting m)
        {
            var host = Host(m);
            return new
            {
                meetingNumber = m.MeetingNumber, meetingName = m.ConfName, hostName = host.NickName, hostKey = m.HostKey,
                optionJbh = m.OptionJbh, optionVideoParticipants = m.OptionVideoParticipants, optionVideoHost = m.OptionVideoHost,
                startTime = Fmt(m.Start), duration = m.Duration, confStatus = m.Live ? 2 : 0, confNumParties = m.NumParties,
                t_userId = host.SdkUserId, t_token = host.SdkToken, confType = m.ConfType
            };
        }

        private object BasicData(Meeting m, Account a)
        {
            return new { confName = m.ConfName, hostName = Host(m).NickName, startTime = Fmt(m.Start), duration = m.Duration, isMe = m.Host == a.LoginName };
        }

        private static object RoomData(Room room)
        {
            return new { roomId = room.RoomId, shareFlag = room.ShareFlag, roomParties = room.RoomParties, roomName = room.RoomName };
        }

        private IEnumerable<object> Confs(Room room, Account a, DateTime from, DateTime to)
        {
            return state.Meetings.Where(m => !m.Pmi && m.RoomId == room.RoomId && m.Start < to && m.End > from).OrderBy(m => m.Start).Select(m => BasicData(m, a));
        }

        private string Template(string kind, string language, Meeting m)
        {
            return state.Templates[kind][language == "en" ? "en" : "zh"].Replace("{hostName}", Host(m).NickName).Replace("{confName}", m.ConfName)
                .Replace("{meetingNumber}", m.MeetingNumber).Replace("{joinUrl}", JoinUrl(m));
        }

        #endregion

        #region Sign-in, update, join gate

        private object Login(Request r)
        {
            var a = state.Account(r["loginName"]);
            if (a == null || !Same(r["loginPass"], a.PwdMd5))
            {
                return Fail("107", "wrong loginName or loginPass");
            }
            return Expired(a) ? Fail("301", "account expired") : Ok(LoginData(r, a));
        }

        private object AuthLogin(Request r)
        {
            if (!Same(r["token"], Md5(r["meetingNumber"] + "|" + AuthKey + "|" + r["timeStamp"])))
            {
                return Fail("101", "token check failed");
            }
            var m = state.Meeting(r["meetingNumber"]);
            if (m == null)
            {
                return Fail("104", "meeting not found");
            }
            return Expired(Host(m)) ? Fail("301", "account expired") : Ok(LoginData(r, Host(m)));
        }

        // SSO token: MD5(userId|ssoKey|timeStamp), siteSign as the account's site.
        private object Sso(Request r)
        {
            var a = state.Account(r["userId"]);
            if (a == null || a.SiteSign != r["siteSign"] || !Same(r["token"], Md5(r["userId"] + "|" + state.SsoKey + "|" + r["timeStamp"])))
            {
                return Fail("101", "token check failed");
            }
            return Expired(a) ? Fail("301", "account expired") : Ok(LoginData(r, a));
        }

        private object CheckVersion(Request r)
        {
            var v = state.Version;
            bool newer = !Version.TryParse(r["versionId"], out var current) || Version.Parse(v.NewVersionId) > current;
            return new
            {
                status = "100", message = "success", result = newer,
                data = new
                {
                    newVersionId = v.NewVersionId, updateTitle = v.UpdateTitle, updateMessage = v.UpdateMessage, updateTitleEN = v.UpdateTitleEN,
                    updateMessageEN = v.UpdateMessageEN, remarks = v.Remarks, updateUrl = r.Root + "download/" + v.FileName, fileMd5 = Md5(state.Installer)
                }
            };
        }

        private object CheckIsTimeOn(Request r)
        {
            if (!Same(r["token"], Md5(r["meetingNumber"] + "|" + AuthKey + "|" + r["timeStamp"])))
            {
                return Refuse("101", "校验失败", "Token check failed");
            }
            var m = state.Meeting(r["meetingNumber"]);
            if (m == null)
            {
                return Refuse("104", "会议不存在", "The meeting does not exist");
            }
            if (!m.Pmi && DateTime.UtcNow < m.Start.AddMinutes(m.OptionJbh == 1 ? -state.JoinEarlyMinutes : 0))
            {
                return Refuse("105", "会议尚未开始", "The meeting has not started yet");
            }
            if (!m.Pmi && DateTime.UtcNow > m.End.AddMinutes(state.ExcessMinutes))
            {
                return Refuse("106", "会议已结束", "The meeting has ended");
            }
            return new { status = "100", message = "success", confName = m.ConfName };
        }

        // remaind_time: seconds until the scheduled end; excess_time: minutes allowed past it.
        private object RemaindTime(Request r)
        {
            var m = state.Meeting(r["meetingNumber"]);
            if (m == null)
            {
                return Refuse("104", "会议不存在", "The meeting does not exist");
            }
            if (!m.Pmi && DateTime.UtcNow > m.End.AddMinutes(state.ExcessMinutes))
            {
                return Refuse("201", "会议已超过允许时长", "The meeting has run past its allowed length");
            }
            int remaind = m.Pmi ? 0 : Math.Max(0, (int)(m.End - DateTime.UtcNow).TotalSeconds);
            int excess = m.Pmi ? 0 : state.ExcessMinutes;
            return new
            {
                status = "100", message = "success", remaind_time = remaind, excess_time = excess, message_cn = "", message_en = "",
                data = new { status = 100, excess_time = excess, remaind_time = remaind }
            };
        }

        private object MeetingInfoWithoutLogin(Request r)
        {
            if (!Same(r["token"], Md5(r["meetingNumber"] + "|" + EmailInfoKey + "|" + r["timeStamp"])))
            {
                return Fail("101", "token check failed");
            }
            var m = state.Meeting(r["meetingNumber"]);
            if (m == null)
            {
                return Fail("104", "meeting not found");
            }
            return Ok(new
            {
                startTime = Fmt(m.Start), content = Template("email", r["language"], m), pstn = Host(m).Pstn, im = Host(m).Im,
                joinUrl = JoinUrl(m), confName = m.ConfName, duration = m.Duration
            });
        }

        #endregion

        #region Meetings and rooms

        private object GetConf(Request r, Account a)
        {
            var m = state.Meeting(r["meetingNumber"]);
            return m == null || m.Host != a.LoginName ? Fail("104", "meeting not found") : Ok(ConfigData(m));
        }

        private object ListConfs(Request r, Account a)
        {
            DateTime? from = Time(r["startTime"]), to = Time(r["endTime"]);
            if (from == null || to == null)
            {
                return Fail("103", "bad startTime or endTime");
            }
            return Ok(state.Meetings.Where(m => !m.Pmi && m.Host == a.LoginName && m.Start >= from && m.Start <= to).OrderBy(m => m.Start).Select(m => new
            {
                meetingNumber = m.MeetingNumber, confName = m.ConfName, hostName = a.NickName, startTime = Fmt(m.Start), duration = m.Duration,
                isMe = true, conf_status = m.Live ? 2 : 0, confType = m.ConfType, t_userId = a.SdkUserId, t_token = a.SdkToken
            }));
        }

        private object RoomConfs(Request r, Account a)
        {
            DateTime? from = Time(r["startTime"]), to = Time(r["endTime"]);
            var room = state.Rooms.FirstOrDefault(x => x.RoomId.ToString() == r["roomId"] && (x.ShareFlag == 1 || x.Owner == a.LoginName));
            if (from == null || to == null || room == null)
            {
                return Fail("104", "room not found");
            }
            return Ok(new { room = RoomData(room), confs = Confs(room, a, from.Value, to.Value) });
        }

        private object RoomsAndConfs(Request r, Account a)
        {
            DateTime? from = Time(r["startTime"]), to = Time(r["endTime"]);
            if (from == null || to == null)
            {
                return Fail("103", "bad startTime or endTime");
            }
            int page = Math.Max(1, Int(r["pageNo"])), size = Int(r["pageSize"]) > 0 ? Int(r["pageSize"]) : 10;
            var rooms = state.Rooms.Where(x => (x.ShareFlag == 1 || x.Owner == a.LoginName) && x.RoomParties >= Int(r["numberParticipant"])).ToList();
            return new
            {
                status = "100", message = "success", data = rooms.Skip((page - 1) * size).Take(size).Select(x => new
                {
                    roomId = x.RoomId, shareFlag = x.ShareFlag, roomParties = x.RoomParties, roomName = x.RoomName, confs = Confs(x, a, from.Value, to.Value)
                }),
                totalPage = (rooms.Count + size - 1) / size, currentPage = page, totalNumber = rooms.Count, pageSize = size
            };
        }

        private object AvailableRooms(Request r, Account a)
        {
            var start = Time(r["startTime"]);
            if (start == null)
            {
                return Fail("103", "bad startTime");
            }
            return Ok(new
            {
                numParties = Shared().GroupBy(x => x.RoomParties).OrderBy(g => g.Key)
                    .Select(g => new { num_partis = g.Key, num_counts = g.Count(x => !state.Busy(x.RoomId, start.Value, Int(r["duration"]))) })
            });
        }

        private object CreateRoom(Request r, Account a)
        {
            int parties = Int(r["roomParties"]);
            if (parties <= 0)
            {
                return Fail("103", "bad roomParties");
            }
            var room = new Room { RoomId = state.NextRoomId++, RoomParties = parties, ShareFlag = 1 };
            room.RoomName = "Room " + room.RoomId;
            state.Rooms.Add(room);
            return Ok(new { roomId = room.RoomId });
        }

        // The meeting goes into the first of the rooms that is free for its time.
        private object Reserve(Request r, Account a, IEnumerable<Room> rooms)
        {
            var start = Time(r["startTime"]);
            int duration = Int(r["duration"]);
            if (start == null || duration <= 0 || string.IsNullOrEmpty(r["confName"]))
            {
                return Fail("103", "bad confName, startTime or duration");
            }
            var room = rooms.FirstOrDefault(x => !state.Busy(x.RoomId, start.Value, duration));
            if (room == null)
            {
                return Fail("202", "an appointment already exists at this time");
            }
            var m = new Meeting
            {
                MeetingNumber = (state.NextMeetingNumber++).ToString(), ConfName = r["confName"], Host = a.LoginName, HostKey = r["hostKey"] ?? "",
                RoomId = room.RoomId, NumParties = room.RoomParties, Start = start.Value, Duration = duration, ConfType = r["isCycle"] == "True" ? 2 : 1,
                OptionJbh = Int(r["optionJbh"]), OptionVideoHost = Int(r["optionVideoHost"]), OptionVideoParticipants = Int(r["optionVideoParticipants"])
            };
            state.Meetings.Add(m);
            return Ok(ConfigData(m));
        }

        // confModify may move the meeting; shareconfModify sends no time and keeps it.
        private object Modify(Request r, Account a, bool withTime)
        {
            var m = state.Meeting(r["meetingNumber"]);
            if (m == null || m.Host != a.LoginName || m.Pmi)
            {
                return Fail("104", "meeting not found");
            }
            if (withTime)
            {
                var start = Time(r["startTime"]);
                int duration = Int(r["duration"]);
                if (start == null || duration <= 0)
                {
                    return Fail("103", "bad startTime or duration");
                }
                if (state.Busy(m.RoomId, start.Value, duration, m))
                {
                    return Fail("202", "an appointment already exists at this time");
                }
                m.Start = start.Value;
                m.Duration = duration;
            }
            m.ConfName = string.IsNullOrEmpty(r["confName"]) ? m.ConfName : r["confName"];
            m.HostKey = r["hostKey"] ?? "";
            m.OptionJbh = Int(r["optionJbh"]);
            m.OptionVideoHost = Int(r["optionVideoHost"]);
            m.OptionVideoParticipants = Int(r["optionVideoParticipants"]);
            return Ok(new { meetingNumber = m.MeetingNumber });
        }

        private object PersonalRoomModify(Request r, Account a)
        {
            var m = state.Meeting(r["meetingNumber"]);
            if (m == null || !m.Pmi || m.Host != a.LoginName)
            {
                return Fail("104", "personal room not found");
            }
            m.HostKey = r["hostKey"] ?? "";
            m.OptionJbh = Int(r["optionJbh"]);
            m.OptionVideoHost = Int(r["optionVideoHost"]);
            m.OptionVideoParticipants = Int(r["optionVideoParticipants"]);
            return Ok();
        }

        private object Cancel(Request r, Account a)
        {
            var m = state.Meeting(r["meetingNumber"]);
            if (m == null || m.Host != a.LoginName || m.Pmi)
            {
                return Fail("104", "meeting not found");
            }
            if (m.Live)
            {
                return Fail("206", "the meeting is live");
            }
            state.Meetings.Remove(m);
            return Ok();
        }

        private object Content(Request r, string kind)
        {
            var m = state.Meeting(r["meetingNumber"]);
            return m == null ? Fail("104", "meeting not found") : Ok(new { startTime = Fmt(m.Start), content = Template(kind, r["language"], m), joinUrl = JoinUrl(m) });
        }

        // The offset (ms) is the sender's UTC offset; the text goes out with the local start time.
        private object SendSms(Request r, Account a)
        {
            var m = state.Meeting(r["meetingNumber"]);
            var phones = (r["phoneNumbers"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            if (m == null || phones.Length == 0 || phones.Any(p => !p.All(char.IsDigit)))
            {
                return Fail("103", "bad meetingNumber or phoneNumbers");
            }
            double.TryParse(r["offset"], NumberStyles.Float, CultureInfo.InvariantCulture, out var offset);
            var text = Template("sms", r["language"], m).Replace("${startTime}", m.Start.AddMilliseconds(offset).ToString("yyyy-MM-dd HH:mm"));
            foreach (var phone in phones)
            {
                Console.WriteLine("SMS to {0}: {1}", phone, text);
            }
            return Ok(new { resultMessage = phones.Length + " sent" });
        }

        #endregion

        #region Account

        private object ModifyUserInfo(Request r, Account a)
        {
            if (string.IsNullOrEmpty(r["nickName"]))
            {
                return Fail("103", "bad nickName");
            }
            a.NickName = r["nickName"];
            return Ok();
        }

        // The old password arrives as its MD5, the new one in plain text; it is kept as its MD5.
        private object ChangePassword(Request r, Account a)
        {
            if (!Same(r["oldPassword"], a.PwdMd5))
            {
                return Fail("107", "wrong oldPassword");
            }
            if (string.IsNullOrEmpty(r["newPassword"]))
            {
                return Fail("103", "bad newPassword");
            }
            a.PwdMd5 = Md5(r["newPassword"]);
            return Ok();
        }

        private object UploadLogo(Request r, Account a)
        {
            if (!r.Files.TryGetValue("imgFile", out var image) || image.Length == 0)
            {
                return Fail("103", "no imgFile");
            }
            if (a.Logo != null)
            {
                state.Logos.Remove(a.Logo);
            }
            a.Logo = Md5(a.LoginName).Substring(0, 8) + "-" + Md5(image).Substring(0, 8);
            state.Logos[a.Logo] = image;
            return Ok(new { imgFile = LogoUrl(r, a) });
        }

        #endregion
    }
}
