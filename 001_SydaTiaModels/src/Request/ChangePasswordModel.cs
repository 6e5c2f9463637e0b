/*
 * Password-change request signed by the inherited Token; the second constructor argument becomes
 * the hashed password used for signing, apart from OldPassword and NewPassword.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class ChangePasswordModel : BaseTokenDataModel
    {
        public ChangePasswordModel() { }

        public ChangePasswordModel(string userName, string password) : base(userName, password)
        {

        }

        public string OldPassword { get; set; }

        public string NewPassword { get; set; }
    }
}
