namespace SydaTia.Service
{
    /// <summary>
    /// Proxy settings held in a static slot that the application sets; Instance stays null until
    /// assigned.
    /// </summary>
    public class ProxyModel
    {
        private static ProxyModel _instance;

        /// <summary>
        /// 服务器地址
        /// </summary>
        public string UrlAddress { get; set; }
        /// <summary>
        /// 服务器端口
        /// </summary>
        public string UrlPort { get; set; }
        /// <summary>
        /// 认证用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 认证密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 是否开启代理服务器
        /// </summary>
        public bool UseProxy { get; set; }

        public string Address
        {
            get
            {
                // An empty address returns an empty string, which the services treat as no proxy.
                if (string.IsNullOrEmpty(UrlAddress))
                {
                    return string.Empty;
                }
                string address = string.Format("http://{0}", UrlAddress);
                return string.Format("{0}:{1}", address, UrlPort);
            }
        }

        public static ProxyModel Instance
        {
            get
            {
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

    }
}
