/*
 * Plain bag of login details; IsHashedPassword and PasswordLength are set by callers and are never
 * derived from Password or HashedPassword.
 */
namespace SydaTia.Models {
    public class LoginInfoModel {
        public string UserName {
            get;
            set;
        }

        public string Password {
            get;
            set;
        }

        public string HashedPassword {
            get;
            set;
        }

        public int PasswordLength {
            get;
            set;
        }

        public bool IsHashedPassword {
            get;
            set;
        }
    }
}
