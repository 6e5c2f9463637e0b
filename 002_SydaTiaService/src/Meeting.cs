/*
 * Drives a native video-meeting SDK through LibsHelper, mostly as one shared instance that is
 * created when the type loads. Initialize stores the language and callbacks, then Init reads the
 * SDK key from Config, starts the SDK, authenticates it and registers the callbacks. Every public
 * operation except GetMeetingStatus first calls MakeSureSDKInitialized, which retries Init while
 * the SDK is not yet initialized and throws RalbeVikSDKException carrying the failure code. Most
 * nonzero native results are logged and thrown as that exception, though a few are only logged.
 * ReleaseSDK clears the initialized state so the next operation starts the SDK again, while
 * Dispose releases it without clearing that state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace SydaTia.Service
{
    public class Meeting : IDisposable
    {
        /// <summary>
        /// This field is static, so all instances share it, and each Init overwrites it with the
        /// key read from the current configuration.
        /// </summary>
        protected static SDKKey AppKey;

        #region Properties
        public static Meeting SharedInstance { get { return _instance; } }
        private string _language;
        /// <summary>
        /// Set true only when Init returns 0 or when SetAuthSdkSuccess is called.
        /// MakeSureSDKInitialized reads it to decide whether to run Init again.
        /// </summary>
        private bool _bInitialized;
        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public bool Initialized { get { return _bInitialized; } }
        /// <summary>
        /// These callbacks are kept across calls so that a retried Init can register them with the
        /// SDK again.
        /// </summary>
        private LibsHelper.CallbackDelegateOnMeetingStatusEnd _meetingEndFunc;
        private LibsHelper.CallbackDelegateAuthenticationReturn _authReturn;

        private LibsHelper.CallbackDelegateOnRecording2MP4Done _onRecordDone;
        #endregion

        /// <summary>
        /// Marks the SDK as ready without calling Init, so later operations skip initialization.
        /// </summary>
        public void SetAuthSdkSuccess()
        {
            _bInitialized = true;
        }

        /// <summary>
        /// A null argument keeps the callback stored earlier, and the stored one, if any, is handed
        /// to the SDK again.
        /// </summary>
        public void SetAuthReturnCallback(LibsHelper.CallbackDelegateAuthenticationReturn authReturn)
        {
            if (authReturn != null)
            {
                _authReturn = authReturn;
            }
            if (_authReturn != null)
            {
                LibsHelper.SetAuthenticationReturn(_authReturn);
            }
        }

        /// <summary>
        /// A null argument leaves any callback stored earlier in place. For example, a second call
        /// that passes only meetingEndFunc keeps the authReturn from the first call.
        /// </summary>
        public void Initialize(string language, LibsHelper.CallbackDelegateOnMeetingStatusEnd meetingEndFunc, LibsHelper.CallbackDelegateAuthenticationReturn authReturn = null, LibsHelper.CallbackDelegateOnRecording2MP4Done recordDone = null)
        {

            _language = language;
            if (null != meetingEndFunc)
            {
                _meetingEndFunc = meetingEndFunc;
            }
            if (null != authReturn)
            {
                _authReturn = authReturn;
            }
            if (null != recordDone)
            {
                _onRecordDone = recordDone;
            }
            // Initialized becomes true only when Init returns 0; any other code leaves it false
            // for MakeSureSDKInitialized to retry.
            _bInitialized = 0 == Init(_language);
        }

        private int Init(string language)
        {
            Config config = Config.GetInstance();
            AppKey = config.SDKKey;

            int langId = 0;
            // The match is case-sensitive: "zh-cn" gives 2, "zh-tw" gives 3 and "en-us" gives 1.
            // Any other value, including null, the empty string that ReleaseSDK leaves, or
            // "EN-US", gives 0.
            switch (language)
            {
                case "zh-cn": langId = 2; break;
                case "zh-tw": langId = 3; break;
                case "en-us": langId = 1; break;
                default: langId = 0; break;
            }
            int ret = LibsHelper.InitializeSDK(LibsHelper.GetLogoModuleHandle(), LibsHelper.GetLogoIconID(), LibsHelper.GetLogoIconID(), "Garnenor", config.SupportUrl, langId);
            // If the SDK fails to start, Init stops here, before authentication and before any
            // callback is registered.
            if (0 != ret)
            {
                logger.Error("Failed to init SDK:" + ret);
                return ret;
            }
            if (null != _authReturn)
            {
                // The authentication callback is registered before AuthSdk is called.
                LibsHelper.SetAuthenticationReturn(_authReturn);
            }
            ret = LibsHelper.AuthSdk(AppKey.ChannelID, AppKey.AppKey);
            // A failed authentication is logged but does not return early. The meeting-end and
            // recording callbacks are still registered, and the nonzero code becomes Init's
            // result, so Initialized stays false.
            if (0 != ret)
            {
                logger.Error("Failed to auth SDK：" + ret);
            }
            // This handler is registered even when _meetingEndFunc is null.
            LibsHelper.SetMeetingStatusEndFunc(_meetingEndFunc);
            if (null != _onRecordDone)
            {
                LibsHelper.SetOnRecording2MP4Done(_onRecordDone);
            }
            return ret;
        }
        /// <summary>
        /// 确保SDK已经被初始化
        /// </summary>
        private void MakeSureSDKInitialized()
        {
            // Stays 0 when the SDK is already initialized, because Init is then skipped.
            int res = 0;
            if (!_bInitialized)
            {
                res = Init(_language);
                _bInitialized = 0 == res;
            }
            if (!_bInitialized)
            {
                // Reaching this line means Init just ran and returned nonzero, so the exception
                // message is always that nonzero code as text.
                throw new RalbeVikSDKException(res.ToString());
            }
            //启用邀约按钮会导致，在开启会议后再自行用httpapi邀约会议室座席
            LibsHelper.EnableInviteButtonOnMeetingUI(true);
        }
        #region 入会，发起，参加会议
        /// <summary>
        /// 开启会议
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <param name="username">用户名</param>
        /// <param name="token">验证token</param>
        /// <param name="meetingNo">会议号</param>
        /// <param name="cuid">string vnc服务人员绑定唯一id</param>
        /// <returns></returns>
        public bool StartMeeting(string userId, string username, string token, string meetingNo, string cuid)
        {
            this.MakeSureSDKInitialized();
            int result = LibsHelper.StartMeeting(userId, username, token, meetingNo, cuid);
            if (0 != result)
            {
                logger.Error("启动会议失败：" + result);
                throw new RalbeVikSDKException(result.ToString());
            }
            // This line runs only when result is 0, so the method returns true or throws and never
            // returns false.
            return result == 0;
        }

        /// <summary>
        /// 加入会议
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="meetingNo"></param>
        /// <param name="uid"></param>
        /// <param name="token"></param>
        /// <param name="password"></param>
        /// <param name="webinarToken"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public bool JoinMeeting(string userName, string meetingNo, string uid, string token, string password = null, string webinarToken = null, LibsHelper.CallbackDelegateOnMeetingStatusEnd callback = null)
        {
            this.MakeSureSDKInitialized();
            if (null != callback)
            {
                // A non-null callback replaces the meeting-end handler that Init registered, but
                // _meetingEndFunc keeps the old one. A later re-Init will therefore register the
                // original handler again.
                LibsHelper.SetMeetingStatusEndFunc(callback);
            }

            int result = LibsHelper.JoinMeeting(userName, meetingNo, uid, token, password, webinarToken);
            if (0 != result)
            {
                logger.Error("加入会议失败：" + result);
                throw new RalbeVikSDKException(result.ToString());
            }
            return result == 0;
        }

        /// <summary>
        /// 设置固定的录制目录
        /// </summary>
        public void SetFixedRecordingPath()
        {
            this.MakeSureSDKInitialized();
            // The path is a fixed RecordFiles folder nested under the current user's roaming
            // application-data folder.
            var folderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarnenorVideoMeeting", "RecordFiles");

            if (!Directory.Exists(folderPath))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(folderPath);
            }
            if (!LibsHelper.SetRecordingPath(folderPath))
            {
                // A failure to set the recording path is only logged, not thrown, unlike most
                // operations in this class.
                logger.Error("设置录制视频路径失败");
            }
        }
        #endregion

        #region 显示消息
        public void ShowSettingDlg(IntPtr hParent, int top, int left, bool bShow)
        {
            this.MakeSureSDKInitialized();
            int result = LibsHelper.ShowSettingDlg(hParent, top, left, bShow);
            if (0 != result)
            {
                logger.Error("显示设置界面失败");
                throw new RalbeVikSDKException(result.ToString());
            }
        }
        #endregion

        #region 配对码
        /// <summary>
        /// 配对H323或SIP终端
        /// </summary>
        /// <param name="meetingNum"></param>
        /// <param name="paringCode"></param>
        public void SendMeetingParingCode(ulong meetingNum, string paringCode)
        {
            this.MakeSureSDKInitialized();
            int result = LibsHelper.SendMeetingParingCode(meetingNum, paringCode);
            if (0 != result)
            {
                logger.Error("发送配对码失败：" + result);
                throw new RalbeVikSDKException(result.ToString());
            }
        }
        #endregion

        #region 邀约

        /// <summary>
        /// 获取邀约通知邮件内容模板
        /// </summary>
        /// <returns></returns>
        public string GetInviteEmailTeamplate()
        {
            this.MakeSureSDKInitialized();

            IntPtr ptr = LibsHelper.GetInviteEmailTeamplate();
            // PtrToStringAuto reads the native pointer as a null-terminated string, and a null
            // pointer gives null.
            return Marshal.PtrToStringAuto(ptr);
        }

        /// <summary>
        /// 获取邀约通知邮件标题
        /// </summary>
        /// <returns></returns>
        public string GetInviteEmailTitle()
        {
            this.MakeSureSDKInitialized();
            IntPtr ptr = LibsHelper.GetInviteEmailTitle();
            return Marshal.PtrToStringAuto(ptr);
        }

        /// <summary>
        /// SDK 邀请入会
        /// </summary>
        /// <param name="countryCode">国家代码</param>
        /// <param name="phoneNumber">手机号</param>
        /// <param name="name">用户名</param>
        public void InviteCallOutUser(string countryCode, string phoneNumber, string name)
        {
            this.MakeSureSDKInitialized();
            LibsHelper.CancelCallOut();//很奇怪，如果邀请一个人后再次邀请另一个人，需要先取消之前的
            int result = LibsHelper.InviteCallOutUser(countryCode, phoneNumber, name);
            // A failed invitation is only logged, and the result of the CancelCallOut call made
            // just before it is ignored.
            if (0 != result)
            {
                logger.Error("InviteCallOutUser失败：" + result);
            }
        }

        /// <summary>
        /// 取消正在拨打中的用户
        /// </summary>
        public void CancelCallOut()
        {
            this.MakeSureSDKInitialized();
            int result = LibsHelper.CancelCallOut();
            if (0 != result)
            {
                logger.Error("CancelCallOut失败：" + result);
                throw new RalbeVikSDKException(result.ToString());
            }
        }

        /// <summary>
        /// 通知会议室呼入
        /// </summary>
        /// <param name="countryCode"></param>
        /// <param name="phoneNumber"></param>
        public void CallMe(string countryCode, string phoneNumber)
        {
            this.MakeSureSDKInitialized();
            int result = LibsHelper.CallMe(countryCode, phoneNumber);
            if (0 != result)
            {
                logger.Error("CallMe失败：" + result);
                throw new RalbeVikSDKException(result.ToString());
            }
        }

        public void Hangup()
        {
            this.MakeSureSDKInitialized();
            int result = LibsHelper.Hangup();
            if (0 != result)
            {
                logger.Error("Hangup失败：" + result);
                throw new RalbeVikSDKException(result.ToString());
            }
        }
        /// <summary>
        /// 通知会议室H323或者SIP终端入会
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ip"></param>
        /// <param name="e164num"></param>
        /// <param name="type"></param>
        public void CallOutH323(string name, string ip, string e164num, int type)
        {
            this.MakeSureSDKInitialized();
            int result = LibsHelper.CallOutH323(name, ip, e164num, type);
            if (0 != result)
            {
                logger.Error("CallOutH323失败：" + result);
                throw new RalbeVikSDKException(result.ToString());
            }
        }
        /// <summary>
        /// 通知会议室取消拨打正在呼叫的H323或SIP终端
        /// </summary>
        public void CancelCallOutH323()
        {
            this.MakeSureSDKInitialized();
            int result = LibsHelper.CancelCallOutH323();
            if (0 != result)
            {
                logger.Error("CancelCallOutH323失败：" + result);
                throw new RalbeVikSDKException(result.ToString());
            }
        }
        /// <summary>
        /// 获取当前会议室信令登记IP地址（H323或SIP）  返回的是为一个列表
        /// </summary>
        /// <returns></returns>
        public List<string> GetH323Address()
        {
            this.MakeSureSDKInitialized();
            IntPtr ptr = LibsHelper.GetH323Address();
            string strAddresses = Marshal.PtrToStringAuto(ptr);
            List<string> listAddresses = new List<string>();
            if (!string.IsNullOrEmpty(strAddresses))
            {
                // Entries are separated by ';' and empty entries are dropped. For example "a;;b;"
                // gives ["a", "b"], and a null or empty string gives an empty list.
                string[] addresses = strAddresses.Split(';');
                foreach (var address in addresses)
                {
                    if (!string.IsNullOrEmpty(address))
                    {
                        listAddresses.Add(address);
                    }
                }
            }
            return listAddresses;
        }

        /// <summary>
        /// 获取H323登记帐号对应的密码
        /// </summary>
        /// <returns></returns>
        public string GetH323Password()
        {
            this.MakeSureSDKInitialized();
            IntPtr ptr = LibsHelper.GetH323Password();
            return Marshal.PtrToStringAuto(ptr);
        }
        #endregion

        /// <summary>
        /// MakeSureSDKInitialized first turns the button on, and every later operation through this
        /// class turns it on again. A value of false therefore holds only until the next such call.
        /// </summary>
        public void EnableInviteButtonOnMeetingUI(bool enable)
        {
            this.MakeSureSDKInitialized();
            LibsHelper.EnableInviteButtonOnMeetingUI(enable);
        }

        /// <summary>
        /// Releases the native SDK but leaves _bInitialized and _language unchanged, unlike
        /// ReleaseSDK. Any exception is logged and swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                LibsHelper.ReleaseSdk();
            }
            catch
            {
                logger.Error("释放sdk资源失败");
            }
        }

        public void ReleaseSDK()
        {
            try
            {
                // The flags are cleared before the release call, so the next operation runs Init
                // again even if the release throws. That Init uses the empty language, which maps
                // to langId 0.
                _bInitialized = false;
                _language = string.Empty;
                LibsHelper.ReleaseSdk();
            }
            catch
            {
                logger.Error("释放sdk资源失败");
            }
        }

        /// <summary>
        /// Does not call MakeSureSDKInitialized, so it reaches the SDK even when the SDK has not
        /// been started.
        /// </summary>
        public int GetMeetingStatus()
        {
            return LibsHelper.GetMeetingStatus();
        }

        #region 单例模式
        /// <summary>
        /// The static initializer creates this instance, so SharedInstance is never null. The
        /// implicit public constructor still lets other instances be created, and they share the
        /// static AppKey.
        /// </summary>
        private static Meeting _instance = new Meeting();
        #endregion
    }

}
