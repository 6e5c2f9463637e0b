/*
 * Carries no token, unlike the BaseTokenDataModel requests; both values are strings, and the
 * property names are lowercase as written.
 */
using Newtonsoft.Json;
using System;

namespace SydaTia.Models.Request
{
    public class ConfRemaindModels
    {
        /// <summary>
        /// 会议号
        /// </summary>
        public String meetingNumber { set; get; }

        /// <summary>
        /// 是否断线重入
        /// </summary>
        public String isStart { set; get; }
        
    }
}
