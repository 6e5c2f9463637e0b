/*
 * Response data with a list of capacity entries in a public field.
 */
using System.Collections.Generic;

namespace SydaTia.Models.Response
{
    public class RoomCapacityResponseModel : DataModel
    {
        public List<RoomCapacityModel> NumParties;
    }
}
