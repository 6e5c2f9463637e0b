/*
 * Signed request to change a meeting the user hosts: host key and the three option flags for one
 * meeting number, all ints with no checks.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class ZSConfDataModel : BaseTokenDataModel
    {
        public ZSConfDataModel() { }

        public ZSConfDataModel(string userName, string password) : base(userName, password) { }

        public string MeetingNumber { get; set; }

        public int OptionJbh { get; set; }

        public int OptionVideoHost { get; set; }

        public int OptionVideoParticipants { get; set; }

        public string HostKey { get; set; }
    }
}
