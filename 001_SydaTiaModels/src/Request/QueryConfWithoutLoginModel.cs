/*
 * Unsigned-by-login meeting query: Token is the MD5 of the meeting number, the authKey field and
 * TimeStamp joined by '|', as in AuthLoginModel but with its own key, plus a Language value.
 */
using System;

namespace SydaTia.Models.Request
{
    public class QueryConfWithoutLoginModel
    {
        protected string stamp;

        public string MeetingNumber { set; get; }

        public string Language { set; get; }

        public string TimeStamp
        {
            get {
                // The stamp is created on the first read and kept, so Token and TimeStamp stay
                // consistent for one instance however often they are read.
                if (string.IsNullOrEmpty(stamp))
                {
                    stamp = BaseTokenDataModel.GetActiveTimeStamp().ToString();
                }
                return stamp;
            }
        }
        public string Token
        {
            get {
                return BaseTokenDataModel.MD5Hash(string.Format("{0}|{1}|{2}",MeetingNumber, authKey, TimeStamp));
            }
        }

        private String authKey = "YOUR_EMAIL_INFO_AUTH_KEY";
    }
}
