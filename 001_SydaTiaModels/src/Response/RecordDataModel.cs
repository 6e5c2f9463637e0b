/*
 * Recording entry with name, time, date, path and a parsed date-time; it does not derive from
 * DataModel, so ResultWithData cannot hold it.
 */
using System;

namespace SydaTia.Models.Response
{
    public class RecordDataModel
    {
        public String RecordName { get; set; }

        public String RecordTime { get; set; }

        public String RecordDate { get; set; }

        public String RecordPath { get; set; }

        public DateTime RecordDateTime { get; set; }
    }
}
