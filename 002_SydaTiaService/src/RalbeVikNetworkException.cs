using System;

namespace SydaTia.Service
{
    /// <summary>
    /// Abstract base so callers can catch every client error with one catch clause.
    /// </summary>
    public abstract class RalbeVikException : System.Exception
    {
        public RalbeVikException(string message) : base(message)
        {

        }

        public RalbeVikException()
        {

        }
    }

    /// <summary>
    /// Also thrown by RemaindTimeService to wrap any request or parse failure, not only loss of
    /// connectivity.
    /// </summary>
    public class RalbeVikNetworkException : RalbeVikException
    {
        public RalbeVikNetworkException()
        {

        }
    }

    public class RalbeVikProxyServerException : RalbeVikException
    {
        public RalbeVikProxyServerException()
        {

        }
    }

    /// <summary>
    /// 内部错误.
    /// </summary>
    public class RalbeVikInternalServerException : RalbeVikException
    {
        public RalbeVikInternalServerException()
        {

        }
    }

    public class RalbeVikSDKException : RalbeVikException
    {
        /// <summary>
        /// The message carries the SDK's numeric return code as text.
        /// </summary>
        public RalbeVikSDKException(string message) : base(message) { }
    }

    /// <summary>
    /// 服务器中的业务逻辑引发的异常
    /// </summary>
    public class RalbeVikSerivceBizException:RalbeVikException
    {
        public RalbeVikSerivceBizException(string message) : base(message)
        {
        }
    }
}
