/*
 * Carries nine string values and one integer through plain settable properties, with no logic or
 * validation; unset strings stay null and the integer stays 0.
 */
namespace SydaTia
{
    public class ProtocalModel
    {
        public string ConfNo { get; set; }
        public string SID { get; set; }
        public string UID { get; set; }
        public string UName { get; set; }
        public string Token { get; set; }
        public string Password  { get; set; }
        public int ProtocalType { get; set; }
        public string SiteSign { get; set; }
        /// <summary>
        /// The time stamp is stored as text and never parsed or checked.
        /// </summary>
        public string TimeStamp  { get; set; }
        public string WebinarToken { get; set; }
    }
}
