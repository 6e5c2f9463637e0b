/*
 * Login reply data: account names, room and party details, and an image value; the JSON keys
 * t_userId and t_token fill UserId and Token.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    /// <summary>
    /// IsShareUser and IsSupportCreateNewUser are false when the response omits them, and
    /// NumParties is zero.
    /// </summary>
    public class LoginDataModel : DataModel {
        public string LoginName { get; set; }

        public string LoginPass { get; set; }

        public string NickName { get; set; }

        public bool IsShareUser { get; set; }

        public bool IsSupportCreateNewUser { get; set; }

        public string PersonalRoom { get; set; }

        public int NumParties { get; set; }

        public string PmiId { get; set; }

        [JsonProperty(PropertyName = "t_userId")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "t_token")]
        public string Token { get; set; }

        public string ImgFile { get; set; }
    }
}
