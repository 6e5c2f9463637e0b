/*
 * Base for token-signed requests: MD5Hash turns text into lowercase hex, GetActiveTimeStamp hands
 * out strictly increasing UTC tick values shared by every thread, and Token hashes login name,
 * hashed password and a fresh stamp. Each Token read stores a new stamp, and TimeStamp returns
 * only the one from the latest Token read, or null before any, so Token must be read first.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace SydaTia.Models.Request
{
    public class BaseTokenDataModel
    {
        public static string MD5Hash( string text )
        {
            try
            {
                using ( var md5 = MD5.Create() )
                {
                    byte[] bytes = Encoding.UTF8.GetBytes( text );
                    // Example: hash bytes 0xA1 and 0x0F are written as 'A1-0F', then become
                    // 'a10f'; the 16 hash bytes give a 32-character string.
                    return BitConverter.ToString( md5.ComputeHash( bytes ) ).Replace( "-", String.Empty ).ToLower();
                }
            }
            catch ( Exception ex )
            {
                // Any exception, such as the ArgumentNullException that GetBytes throws for a null
                // text, is logged here and the method returns null instead of throwing.
                logger.Error( ex );
            }
            return null;
        }

        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Seeded once with the UTC ticks at type initialisation; shared by all instances and
        /// changed only inside GetActiveTimeStamp.
        /// </summary>
        private static long lastTimeStamp = DateTime.UtcNow.Ticks;
        protected string stamp;

        public BaseTokenDataModel() { }

        public BaseTokenDataModel( string userName, string hashedPassword )
        {
            LoginName = userName;
            HashedPassword = hashedPassword;
        }

        public string LoginName { get; set; }

        private string HashedPassword {
            get;
            set;
        }

        public static Int64 GetActiveTimeStamp()
        {
            long original, newValue;
            // Read, compute and compare-exchange repeat until no other thread has changed
            // lastTimeStamp in between, so no two calls get the same value.
            do
            {
                original = lastTimeStamp;
                long now = DateTime.UtcNow.Ticks;
                // Example: with the last value 1000 and the clock still at 1000, this call gets
                // 1001 and the next 1002, so stamps keep rising even if the clock stalls or goes
                // back.
                newValue = Math.Max(now, original + 1);
            } while (Interlocked.CompareExchange(ref lastTimeStamp, newValue, original) != original);

            return newValue;
        }

        /// <summary>
        /// MD5(loginname|password|timestamp)
        ///MD5(账号|密码|时间戳)
        /// </summary>
        public string Token
        {
            get
            {
                stamp = GetActiveTimeStamp().ToString();
                return MD5Hash( string.Format( "{0}|{1}|{2}", LoginName, HashedPassword, stamp ) );
            }
        }

        public string TimeStamp
        {
            get {
                return stamp;
            }
        }
    }

    /// <summary>
    /// Version-check request with fixed system and product names; VersionId reads the injected
    /// config on each access and throws if the config is null.
    /// </summary>
    public class CheckUpdateModel
    {
        protected IVersionConfig _config;
        public CheckUpdateModel( IVersionConfig config )
        {
            _config = config;
        }

        public string SystemName {
            get {
                return "windows";
            }
        }

        public string ProductName
        {
            get
            {
                return "Garnenor";
            }
        }

        public string VersionId
        {
            get
            {
                return _config.Version;
            }
        }
    }
}
