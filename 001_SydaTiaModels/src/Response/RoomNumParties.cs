/*
 * List of party counts that starts empty, so it is not null when the response omits it.
 */
using System.Collections.Generic;

namespace SydaTia.Models.Response
{
    public class RoomNumParties : DataModel
    {
        public RoomNumParties() {
            NumParties = new List<int>();
        }
        public List<int> NumParties { get; set; }
    }
}
