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
        public string LoginName, Password, NickName, PmiId, PersonalRoom, SdkUserId, SdkToken, SiteSign;
        public bool IsShareUser, IsSupportCreateNewUser, Pstn, Im;
        public DateTime? Expires;
        [JsonIgnore] public string PwdMd5, Logo;
    }

    public class Room
    {
        public int RoomId, ShareFlag, RoomParties;
        public string RoomName, Owner;
    }

    public class Meeting
    {
        public string MeetingNumber, ConfName, Host, HostKey = "";
        public int RoomId, StartOffsetMinutes, Duration, NumParties, OptionJbh = 1, OptionVideoHost = 1, OptionVideoParticipants = 1, ConfType = 1;
        public bool Pmi;
        [JsonIgnore] public DateTime Start;

        public DateTime End => Start.AddMinutes(Duration);

        public bool Live => !Pmi && Start <= DateTime.UtcNow && DateTime.UtcNow < End;
    }

    public class VersionInfo
    {
        public string NewVersionId, UpdateTitle, UpdateMessage, UpdateTitleEN, UpdateMessageEN, Remarks, FileName;
        public int Size;
    }

    public class State
    {
        public int ExcessMinutes, JoinEarlyMinutes, NextMeetingNumber, NextRoomId;
        public string SsoKey, JoinUrl;
        public VersionInfo Version;
        public Dictionary<string, Dictionary<string, string>> Templates;
        public List<Account> Accounts;
        public List<Room> Rooms;
        public List<Meeting> Meetings;
        [JsonIgnore] public byte[] Installer;
        [JsonIgnore] public Dictionary<string, byte[]> Logos = new Dictionary<string, byte[]>();
        [JsonIgnore] public List<string> Outbox = new List<string>();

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
