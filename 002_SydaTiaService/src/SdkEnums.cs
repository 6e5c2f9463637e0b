namespace SydaTia.Service
{
    /// <summary>
    /// SDK认证结果
    /// </summary>
    enum AuthResult
    {
        AUTHRET_SUCCESS = 0,
        //账号或密钥为空
        AUTHRET_KEYORSECRETEMPTY = 1,
        //密钥错误
        AUTHRET_KEYORSECRETWRONG = 2,
        //账号不支持sdk认证
        AUTHRET_ACCOUNTNOTSUPPORT = 3,
        //账号不支持SDK接口调用
        AUTHRET_ACCOUNTNOTENABLESDK = 4,
        //未知错误
        AUTHRET_UNKNOWN = 5,
        //未返回结果
        AUTHRET_NONE = 6,
    };

    /// <summary>
    /// 0:失败 1:成功 2:响铃 3:超时 4:异常
    /// </summary>
    enum H323CalloutStatus
    {
        /// <summary>
        /// Value meanings follow the native SDK's status codes.
        /// </summary>
        H323Callout_Unknown = 0,
        H323Callout_Success = 1,
        H323Callout_Ring = 2,
        H323Callout_Timeout = 3,
        H323Callout_Failed = 4

    };

    /// <summary>
    /// 配对H323和SIP终端结果 0:失败 1:成功 2:会议不存在 3:配对码不存在 4:没有权限 5:其他错误
    /// </summary>
    enum H323ParingResult
    {
        H323Paring_Unknown = 0,
        H323Paring_Success = 1,
        H323Paring_Meeting_Not_Exist = 2,
        H323Paring_Paringcode_Not_Exist = 3,
        H323Paring_No_Privilege = 4,
        H323Paring_Other_Error = 5
    }

    /// <summary>
    /// Values passed as the type argument of CallOutH323.
    /// </summary>
    enum H323_Device_Type
    {
        H323_DeviceType_Unknown = 0,
        H323_DeviceType_H323 = 1,
        H323_DeviceType_SIP = 2
    };
}
