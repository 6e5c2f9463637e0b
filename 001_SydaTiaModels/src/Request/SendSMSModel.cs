/*
 * Signed request to send meeting messages; PhoneNumbers is one string holding all numbers, and
 * MessagesType and Offset are sent as set with no check.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class SendSMSModel : BaseTokenDataModel {
        public SendSMSModel() { }

        public SendSMSModel(string userName, string password) : base(userName, password) { }

        public string Language { get; set; }

        /// <summary>
        /// 会议ID
        /// </summary>
        public string MeetingNumber { get; set; }

        public int MessagesType { get; set; }

        public double Offset { get; set; }

        public string PhoneNumbers { get; set; }
    }
}
