/*
 * Room summary adding share type, party count and name to the room id.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    public class RoomBasicDataModel : RoomLightBasicDataModel {
        public ShareFlagType ShareFlag { get; set; }

        public int RoomParties { get; set; }

        public string RoomName { get; set; }
    }
}
