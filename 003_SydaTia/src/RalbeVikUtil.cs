using System;

namespace SydaTia
{
    public static class RalbeVikUtil
    {
        /// <summary>
        /// The server's avatar value as an absolute URL; "http://" is added when it has no scheme.
        /// </summary>
        public static string GetRealHeadUrl(string imgFile)
        {
            if (string.IsNullOrEmpty(imgFile) || imgFile.Contains("://"))
            {
                return imgFile;
            }
            return "http://" + imgFile;
        }

        /// <summary>
        /// Fills the ${startTime} placeholder of the invitation text. toLocalTime: startTime is
        /// converted with ToLocalTime (server UTC times); false keeps it as entered. No start time
        /// means now. Empty when there is no content.
        /// </summary>
        public static string FormatMeetingContentByLocalTime(string content, DateTime? startTime, bool toLocalTime)
        {
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }
            DateTime time = startTime ?? DateTime.Now;
            return content.Replace("${startTime}", (toLocalTime ? time.ToLocalTime() : time).ToString());
        }
    }
}
