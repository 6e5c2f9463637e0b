/*
 * Meeting status codes as numbers.
 */
namespace SydaTia.Models.Response {
    public enum ConfStatus {
        Success = 0,
        Start = 1,
        Progressing = 2,
        /// <summary>
        /// Value 2 has two names, so either name parses to the same status.
        /// </summary>
        InMeeting = Progressing
    }
}
