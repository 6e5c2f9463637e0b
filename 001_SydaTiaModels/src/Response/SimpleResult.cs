namespace SydaTia.Models.Response {
    /// <summary>
    /// 简易结果
    /// </summary>
    public class SimpleResult {
        /// <summary>
        /// 状态码
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        public string Message { get; set; }
    }
}
