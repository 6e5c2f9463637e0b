/*
 * Pairs a meeting's display name with its ID for a history entry.
 */
namespace SydaTia.ViewModels
{
    public class MeetingHistoryItem
    {
        public string MeetingName { get; set; }

        public string MeetingID { get; set; }
    }
}
