/*
 * Meeting details fetched without login; StartTime is nullable, so it stays null when the response
 * gives none.
 */
using Newtonsoft.Json;
using System;

namespace SydaTia.Models.Response
{
    public class MeetingWithoutLoginModel : DataModel
    {
        public DateTime? StartTime { get; set; }

        public string Content { get; set; }

        public bool Pstn { get; set; }

        public string JoinUrl { get; set; }

        public string ConfName { get; set; }

        /// <summary>
        /// Pstn and Im default to false, and Duration to zero, when absent.
        /// </summary>
        public bool Im { get; set; }

        public string Password { get; set; }

        public int Duration { get; set; }
    }
}
