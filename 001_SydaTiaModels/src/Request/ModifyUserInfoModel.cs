/*
 * Signed request to change the account's nickname; the second constructor argument becomes the
 * hashed password used for signing.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class ModifyUserInfoModel : BaseTokenDataModel
    {
        public ModifyUserInfoModel() { }

        public ModifyUserInfoModel(string userName, string password) : base(userName, password)
        {

        }

        public string NickName { get; set; }
    }
}
