/*
 * Login request holding the login name and the password value as sent.
 */
namespace SydaTia.Models.Request
{
    public class LoginModel
    {
        public string LoginName { get; set; }

        public string LoginPass { get; set; }
        /// <summary>
        /// Stores the password's lowercase MD5 hex; a null password makes MD5Hash log the error and
        /// return null.
        /// </summary>
        public void SetPassworkAsHash( string password ) {
            LoginPass = BaseTokenDataModel.MD5Hash( password );
        }
    }
}
