/*
 * Account abilities as two flags, Pstn and Im, both false unless the response sets them.
 */
using SydaTia.Models;
using System;

namespace SydaTia.Models.Response
{
    public class GetAccountAblityResult : DataModel
    {
        public Boolean Pstn
        {
            get;
            set;
        }

        public Boolean Im
        {
            get;
            set;
        
        }
    }
}
