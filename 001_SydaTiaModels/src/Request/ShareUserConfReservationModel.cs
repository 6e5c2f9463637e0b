/*
 * Booking request for a shared room: all fields of ConfReservationModel plus ConfNumParties, with
 * the same signing through the base token.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class ShareUserConfReservationModel : ConfReservationModel
    {
        public ShareUserConfReservationModel() { }

        public ShareUserConfReservationModel(string userName, string password) : base(userName, password)
        {

        }

        public int ConfNumParties { get; set; }
    }
}
