namespace SydaTia.Service
{
    /// <summary>
    /// Struct read fresh from app settings on every access to Config.SDKKey.
    /// </summary>
    public struct SDKKey
    {
        /// <summary>
        /// 视频会议账户
        /// </summary>
        public string ChannelID { get; set; }
        /// <summary>
        /// 视频会议密钥
        /// </summary>
        public string AppKey { get; set; }
    }
}
