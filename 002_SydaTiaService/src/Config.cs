using SydaTia.Models;
using System.Configuration;

namespace SydaTia.Service
{
    public class Config : IVersionConfig
    {


        public Config()
        {

        }

        private static Config config;

        public static Config GetInstance()
        {
            if (null == config)
            {
                config = new Config();
            }
            return config;
        }

        private int GetConfigInt(string propertyName = null)
        {
            string value = ConfigurationManager.AppSettings[propertyName];
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            if (int.TryParse(value, out int val))
            {
                return val;
            }
            return 0;
        }

        /// <summary>
        /// A new struct is built on every read from the ChannelID and SDKKey settings, and either
        /// field is null when its key is absent.
        /// </summary>
        public SDKKey SDKKey
        {
            get
            {
                string channelId = ConfigurationManager.AppSettings["ChannelID"];
                string appKey = ConfigurationManager.AppSettings["SDKKey"];
                return new SDKKey() { ChannelID = channelId, AppKey = appKey };
            }
        }


        public string SupportUrl
        {
            get
            {
                return ConfigurationManager.AppSettings["SupportUrl"];
            }
        }

        public int LanguageId { get { return 0; } }

        public string APIBaseUrl
        {
            get
            {
                string val = ConfigurationManager.AppSettings["APIBaseUrl"];
                if (string.IsNullOrEmpty(val))
                {
                    return "";
                }
                if (val.StartsWith("http"))
                {
                    return val;
                }
                return string.Format("http://{0}",val);
            }
        }

        public string Version
        {
            get
            {
                return ConfigurationManager.AppSettings["Version"];
            }
        }
    }
}
