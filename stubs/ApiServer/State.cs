// STAND-IN for the meeting backend API, which can't be had here: its in-memory state, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace SydaTia.Backend
{
    public class Account
    {
        public string LoginName;
        public string Password;
        public string NickName;
        public string PmiId;
        public string PersonalRoom;
        public string SdkUserId;
        public string SdkToken;
        public string SiteSign;
        public bool IsShareUser;
        public bool IsSupportCreateNewUser;
        public bool Pstn;
        public bool Im;
        public DateTime? Expires;
        [JsonIgnore] public string PwdMd5;
        [JsonIgnore] public string Logo;
    }

    public class Room
    {
        public int RoomId;
        public int ShareFlag;
        public int RoomParties;
        public string RoomName;
        public string Owner;
    }

    public class Meeting
    {
        public string MeetingNumber;
        public string ConfName;
        public string Host;
        public string HostKey = "";
        public int RoomId;
        public int StartOffsetMinutes;
        public int Duration;
        public int NumParties;
        public int OptionJbh = 1;
        public int OptionVideoHost = 1;
        public int OptionVideoParticipants = 1;
        public int ConfType = 1;
        public bool Pmi;
        [JsonIgnore] public DateTime Start;

        public DateTime End => Start.AddMinutes(Duration);

        public bool Live => !Pmi && Start <= DateTime.UtcNow && DateTime.UtcNow < End;
    }

    public class VersionInfo
    {
        public string NewVersionId;
        public string UpdateTitle;
        public string UpdateMessage;
        public string UpdateTitleEN;
        public string UpdateMessageEN;
        public string Remarks;
        public string FileName;
        public int Size;
    }

    public class State
    {
        public int ExcessMinutes;
        public int JoinEarlyMinutes;
        public int NextMeetingNumber;
        public int NextRoomId;
        public string SsoKey;
        public string JoinUrl;
        public VersionInfo Version;
        public Dictionary<string, Dictionary<string, string>> Templates;
        public List<Account> Accounts;
        public List<Room> Rooms;
        public List<Meeting> Meetings;
        [JsonIgnore] public byte[] Installer;
        [JsonIgnore] public Dictionary<string, byte[]> Logos = new Dictionary<string, byte[]>();

        public static State Load(string path)
        {
            State state;
            using (var reader = new JsonTextReader(File.OpenText(path)))
            {
                state = JsonSerializer.Create().Deserialize<State>(reader);
            }
            var now = DateTime.UtcNow;
            now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, DateTimeKind.Utc);
            foreach (var a in state.Accounts)
            {
                a.PwdMd5 = ApiServer.Md5(a.Password);
            }
            foreach (var m in state.Meetings)
            {
                m.Start = now.AddMinutes(m.StartOffsetMinutes);
                m.NumParties = state.Rooms.First(r => r.RoomId == m.RoomId).RoomParties;
            }
            state.Installer = Enumerable.Range(0, state.Version.Size).Select(i => (byte)(i * 31 + 7)).ToArray();
            return state;
        }

        public Account Account(string loginName) => Accounts.FirstOrDefault(a => a.LoginName == loginName);

        public Meeting Meeting(string number) => Meetings.FirstOrDefault(m => m.MeetingNumber == number);

        public bool Busy(int roomId, DateTime start, int duration, Meeting except = null)
        {
            return Meetings.Any(m => m != except && !m.Pmi && m.RoomId == roomId && m.Start < start.AddMinutes(duration) && start < m.End);
        }
    }
}
