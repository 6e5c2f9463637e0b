// STAND-IN for the Outlook interop assembly (Microsoft.Office.Interop.Outlook), which NuGet does not
// serve here: only the members the app calls. It cannot show Outlook, so Display throws and the
// callers fall back to a mailto: link, as they do when Outlook is missing.
using System;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olAppointmentItem = 1
    }

    public enum OlMeetingStatus
    {
        olMeeting = 1
    }

    public class Application
    {
        public object CreateItem(OlItemType itemType)
        {
            return new AppointmentItem();
        }
    }

    public interface _AppointmentItem
    {
        string Subject { get; set; }
        OlMeetingStatus MeetingStatus { get; set; }
        string Location { get; set; }
        DateTime Start { get; set; }
        DateTime End { get; set; }
        string Body { get; set; }
        void Display(object modal);
    }

    public class AppointmentItem : _AppointmentItem
    {
        public string Subject { get; set; }
        public OlMeetingStatus MeetingStatus { get; set; }
        public string Location { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Body { get; set; }

        public void Display(object modal)
        {
            throw new NotSupportedException("Outlook is not available through this stand-in.");
        }
    }
}
