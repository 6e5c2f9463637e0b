/*
 * Options for a meeting room, all on by default with an empty host key.
 * AccountService.ModifyConfRoom turns these booleans into status integers.
 */
namespace SydaTia.ViewModels
{
    public class ZSConfModel
    {
        public ZSConfModel()
        {
            OptionJbh = true;
            OptionVideoHost = true;
            OptionVideoParticipants = true;
            HostKey = string.Empty;
        }

        public string MeetingNumber { get; set; }

        public bool OptionJbh { get; set; }

        public bool OptionVideoHost { get; set; }

        public bool OptionVideoParticipants { get; set; }

        public string HostKey { get; set; }
    }
}
