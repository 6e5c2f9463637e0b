/*
 * Room capacity entry; these are public fields, not properties, filled from the JSON keys
 * num_partis and num_counts.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    public class RoomCapacityModel
    {
        [JsonProperty(PropertyName = "num_partis")]
        public int Parties;

        [JsonProperty(PropertyName = "num_counts")]
        public int Count;
    }
}
