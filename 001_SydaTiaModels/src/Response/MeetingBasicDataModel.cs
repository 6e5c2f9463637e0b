/*
 * Basic meeting row: name, host, start time, duration and an IsMe flag; MeetingDataModel builds on
 * it.
 */
using Newtonsoft.Json;
using System;

namespace SydaTia.Models.Response
{
    public class MeetingBasicDataModel : DataModel {
        public string ConfName { get; set; }

        public string HostName { get; set; }

        public DateTime StartTime { get; set; }

        public int Duration { get; set; }

        public bool IsMe { get; set; }
    }
}
