/*
 * Gives two connectivity probes. The first asks the Windows WinINet library whether the machine
 * reports any network connection. The second sends one ICMP echo to a named host or IP and reports
 * whether it answered within the timeout.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Net.NetworkInformation;

namespace SydaTia.Service
{
    public class InternetCheck
    {

        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(int Description, int ReservedValue);

        /// <summary>
        /// 测试是否有网络连接
        /// </summary>
        /// <returns></returns>
        public static bool IsConnectInternet()
        {
            return InternetGetConnectedState(0, 0);
        }

        /// <summary>
        /// 验证是否可以连接指定的IP或域名
        /// </summary>
        /// <param name="strIpOrDName">IP或域名</param>
        /// <returns>验证结果</returns>
        public static bool PingIpOrDomainName(string strIpOrDName)
        {
            try
            {
                //创建Ping对象
                Ping objPingSender = new Ping();

                //Ping选项设置
                PingOptions objPingOptions = new PingOptions();
                objPingOptions.DontFragment = true;              // 设置数据包不要分段

                // The payload is empty, so the echo request carries no data bytes.
                string data = "";
                byte[] buffer = Encoding.UTF8.GetBytes(data);   // 将字符串转为Byte[]
                // A host that answers more slowly than 120 ms counts as unreachable.
                int intTimeout = 120;                           // 超时时间，单位ms

                PingReply objPingReply = objPingSender.Send(strIpOrDName, intTimeout, buffer, objPingOptions);            // Ping
                objPingSender.Dispose();
                string strInfo = objPingReply.Status.ToString();
                // Any other status, such as TimedOut or DestinationHostUnreachable, gives false.
                if (strInfo == "Success")
                    return true;
                return false;
            }
            catch (System.Exception)
            {

                // Errors from Send, for example a name that cannot be resolved or a null host,
                // give false instead of reaching the caller.
                return false;
            }
        }
    }
}
