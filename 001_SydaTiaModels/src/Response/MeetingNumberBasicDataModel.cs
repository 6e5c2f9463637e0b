/*
 * Response data holding only a meeting number string.
 */
using System;

namespace SydaTia.Models.Response
{
    public class MeetingNumberBasicDataModel:DataModel
    {
        public String MeetingNumber
        {
            get;
            set;
        }
    }
}
