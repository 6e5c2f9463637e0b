/*
 * Signed logo-upload request that adds no fields; only the inherited login name and token are
 * carried.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    public class UploadUserLogoModel : BaseTokenDataModel
    {
        public UploadUserLogoModel() { }

        public UploadUserLogoModel(string userName, string password) : base(userName, password)
        {

        }
    }
}
