using SydaTia.Properties;
using System;

namespace SydaTia.ServiceLogic
{
    /// <summary>
    /// Counts failed logins; the third in a row for the same user locks login for three minutes.
    /// </summary>
    public class AccountManager
    {
        private const int MaxWrongTimes = 3;
        private static readonly TimeSpan LockTime = TimeSpan.FromMinutes(3);
        private static string lastUserName;

        /// <summary>
        /// Adds one failed login of userName; false when login is locked.
        /// </summary>
        public bool AddAccount(string userName)
        {
            if (DateTime.Now - Settings.Default.TheThridTimeWrongEnterAccountDateTime < LockTime)
            {
                return false;
            }
            if (userName != lastUserName)
            {
                lastUserName = userName;
                App.WrongEnterAccountTimes = 0;
            }
            App.WrongEnterAccountTimes++;
            if (App.WrongEnterAccountTimes < MaxWrongTimes)
            {
                return true;
            }
            App.WrongEnterAccountTimes = 0;
            Settings.Default.TheThridTimeWrongEnterAccountDateTime = DateTime.Now;
            Settings.Default.Save();
            return false;
        }
    }
}
