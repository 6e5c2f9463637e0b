/*
 * Signed query by meeting number; it has only the default constructor, so its private hashed
 * password stays null and Token signs 'name||stamp'.
 */
using System;

namespace SydaTia.Models.Request
{
    public class GetAccountAblityModel:BaseTokenDataModel
    {
        public String MeetingNumber
        {
            set;
            get;
        }
    }
}
