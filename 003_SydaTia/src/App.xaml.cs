/*
 * Runs the WPF start-up, single-instance entry, tray icon, language switch and meeting lifecycle
 * for a video-conference client whose native SDK is reached through Service.Meeting and
 * LibsHelper. Main claims a single-instance key and runs App. OnStartup loads the language
 * resources, parses an optional launch link into ProtocalData, logs in for it when needed and
 * initializes the SDK; the SDK's authentication callback then starts or joins the linked meeting.
 * Links passed to the running instance arrive in SignalExternalCommandLineArgs and go through the
 * same parse, login and start-or-join path. Meeting state is kept in static members:
 * InMeetingProcess, the current meeting number, the invitation window, one shared reminder timer
 * and four buttons, which PrepareMeeting disables and ReleaseMeeting re-enables. Unhandled
 * exceptions from the dispatcher, the app domain and unobserved tasks are logged and shown as
 * localized messages on the login or main window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Web;
using Microsoft.Shell;
using NLog;
using SydaTia.Service;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using SydaTia.ViewModels;
using System.Threading;
using Application = System.Windows.Application;


namespace SydaTia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// Key passed to SingleInstance&lt;App&gt;.InitializeAsFirstInstance in Main and to its
        /// Cleanup; a second launch that finds this key held does not run its own App.
        /// </summary>
        private const string Unique = "RALBEVIKVC-201704020638";
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared service objects that the static meeting helpers below use; SwitchAccount creates
        /// its own LoginService instead of using LoginService.
        /// </summary>
        public static ServiceLogic.ConferenceService ConferenceService = new ServiceLogic.ConferenceService();
        public static ServiceLogic.LoginService LoginService = new ServiceLogic.LoginService();
        public static ServiceLogic.AccountService AccountService = new ServiceLogic.AccountService();
        public static ServiceLogic.RecordService RecordService = new ServiceLogic.RecordService();
        public static ServiceLogic.AppService AppService = new ServiceLogic.AppService();

        /// <summary>
        /// Buttons registered by the windows so that PrepareMeeting can disable them and
        /// ReleaseMeeting can enable them again; each may be null, and every use checks for that.
        /// </summary>
        public static System.Windows.Controls.Button JoinBtn { get; set; }
        public static System.Windows.Controls.Button JoinMeetingControlBtn { get; set; }
        public static System.Windows.Controls.Button QuickStartBtn { get; set; }
        public static System.Windows.Controls.Button ReturnLoginBtn { get; set; }

        private static ViewModels.AccountType _AccountType;

        /// <summary>
        /// Static, so one tray icon exists per process; AddTrayIcon returns early while it is set
        /// and RemoveTrayIcon clears it.
        /// </summary>
        public static NotifyIcon trayIcon;

        /// <summary>
        /// Time of the last accepted SignalExternalCommandLineArgs call; DateTime.MinValue means
        /// none has been accepted yet.
        /// </summary>
        private DateTime lastSignalTime = DateTime.MinValue;
        /// <summary>
        /// Set in OnStartup when the launch link is a start or join link. ReleaseMeeting clears it
        /// and brings the main window back once that meeting ends.
        /// </summary>
        public bool AppStartedByProtocal { get; set; }

        /// <summary>
        /// True from a successful SDK start or join until ReleaseMeeting runs. StartMeeting and
        /// JoinMeeting refuse to run while it is set, and SignalExternalCommandLineArgs answers a
        /// new link with the AlreadyInMeeting message.
        /// </summary>
        public static bool InMeetingProcess = false;
        /// <summary>
        /// The original Auto Start status stored in the local settings. 
        /// Used to store the original value before StartUi attempt started by command line
        /// </summary>
        public static bool OriginalAutoStartStatus { get; set; }
        public static bool OriginalRememberedMe { get; set; }

        /// <summary>
        /// One reminder timer shared by every meeting. GetConfRemaindTime creates or re-arms it;
        /// StartMeeting, JoinMeeting and ReleaseMeeting stop it.
        /// </summary>
        public static System.Windows.Threading.DispatcherTimer ConfRemaindTimer { get; set; }

        /// <summary>
        /// Adding tray icon to notification area
        /// </summary>
        private void AddTrayIcon()
        {
            // Repeated calls keep the first icon. OnStartup calls RemoveTrayIcon just before this,
            // so the menu text is taken from the language dictionary that is loaded at that point.
            if (trayIcon != null)
            {
                return;
            }
            // TryFindResource returns null for a missing key, so each ToString here needs its key
            // in the merged language dictionary; the icon is the one associated with the running
            // executable.
            trayIcon = new NotifyIcon() { Icon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath), Text = this.TryFindResource("ApplicationName").ToString() };
            trayIcon.Visible = true;
            trayIcon.Click += new EventHandler(TrayIcon_Click);
            System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();
            MenuItem exitItem = new MenuItem();
            exitItem.Text = this.TryFindResource("toolbarMenuExit").ToString();
            // The exit item hands shutdown to BizVCInitTask.ExitApplication rather than closing
            // windows itself.
            exitItem.Click += new EventHandler((object sender, EventArgs args) =>
                {
                    BizVCInitTask.ExitApplication();
                });
            MenuItem switchItem = new MenuItem();
            switchItem.Text = this.TryFindResource("toolbarMenuSwitchLang").ToString();
            // The two language items use fixed text, so each language is always shown under its
            // own name whatever the current culture.
            MenuItem englishItem = new MenuItem();
            englishItem.Text = "English";
            englishItem.Click += SwitchEnglishItem_Click;
            MenuItem chsItem = new MenuItem();
            chsItem.Text = "中文(简体)";
            chsItem.Click += SwitchChsItem_Click;
            switchItem.MenuItems.Add(englishItem);
            switchItem.MenuItems.Add(chsItem);
            contextMenu.MenuItems.Add(switchItem);
            // Order gives the menu the language submenu first and Exit last.
            contextMenu.MenuItems.Add(exitItem);            

            trayIcon.ContextMenu = contextMenu;
        }

        /// <summary>
        /// Restores every window that is currently visible: it un-minimizes it, brings it to the
        /// front and puts it back on the taskbar. Hidden windows are left alone.
        /// </summary>
        void TrayIcon_Click(object sender, EventArgs e)
        {
            foreach (var win in Application.Current.Windows.OfType<Window>().Where(x => x.Visibility == Visibility.Visible))
            {
                win.WindowState = WindowState.Normal;
                win.Activate();
                win.ShowInTaskbar = true;
            }
        }

        /// <summary>
        /// Saves the chosen culture and restarts the process so the new dictionary is loaded at
        /// start-up. 1 selects "zh-cn" and 2 selects "en-us"; any other value leaves the culture as
        /// it is but still restarts.
        /// </summary>
        private void SwitchLanguage(int language)
        {

            switch (language)
            {
                case 1:
                    SydaTia.Properties.Settings.Default.Culture = "zh-cn";
                    break;
                case 2:
                    SydaTia.Properties.Settings.Default.Culture = "en-us";
                    break;
                default:
                    break;
            }
            SydaTia.Properties.Settings.Default.Save();
            // The SDK is released before the process goes away, since Environment.Exit below ends
            // the process without further cleanup.
            SydaTia.Service.Meeting.SharedInstance.ReleaseSDK();

            // Done before exit so the old process's icon does not linger in the notification area
            // next to the new one.
            RemoveTrayIcon();
            // Read by the next process: Main waits 800 ms, and OnStartup ignores launch arguments
            // and then clears the flag.
            SydaTia.Properties.Settings.Default.IsRestarting = true;
            SydaTia.Properties.Settings.Default.Save();
            System.Windows.Forms.Application.Restart();
            // Restart only starts the new process; Exit(0) ends this one right away, which frees
            // the single-instance key for the new process.
            Environment.Exit(0);        
        }

        void SwitchChsItem_Click(object sender, EventArgs e)
        {
            // The comparison ignores case, so a stored "ZH-CN" counts as Chinese already and
            // clicking the item does not restart.
            if (!SydaTia.Properties.Settings.Default.Culture.Equals("zh-cn", StringComparison.OrdinalIgnoreCase))
            {
                SwitchLanguage(1);
            }
        }

        void SwitchEnglishItem_Click(object sender, EventArgs e)
        {
            if (!SydaTia.Properties.Settings.Default.Culture.Equals("en-us", StringComparison.OrdinalIgnoreCase))
            {
                SwitchLanguage(2);
            }
        }

        public static AccountType AccountType
        {
            get
            {
                return _AccountType;
            }
            set
            {
                _AccountType = value;
            }
        }

        /// <summary>
        /// Whether the enterprise support create personal account
        /// </summary>
        public static bool IsSupportCreateNewUser
        {
            get;
            set;
        }

        /// <summary>
        /// In enterprise version, this is the meetingnumber of the user load from database.
        /// </summary>
        public static string PrivateMeetingNumber
        {
            get;
            set;
        }

        private static Models.Response.ConfigDataModel _privateMeeting;

        /// <summary>
        /// In enterprise version, the meeting of the user load from database.
        /// </summary>
        public static Models.Response.ConfigDataModel PrivateMeeting
        {
            // Loaded lazily from ConferenceService by PrivateMeetingNumber on the first read. A
            // null result is not cached, so the next read asks again; setting null also forces a
            // new fetch.
            get
            {
                if (_privateMeeting == null)
                {
                    _privateMeeting = ConferenceService.GetConfBymeetingNumber(PrivateMeetingNumber);
                }
                return _privateMeeting;
            }
            set
            {
                _privateMeeting = value;
            }
        }

        private static MeetingRoom _privateMeetingRoom;

        /// <summary>
        /// VC Room view model
        /// </summary>
        public static MeetingRoom PrivateMeetingRoom
        {
            get
            {
                // The fetch runs on a background task and this getter does not wait for it, so the
                // first read returns null and a later read sees the room once the task has stored
                // it.
                if (_privateMeetingRoom == null)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // The task runs only when PrivateMeetingNumber is set, but it looks the
                        // room up by PrivateRoomID; when no details come back, the field stays
                        // null and the next read starts another task.
                        if (!string.IsNullOrEmpty(PrivateMeetingNumber))
                        {
                            Models.Response.RoomBasicDataModel roomModelDetail = ConferenceService.GetRoomDetails(PrivateRoomID);
                            if (roomModelDetail != null)
                            {
                                _privateMeetingRoom = new MeetingRoom() { SeatNumber = roomModelDetail.RoomParties, Name = roomModelDetail.RoomName };
                            }
                        }
                    });
                    
                }
                return _privateMeetingRoom;
            }
            set
            {
                _privateMeetingRoom = value;
            }
        }

        public static string PrivateRoomID
        {
            get;
            set;
        }

        public static BitmapImage HeadPicutureBitmapImage
        {
            get;
            set;
        }

        public static string HeadPictureUrl
        {
            get;
            set;
        }

        public static string UserName
        {
            get;
            set;
        }

        public static string UserID
        {
            get;
            set;
        }

        public static string TokenID
        {
            get;
            set;
        }

        public static string Password
        {
            get;
            set;
        }

        public static string NickName
        {
            get;
            set;
        }

        public static int WrongEnterAccountTimes
        {
            get;
            set;
        }

        public static bool SDKAuthSuccess
        {
            get;
            set;
        }

        public static LoginWindow LoginWindow
        {
            get;
            set;
        }

        public bool AutoUpdaterPrompted
        {
            get;
            set;
        }

        /// <summary>
        /// Lets the dispatcher process queued work, such as layout and rendering, before the caller
        /// continues; see DoEvents.
        /// </summary>
        public static void RefreshUI()
        {
            DoEvents();
        }

        /// <summary>
        /// Entry used for starting a meeting; an empty number falls back to PrivateMeetingNumber
        /// inside PrepareMeeting.
        /// </summary>
        public static void PrepareStartMeeting(string meetingNumber = "")
        {
            PrepareMeeting(meetingNumber);
        }

        /// <summary>
        /// One-shot Tick handler for ConfRemaindTimer. It stops the timer on its first tick and
        /// shows the confTimer_Remaind text with the excess time stored in Tag.
        /// </summary>
        public void Timer_RemaindTime(object sender, EventArgs e)
        {
            System.Windows.Threading.DispatcherTimer timer = (System.Windows.Threading.DispatcherTimer)sender;
            // The IsEnabled check makes a tick that is delivered after the timer was stopped show
            // nothing.
            if(timer.IsEnabled)
            {
                timer.Stop();
                // Tag carries excess_time from the server reply stored in GetConfRemaindTime; e.g.
                // a Tag of 15 is formatted into the message's {0} placeholder as 15.
                int excessime = Convert.ToInt32(timer.Tag);                
                LibsHelper.MessageBoxWnd("", string.Format(this.FindResource("confTimer_Remaind").ToString(), excessime));                
            }
        }


        /// <summary>
        /// 超时提醒
        /// </summary>
        /// <param name="meetingNo"></param>
        public bool GetConfRemaindTime(string meetingNo,string isStart)
        {
            // Asks the server about time limits before a meeting and returns whether the caller
            // may go on. isStart is "true" when starting and "false" when joining. A null reply or
            // an unknown status lets the meeting proceed; "201" shows the server's localized
            // message and returns false.
            RemaindTimeService<Models.Response.RemaindTimeResultWithData<Models.Response.ConfRemaindTimerDataModel>> remaindTimeService = new RemaindTimeService<Models.Response.RemaindTimeResultWithData<Models.Response.ConfRemaindTimerDataModel>>("appapi/getConfRemaindTime");
            Models.Request.ConfRemaindModels model = new Models.Request.ConfRemaindModels();
            model.meetingNumber = meetingNo;
            model.isStart = isStart;

            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("meetingNumber", model.meetingNumber);
            paras.Add("isStart", model.isStart);
            Models.Response.RemaindTimeResultWithData<Models.Response.ConfRemaindTimerDataModel> result = remaindTimeService.PostData(model);
            if (result == null)
            {
                return true;
            }
            switch (result.Status)
            {
                // When remaind_time is positive, the shared timer is re-armed to fire once after
                // that many seconds; e.g. 600 gives a 10 minute interval. A zero or negative value
                // leaves the timer stopped.
                case "100": //成功
                    {
                        if (Convert.ToInt32(result.remaind_time) > 0)
                        {
                            //启动定时器
                            if (ConfRemaindTimer == null)
                            {
                                ConfRemaindTimer = new System.Windows.Threading.DispatcherTimer();
                            }
                            else
                            {
                                // A timer left over from an earlier meeting is stopped before its
                                // Tag and Interval are replaced.
                                if (ConfRemaindTimer.IsEnabled)
                                {
                                    ConfRemaindTimer.Stop();
                                }
                            }
                            ConfRemaindTimer.Tag = result.excess_time;
                            // Removing the handler before adding it keeps exactly one
                            // subscription, so reusing the timer never shows the reminder twice.
                            ConfRemaindTimer.Tick -= (Application.Current as App).Timer_RemaindTime;
                            ConfRemaindTimer.Tick += (Application.Current as App).Timer_RemaindTime;
                            ConfRemaindTimer.Interval = TimeSpan.FromSeconds(result.remaind_time);
                            ConfRemaindTimer.Start();
                        }                        
                        break;
                    }
                case "201": //会议已开时长超过配置时间
                    {
                        string msg;
                        // Any culture other than zh-cn, after trimming and lowering, gets the
                        // English message, matching the dictionary choice in OnStartup.
                        switch (SydaTia.Properties.Settings.Default.Culture.Trim().ToLower())
                        {
                            case "zh-cn":
                                msg = result.message_cn;
                                break;
                            default:
                                msg = result.message_en;
                                break;
                        }
                        Controls.MessageWindow message = new Controls.MessageWindow(msg);
                        message.ShowDialog();
                        // False makes StartMeeting and JoinMeeting call ReleaseMeeting and return
                        // without contacting the SDK.
                        return false;
                    }
                default:break;
            }
            return true;
        }

        /// <summary>
        /// Starts a meeting through the SDK after the server time check. Returns false without any
        /// effect when a meeting is already in progress. A failed check releases the meeting state
        /// set up by PrepareMeeting. Otherwise InMeetingProcess takes the SDK's result.
        /// </summary>
        public static bool StartMeeting(string userId, string username, string token, string meetingNo, string cuid)
        {
            if (InMeetingProcess)
            {
                return false;
            }
            var app = Application.Current as App;
            // A running reminder from an earlier meeting is stopped first; GetConfRemaindTime
            // re-arms the timer only if the server sends a positive time.
            if (App.ConfRemaindTimer != null)
            {
                if (App.ConfRemaindTimer.IsEnabled)
                {
                    App.ConfRemaindTimer.Stop();
                }
            }
            if (!app.GetConfRemaindTime(meetingNo,"true"))
            {
                ReleaseMeeting();
                return false;
            }
            // Only a true result marks the app as in a meeting; on false, the buttons disabled by
            // PrepareMeeting stay disabled until ReleaseMeeting runs.
            var bStarted = Service.Meeting.SharedInstance.StartMeeting(userId, username, token, meetingNo, cuid);
            App.InMeetingProcess = bStarted;
            return bStarted;
        }

        /// <summary>
        /// Same flow as StartMeeting, but for joining: the server check is sent with isStart
        /// "false", and the password, webinar token and end-of-meeting callback go on to the SDK.
        /// </summary>
        public static bool JoinMeeting(string userName, string meetingNo, string uid, string token, string password = null, string webinarToken = null, LibsHelper.CallbackDelegateOnMeetingStatusEnd callback = null)
        {
            if (InMeetingProcess)
            {
                return false;
            }

            var app = Application.Current as App;
            if (App.ConfRemaindTimer != null)
            {
                if (App.ConfRemaindTimer.IsEnabled)
                {
                    App.ConfRemaindTimer.Stop();
                }
            }
            if (!app.GetConfRemaindTime(meetingNo,"false"))
            {
                ReleaseMeeting();
                return false;
            }

            var bJoined = Service.Meeting.SharedInstance.JoinMeeting(userName, meetingNo, uid, token, password, webinarToken, callback);
            App.InMeetingProcess = bJoined;
            return bJoined;
        }

        /// <summary>
        /// To switch a account to the target. newStart means whether the application has just been launched.
        /// </summary>
        /// <param name="newStart"></param>
        private bool SwitchAccount(bool newStart, bool singleLogin = false, bool rememberMe = true, bool autoLogin = false)
        {
            // Taken as remembered only when both a stored user name and a stored password are
            // present.
            OriginalRememberedMe = !string.IsNullOrEmpty(SydaTia.Properties.Settings.Default.StoredUserName) && !string.IsNullOrEmpty(SydaTia.Properties.Settings.Default.StoredPwd);

            ServiceLogic.LoginService loginService = new ServiceLogic.LoginService();
            SydaTia.Models.Response.LoginDataModel model = null;
            bool ret = false;
            // Single login (SSO links) signs in with the uid, site sign, user name, time stamp and
            // token from the link; otherwise the login is keyed only by the meeting number from
            // the link.
            if (singleLogin)
            {
                ret = loginService.SingleLoginByParameters(
                    ProtocalData.UID,
                    ProtocalData.SiteSign, ProtocalData.UName,
                    ProtocalData.TimeStamp,
                    ProtocalData.Token,
                    out model);
            }
            else
            {
                ret = loginService.LoginByMeetingNumber(ProtocalData.ConfNo, out model);

            }
            // A failed login returns false before any user state changes; OnStartup then drops the
            // authentication callback so the link starts no meeting.
            if (!ret)
            {
                return ret;
            }
            // A non-empty App.UserName means someone is already signed in. A different login name,
            // or any single login, replaces that user and refreshes the main window's name and
            // avatar.
            if (!string.IsNullOrEmpty(App.UserName))
            {
                //Switch account
                if (!App.UserName.Equals(model.LoginName) || singleLogin)
                {
                    loginService.SetUpUserInfo(model, model.LoginName, model.LoginPass, model.LoginName, rememberMe, autoLogin);
                    MainWindow mainWindow = this.MainWindow as MainWindow;
                    mainWindow.NickName = App.NickName;
                    mainWindow.LoginName = App.UserName;
                    System.Windows.Media.ImageBrush avatarBrush = new System.Windows.Media.ImageBrush();
                    if (App.HeadPicutureBitmapImage != null)
                    {
                        avatarBrush.ImageSource = App.HeadPicutureBitmapImage;
                        avatarBrush.Stretch = System.Windows.Media.Stretch.UniformToFill;
                        mainWindow.avatarImageBrush = avatarBrush;
                        mainWindow.PreviewAvatarImageBrush = avatarBrush;
                    }
                    else
                    {
                        // With no picture, the avatar shows the first character of the nick name.
                        mainWindow.avatarTextImage = App.NickName.First().ToString();
                    }
                    mainWindow.ForceRefresh();
                }
            }
            else
            {
                loginService.SetUpUserInfo(model, model.LoginName, model.LoginPass, model.LoginName, rememberMe, autoLogin);

                // On a fresh launch, AutoLogin is forced on so the login window signs in by
                // itself; the user's own setting is kept in OriginalAutoStartStatus first so it
                // can be put back. On a later link, the login window is told to log in at once.
                if (newStart)
                {
                    if (OriginalRememberedMe)
                    {
                        logger.Error("Remember has been checked");
                    }
                    else
                    {
                        logger.Error("Remember is not checked");
                    }

                    // Store the original 
                    OriginalAutoStartStatus = SydaTia.Properties.Settings.Default.AutoLogin;
                    SydaTia.Properties.Settings.Default.AutoLogin = true;
                    SydaTia.Properties.Settings.Default.Save();
                }
                else
                {
                    (MainWindow as LoginWindow).ForceManuallyLogin(singleLogin);
                }
            }
            return true;
        }

        /// <summary>
        /// Set by both PrepareMeeting overloads and cleared by ReleaseMeeting; the invite callback
        /// and PrepareInviteWindow act only while it is non-empty.
        /// </summary>
        private static string _currentMeetingNumber;
        /// <summary>
        /// current meeting number, including our own meeting(for entprise version) and invited meeting number
        /// </summary>
        public static string CurrentMeetingNumber
        {
            get
            {
                return _currentMeetingNumber;
            }
        }

        /// <summary>
        /// Registers the SDK callbacks that are not passed to Initialize. OnStartup calls this
        /// right after Meeting.SharedInstance.Initialize.
        /// </summary>
        private void InitSDK()
        {
            SydaTia.Service.LibsHelper.SetOnInviteBtnClickedFunc(() =>
                {
                    // The invitation window is created once per meeting and reused; ReleaseMeeting
                    // closes it and sets it to null, so the next meeting builds a new one for its
                    // own number.
                    if (!string.IsNullOrEmpty(CurrentMeetingNumber))
                    {
                        if (InvitationWindow == null)
                        {
                            InvitationWindow = new InviteInMeeting(CurrentMeetingNumber);
                        }
                        if (InvitationWindow.Visibility != Visibility.Visible)
                        {
                            InvitationWindow.Show();
                        }
                    }
                });

            SydaTia.Service.LibsHelper.SetParingH323ResultFunc((int parsingResult) =>
                {
                    logger.Debug("onParseH323Callback:" + parsingResult);
                    // Each status callback is passed to every receiver in CallbackRegister, in the
                    // order the list holds them.
                    foreach (var callbackRceiver in CallbackRegister.Instance.Receivers)
                    {
                        callbackRceiver.ParseH323Callback(parsingResult);
                    }
                });
            SydaTia.Service.LibsHelper.SetCalloutStatusNotifyFunc((int callOutStatus) =>
                {
                    logger.Debug("onCalloutStatusNotify:" + callOutStatus);
                    foreach (var callbackRceiver in CallbackRegister.Instance.Receivers)
                    {
                        callbackRceiver.CalloutStatusNotifyCallback(callOutStatus);
                    }
                });
            SydaTia.Service.LibsHelper.SetInviteCallOutUserStatus((int phoneStatus, int failedReason) =>
                {
                    logger.Debug("onCalloutUserStatus:" + phoneStatus + ";" + failedReason);
                    foreach (var callbackRceiver in CallbackRegister.Instance.Receivers)
                    {
                        callbackRceiver.CalloutUserStatusChanged(phoneStatus, failedReason);
                    }
                });

        }

        /// <summary>
        /// Records which meeting is starting and, unless one is already running, disables the four
        /// start/join buttons until ReleaseMeeting. A call with one string argument binds here,
        /// because this overload needs no default value filled in.
        /// </summary>
        public static void PrepareMeeting(string meetingNumber="")
        {
            if (string.IsNullOrEmpty(meetingNumber))
            {
                meetingNumber = PrivateMeetingNumber;
            }
            // The number is recorded even when a meeting is already in progress, before the guard
            // below returns.
            _currentMeetingNumber = meetingNumber;
            if (InMeetingProcess)
            {
                return;
            }
            if (null != JoinBtn)
            {
                JoinBtn.IsEnabled = false;
            }
            if (null != ReturnLoginBtn)
            {
                ReturnLoginBtn.IsEnabled = false;
            }
            if (null != JoinMeetingControlBtn)
            {
                JoinMeetingControlBtn.IsEnabled = false;
            }
            if (null != QuickStartBtn)
            {
                QuickStartBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same steps as the one-argument overload; reached only when a second argument is given.
        /// </summary>
        public static void PrepareMeeting(string meetingNumber, Models.Response.MeetingWithoutLoginModel meeting=null)
        {
            if (string.IsNullOrEmpty(meetingNumber))
            {
                meetingNumber = PrivateMeetingNumber;
            }
            _currentMeetingNumber = meetingNumber;
            if (InMeetingProcess)
            {
                return;
            }
            if (null != JoinBtn)
            {
                JoinBtn.IsEnabled = false;
            }
            if (null != ReturnLoginBtn)
            {
                ReturnLoginBtn.IsEnabled = false;
            }
            if (null != JoinMeetingControlBtn)
            {
                JoinMeetingControlBtn.IsEnabled = false;
            }
            if (null != QuickStartBtn)
            {
                QuickStartBtn.IsEnabled = false;
            }
        }

        public static InviteInMeeting InvitationWindow
        {
            get;
            set;
        }

        public static MainWindow TheVCMainWindow
        {
            get;
            set;
        }

        /// <summary>
        /// Creates the invitation window ahead of time for the current meeting so the in-meeting
        /// invite button can show it at once; an existing window is kept.
        /// </summary>
        public static void PrepareInviteWindow()
        {
            if (!string.IsNullOrEmpty(CurrentMeetingNumber))
            {
                if (InvitationWindow == null)
                { 
                    InvitationWindow = new InviteInMeeting(CurrentMeetingNumber);
                }
            }

        }

        /// <summary>
        /// Undoes every effect of a meeting. It runs from the SDK's end-of-meeting callback, after
        /// a failed time check and after start or join errors, so it must cope with a meeting that
        /// never really began.
        /// </summary>
        public static void ReleaseMeeting()
        {
            InMeetingProcess = false;
            if (InvitationWindow != null)
            {
                // ForceClose is set before Close, so the window closes for real instead of
                // handling the close on its own.
                InvitationWindow.ForceClose = true;
                InvitationWindow.Close();
                InvitationWindow = null;
            }
            if (ConfRemaindTimer != null)
            {
                if (ConfRemaindTimer.IsEnabled)
                {
                    ConfRemaindTimer.Stop();
                }
            }
            if (null != JoinBtn)
            {
                JoinBtn.IsEnabled = true;
            }
            if (null != ReturnLoginBtn)
            {
                ReturnLoginBtn.IsEnabled = true;
            }
            if (null != JoinMeetingControlBtn)
            {
                JoinMeetingControlBtn.IsEnabled = true;
            }
            if (null != QuickStartBtn)
            {
                QuickStartBtn.IsEnabled = true;
            }
            // Clearing the number stops the invite callback from opening a window after the
            // meeting.
            _currentMeetingNumber = null;
            var app = Application.Current as App;
            // Only the first meeting ended after a link launch brings the main window back;
            // clearing the flag keeps later meetings from doing it again.
            if (app.AppStartedByProtocal)
            {
                app.AppStartedByProtocal = false;
                if (app.MainWindow.Visibility == Visibility.Hidden)
                {
                    app.MainWindow.ShowInTaskbar = true;
                    app.MainWindow.Show();
                }
                app.MainWindow.Activate();
            }
        }

        /// <summary>
        /// WPF needs the STA thread set here. When another instance holds the key, Main ends
        /// without creating an App, and the remaining Debug lines only trace progress.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            logger.Debug("Enter into Main");
            // After a language restart, the process that called Restart may still be ending; the
            // wait gives it time to exit before the single-instance check below.
            if (SydaTia.Properties.Settings.Default.IsRestarting)
            {
                Thread.Sleep(800);
            }
            logger.Debug("Enter into Main -- 2");
            // Is this the first instance of this program?
            if (Microsoft.Shell.SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                logger.Debug("Enter into Main -- 2.1");
                var application = new App();

                // Initialize our as normal, do whatever is necessary to
                // start our program.
                application.InitializeComponent();
                // Run blocks until the application shuts down; Cleanup then releases the
                // single-instance key.
                application.Run();
                logger.Debug("Enter into Main -- 2.2");
                // Allow single instance code to perform cleanup operations
                Microsoft.Shell.SingleInstance<App>.Cleanup();
                logger.Debug("Enter into Main -- 2.3");
            }
            logger.Debug("Enter into Main -- 3");
        }

        /// <summary>
        /// The ISingleInstanceApp member that receives the arguments signalled to the running
        /// instance. It brings the main window forward, then processes a "--url" argument as a
        /// start, join or SSO link. It returns false when the call comes within 800 ms of the last
        /// accepted one or when there is no main window.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {

            if (lastSignalTime != DateTime.MinValue)
            {
                // Debounce: with the last call accepted at time 0, a call at 500 ms returns false
                // and one at 900 ms is processed. The time is updated before the MainWindow check,
                // so a call refused for lack of a window still restarts the 800 ms window.
                if (DateTime.Now.Subtract(lastSignalTime).TotalMilliseconds < 800)
                {
                    return false;
                }
            }
            lastSignalTime = DateTime.Now;

            logger.Debug("Enter Into SignalExternalCommandLineArgs");
            logger.Debug("Enter Into SignalExternalCommandLineArgs -- process...");
            if (MainWindow == null)
            {
                return false;
            }
            if (MainWindow.WindowState == WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Normal;
                MainWindow.ShowInTaskbar = true;
            }
            MainWindow.Show();
            MainWindow.Activate();

            // While in a meeting, a new link only brings up a message; it returns true so the call
            // counts as handled.
            if (InMeetingProcess)
            {
                if (MainWindow is LoginWindow)
                {
                    (MainWindow as LoginWindow).ShowMessageBox(this.TryFindResource("AlreadyInMeeting").ToString());
                }
                else if(MainWindow is MainWindow)
                {
                    (MainWindow as MainWindow).ShowMessageBox(this.TryFindResource("AlreadyInMeeting").ToString());
                }
                return true;
            }

            if (args.Count > 0)
            {
                string arg = string.Empty;
                // When several arguments start with "--url", the last one wins.
                foreach (var item in args)
                {
                    if (item.StartsWith("--url",StringComparison.OrdinalIgnoreCase))
                    {
                        arg = item;
                    }
                }
                if (!string.IsNullOrEmpty(arg))
                {
                    ParseParameters(arg);

                    try
                    {
                        // Start links need the account switched to the link's user first; the
                        // meeting starts only if that login succeeds.
                        if (ProtocalData.ProtocalType == 1)
                        {
                            if (this.SwitchAccount(false))
                            {
                                PrepareStartMeeting(ProtocalData.ConfNo);
                                StartMeeting(ProtocalData.UID, ProtocalData.UName, ProtocalData.Token, ProtocalData.ConfNo, "");
                                PrepareInviteWindow();
                            }
                        }
                        else if (ProtocalData.ProtocalType == 2)
                        {
                            // A join link without a user name falls back to the name saved from
                            // the last manual join.
                            if (string.IsNullOrEmpty(ProtocalData.UName))
                            {
                                ProtocalData.UName = SydaTia.Properties.Settings.Default.JoinMeetingName;
                            }
                            //检查会议号是否是正确的会议
                            string groupname = ""; //目前暂没用
                            string subject = "";
                            // The conference service has to confirm the number before joining; the
                            // subject it returns is saved as the history entry's name.
                            if (ConferenceService.GetJoinInfo(ProtocalData.ConfNo,ref groupname,ref subject))
                            {
                                PrepareMeeting(ProtocalData.ConfNo);
                                JoinMeeting(ProtocalData.UName, ProtocalData.ConfNo, ProtocalData.UID, ProtocalData.Token,ProtocalData.Password,ProtocalData.WebinarToken);
                                PrepareInviteWindow();
                                SydaTia.ServiceLogic.ConferenceService.SaveHistoryMeetingID(new ViewModels.MeetingHistoryItem() { MeetingID = ProtocalData.ConfNo, MeetingName = subject });
                            }
                        }
                        // This is a separate if, not another else-if; type 3 (SSO) only switches
                        // the account, with rememberMe off and autoLogin on.
                        if (ProtocalData.ProtocalType == 3)
                        {
                            SwitchAccount(false, true, false, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception clears meeting state and is logged rather than passed back
                        // to the signalling side.
                        ReleaseMeeting();
                        logger.Error(ex, "Error in SignalExternalCommandLineArgs");
                    }
                    finally
                    {
                        // The link is consumed once: ProtocalData is cleared whether it was
                        // handled, failed or was of unknown type 0.
                        ProtocalData = null;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Pushes a nested dispatcher frame and queues ExitFrame at Background priority. Work
        /// queued at higher priority, such as input, layout and render, runs before that callback
        /// ends the frame.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperation operation = Dispatcher.CurrentDispatcher.BeginInvoke(
                                 DispatcherPriority.Background, exitFrameCallback, frame);
            Dispatcher.PushFrame(frame);
            // If the frame ended before the queued exit callback ran, the callback is aborted so
            // it cannot end a later frame.
            if (operation.Status != DispatcherOperationStatus.Completed)
                operation.Abort();
        }
        private static object ExitFrame(object state)
        {
            (state as DispatcherFrame).Continue = false;
            return null;
        }
        /// <summary>
        /// One cached delegate is reused on every DoEvents call.
        /// </summary>
        private static DispatcherOperationCallback exitFrameCallback =
                                        new DispatcherOperationCallback(ExitFrame);


        /// <summary>
        /// The tray icon is removed on a normal shutdown; SwitchLanguage removes it itself because
        /// it leaves through Environment.Exit.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            
            RemoveTrayIcon();
            base.OnExit(e);
        }

        /// <summary>
        /// Parsed launch link. Set by ParseParameters and cleared once the link has been processed,
        /// in SignalExternalCommandLineArgs or in the authentication callback.
        /// </summary>
        internal static ProtocalModel ProtocalData { get; set; }


        /// <summary>
        /// Turns a link into ProtocalData. The type comes from the path: "/start?" gives 1,
        /// "/join?" gives 2, "/appsso?" gives 3 and anything else 0. Keys are matched
        /// case-insensitively, unknown keys are ignored, and a repeated key keeps its last value.
        /// E.g. "x/join?confno=123&amp;uname=A%20B" gives type 2, ConfNo "123" and UName "A B".
        /// </summary>
        private static void ParseParameters(string arg)
        {
            if (!string.IsNullOrEmpty(arg))
            {
                int protocalType = 0;
                // IndexOf must be greater than 0, so a marker at the very start of the string does
                // not count.
                if (arg.IndexOf("/start?", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    protocalType = 1;
                }
                else if (arg.IndexOf("/join?", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    protocalType = 2;
                }
                else if (arg.IndexOf("/appsso?", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    protocalType = 3;
                }
                // With no '?', pos is -1 and the whole string is treated as the query.
                int pos = arg.IndexOf('?');
                string query = arg.Substring(pos + 1);
                
                string[] strParameters = query.Split(new char[] { '&' });

                ProtocalData = new ProtocalModel();
                foreach (string ps in strParameters)
                {
                    // Splitting at the first '=' only keeps values that contain '=', e.g.
                    // "pwd=a=b" gives "a=b". Pieces without '=' are skipped.
                    string[] pPair = ps.Split(new char[] { '=' }, 2);
                    if (pPair.Length == 2)
                    {
                        // Keys and values are URL-decoded before matching, so an encoded key name
                        // still matches.
                        pPair[0] = HttpUtility.UrlDecode(pPair[0]);
                        pPair[1] = HttpUtility.UrlDecode(pPair[1]);
                        if (pPair[0].Equals("confno", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocalData.ConfNo = pPair[1];
                        }
                        else if (pPair[0].Equals("sid", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocalData.SID = pPair[1];
                        }
                        else if (pPair[0].Equals("uid", StringComparison.OrdinalIgnoreCase) || pPair[0].Equals("userId", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocalData.UID = pPair[1];
                        }
                        else if (pPair[0].Equals("uname", StringComparison.OrdinalIgnoreCase) || pPair[0].Equals("trueName", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocalData.UName = pPair[1];
                        }
                        else if (pPair[0].Equals("token", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocalData.Token = pPair[1];
                        }
                        else if (pPair[0].Equals("pwd", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocalData.Password = pPair[1];
                        }
                        else if (pPair[0].Equals("siteSign", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocalData.SiteSign = pPair[1];
                        }
                        else if (pPair[0].Equals("timeStamp", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocalData.TimeStamp = pPair[1];
                        }
                        else if (pPair[0].Equals("tk", StringComparison.OrdinalIgnoreCase))
                        {
                            ProtocalData.WebinarToken = pPair[1];
                        }                                                  
                    }
                }
                // The type is set after the pairs, so a link with no recognised path still yields
                // data with type 0, which the callers handle as no action.
                ProtocalData.ProtocalType = protocalType;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

        }

        /// <summary>
        /// Start-up order matters: the link is parsed first, the language dictionary is loaded
        /// before anything reads resources, the login for start and SSO links runs before the SDK
        /// is initialized with the authentication callback, and the SDK callbacks and tray icon
        /// come after Initialize. Errors inside the try block are logged and start-up goes on.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string versionText = "version " + typeof(App).Assembly.GetName().Version.ToString();
            NLog.LogManager.GetCurrentClassLogger().Error(versionText);
            TaskScheduler.UnobservedTaskException += (new EventHandler<UnobservedTaskExceptionEventArgs>(TaskScheduler_UnobservedTaskException));
            logger.Debug("OnStartup -- 1");
            // A restart for a language switch ignores the launch arguments, so a link from the
            // first launch is not handled again.
            if (!string.IsNullOrEmpty(e.Args.FirstOrDefault()) && !SydaTia.Properties.Settings.Default.IsRestarting)
            {
                logger.Debug("OnStartup -- 1.1");
                //Switch processes protocal
                ParseParameters(e.Args.FirstOrDefault());
                logger.Debug("OnStartup -- 1.2");
            }
            if (SydaTia.Properties.Settings.Default.IsRestarting)
            {
                SydaTia.Properties.Settings.Default.IsRestarting = false;
                SydaTia.Properties.Settings.Default.Save();
            }
            logger.Debug("OnStartup -- 2");
            // These handlers are attached before the try block, so exceptions raised later from
            // SDK callbacks are routed to HandleException.
            Application.Current.DispatcherUnhandledException += App_OnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            logger.Debug("OnStartup -- 3");
            try { 

            logger.Debug("OnStartup -- 4");
            BizVCInitTask.Start();
            logger.Debug("BizVCInitTask.Start() Finished");
            // Without a saved culture, the OS UI culture is lowered and stored, e.g. "zh-CN"
            // becomes "zh-cn" and selects Chinese, while "zh-TW" becomes "zh-tw" and falls back to
            // English.
            if (string.IsNullOrEmpty(SydaTia.Properties.Settings.Default.Culture))
            {
                SydaTia.Properties.Settings.Default.Culture = CultureInfo.CurrentUICulture.Name.ToLower();
                SydaTia.Properties.Settings.Default.Save();
            }
            
            logger.Debug("OnStartup -- 5");
            ResourceDictionary myResourceDictionary = new ResourceDictionary();
            switch (SydaTia.Properties.Settings.Default.Culture.Trim().ToLower())
            {
                case "zh-cn":
                    myResourceDictionary.Source = new Uri("Langs/zh_cn.xaml", UriKind.Relative);
                    break;
                default:
                    myResourceDictionary.Source = new Uri("Langs/en_us.xaml", UriKind.Relative);
                    break;
            }
            // This replaces the first merged dictionary, so App.xaml must declare at least one; if
            // it does not, the index throws and the catch below logs it.
            Application.Current.Resources.MergedDictionaries[0] = myResourceDictionary;
            logger.Debug("Language setting finished");

            //Init native SDK

            LibsHelper.CallbackDelegateOnMeetingStatusEnd callbackOnMeetingStatusEnd =  (bIsNormalEnd) =>
            {             
                // Every end of a meeting, normal or not, goes through ReleaseMeeting.
                ReleaseMeeting();
            };

            LibsHelper.CallbackDelegateOnRecording2MP4Done callbackOnRecording2MP4Done = (success, result, szPath) =>
            {
                if (!success)
                {
                    logger.Error("Error happens when doing recording:" + result.ToString());
                    return;
                }
                // szPath is native memory; it is read as a string only for the log.
                logger.Info("Record file generated:" + Marshal.PtrToStringAuto(szPath));
            };

            LibsHelper.CallbackDelegateAuthenticationReturn callbackOnAuthenticationReturn = null;
            if (ProtocalData != null)
            {
                // Only a start or join link hides the windows until the meeting ends; SSO (3) starts no meeting.
                AppStartedByProtocal = ProtocalData.ProtocalType == 1 || ProtocalData.ProtocalType == 2;
                // A result of 0 means authentication succeeded; only then is the linked meeting
                // started or joined. Join links need no account switch, so for them this callback
                // is all that runs.
                callbackOnAuthenticationReturn = (int result) =>
                {
                    if (result == 0)
                    {
                        try
                        {
                            if (ProtocalData.ProtocalType == 1)
                            {
                                PrepareStartMeeting(ProtocalData.ConfNo);
                                StartMeeting(ProtocalData.UID, ProtocalData.UName, ProtocalData.Token, ProtocalData.ConfNo, "");
                                PrepareInviteWindow();
                            }
                            else if (ProtocalData.ProtocalType == 2)
                            {
                                //检查会议号是否是正确的会议

                                string groupname = "";
                                string subject = "";
                                if (ConferenceService.GetJoinInfo(ProtocalData.ConfNo,ref groupname,ref subject))
                                {
                                    PrepareMeeting(ProtocalData.ConfNo);
                                    JoinMeeting(ProtocalData.UName, ProtocalData.ConfNo, ProtocalData.UID, ProtocalData.Token, ProtocalData.Password, ProtocalData.WebinarToken);
                                    PrepareInviteWindow();
                                    SydaTia.ServiceLogic.ConferenceService.SaveHistoryMeetingID(new ViewModels.MeetingHistoryItem() { MeetingID = ProtocalData.ConfNo, MeetingName = subject });
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex, "Error in OnStartUp--StartMeeting");
                            ReleaseMeeting();
                            // After cleanup and logging, the exception is thrown again into the
                            // SDK callback's caller.
                            throw;
                        }
                        finally 
                        {
                            // Cleared so the link is acted on only once.
                            ProtocalData = null;
                        }
                    }
                };
                // For start and SSO links, a failed login sets the callback to null, so
                // authentication does nothing with the link.
                if (ProtocalData.ProtocalType == 1)
                {
                    // start conference
                    // App starts by protocal switch account and set callback
                    if (!SwitchAccount(true))
                    {
                        callbackOnAuthenticationReturn = null;
                    }
                }
                else if (ProtocalData.ProtocalType == 3)
                {
                    // app sso
                    if (!SwitchAccount(true, true, false, true))
                    {
                        callbackOnAuthenticationReturn = null;
                    }
                }
            }
            else
            {
                // Without a link, authentication results are only logged.
                callbackOnAuthenticationReturn = (int result) =>
                {
                    logger.Error("onAuthReturn:" + result.ToString());
                };
            }

            logger.Debug("OnStartup -- 6");
            // The proxy model has to exist before the SDK calls the proxy callback registered
            // next.
            LoadProxySettings();
            logger.Debug("OnStartup -- 7");
            // The SDK asks for proxy credentials through this callback; zero pointers mean none.
            // The values are read from ProxyModel at call time, so later changes to Instance are
            // picked up.
            SydaTia.Service.LibsHelper.SetProxyUserFunc((out IntPtr user, out IntPtr password) =>
                {
                    user = IntPtr.Zero;
                    password = IntPtr.Zero;
                    if (ProxyModel.Instance != null && ProxyModel.Instance.UseProxy)
                    {
                        logger.Error("proxyFunc");
                        // StringToHGlobalAuto allocates unmanaged copies of the strings for the
                        // native side to read.
                        user = Marshal.StringToHGlobalAuto(ProxyModel.Instance.UserName);
                        password = Marshal.StringToHGlobalAuto(ProxyModel.Instance.Password);
                    }
                });            
            SydaTia.Service.Meeting.SharedInstance.Initialize(SydaTia.Properties.Settings.Default.Culture, callbackOnMeetingStatusEnd, callbackOnAuthenticationReturn, callbackOnRecording2MP4Done);
            InitSDK();
            logger.Debug(string.Format("SDK initialized:{0}", SydaTia.Service.Meeting.SharedInstance.Initialized));
            // Removing first means AddTrayIcon builds a new icon with the current language's text.
            RemoveTrayIcon();
            logger.Debug("OnStartup -- 8");
            AddTrayIcon();
            logger.Debug("Added remove tray");
            SydaTia.Service.Meeting.SharedInstance.SetFixedRecordingPath();
            }
            catch(Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Logs task exceptions that were never observed and shows RalbeVikException errors on the
        /// UI thread. SetObserved marks the exception as handled for the runtime's
        /// unobserved-exception policy.
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            logger.Error("TaskScheduler_UnobservedTaskException called");
            logger.Error(e);
            if (e.Exception.InnerException is SydaTia.Service.RalbeVikException)
            {
                // This event may fire on a finalizer thread, so the message is marshalled to the
                // dispatcher before any window is touched.
                Dispatcher.BeginInvoke(new Action<RalbeVikException>((ex) =>
                {
                    HandleException(ex, Application.Current.MainWindow);
                }), e.Exception.InnerException as SydaTia.Service.RalbeVikException);
            }
            e.SetObserved();
      }

        /// <summary>
        /// Replaces ProxyModel.Instance with a new object built from the saved proxy settings; the
        /// SDK proxy callback reads this object.
        /// </summary>
        private void LoadProxySettings()
        {
            SydaTia.Service.ProxyModel.Instance = new Service.ProxyModel();
            SydaTia.Service.ProxyModel.Instance.UseProxy = SydaTia.Properties.Settings.Default.ProxyEnable;
            SydaTia.Service.ProxyModel.Instance.Password = SydaTia.Properties.Settings.Default.ProxyPassword;
            SydaTia.Service.ProxyModel.Instance.UrlAddress = SydaTia.Properties.Settings.Default.ProxyUrl;
            SydaTia.Service.ProxyModel.Instance.UrlPort = SydaTia.Properties.Settings.Default.ProxyPort;
            SydaTia.Service.ProxyModel.Instance.UserName = SydaTia.Properties.Settings.Default.ProxyUserName;
        }
        /// <summary>
        /// Creates both loading windows on the calling thread and then blocks in Dispatcher.Run, so
        /// those windows belong to that thread's dispatcher. The caller must be a dedicated STA
        /// thread, because WPF windows need one.
        /// </summary>
        private void ThreadStartingPoint()
        {
            loadingWindow = new LoadingWindow();
            loginLoadingWindow = new LoginLoadingWindow();
            System.Windows.Threading.Dispatcher.Run();
        }
        /// <summary>
        /// Owned by the thread that ran ThreadStartingPoint; other threads must go through that
        /// window's Dispatcher.
        /// </summary>
        public static LoadingWindow loadingWindow;
        public static LoginLoadingWindow loginLoadingWindow;

        /// <summary>
        /// Marking the exception handled keeps the application running after the message is shown.
        /// </summary>
        void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                Exception exception = e.Exception;
                if (exception != null)
                {
                    HandleException(exception, MainWindow);
                }
                logger.Error(exception);
                e.Handled = true;
            }
            catch (Exception err)
            {
                logger.Error(err);
            }
        }


        /// <summary>
        /// Treats the message as a resource key and returns the key itself when the key is missing,
        /// e.g. an unknown "ErrX" is shown as "ErrX".
        /// </summary>
        private string GetErrorMessage(string messageKey)
        {
            var resource = TryFindResource(messageKey);
            if (resource != null)
                return resource.ToString();
            else
                return messageKey;
        }

        /// <summary>
        /// Maps an exception to a localized message and shows it on the given window when that
        /// window is a LoginWindow or MainWindow, after hiding its loading box. For any other
        /// window nothing is shown.
        /// </summary>
        private void HandleException(Exception exception, Window handler)
        {
            string exceptionMessage = null;
            if (exception != null)
            {
                if (exception is Service.RalbeVikException)
                {
                    if (exception is SydaTia.Service.RalbeVikSDKException)
                    {
                        // SDK error "15" gets its own message; every other SDK error gets the
                        // generic FailedToCallSDK text.
                        if (exception.Message.Equals("15"))
                        {
                            exceptionMessage = this.FindResource("AlreadyStartedMeeting").ToString();
                        }
                        else
                        {
                            exceptionMessage = this.FindResource("FailedToCallSDK").ToString();
                        }
                    }
                    else if (exception is SydaTia.Service.RalbeVikSerivceBizException)
                    {
                        // For business and UI exceptions, Message holds a resource key rather than
                        // display text.
                        exceptionMessage = GetErrorMessage(exception.Message);
                    }
                    else if (exception is SydaTia.RalbeVikUIException)
                    {
                        exceptionMessage = GetErrorMessage(exception.Message);
                    }
                    else if (exception is SydaTia.RalbeVikUIBizException)
                    {
                        exceptionMessage = GetErrorMessage(exception.Message);
                    }
                    else if (exception is SydaTia.Service.RalbeVikNetworkException)
                    {
                        exceptionMessage = this.FindResource("common_connectionFailed").ToString();
                    }
                    else if (exception is SydaTia.Service.RalbeVikProxyServerException)
                    {
                        exceptionMessage = this.FindResource("ProxySettingWrong").ToString();
                    }
                }
                else
                {
                    // Exceptions that are not RalbeVikException get the generic failure text; a
                    // RalbeVikException subtype not listed above leaves the message null.
                    exceptionMessage = this.FindResource("common_failed").ToString();
                }
                // Without an application or a main window there is nowhere to show the message, so
                // nothing is displayed.
                if (Current == null)
                {
                    return;
                }
                if ((Current as App).MainWindow == null)
                {
                    return;
                }
                (Current as App).MainWindow.Activate();
                if (handler is LoginWindow)
                {
                    (handler as LoginWindow).HideLoadingBox();
                    (handler as LoginWindow).ShowMessageBox(exceptionMessage);
                }
                else if (handler is MainWindow)
                {
                    (handler as MainWindow).HideLoadingBox();
                    (handler as MainWindow).ShowMessageBox(exceptionMessage);
                }
            }
        }

        /// <summary>
        /// Can be raised on any thread, so the message is posted to the UI dispatcher; the
        /// exception is logged on the raising thread.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception exception = e.ExceptionObject as Exception;
                if (exception != null)
                {
                    Dispatcher.BeginInvoke(new Action<Exception>((ex) =>
                    {
                        HandleException(ex, MainWindow);
                    }), exception);                    
                }
                logger.Error(exception);
            }
            catch (Exception err)
            {
                logger.Error(err);
            }
        }


        /// <summary>
        /// Downloads the avatar and stores a decoded copy in HeadPicutureBitmapImage. Any failure,
        /// including a null or relative URL, a network error or bad image data, sets it to null and
        /// logs the error.
        /// </summary>
        public static void RefreshHeadPicture(string url)
        {
            using (var client = new System.Net.WebClient())
            {
                // A null proxy makes the WebClient connect directly, without the system proxy.
                client.Proxy = null;
                client.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.Default);

                try
                {
                    byte[] pictureArray = null;
                    Uri picUri = new Uri(url);
                    pictureArray = client.DownloadData(picUri);

                    if (pictureArray == null)
                    {
                        return;
                    }

                    using (MemoryStream ms = new MemoryStream(pictureArray))
                    {
                        var image = new BitmapImage();

                        image.BeginInit();
                        // OnLoad decodes the whole image during EndInit, which lets the
                        // MemoryStream be disposed right after this block.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = ms;
                        image.EndInit();
                        // The stored value is a clone; only the local image is frozen below.
                        HeadPicutureBitmapImage = image.Clone();

                        image.Freeze();
                    }
                }
                catch (Exception ex)
                {
                    HeadPicutureBitmapImage = null;
                    logger.Error(ex, "error in RefreshHeadPicture");
                }
            }
        }

        /// <summary>
        /// 移除托盘图标
        /// </summary>
        private void RemoveTrayIcon()
        {
            // Hides the icon before disposing it so it disappears from the notification area, and
            // nulls the field so AddTrayIcon can create a new one.
            if (trayIcon != null)
            {
                trayIcon.Visible = false;
                trayIcon.Dispose();
                trayIcon = null;
            }
        }

        /// <summary>
        /// Another exit path that removes the tray icon; calling RemoveTrayIcon twice is harmless
        /// because it checks for null.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            RemoveTrayIcon();
        }
    }
}
