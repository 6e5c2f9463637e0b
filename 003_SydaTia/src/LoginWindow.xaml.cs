/*
 * Drives the sign-in window of a meeting client: it fills the form from remembered credentials and
 * can sign in automatically, then builds the main window and hides itself until that window is
 * hidden again, when it reappears and refills the form. A second panel joins a meeting by number,
 * either typed or from a history popup, without signing in. A third panel edits proxy settings,
 * which are saved to application settings and a shared proxy model. After load, a background task
 * checks for a newer version and, if the user agrees, downloads the installer to the temp folder,
 * starts it and ends this process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using SydaTia.Service;
using System.Security.Cryptography;
using SydaTia.ServiceLogic;
using System.Reflection;
using System.Diagnostics;
using SydaTia.ViewModels;
using System.Text.RegularExpressions;
using SydaTia.Models.Response;
using SydaTia.Properties;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.ComponentModel;
using SydaTia.Models.Request;


namespace SydaTia
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set when Init signs in by itself, so Window_Loaded hides this window again afterwards.
        /// </summary>
        private bool autoLoaded = false;
        /// <summary>
        /// True once the user has edited the password box; decides whether login hashes the typed
        /// text or sends RealPassword as it is.
        /// </summary>
        private bool passwordChanged = false;
        /// <summary>
        /// While false, password box edits do not count as user edits; Init fills the box while
        /// this is false.
        /// </summary>
        private bool viewLoaded = false;
        /// <summary>
        /// Background captured in Init so PrepareBackToLogin can restore it after the proxy panel
        /// replaced it with white.
        /// </summary>
        private ImageBrush loginBg;
        /// <summary>
        /// Kept as a field so the async download and its completion handler share one client and
        /// target path.
        /// </summary>
        private WebClient _webClient;
        private string _tempPath;
        /// <summary>
        /// Backs meetingListBox; SelectionChanged indexes into it, so it must stay the same list,
        /// in the same order, as the ItemsSource.
        /// </summary>
        private List<MeetingHistoryItem> listMeetingHistory = new List<MeetingHistoryItem>();
        /// <summary>
        /// Filled by AutoCheckUpdate on the UI thread and read by autoUpdateBtn_Click.
        /// </summary>
        private string newVersionUrl = "";
        
        /// <summary>
        /// When the app was launched through its protocol, the window stays hidden and out of the
        /// taskbar; AfterLogin then skips showing the main window.
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();

            if ((Application.Current as App).AppStartedByProtocal)
            {
                this.Hide();
                this.ShowInTaskbar = false;
                
            }
        }
        /// <summary>
        /// Fills the form from remembered values and, on the first run only, signs in
        /// automatically. isFirstRun is false when returning from the main window, so a user who
        /// signed out is not logged straight back in.
        /// </summary>
        private void Init(bool isFirstRun = true)
        {

            bool autologin = App.LoginService.GetAutoLoginStatus();
            // Hands these buttons to App so meeting start and join code outside this window can
            // reach them.
            App.JoinBtn = this.btnJoin;
            App.ReturnLoginBtn = this.btnToLogin;
            
            if (autologin)
            {
                this.autoLogin.IsChecked = true;
            }
            else
            {
                this.autoLogin.IsChecked = false;
            }

            string username, password;

            App.LoginService.GetRemeberedUserNameAndPWD(out username, out  password);

            this.RealPassword = password;

            // Values longer than 16 characters show as their first 8 only; a 32-character stored
            // value fills the box with 8 characters. Login still sends RealPassword unless the
            // user retypes.
            if (!String.IsNullOrEmpty(password) && password.Length > 16)
                password = this.RealPassword.Substring(0, 8);


            string joinMeetingName;
         

            App.LoginService.GetRemeberedJoinMeetingName(out joinMeetingName);
            // Name precedence, lowest to highest: placeholder resource, then App.NickName, then
            // the remembered join name, which overwrites either.
            if(String.IsNullOrEmpty(joinMeetingName)&& String.IsNullOrEmpty(App.NickName))
                this.txtName.Text = this.FindResource("login_nameOccupy").ToString();
            else if (!String.IsNullOrEmpty(App.NickName))
                this.txtName.Text = App.NickName;

            if (!String.IsNullOrEmpty(joinMeetingName))
                this.txtName.Text = joinMeetingName;

            

            // Both parts must be present for the form to count as remembered; otherwise both
            // fields are cleared and the remember box is unchecked.
            if (!String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password))
            {
                this.txtUserName.Text = username;
                this.txtPassword.Password = password;
                this.rememberPW.IsChecked = true;
            }
            else
            {
                this.rememberPW.IsChecked = false;
                this.txtUserName.Text = "";
                this.txtPassword.Password = "";
            }

            // Called directly with null arguments to put the placeholder text in an empty user
            // name field.
            this.txtUserName_LostFocus(null, null);
            // An empty password shows the plain placeholder textBox in place of the password box;
            // textBox_GotFocus swaps them back.
            if (string.IsNullOrEmpty(this.txtPassword.Password))
            {
                this.textBox.Visibility = Visibility.Visible;
                this.txtPassword.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.textBox.Visibility = Visibility.Collapsed;
                this.txtPassword.Visibility = Visibility.Visible;
            }

            if (autologin && isFirstRun)
            {
                autoLoaded = true;
                // Called with null sender; it reads only the form fields, so it behaves like a
                // click.
                this.btnLogin_Click(null,null);
            }
            else
            {
                autoLoaded = false;
            }

            this.txtUserName.Select(this.txtUserName.Text.Length, 0);

            loginBg = this.RootContainer.Background as ImageBrush;

            this.btnProxyTest.IsEnabled = this.chkUseProxy.IsChecked.HasValue && this.chkUseProxy.IsChecked.Value;


            LoadListBoxData();
        }

        /// <summary>
        /// Builds and wires up the main window after a successful sign-in. Both login paths and
        /// ForceManuallyLogin call it after hiding this window.
        /// </summary>
        private void AfterLogin()
        {
            var debugger = BizDebugger.Instance;

            var mainWindow = new MainWindow();

            debugger.Debug("Finished init mainWindow");

            mainWindow.NickName = App.NickName;
            mainWindow.LoginName = App.UserName;

            ImageBrush brush = new ImageBrush();
            if (App.HeadPicutureBitmapImage != null)
            {
                brush.ImageSource = App.HeadPicutureBitmapImage;
                brush.Stretch = Stretch.UniformToFill;
                mainWindow.avatarImageBrush = brush;
                mainWindow.PreviewAvatarImageBrush = brush;

                debugger.Debug("Finished init avatar");
            }
            else
            {
                // Without a picture, the avatar is the first character of the nickname;
                // App.NickName must be non-empty here, since First() throws on an empty sequence.
                mainWindow.avatarTextImage = App.NickName.First().ToString();
            }

            // Hiding the main window is the signal to come back here; see
            // MainWindow_IsVisibleChanged.
            mainWindow.IsVisibleChanged += MainWindow_IsVisibleChanged;

            App.TheVCMainWindow = mainWindow;


            Application.Current.MainWindow = mainWindow;
            // Reset so that the form refill in Init, after the main window is hidden, does not
            // mark the password as changed.
            viewLoaded = false;

            if (!(Application.Current as App).AppStartedByProtocal)
            {
                _logger.Debug("start showing main window");
                mainWindow.Show();
                mainWindow.Activate();
            }
            else
            {
                //true--要求登录时自动登录， false：保存上次设置.登录过程中有可能被修改为false
                Settings.Default.AutoLogin = App.OriginalAutoStartStatus;
                //要么用上次的密码，要么在输入错误时清空密码设置
                if (!App.OriginalRememberedMe)
                {
                    Settings.Default.StoredPwd = "";
                    Settings.Default.StoredUserName = "";
                }
                Settings.Default.Save();

            }

            LoadDataInBackground();
            debugger.Debug("Finished displaying");
        }

        /// <summary>
        /// For exclusive accounts, evaluates App.PrivateMeeting on a thread-pool thread; whatever
        /// that property does runs off the UI thread, and the value itself is discarded.
        /// </summary>
        private void LoadDataInBackground()
        {
            if (App.AccountType == AccountType.Exclusive)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var privateMeeting = App.PrivateMeeting;
                });
            }
            
        }

        /// <summary>
        /// Reacts only to Hidden, not Collapsed. Closes the main window, makes this window the
        /// application main window again and refills the form. viewLoaded and passwordChanged are
        /// set after Init so its password refill is not taken as a user edit.
        /// </summary>
        private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as MainWindow).Visibility == Visibility.Hidden)
            {
                _logger.Debug("main window visiblity changed");
                (sender as MainWindow).Close();
                Application.Current.MainWindow = this;
                this.Show();
                this.Activate();
                this.Init(false);
                this.viewLoaded = true;
                passwordChanged = false;
            }
        }

        private void minBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The close button minimizes and removes the window from the taskbar; the process keeps
        /// running. Only Window_Closed exits.
        /// </summary>
        private void closeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Opens the main window without checking credentials, after clearing the private meeting
        /// room. The show argument is not read.
        /// </summary>
        public void ForceManuallyLogin(bool show = false)
        {
            App.PrivateMeetingRoom = null;
            Hide();
            AfterLogin();
        }

        /// <summary>
        /// Signs in with the form values. A password typed by the user is hashed with MD5Hash; an
        /// untouched box sends the remembered value unchanged. Error code "108" gets its own
        /// hard-coded message; every other failure shows the generic user name or password
        /// resource.
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtPassword.Password))
            {
                this.ShowMessageBox(this.FindResource("login_passwordOccupy").ToString(), "");
                return;
            }
           
            this.ShowLoadingBox();
                     
            string errorMessage;
            bool accountLocked = false;
            var password = this.txtPassword.Password;
            if(passwordChanged)
            {
                password = BaseTokenDataModel.MD5Hash(password);
            }
            else
            {
                password = RealPassword;
            }
            // Clears private meeting state from any earlier session before the new login fills it.
            App.PrivateMeetingRoom = null;
            App.PrivateMeeting = null;
            if (App.LoginService.Login(out errorMessage,out accountLocked, this.txtUserName.Text, password, this.rememberPW.IsChecked.Value, this.autoLogin.IsChecked.Value))
            {
                this.HideLoadingBox();
                this.Hide();                
                AfterLogin();                
            }
            else
            {
                this.HideLoadingBox();
                
                if(errorMessage == "108")
                {
                    this.ShowMessageBox("帐号被锁定，请三分钟后再试", "");
                }
                else
                {
                    this.ShowMessageBox(this.FindResource("account_userNameOrPasswordError").ToString(), "");
                }
                            
                return;
            }
        }

        /// <summary>
        /// Switches to the join panel and acts on protocol data: type 1 starts a meeting and needs
        /// SID, UID and Token; type 2 joins and needs a user name and a meeting number. Any other
        /// type only fills the fields.
        /// </summary>
        private void GoToJoinMeeting(ProtocalModel pData)
        {           
            this.loginContainer.Visibility = Visibility.Collapsed;
            this.btnJoinMeeting.Visibility = Visibility.Collapsed;
            this.joinMeetingContainer.Visibility = Visibility.Visible;
            this.btnToLogin.Visibility = Visibility.Visible;

            //for consistency issue
            LoadListBoxData();


            this.txtMeetingID.Text = pData.ConfNo;
            this.txtName.Text = pData.UName;

            if (string.IsNullOrEmpty(pData.ConfNo))
            {
                // Only the local parameter is cleared; App.ProtocalData keeps its value.
                pData = null;
                return;
            }

            if (pData.ProtocalType == 1)
            {
                if (string.IsNullOrEmpty(pData.SID) || string.IsNullOrEmpty(pData.UID) || string.IsNullOrEmpty(pData.Token))
                {
                    pData = null;
                    return;
                }                

                this.StartMeeting();            
            }
            else if (pData.ProtocalType == 2)
            {
                if (string.IsNullOrEmpty(pData.UName) || string.IsNullOrEmpty(pData.ConfNo))
                {
                    return;
                }                

                this.JoinMeeting();               
            }
        }

        /// <summary>
        /// Disables both buttons so the meeting cannot be started twice or the panel left while it
        /// starts. The meeting values come from App.ProtocalData, not from the form.
        /// </summary>
        private void StartMeeting()
        {
            btnJoin.IsEnabled = false;
            btnToLogin.IsEnabled = false;
            App.JoinBtn =this.btnJoin;
            App.ReturnLoginBtn = this.btnToLogin;

            var protocalData = App.ProtocalData;

            App.StartMeeting(protocalData.UID,protocalData.UName, protocalData.Token,protocalData.ConfNo, "");

            protocalData = null;
        }

        /// <summary>
        /// Joins the number in the meeting field without signing in, using the password carried by
        /// App.ProtocalData. The finally block clears that data even on failure, so one protocol
        /// request is used at most once.
        /// </summary>
        private void JoinMeeting()
        {
            this.ShowLoadingBox();

            try
            {
                var conferenceID = this.txtMeetingID.Text.Trim();

                var conf = App.ConferenceService.GetConfByMeetingNumberWithoutLogin(conferenceID);

                // A null StartTime makes the lifted comparison false, so such a meeting is joined
                // at once. Times are compared in UTC and shown in local time, for example
                // "2024/03/01 09:30".
                if (DateTime.Now.ToUniversalTime() < conf.StartTime)
                {
                    this.HideLoadingBox();

                    var time = conf.StartTime.Value.ToLocalTime().ToString("yyyy/MM/dd HH:mm");

                    var notAllowedMessage = string.Format(this.FindResource("notAllowJoinConf").ToString(), time);


                    this.ShowMessageBox(notAllowedMessage, "");
                    return;
                }

                App.PrepareMeeting(conferenceID);

                //输入密码加入会议
                App.ConferenceService.JoinConference(conferenceID, this.txtName.Text, false, false, null, App.ProtocalData.Password);

                this.LoadListBoxData();

                this.HideLoadingBox();
            }
            catch(Exception)
            {
                // Releases what PrepareMeeting set up before the exception is passed on to the
                // caller.
                App.ReleaseMeeting();
                this.HideLoadingBox();
                throw;
            }
            finally
            {
                App.ProtocalData = null;
            }
        }

        private void btnJoinMeeting_Click(object sender, RoutedEventArgs e)
        {
            
            
            this.loginContainer.Visibility = Visibility.Collapsed;
            this.btnJoinMeeting.Visibility = Visibility.Collapsed;
            this.joinMeetingContainer.Visibility = Visibility.Visible;
            this.btnToLogin.Visibility = Visibility.Visible;

            LoadListBoxData();
        }

        /// <summary>
        /// Closes the popup and clears the stored history; the reload then finds no entries and
        /// hides the history link.
        /// </summary>
        private void ClearHistory_Click(object sender, RoutedEventArgs e)
        {
            this.meetingListPopup.IsOpen = false;
            this.txtMeetingID.Text = "";
            App.ConferenceService.ClearMeetingIDHistory();
            this.LoadListBoxData();
        }

        private void btnToLogin_Click(object sender, RoutedEventArgs e)
        {
            this.loginContainer.Visibility = Visibility.Visible;
            this.btnJoinMeeting.Visibility = Visibility.Visible;
            this.joinMeetingContainer.Visibility = Visibility.Collapsed;
            this.btnToLogin.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Selection is mapped to the backing list by index, so the ListBox must not be sorted or
        /// filtered apart from that list.
        /// </summary>
        private void meetingListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.meetingListBox.SelectedItem != null)
            {
                this.txtMeetingID.Text = listMeetingHistory[this.meetingListBox.SelectedIndex].MeetingID;
                this.meetingListPopup.IsOpen = false;
            }
        }

        private void txtMeetingID_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Joins the meeting typed or picked in the join panel. Placeholder text counts as empty
        /// for both fields. GetJoinInfo runs first and can stop the join with its own error
        /// message.
        /// </summary>
        private void btnJoin_Click(object sender, RoutedEventArgs e)
        {

            if (string.IsNullOrEmpty(this.txtMeetingID.Text) || this.txtMeetingID.Text == this.FindResource("login_meetingIDOccupy").ToString() || string.IsNullOrEmpty(this.txtName.Text) || this.txtName.Text == this.FindResource("login_nameOccupy").ToString())
            {
                this.ShowMessageBox(this.FindResource("login_meetingIDPrompt").ToString(), "");
                return;
            }

            // Stores the sign-in fields on App before the join, with the password hashed the same
            // way as a retyped login password.
            App.UserName = this.txtUserName.Text;
            App.Password = BaseTokenDataModel.MD5Hash(this.txtPassword.Password);

            ShowLoadingBox();

            try
            {
                var conferenceID = this.txtMeetingID.Text;

                string errMsg = "", confPass = "";

                if (!App.ConferenceService.GetJoinInfo(conferenceID,ref errMsg, ref confPass))
                {
                    HideLoadingBox();
                    ShowMessageBox(errMsg, "");
                    return;
                }

                App.PrepareMeeting(conferenceID);

                //输入密码加入会议
                App.ConferenceService.JoinConference(conferenceID, this.txtName.Text, false, false, null,"");

                this.LoadListBoxData();

                this.HideLoadingBox();
            }
            catch (RalbeVikInternalServerException)
            {
                //内部服务器无响应时，让他还是自己去试好了
                App.ConferenceService.JoinConference(this.txtMeetingID.Text, this.txtName.Text, false, false, null, "");
                this.HideLoadingBox();
            }
            catch (Exception)
            {
                // Any other failure releases the prepared meeting and passes the exception on.
                App.ReleaseMeeting();
                this.HideLoadingBox();
                throw;
            }
            
        }

        /// <summary>
        /// Reloads the history from the conference service and, when there is any, shows the
        /// history link and puts the first entry into the meeting field. This overwrites the field,
        /// so callers that need their own number set it afterwards.
        /// </summary>
        private void LoadListBoxData()
        {
            listMeetingHistory.Clear();

            // Replaces the list object, so the ListBox is rebound below rather than relying on the
            // cleared old list.
            listMeetingHistory = App.ConferenceService.GetHistoryConferenceIDs("");

            if (listMeetingHistory != null && listMeetingHistory.Any())
            {
                this.txtLoadHistory.Visibility = Visibility.Visible;
                this.meetingListPopup.Visibility = Visibility.Visible;
                this.meetingListBox.ItemsSource = listMeetingHistory;

                this.txtMeetingID.Text = listMeetingHistory.First().MeetingID;
            }
            else
            {
                this.txtLoadHistory.Visibility = Visibility.Collapsed;
                this.meetingListPopup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The GotFocus and LostFocus handlers use the resource text itself as a placeholder: it is
        /// cleared on focus, put back when the field is left empty, and compared against in
        /// btnJoin_Click.
        /// </summary>
        private void txtUserName_GotFocus(object sender, RoutedEventArgs e)
        {
            if(this.txtUserName.Text ==  this.FindResource("login_userNameOccupy").ToString())
            {
                this.txtUserName.Text = "";
            }
        }

        private void txtMeetingID_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.txtMeetingID.Text == this.FindResource("login_meetingIDOccupy").ToString())
            {
                this.txtMeetingID.Text = "";
            }
        }

        private void txtName_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.txtName.Text == this.FindResource("login_nameOccupy").ToString())
            {
                this.txtName.Text = "";
            }

        }

        private void txtName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtName.Text))
            {
                this.txtName.Text = this.FindResource("login_nameOccupy").ToString();
            }
        }

        /// <summary>
        /// Shows the in-window message panel. Making its hide button the default while clearing
        /// btnLogin's flag means Enter closes the message instead of starting another login; both
        /// hide handlers restore the flags.
        /// </summary>
        public void ShowMessageBox(string content,string description = "")
        {
            // Collapsed first, so the panel goes through a visibility change even when it is
            // already shown.
            this.messageBoxContainer.Visibility = Visibility.Collapsed;

            this.msgContent.Text = content;
            this.msgDescription.Text = description;

            
            this.msgHideBtn.IsDefault = true;
            this.btnLogin.IsDefault = false;

            this.messageBoxContainer.Visibility = Visibility.Visible;

        }
        

        private void msgHideButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.msgHideBtn.IsDefault = false;
            this.btnLogin.IsDefault = true;
            this.messageBoxContainer.Visibility = Visibility.Collapsed;
        }

        private void msgHideBtn_Click(object sender, RoutedEventArgs e)
        {
            this.msgHideBtn.IsDefault = false;
            this.btnLogin.IsDefault = true;
            this.messageBoxContainer.Visibility = Visibility.Collapsed;
        }

        private void btnLogin_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Button).Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            (sender as Button).Background = new SolidColorBrush(Color.FromArgb(255, 160, 5, 195));
            (sender as Button).BorderBrush = new SolidColorBrush(Color.FromArgb(255, 160, 5, 195));
        }

        /// <summary>
        /// Restores the resting login button colors after the hover colors set on mouse enter.
        /// </summary>
        private void btnLogin_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Button).Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            (sender as Button).Background = new SolidColorBrush(Color.FromArgb(255, 178, 12, 216));
            (sender as Button).BorderBrush = new SolidColorBrush(Color.FromArgb(255, 178, 12, 216));
        }

        /// <summary>
        /// The busy indicator is only a wait cursor over the whole application; each path must call
        /// HideLoadingBox, or the cursor stays. The forget-password hover handlers write the same
        /// override, so leaving that link also clears a wait cursor.
        /// </summary>
        public void ShowLoadingBox()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }
        
        public void HideLoadingBox()
        {
            Mouse.OverrideCursor = null;
        }

        private void loadingHideButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.loadingContent.Visibility = Visibility.Collapsed;
        }

        private void txtUserName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtUserName.Text))
            {
                this.txtUserName.Text =  this.FindResource("login_userNameOccupy").ToString();
                
            }
        }

        /// <summary>
        /// The plain placeholder textBox hands focus straight to the password box, which then shows
        /// in its place.
        /// </summary>
        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.textBox.Visibility = Visibility.Collapsed;
            this.txtPassword.Visibility = Visibility.Visible;
            this.txtPassword.Focus();
        }

        private void txtPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtPassword.Password))
            {
                this.textBox.Visibility = Visibility.Visible;
                this.txtPassword.Visibility = Visibility.Collapsed;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            
            // Closing this window ends the whole application, even while the main window exists.
            BizVCInitTask.ExitApplication();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }

        private void txtMeetingID_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtMeetingID.Text))
            {
                this.txtMeetingID.Text = this.FindResource("login_meetingIDOccupy").ToString();
            }
        }

        /// <summary>
        /// DragMove throws unless the left button is down, so any exception is swallowed and the
        /// drag is skipped.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                    this.DragMove();
            }
            catch { }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {            
            // Marks the press as handled so it does not bubble up to the window and start a drag.
            e.Handled = true;
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the selection before toggling lets the same history entry be picked again
            // and still raise SelectionChanged.
            this.meetingListBox.SelectedIndex = -1;
            this.meetingListPopup.IsOpen = !this.meetingListPopup.IsOpen;
            e.Handled = true;
        }

        private void btnJoinMeeting_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Button).Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            (sender as Button).Background = new SolidColorBrush(Color.FromArgb(255, 160, 5, 195));
            (sender as Button).BorderBrush = new SolidColorBrush(Color.FromArgb(255, 160, 5, 195));
        }

        /// <summary>
        /// Leaving returns the join button to an outline look: purple text and border over a
        /// background with alpha 0.
        /// </summary>
        private void btnJoinMeeting_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Button).Foreground = new SolidColorBrush(Color.FromArgb(255, 178, 12, 216));
            (sender as Button).Background = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
            (sender as Button).BorderBrush = new SolidColorBrush(Color.FromArgb(255, 178, 12, 216));
        }

        private void forgetPWBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("https://api.meetingportal.example/virtualuser/password/forget");
            }
            catch (Exception ex)
            {
              NLog.LogManager.GetCurrentClassLogger().Error(ex, "Error in forgetPWBtn_MouseLeftButtonDown:");
            }
            
        }

        /// <summary>
        /// Rejects any input chunk that contains a non-digit; "12a" is refused as a whole, "123"
        /// passes.
        /// </summary>
        private void txtMeetingID_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {                          
            string[] versionParts = App.AppService.GetAppCurrentVersion().Split('.'); 
            string version = string.Empty;
            int i = 0;
            foreach (string part in versionParts) {
                if(i >= 3)
                {
                    break;
                }
                if(i != 2)
                {
                    version += part + ".";
                }
                else
                {
                    version += part;
                }
                i++;
            }

            this.txtVersion.Text = version;

            
            App.LoginWindow = this;
            this.Init();

            this.Activate();

            this.viewLoaded = true;

            
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {

                System.Threading.Thread.Sleep(800);
                // Checked on the background thread; AutoCheckUpdate sets it only after it shows
                // the prompt, so a later load can check again until the prompt has appeared.
                if (!(Application.Current as App).AutoUpdaterPrompted)
                {
                    try 
                    {
                        AutoCheckUpdate();
                    }
                    catch(RalbeVikNetworkException)
                    {
                        //担心没网络，如果从后台打开啥不是也看不见吗？
                    }
                }


            });

            // An automatic sign-in from Init already opened the main window; Activate above shows
            // this window again, so it is hidden here.
            if (autoLoaded)
            {
                this.Hide();
            }
        }

        /// <summary>
        /// PasswordBox has no public Select, so its non-public Select(int, int) is found and
        /// invoked by reflection; this fails if that method is not there.
        /// </summary>
        private void SetSelection(PasswordBox passwordBox, int start, int length)
        {
            passwordBox.GetType().GetMethod("Select",
              BindingFlags.Instance | BindingFlags.NonPublic).Invoke(passwordBox, new object[] { start, length });
        }

        /// <summary>
        /// Only edits made after viewLoaded became true count, so the form refill in Init never
        /// sets the flag. Once set, it stays set until MainWindow_IsVisibleChanged clears it.
        /// </summary>
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (viewLoaded && ! passwordChanged && txtPassword.Password.Length > 0)
            {
                passwordChanged = true;
            }
        }

        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            
        }

        private void txtPassword_TextInput(object sender, TextCompositionEventArgs e)
        {

        }

        /// <summary>
        /// Switches to the proxy panel on a white background and loads the saved settings into it.
        /// </summary>
        private void proxySetBtn_Click(object sender, RoutedEventArgs e)
        {
            this.LoginMainContainer.Visibility = Visibility.Collapsed;
            this.ProxySettingContainer.Visibility = Visibility.Visible;
            this.RootContainer.Background = Brushes.White;
            this.proxySetBtn.Visibility = Visibility.Collapsed;
            LoadProxySettings();
        }

        private void PrepareBackToLogin()
        {
            this.LoginMainContainer.Visibility = Visibility.Visible;
            this.ProxySettingContainer.Visibility = Visibility.Collapsed;
            this.RootContainer.Background = loginBg;
            this.proxySetBtn.Visibility = Visibility.Visible;
        }
        private void btnProxyCancel_Click(object sender, RoutedEventArgs e)
        {
            PrepareBackToLogin();
        }

        /// <summary>
        /// True only for one or more ASCII digits; an empty string gives false.
        /// </summary>
        private bool IsNumber(string s)
        {
            Regex reNum = new Regex(@"^[0-9]+$");
            return reNum.IsMatch(s);
        }
        /// <summary>
        /// Space and keys taken by an input method are blocked at key level; the digit check on
        /// text input below handles the other characters.
        /// </summary>
        private void txtProxyPort_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
                e.Handled = true;
        }

        private void txtProxyPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsNumber(e.Text))
                e.Handled = true;
        }

        private void LoadProxySettings()
        {
            this.chkUseProxy.IsChecked = Settings.Default.ProxyEnable;
            this.txtProxyPassword.Password = Settings.Default.ProxyPassword;
            this.txtProxyPort.Text = Settings.Default.ProxyPort;
            this.txtProxyAddress.Text = Settings.Default.ProxyUrl;
            this.txtProxyUsername.Text = Settings.Default.ProxyUserName;
            this.btnProxyTest.IsEnabled = this.chkUseProxy.IsChecked.HasValue && this.chkUseProxy.IsChecked.Value;
        }

        /// <summary>
        /// Saves the proxy fields to application settings and copies them into the shared
        /// ProxyModel, which is created here only if none exists yet.
        /// </summary>
        private void RefreshProxySettings()
        {
            Settings.Default.ProxyEnable = this.chkUseProxy.IsChecked.HasValue && this.chkUseProxy.IsChecked.Value;
            Settings.Default.ProxyPassword = this.txtProxyPassword.Password;
            Settings.Default.ProxyPort = this.txtProxyPort.Text;
            Settings.Default.ProxyUrl = this.txtProxyAddress.Text;
            Settings.Default.ProxyUserName = this.txtProxyUsername.Text;
            Settings.Default.Save();

            //don't new if ini process already has one
            if (ProxyModel.Instance == null)
            {
                ProxyModel.Instance = new ProxyModel();
            }
            ProxyModel.Instance.UseProxy = this.chkUseProxy.IsChecked.HasValue && this.chkUseProxy.IsChecked.Value;
            ProxyModel.Instance.UserName = this.txtProxyUsername.Text;
            ProxyModel.Instance.UrlPort = this.txtProxyPort.Text;
            ProxyModel.Instance.UrlAddress = this.txtProxyAddress.Text;
            ProxyModel.Instance.Password = this.txtProxyPassword.Password;
        }

        private void btnProxyConfirm_Click(object sender, RoutedEventArgs e)
        {
            RefreshProxySettings();
            // for renew ssl proxy securitykey, to rebuild new http client
            LibsHelper.AuthSdk(Config.GetInstance().SDKKey.ChannelID, Config.GetInstance().SDKKey.AppKey);
            PrepareBackToLogin();
        }

        /// <summary>
        /// All four proxy fields must be filled before a test. The settings are saved before
        /// testing, so they stay saved even when the test fails.
        /// </summary>
        private void btnProxyTest_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtProxyAddress.Text)||
                string.IsNullOrEmpty(this.txtProxyPassword.Password)||
                string.IsNullOrEmpty(this.txtProxyPort.Text)||
                string.IsNullOrEmpty(this.txtProxyUsername.Text))
            {
                ShowMessageBox(this.TryFindResource("ProxyInvalidEntry").ToString(), "");
                return ;
            }
            //save first
            RefreshProxySettings();

            LoginService serv = new LoginService();
            if(!serv.TestProxySettings())
            {
                ShowMessageBox(this.TryFindResource("ProxySettingWrong").ToString(), "");
                return;
            }
            ShowMessageBox(this.TryFindResource("ProxySettingRight").ToString(), "");
        }

        private void autoUpdateHideButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.autoUpdateWindow.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 更新按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void autoUpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            // Resolves the file name with a synchronous request on the UI thread, then downloads
            // to the temp folder under that name. Progress and completion arrive through the two
            // handlers.
            _webClient = new WebClient();
            string downloadUrl = this.newVersionUrl;

            var uri = new Uri(downloadUrl);
            _tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), GetFileName(downloadUrl, "HEAD"));
            _webClient.DownloadProgressChanged += OnDownloadProgressChanged;
            _webClient.DownloadFileCompleted += OnDownloadComplete;
            _webClient.DownloadFileAsync(uri, _tempPath);
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.Report(e.ProgressPercentage);
        }

        /// <summary>
        /// 下载完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                //运行设置的安装路径
                System.Diagnostics.Process.Start(new ProcessStartInfo { FileName = _tempPath, UseShellExecute = true });
                //关闭当前进程
                Process current = Process.GetCurrentProcess();
                Process[] procs = Process.GetProcessesByName(current.ProcessName);
                foreach (Process proc in procs)
                {
                    if (proc.Id == current.Id)
                    {
                        proc.Kill();
                    }
                }

                Environment.Exit(0); //退出整个应用程序
            }
            else
            {
                this.autoUpdateDownloadingContainer.Visibility = Visibility.Collapsed;
                this.autoUpdateBtn.Visibility = Visibility.Visible;
                this.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
            }
        }

        /// <summary>
        /// Finds the download's file name. A request without automatic redirects follows 301 and
        /// 302 by recursion, resolving a relative Location against the current URL. A
        /// content-disposition such as attachment; filename="setup.exe"; size=1 gives "setup.exe".
        /// Otherwise, or for non-HTTP schemes, the last segment of the URL path is used. A
        /// WebException retries once with GET, then falls back to that path segment.
        /// </summary>
        static string GetFileName(string url, string httpWebRequestMethod = "HEAD")
        {
            try
            {
                string fileName = string.Empty;
                var uri = new Uri(url);
                if (uri.Scheme.Equals(Uri.UriSchemeHttp) || uri.Scheme.Equals(Uri.UriSchemeHttps))
                {
                    var request = (HttpWebRequest)WebRequest.Create(uri);
                    request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                    request.Method = httpWebRequestMethod;
                    request.AllowAutoRedirect = false;
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.Found || response.StatusCode == HttpStatusCode.MovedPermanently)
                        {
                            if (response.Headers["Location"] != null)
                            {
                                return GetFileName(new Uri(uri, response.Headers["Location"]).AbsoluteUri, "HEAD");
                            }
                        }

                        string disposition = response.Headers["content-disposition"];
                        if (!string.IsNullOrEmpty(disposition))
                        {
                            int index = disposition.IndexOf("filename=", StringComparison.CurrentCultureIgnoreCase);
                            if (index >= 0)
                            {
                                // Takes the text after "filename=" up to the next ';' and trims
                                // it, so quoted names keep their quotes until the next step.
                                fileName = disposition.Substring(index + "filename=".Length).Split(';')[0].Trim();
                            }
                            if (fileName.StartsWith("\"") && fileName.EndsWith("\""))
                            {
                                fileName = fileName.Substring(1, fileName.Length - 2);
                            }
                            fileName = ToPlainFileName(fileName);
                        }
                    }
                }

                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = System.IO.Path.GetFileName(uri.LocalPath);
                }
                return fileName;
            }
            catch (WebException)
            {
                if (httpWebRequestMethod != "GET")
                {
                    return GetFileName(url, "GET");
                }
                return System.IO.Path.GetFileName(new Uri(url).LocalPath);
            }
        }

        /// <summary>
        /// Reduces a header value to a bare file name: "a/b\c.msi" becomes "c.msi", invalid file
        /// name characters are removed, and a result made only of dots and spaces, such as "..",
        /// becomes empty, so the caller falls back to the URL path.
        /// </summary>
        private static string ToPlainFileName(string name)
        {
            name = name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c.ToString(), string.Empty);
            }
            return name.Trim('.', ' ').Length == 0 ? string.Empty : name;
        }

        #region 更新相关
        /// <summary>
        /// 进度报告
        /// </summary>
        /// <param name="value"></param>
        public void Report(double value)
        {
            autoUpdateDLPercent.Text = ((int)value) + "%";
            autoUpdateBtn.Visibility = Visibility.Collapsed;
            autoUpdateDownloadingContainer.Visibility = Visibility.Visible;

        }
        #endregion

        /// <summary>
        /// Runs on a background thread. Any difference between the current and newest version
        /// strings counts as an update, whatever the order. Visibility is read with a synchronous
        /// Invoke, and the prompt is posted with BeginInvoke, so a hidden window never shows it and
        /// the prompted flag stays unset.
        /// </summary>
        private void AutoCheckUpdate()
        {
            var currentVersion = App.AppService.GetAppCurrentVersion();
            var updateInfo = App.AppService.GetNewestVersionInformation();
            if (updateInfo.Result)
            {
                if (currentVersion != updateInfo.Data.NewVersionId)
                {
                    //prompt only when the window is visible
                    if (this.Dispatcher.Invoke(new Func<bool>(() => this.Visibility == Visibility.Visible)))
                    {

                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            this.autoUpdateVersion.Text = updateInfo.Data.NewVersionId;
                            this.newVersionUrl = updateInfo.Data.UpdateUrl;
                            this.autoUpdateDownloadingContainer.Visibility = Visibility.Collapsed;
                            this.autoUpdateBtn.Visibility = Visibility.Visible;
                            this.autoUpdateWindow.Visibility = Visibility.Visible;
                        }));

                        (Application.Current as App).AutoUpdaterPrompted = true;
                    }
                    

                }
            }

        }

        private void forgetPWBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void forgetPWBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// The test button is enabled only while the proxy box is checked; Init and
        /// LoadProxySettings set the same state.
        /// </summary>
        private void chkUseProxy_Click(object sender, RoutedEventArgs e)
        {
            this.btnProxyTest.IsEnabled = this.chkUseProxy.IsChecked.HasValue && this.chkUseProxy.IsChecked.Value;
        }

        /// <summary>
        /// The remembered password as the login service returns it; btnLogin_Click sends it without
        /// hashing while the box is untouched.
        /// </summary>
        public string RealPassword { get; set; }
    }
}
