/*
 * Meeting time status; the attributes fix the JSON keys status, excess_time and remaind_time,
 * matching the property names.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    public class ConfRemaindTimerDataModel : DataModel { 
        [JsonProperty(PropertyName = "status")]
        public int status { get; set; }

        [JsonProperty(PropertyName = "excess_time")]
        public int excess_time { get; set; }

        [JsonProperty(PropertyName = "remaind_time")]
        public int remaind_time { get; set; }
    }
}
