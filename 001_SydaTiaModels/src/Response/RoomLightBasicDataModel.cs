/*
 * Smallest room shape, holding only an int room id.
 */
namespace SydaTia.Models.Response
{
   public class RoomLightBasicDataModel : DataModel
    {
        public int RoomId
        {
            get;
            set;
        }
    }
}
