using Newtonsoft.Json;

namespace SydaTia.Models.Request
{
    /// <summary>
    /// Token and TimeStamp are plain settable values, not computed. The class does not derive from
    /// BaseTokenDataModel.
    /// </summary>
    public class SingleLoginModel
    {
        /// <summary>
        /// 用户账号
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 用户站点标记
        /// </summary>
        public string SiteSign { get; set; }

        /// <summary>
        /// 用户真实姓名
        /// </summary>
        public string TrueName { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        public string TimeStamp { get; set; }

        /// <summary>
        /// 口令牌
        /// </summary>
        public string Token { get; set; }
    }
}
