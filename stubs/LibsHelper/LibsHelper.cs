// STAND-IN: this file replaces the binding of the native video-meeting SDK, which can't be had
// here. It is a plain stand-in with the members that 002 and 003 call: InitializeSDK succeeds,
// the licence check (AuthSdk) never passes and hands its code to the authentication callback, the
// other callbacks are never raised, calls that need an authenticated SDK answer a non-zero code
// (or false) and string getters answer IntPtr.Zero.
using System;
using System.Runtime.InteropServices;

namespace SydaTia.Service
{
    public static class LibsHelper
    {
        #region Delegates
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnMeetingStatusEnd(bool bIsNormalEnd);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateAuthenticationReturn(int result);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnRecording2MP4Done(bool success, int result, IntPtr szPath);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnInviteBtnClicked();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateParingH323Result(int parsingResult);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateCalloutStatusNotify(int callOutStatus);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateInviteCallOutUserStatus(int phoneStatus, int failedReason);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateProxyUser(out IntPtr user, out IntPtr password);
        #endregion

        #region State
        // The code every call answers while the SDK is not authenticated (AUTHRET_NONE).
        private const int NotAuthenticated = 6;
        private static CallbackDelegateAuthenticationReturn _authReturn;
        #endregion

        #region Initialization and licence check
        public static IntPtr GetLogoModuleHandle()
        {
            return IntPtr.Zero;
        }

        public static int GetLogoIconID()
        {
            return 0;
        }

        public static int InitializeSDK(IntPtr hModule, int iconId, int smallIconId, string brand, string supportUrl, int langId)
        {
            return 0;
        }

        /// <summary>
        /// The vendor's licence check: it never passes here. Empty values answer
        /// AUTHRET_KEYORSECRETEMPTY (1), anything else AUTHRET_KEYORSECRETWRONG (2).
        /// </summary>
        public static int AuthSdk(string channelId, string sdkKey)
        {
            int result = (string.IsNullOrEmpty(channelId) || string.IsNullOrEmpty(sdkKey)) ? 1 : 2;
            if (_authReturn != null)
            {
                _authReturn(result);
            }
            return result;
        }

        public static void SetAuthenticationReturn(CallbackDelegateAuthenticationReturn callback)
        {
            _authReturn = callback;
        }

        public static void ReleaseSdk()
        {
        }
        #endregion

        #region Callback setters
        public static void SetMeetingStatusEndFunc(CallbackDelegateOnMeetingStatusEnd callback)
        {
        }

        public static void SetOnRecording2MP4Done(CallbackDelegateOnRecording2MP4Done callback)
        {
        }

        public static void SetOnInviteBtnClickedFunc(CallbackDelegateOnInviteBtnClicked callback)
        {
        }

        public static void SetParingH323ResultFunc(CallbackDelegateParingH323Result callback)
        {
        }

        public static void SetCalloutStatusNotifyFunc(CallbackDelegateCalloutStatusNotify callback)
        {
        }

        public static void SetInviteCallOutUserStatus(CallbackDelegateInviteCallOutUserStatus callback)
        {
        }

        public static void SetProxyUserFunc(CallbackDelegateProxyUser callback)
        {
        }
        #endregion

        #region Calls that need an authenticated SDK
        public static int StartMeeting(string userId, string userName, string token, string meetingNo, string cuid)
        {
            return NotAuthenticated;
        }

        public static int JoinMeeting(string userName, string meetingNo, string uid, string token, string password, string webinarToken)
        {
            return NotAuthenticated;
        }

        public static int GetMeetingStatus()
        {
            return 0;
        }

        public static bool SetRecordingPath(string folderPath)
        {
            return false;
        }

        public static int ShowSettingDlg(IntPtr hParent, int top, int left, bool bShow)
        {
            return NotAuthenticated;
        }

        public static int MessageBoxWnd(string title, string text)
        {
            return NotAuthenticated;
        }

        public static void EnableInviteButtonOnMeetingUI(bool enable)
        {
        }

        public static IntPtr GetInviteEmailTeamplate()
        {
            return IntPtr.Zero;
        }

        public static IntPtr GetInviteEmailTitle()
        {
            return IntPtr.Zero;
        }

        public static int InviteCallOutUser(string countryCode, string phoneNumber, string name)
        {
            return NotAuthenticated;
        }

        public static int CancelCallOut()
        {
            return NotAuthenticated;
        }

        public static int CallMe(string countryCode, string phoneNumber)
        {
            return NotAuthenticated;
        }

        public static int Hangup()
        {
            return NotAuthenticated;
        }

        public static int SendMeetingParingCode(ulong meetingNum, string paringCode)
        {
            return NotAuthenticated;
        }

        public static int CallOutH323(string name, string ip, string e164num, int type)
        {
            return NotAuthenticated;
        }

        public static int CancelCallOutH323()
        {
            return NotAuthenticated;
        }

        public static IntPtr GetH323Address()
        {
            return IntPtr.Zero;
        }

        public static IntPtr GetH323Password()
        {
            return IntPtr.Zero;
        }
        #endregion
    }
}
