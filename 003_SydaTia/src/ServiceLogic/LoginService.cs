/*
 * Handles login, single sign-on and meeting-number authentication against the server, and keeps
 * the related user settings. Login posts the credentials. On success, SetUpUserInfo saves the
 * remember-me and auto-login choices and copies the returned account data into App's static
 * properties. On failure, it counts a wrong attempt through AccountManager and clears the stored
 * credentials and auto-login. Remembered passwords pass through ProtectPassword and
 * UnprotectPassword, which wrap them with Windows DPAPI for the current user plus Base64. Every
 * settings change is written at once with Settings.Default.Save().
 */
using System;
using System.Collections.Generic;
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using System.IO;

using System.Drawing;
using SydaTia.Service;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using SydaTia.Properties;
using SydaTia.ViewModels;

namespace SydaTia.ServiceLogic
{
    public class LoginService : BaseService
    {
        public LoginService()
        {
            // Bootstrap.Initialize runs again for every LoginService instance that is created.
            Bootstrap.Initialize();
        }

        public string GetLastSuccessStoredUserName() 
        {

            // A null or empty setting is turned into an empty string, so callers never receive
            // null.
            if (!string.IsNullOrEmpty(Settings.Default.LastSuccessStoredUserName))
            {
                return Settings.Default.LastSuccessStoredUserName;
            }
            else
            {
                return "";
            }
        }

        public bool GetAutoLoginStatus() {
            return Settings.Default.AutoLogin;
        }

        public void GetRemeberedUserNameAndPWD(out string userName, out string password) {
            // If the stored value is not Base64 or cannot be decrypted for the current user, the
            // raw stored string comes back as the password.
            password = UnprotectPassword(Settings.Default.StoredPwd);
            userName = Settings.Default.StoredUserName;
        }

        public void GetRemeberedJoinMeetingName(out string joinMeetingName)
        {
            joinMeetingName = Settings.Default.JoinMeetingName;
        }

        public void JoinMeeting(string meetingID, string joinName)
        {
            // Only a non-empty name is stored, so an empty entry does not overwrite the remembered
            // join name.
            if (!string.IsNullOrEmpty(joinName))
            {
                RemeberJoinName(joinName);
            }
        }
        /// <summary>
        /// Call this only after a successful login; data must be non-null because its fields are
        /// read without checks. AutoLogin and the last login name are saved before the credentials
        /// are stored or cleared.
        /// </summary>
        internal void SetUpUserInfo(LoginDataModel data, string userName = "", string password = "", string loginName = "", bool rememberMe = false, bool autoLogin = false)
        {
            Settings.Default.AutoLogin = autoLogin;
            if (!string.IsNullOrEmpty(loginName))
            {
                Settings.Default.LastSuccessStoredUserName = loginName;
            }
            Settings.Default.Save();

            // Both operands are bools, so the non-short-circuit | gives the same result as ||:
            // credentials are kept when either box is ticked.
            if (rememberMe | autoLogin)
            {
                RemeberMe(userName, password);
            }
            else
            {
                CancelRemeberMe();
            }
            App.PrivateRoomID = data.PersonalRoom;
            App.PrivateMeetingNumber = data.PmiId;
            App.UserName = data.LoginName;
            App.UserID = data.UserId;

            App.TokenID = data.Token;
            App.NickName = data.NickName;
            App.HeadPictureUrl = data.ImgFile;
            // The head picture URL is stored raw, while the refresh call gets it after passing
            // through GetRealHeadUrl.
            App.RefreshHeadPicture(RalbeVikUtil.GetRealHeadUrl(data.ImgFile));
            App.AccountType = data.IsShareUser ? AccountType.Sharing : AccountType.Exclusive;
            App.Password = password;
            // new DateTime() is DateTime.MinValue, which resets the recorded time of the third
            // wrong entry after a successful login.
            Settings.Default.TheThridTimeWrongEnterAccountDateTime = new DateTime();
            Settings.Default.Save();
        }

        public bool Login(out string resultStatus, out bool showWrongEnterAlert, string userName, string password, bool rememberMe = false, bool autoLogin = false)
        {
            showWrongEnterAlert = false;
            using (BaseService<ResultWithData<LoginDataModel>> service = new BaseService<ResultWithData<LoginDataModel>>("appapi/login"))
            {
                LoginModel model = new LoginModel() { LoginName = userName };

                // With remember-me or auto-login on and a stored pair present, the stored name and
                // password are the starting point. Any non-empty value passed in then overrides
                // them. For example, auto-login with both arguments empty sends the stored pair,
                // while a newly typed password replaces the stored one.
                if ((rememberMe || autoLogin) && !string.IsNullOrEmpty(Settings.Default.StoredUserName) && !string.IsNullOrEmpty(Settings.Default.StoredPwd))
                {
                    model.LoginName = Settings.Default.StoredUserName;
                    model.LoginPass = UnprotectPassword(Settings.Default.StoredPwd);
                    if (userName != null && !string.IsNullOrEmpty(userName) && model.LoginName != userName)
                    {
                        model.LoginName = userName;
                    }
                    if (password != null && !string.IsNullOrEmpty(password) && model.LoginPass!=password)
                    {
                        model.LoginPass = password;
                    }
                    // These values are written back to the parameters so that SetUpUserInfo
                    // re-stores the exact credentials that were sent.
                    userName = model.LoginName;
                    password = model.LoginPass;
                }
                // Without a usable stored pair, the caller's password is sent as given, even if it
                // is null or empty.
                model.LoginPass = password;
                Dictionary<string, string> apiPostData = new Dictionary<string, string>();
                apiPostData.Add("loginName", model.LoginName);
                apiPostData.Add("loginPass", model.LoginPass);

                var result = service.PostData(model);
                // Status "301" throws before any settings change, so stored credentials and the
                // auto-login flag stay as they were.
                if (result != null && result.Status.Equals("301"))
                {
                    throw new RalbeVikSerivceBizException("AccountExpired");
                }
                if (result != null && result.Data!=null){
                   App.IsSupportCreateNewUser = result.Data.IsSupportCreateNewUser;
                }
                
                // resultStatus is an empty string when the server gives no response, so callers
                // need not check for null.
                resultStatus = result != null ? result.Status.ToString() : string.Empty;

                // Success is judged by Message being "success", not by the status code, unlike the
                // two other login methods.
                bool isSuccess = result != null && result.Message == "success";
                if (isSuccess)
                {
                    SetUpUserInfo(result.Data, userName, password, model.LoginName, rememberMe, autoLogin);
                }
                else
                {
                    var manager = new AccountManager();
                    //添加錯誤登錄次數
                    if (!manager.AddAccount(userName))
                    {
                        showWrongEnterAlert = true;
                    }
                    // Every failed login clears the remembered credentials and turns off
                    // auto-login, even if the user ticked the boxes.
                    CancelRemeberMe();
                    Settings.Default.AutoLogin = false;
                    Settings.Default.Save();
                }
                return isSuccess;
            }

        }



        /// <summary>
        /// The token and time stamp are the model's own values, not set here. Success needs status
        /// "100", and loginData stays null otherwise. This method does not touch settings or App
        /// state.
        /// </summary>
        public bool LoginByMeetingNumber(string meetingNumber, out LoginDataModel loginData)
        {
            using (BaseService<ResultWithData<LoginDataModel>> service = new BaseService<ResultWithData<LoginDataModel>>("appapi/authlogin"))
            {
                AuthLoginModel model = new AuthLoginModel { MeetingNumber = meetingNumber };
                Dictionary<string, string> apiPostData = new Dictionary<string, string>();
                apiPostData.Add("meetingNumber", model.MeetingNumber);
                apiPostData.Add("token", model.Token);
                apiPostData.Add("timeStamp", model.TimeStamp);

                var result = service.PostData(model);
                bool isSuccess = result != null && result.Status.Equals("100");
                loginData = null;
                if (isSuccess)
                {
                    loginData = result.Data;
                }
                return isSuccess;
            }
        }

        /// <summary>
        /// Posts the caller-supplied single sign-on fields to "appsso". As with
        /// LoginByMeetingNumber, only status "100" fills loginData, and no settings or App state
        /// change.
        /// </summary>
        public bool SingleLoginByParameters(string userId, string siteSign, string trueName, string timeStamp, string token, out LoginDataModel loginData)
        {
            using (BaseService<ResultWithData<LoginDataModel>> service = new BaseService<ResultWithData<LoginDataModel>>("appsso"))
            {
                var requestData = new SingleLoginModel
                {
                    UserId = userId,
                    SiteSign = siteSign,
                    TrueName = trueName,
                    TimeStamp = timeStamp,
                    Token = token
                };
                Dictionary<string, string> apiPostData = new Dictionary<string, string>();
                apiPostData.Add("userId", requestData.UserId);
                apiPostData.Add("siteSign", requestData.SiteSign);
                apiPostData.Add("trueName", requestData.TrueName);
                apiPostData.Add("timeStamp", requestData.TimeStamp);
                apiPostData.Add("token", requestData.Token);
                ResultWithData<LoginDataModel> result = service.PostData(requestData);
                bool isSuccess = result != null && result.Status.Equals("100");
                loginData = null;
                if (isSuccess)
                {
                    loginData = result.Data;
                }
                return isSuccess;
            }
        }
        /// <summary>
        /// Receives whatever password string SetUpUserInfo was given and stores it encrypted, next
        /// to the user name.
        /// </summary>
        private void RemeberMe(string userName, string passwordAsHash)
        {
            Settings.Default.StoredPwd = ProtectPassword(passwordAsHash);
            Settings.Default.StoredUserName = userName;
            Settings.Default.Save();
        }

        /// <summary>
        /// A null or empty value is returned unchanged, so cleared settings stay empty. Any other
        /// value becomes UTF-8 bytes, is encrypted with DPAPI in CurrentUser scope, and is then
        /// Base64-encoded. Only the same Windows user can decrypt it.
        /// </summary>
        private static string ProtectPassword(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Reverses ProtectPassword. Input that is not Base64 (FormatException), or that DPAPI
        /// cannot decrypt (CryptographicException), is returned unchanged. A plain-text stored
        /// value is therefore passed through as the password.
        /// </summary>
        private static string UnprotectPassword(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return value;
            }
            catch (CryptographicException)
            {
                return value;
            }
        }

        public void RemeberJoinName(string joinName)
        {
            Settings.Default.JoinMeetingName = joinName;
            Settings.Default.Save();
        }


        public void CancelRemeberMe()
        {
            // Empty strings, rather than null, make Login's remembered-credentials branch skip,
            // and make UnprotectPassword return the value as-is.
            Settings.Default.StoredPwd = "";
            Settings.Default.StoredUserName = "";
            Settings.Default.Save();
        }

        /// <summary>
        /// Draws displayText in a 16-pixel bold font starting at 30% of size on both axes; for
        /// example, size 100 starts at (30, 30). It returns a PNG in a MemoryStream whose position
        /// is at the end after Save, so a reader must seek to 0 first.
        /// </summary>
        private Stream GenerateDefaultAvatar(string displayText, int size, Color frontColor, Color backgroundColor)
        {
            Font font = new Font("Microsoft YaHei", 16, FontStyle.Bold, GraphicsUnit.Pixel);
            Bitmap bmp = new Bitmap(size, size);
            System.Drawing.Graphics gp = System.Drawing.Graphics.FromImage(bmp);
            System.Drawing.Point point = new System.Drawing.Point((int)(size * 0.3), (int)(size * 0.3));
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            gp.DrawString(displayText, font, new SolidBrush(frontColor), point);
            gp.Flush();
            MemoryStream ms = new MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            return ms;
        }

        /// <summary>
        /// Sends a lightweight query with an empty meeting number and ignores the response. Only a
        /// proxy-server exception maps to false, and any other exception propagates to the caller.
        /// Language is "en" when Culture starts with "en", and "zh" otherwise.
        /// </summary>
        public bool TestProxySettings()
        {
            try
            {
                using (var service = new BaseService<ResultWithData<MeetingWithoutLoginModel>>("appapi/getEmailInfoandAccountAbility"))
                {
                    var model = new QueryConfWithoutLoginModel
                    {
                        MeetingNumber = "",
                        Language = Settings.Default.Culture.StartsWith("en") ? "en" : "zh",
                    };
                    var token = model.Token;
                    var result = service.PostData(model);

                }
            }
            catch (RalbeVikProxyServerException)
            {
                return false;
            }
            catch (Exception) { throw; }
            return true;
        }
    }
}
