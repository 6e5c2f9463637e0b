/*
 * Builds a meeting-number login request whose Token is the lowercase hex MD5 of the meeting
 * number, the authKey field and TimeStamp, joined by '|'.
 */
using System;

namespace SydaTia.Models.Request
{
    public class AuthLoginModel
    {
        private String authKey = "YOUR_VIRTUAL_USER_AUTH_KEY";

        public String MeetingNumber { get; set; }

        /// <summary>
        /// Filled on the first TimeStamp read and then kept, so repeated Token reads on one
        /// instance give the same hash.
        /// </summary>
        protected string stamp;

        public String TimeStamp
        {
            get {
                if (string.IsNullOrEmpty(stamp))
                {
                    stamp = BaseTokenDataModel.GetActiveTimeStamp().ToString();
                }
                return stamp;
            }
        }

        public String Token
        {
            get {
                // Reading Token reads TimeStamp, which creates the stamp if no read has happened
                // yet.
                return BaseTokenDataModel.MD5Hash(string.Format("{0}|{1}|{2}", MeetingNumber, authKey, TimeStamp));
            }
        }
    }
}
