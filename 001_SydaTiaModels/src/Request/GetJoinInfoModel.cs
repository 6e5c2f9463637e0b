/*
 * Join-check request whose Token is the MD5 of the meeting number, a fixed key and TimeStamp;
 * nothing here fills TimeStamp, so a null one is hashed as empty.
 */
using System.Security.Cryptography;

namespace SydaTia.Models.Request
{
    public class GetJoinInfoModel
    {
        public string MeetingNumber { get; set; }

        public string TimeStamp { get; set; }

        public string Token { get {
                return BaseTokenDataModel.MD5Hash(MeetingNumber + "|YOUR_VIRTUAL_USER_AUTH_KEY|" + TimeStamp);
            } }
    }
}
