/*
 * Meeting content reply: a start time parsed as DateTime, a content string and a join link.
 */
using SydaTia.Models;
using Newtonsoft.Json;
using System;

namespace SydaTia.Models.Response
{
    public class ContentModel : DataModel
    {
        public DateTime StartTime
        {
            get;
            set;
        }

        public string Content
        {
            get;
            set;
        }

        public string JoinUrl
        {
            get;
            set;
        }
    }
}
