/*
 * Signed room-creation request whose only extra field is the wanted number of parties, an int with
 * no range check.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class CreateRoomModel : BaseTokenDataModel
    {
        public CreateRoomModel() { }

        public CreateRoomModel(string userName, string password) : base(userName, password)
        {

        }

        public int RoomParties { get; set; }
    }
}
