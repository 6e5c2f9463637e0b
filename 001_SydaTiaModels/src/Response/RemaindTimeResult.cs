/*
 * Result envelope like SimpleResult but with excess and remaining times and separate Chinese and
 * English messages; BaseRemaindTimeResultWithData builds on it.
 */
namespace SydaTia.Models.Response
{
    /// <summary>
    /// 简易结果
    /// </summary>
    public class RemaindTimeResult
        {
        /// <summary>
        /// 状态码
        /// </summary>
        public string Status { get; set; }

      
        /// <summary>
        /// The two time values are ints that stay zero when the response omits them.
        /// </summary>
        public int excess_time { get; set; }

        public int remaind_time { get; set; }

        public string message_cn { get; set; }

        public string message_en { get; set; }
    }
}
