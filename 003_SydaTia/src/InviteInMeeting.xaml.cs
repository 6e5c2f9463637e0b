/*
 * A WPF window that lets a user invite others into a running meeting in three ways: by email, by a
 * phone call-out, or through a room system, either by a pairing code or by an outgoing H.323/SIP
 * call. Each constructor starts a background task that loads the meeting model, the H.323
 * addresses and the device password. It then posts UI updates to the dispatcher that show or hide
 * the phone and room-system tabs. The window implements ICallbackNotificator: it registers with
 * CallbackRegister when loaded and unregisters only on a forced close. Service callbacks are
 * marshalled onto the UI thread, where they update status text and put the Invite/Call buttons
 * back. A normal close only hides the window so it can be shown again, and each later show retries
 * the load if an earlier one failed.
 */
using SydaTia.Service;
using SydaTia.ServiceLogic;
using SydaTia.ViewModels;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SydaTia
{
    public partial class InviteInMeeting : Window, SydaTia.ServiceLogic.ICallbackNotificator
    {
        /// <summary>
        /// Builds the window for one meeting ID and looks the meeting up through the conference
        /// service on a thread-pool task, so the constructor returns before any data has arrived.
        /// </summary>
        public InviteInMeeting(string meetingID) {
            this.InitializeComponent();
            // This call still paints the Email tab although the backing field already holds Email
            // (the enum's zero value), because the setter skips a repeated value only once
            // finishLoading is true.
            CurrentTab = InviteTabEnum.Email;
            CurrentRoomSystemTab = RoomSystemTabEnum.Incoming;
            MeetingID = meetingID;
            this.Title = Application.Current.FindResource("inviteInMeeting_windowTitle").ToString() + " " + meetingID;
            // The list must be filled before SetCountrySource is called, so the combo box receives
            // all entries rather than an empty list.
            InitCountryList();
            countryComboBox.SetCountrySource(countryList);
            lbMeetingRoom.Text = meetingID;

            // Set before the task is queued so that a visibility change on first show, which can
            // arrive before the task runs, sees a load in progress and does not start a second
            // one.
            isLoadingData = true;
            // The meeting ID travels as the task's state object and is cast back to string inside
            // the lambda.
            System.Threading.Tasks.Task.Factory.StartNew(mid =>
                {
                    LoadData(mid as string, LoadUIWithData);
                }, meetingID);
        }

        /// <summary>
        /// Same steps as the other constructor, but a meeting model supplied by the caller is used
        /// instead of a service lookup.
        /// </summary>
        public InviteInMeeting(string meetingID, SydaTia.Models.Response.MeetingWithoutLoginModel _meeting)
        {
            this.InitializeComponent();
            CurrentTab = InviteTabEnum.Email;
            CurrentRoomSystemTab = RoomSystemTabEnum.Incoming;
            MeetingID = meetingID;
            this.Title = Application.Current.FindResource("inviteInMeeting_windowTitle").ToString() + " " + meetingID;
            InitCountryList();
            countryComboBox.SetCountrySource(countryList);
            lbMeetingRoom.Text = meetingID;

            isLoadingData = true;
            System.Threading.Tasks.Task.Factory.StartNew(mid =>
            {
                // LoadData uses the supplied model only while Meeting is still null, which holds
                // for a freshly built window.
                LoadData(mid as string, LoadUIWithData, _meeting);
            }, meetingID);
        }

        /// <summary>
        /// Fills the country list once; the Count check turns any later call into a no-op. USA and
        /// Canada share prefix +1 and code 1, so the code alone does not tell those two entries
        /// apart.
        /// </summary>
        private void InitCountryList() {
            if (countryList.Count == 0) {
                // Prepare county list
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/china.png")), PhonePrefix = "+86", CountryCode = 86, CountryName = "China" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/USA.png")), PhonePrefix = "+1", CountryCode = 1, CountryName = "USA" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Canada.png")), PhonePrefix = "+1", CountryCode = 1, CountryName = "Canada" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Australia.png")), PhonePrefix = "+61", CountryCode = 61, CountryName = "Australia" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Columbia.png")), PhonePrefix = "+57", CountryCode = 57, CountryName = "Columbia" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/France.png")), PhonePrefix = "+33", CountryCode = 33, CountryName = "France" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Germany.png")), PhonePrefix = "+49", CountryCode = 49, CountryName = "Germany" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/India.png")), PhonePrefix = "+91", CountryCode = 91, CountryName = "India" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Japan.png")), PhonePrefix = "+81", CountryCode = 81, CountryName = "Japan" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Aomen.png")), PhonePrefix = "+853", CountryCode = 853, CountryName = "Aomen" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Malaysia.png")), PhonePrefix = "+60", CountryCode = 60, CountryName = "Malaysia" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Mexico.png")), PhonePrefix = "+52", CountryCode = 52, CountryName = "Mexico" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Netherlands.png")), PhonePrefix = "+31", CountryCode = 31, CountryName = "Netherlands" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Oman.png")), PhonePrefix = "+968", CountryCode = 968, CountryName = "Oman" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Philippines.png")), PhonePrefix = "+63", CountryCode = 63, CountryName = "Philippines" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Qatar.png")), PhonePrefix = "+974", CountryCode = 974, CountryName = "Qatar" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Singapore.png")), PhonePrefix = "+65", CountryCode = 65, CountryName = "Singapore" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/SouthAfrica.png")), PhonePrefix = "+27", CountryCode = 27, CountryName = "South\u00A0Africa" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Sweden.png")), PhonePrefix = "+46", CountryCode = 46, CountryName = "Sweden" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Taiwan.png")), PhonePrefix = "+886", CountryCode = 886, CountryName = "Taiwan" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Thailand.png")), PhonePrefix = "+66", CountryCode = 66, CountryName = "Thailand" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/Ukraine.png")), PhonePrefix = "+380", CountryCode = 380, CountryName = "Ukraine" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/UnitedArabEmirates.png")), PhonePrefix = "+971", CountryCode = 971, CountryName = "The United\u00A0Arab\u00A0Emirates" });
                countryList.Add(new CountryInfo { Image = new BitmapImage(new Uri("pack://application:,,,/images/Country/UK.png")), PhonePrefix = "+44", CountryCode = 44, CountryName = "UK" });
            }
        }

        #region Notificator Protocol
        /// <summary>
        /// Turns a call-out status, plus a failure sub-code when the status is 5, into a resource
        /// key for the notification text. Status values 1 to 9 and failure codes 1 to 8 each pick a
        /// key; any other value leaves the key empty. UI changes are posted through the Dispatcher
        /// so this can be called from a non-UI thread.
        /// </summary>
        public void CalloutUserStatusChanged(int phoneStatus, int failedReason)
        {
            string msgId = string.Empty;
            if (phoneStatus == 1)
            {
                msgId = "inviteInMeeting_phoneCalling";
            }
            else if (phoneStatus == 2)
            {
                msgId = "inviteInMeeting_phoneRinging";
            }
            else if (phoneStatus == 3)
            {
                msgId = "inviteInMeeting_phoneAccepted";
            }
            else if (phoneStatus == 4)
            {
                msgId = "inviteInMeeting_phoneSuccess";
            }
            else if (phoneStatus == 5)
            {
                // The failure reason is read only when the status is 5; for every other status it
                // is ignored.
                if (failedReason == 1)
                {
                    msgId = "inviteInMeeting_phoneFailedBusy";
                }
                else if(failedReason == 2)
                {
                    msgId = "inviteInMeeting_phoneFailedNotAvaiable";
                }
                else if (failedReason == 3)
                {
                    msgId = "inviteInMeeting_phoneFailedUserHangup";
                }
                else if (failedReason == 4)
                {
                    msgId = "inviteInMeeting_phoneFailedUnknownReason";
                }
                else if (failedReason == 5)
                {
                    msgId = "inviteInMeeting_phoneFailedNoAnswer";
                }
                else if (failedReason == 6)
                {
                    msgId = "inviteInMeeting_phoneFailedBlockNoHost";
                }
                else if (failedReason == 7)
                {
                    msgId = "inviteInMeeting_phoneFailedBlockHighRate";
                }
                else if (failedReason == 8)
                {
                    msgId = "inviteInMeeting_phoneFailedBlockTooFrequent";
                }
            }
            else if (phoneStatus == 6)
            {
                msgId = "inviteInMeeting_phoneCancelling";
            }
            else if (phoneStatus == 7)
            {
                msgId = "inviteInMeeting_phoneCancelled";
            }
            else if (phoneStatus == 8)
            {
                msgId = "inviteInMeeting_phoneCancelFailed";
            }
            else if (phoneStatus == 9)
            {
                msgId = "inviteInMeeting_phoneTimeout";
            }

            // The key and status are passed as BeginInvoke arguments, not captured. For statuses 1
            // and 2 the button keeps its Cancel state; from 3 upward it turns back into an Invite
            // button and isCancel is cleared, so the next click invites again instead of
            // cancelling.
            this.Dispatcher.BeginInvoke(new Action<string, int>((string key, int pStatus) => {
                txtNotificator.Text = this.TryFindResource(key).ToString();
                if (pStatus > 2)
                {
                    btnInvitePhone.Background = activeBtnBGColorBrush;
                    btnInvitePhone.Content = this.TryFindResource("inviteInMeeting_inviteButton").ToString();
                    isCancel = false;
                }
            }), msgId, phoneStatus);
        }

        /// <summary>
        /// Reports the state of an outgoing H.323/SIP device call started by btnCall_Click.
        /// Statuses 1, 2 and 3 pick their own keys, and every other value maps to the generic
        /// call-out failure text.
        /// </summary>
        public void CalloutStatusNotifyCallback(int callOutStatus)
        {
            logger.Debug("CalloutStatusNotifyCallback:" + callOutStatus);
            string msgId = string.Empty;
            if (callOutStatus == 1)
            {
                msgId = "inviteInMeeting_phoneSuccess";
            }
            else if (callOutStatus == 2)
            {
                msgId = "inviteInMeeting_phoneRinging";
            }
            else if (callOutStatus == 3)
            {
                msgId = "inviteInMeeting_phoneTimeout";
            }
            else
            {
                msgId = "inviteInMeeting_failedToCallout";
            }

            this.Dispatcher.BeginInvoke(new Action<string, int>((string key, int pStatus) => {
                // Status 1 resets the Call button, hides the status area, clears the cancel flag
                // and then hides the whole window.
                if (pStatus == 1)
                {
                    btnCall.Background = activeBtnBGColorBrush;
                    btnCall.Content = this.TryFindResource("inviteInMeeting_outgoingCallButton").ToString();
                    deviceNotificatorContainer.Visibility = Visibility.Collapsed;
                    isCancelDeviceCall = false;
                    Hide();
                }
                else
                {
                    txtDeviceCallNotificator.Text = this.TryFindResource(key).ToString();
                    // Status 2 only changes the text and leaves the button in its Cancel state;
                    // any other status resets it so the next click places a new call.
                    if (pStatus != 2)
                    {
                        btnCall.Background = activeBtnBGColorBrush;
                        btnCall.Content = this.TryFindResource("inviteInMeeting_outgoingCallButton").ToString();
                        isCancelDeviceCall = false;
                    }
                }
            }), msgId, callOutStatus);
        }

        /// <summary>
        /// Receives the result of the pairing code sent by btnInviteRoomSys_Click. A result of 1
        /// does nothing; any other value shows a warning box on the UI thread.
        /// </summary>
        public void ParseH323Callback(int parsingResult)
        {
            logger.Debug("ParseH323Callback:" + parsingResult);
            if (parsingResult != 1)
            {
                // Show error message
                this.Dispatcher.BeginInvoke(new Action(() => { 
                    MessageBox.Show(this.TryFindResource("inviteInMeeting_paircodeInvalid").ToString(), "RalbeVik Video Pro",
                                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));                
            }
        }
        #endregion

        /// <summary>
        /// Win32 menu flags and the SC_CLOSE system command used by hwndSourceHook; MF_BYCOMMAND
        /// and MF_ENABLED are both zero.
        /// </summary>
        private const uint MF_BYCOMMAND = 0x00000000;
        private const uint MF_GRAYED = 0x00000001;
        private const uint MF_ENABLED = 0x00000000;
        private const uint SC_CLOSE = 0xF060;

        /// <summary>
        /// Window message identifiers compared in hwndSourceHook.
        /// </summary>
        private const int WM_SHOWWINDOW = 0x00000018;
        private const int WM_CLOSE = 0x10;

        /// <summary>
        /// user32 imports used to reach the window's system menu and gray out its Close item.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        /// <summary>
        /// When false, Window_Closing cancels the close and hides the window; set it to true before
        /// calling Close to really close the window and unregister its callbacks.
        /// </summary>
        public bool ForceClose { get; set; }


        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
        }
 
        /// <summary>
        /// Window-procedure hook. On WM_SHOWWINDOW it grays the Close entry of the system menu; on
        /// WM_CLOSE it sets handled so WPF treats the message as processed. It returns zero in
        /// every case.
        /// </summary>
        private IntPtr hwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            if (msg == WM_SHOWWINDOW)
            {
                IntPtr hMenu = GetSystemMenu(hwnd, false);
                // GetSystemMenu can return a null handle, and EnableMenuItem is called only when
                // it does not.
                if (hMenu != IntPtr.Zero)
                {
                   EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);
                }
            }
            else if (msg == WM_CLOSE)
            {
                handled = true;
            }
            
            return IntPtr.Zero;
        }

        #region Private methods and properties

        /// <summary>
        /// Class logger; some handlers below fetch their own logger from LogManager instead.
        /// </summary>
        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Display text of the joined H.323 addresses. LoadData writes it on the background thread
        /// and LoadUIWithData reads it inside a dispatcher call that the same load posts.
        /// </summary>
        private string theIPAddress = string.Empty;
        /// <summary>
        /// Device password from the conference service; when it is empty, LoadUIWithData hides the
        /// password rows.
        /// </summary>
        private string devicePassword = string.Empty;

        /// <summary>
        /// Loads the meeting, waits for the meeting status, builds the address text and reads the
        /// device password, then runs the callback. Any exception, including one thrown by the
        /// callback, is logged and swallowed. In that case finishLoading stays false and the next
        /// visibility change tries again.
        /// </summary>
        private void LoadData(string meetingID, Action finishLoadingCallback = null, SydaTia.Models.Response.MeetingWithoutLoginModel meeting = null)
        {
            isLoadingData = true;

            try
            {
                // The model is cached: once Meeting is set, later loads reuse it and neither query
                // the service nor take a new model.
                if (this.Meeting == null)
                {
                    if (meeting == null)
                    {
                        this.Meeting = App.ConferenceService.GetConfByMeetingNumberWithoutLogin(meetingID);
                    }
                    else
                    {
                        this.Meeting = meeting;
                    }
                }

                // This exception is caught below, so a missing meeting only logs an error and
                // leaves the window open for another attempt.
                if (this.Meeting == null)
                {
                    throw new RalbeVikNetworkException();
                }

                MeetingLink = this.Meeting.JoinUrl;

                //get H323Addr
                for (int k = 0; k < 20; k++)
                {
                    if (App.ConferenceService.GetMeetingStatus() == 3)
                            break;
                    System.Threading.Thread.Sleep( 500 );
                }

                List<String> listIP = App.ConferenceService.GetH323Address();
                string theIPDesc = this.TryFindResource("inviteInMeeting_dailDesc2").ToString();
                string orString = this.TryFindResource("orString").ToString();
                string ips = string.Empty;
                int index = 0;
                // Joins the addresses with the localized "or" word between them: for ["a", "b",
                // "c"] the result is "a or b or c", and an empty list gives an empty string.
                foreach (string item in listIP)
                {
                    if (index > 0)
                    {
                        ips = ips + " " + orString + " " + item;
                    }
                    else
                    {
                        ips = item;
                    }
                    index++;
                }
                theIPAddress = ips;

                this.devicePassword = App.ConferenceService.GetH323Password();
                // The room-system tab is offered only when at least one address was returned.
                this.supportRS = !string.IsNullOrEmpty(theIPAddress);

                // The callback runs before finishLoading is set, so a failure inside it leaves the
                // window marked as not loaded.
                if (finishLoadingCallback != null)
                {
                    finishLoadingCallback();
                }
                finishLoading = true;
                isLoadingData = false;
            } catch (Exception ex)
            {
                isLoadingData = false;
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Both flags are volatile because the background load writes them while
        /// Window_IsVisibleChanged and the CurrentTab setter read them on the UI thread.
        /// </summary>
        private volatile bool isLoadingData = false;
        private volatile bool finishLoading = false;
        /// <summary>
        /// Set by LoadData and read by LoadUIWithData to decide whether the room-system tab button
        /// is shown.
        /// </summary>
        private bool supportRS = false;

        /// <summary>
        /// Applies the loaded data to the controls. The null check runs on the calling background
        /// thread and throws into LoadData's catch; all control updates are posted to the
        /// dispatcher.
        /// </summary>
        private void LoadUIWithData()
        {
            if (this.Meeting == null)
            {
                throw new RalbeVikUIBizException(this.TryFindResource("common_connectionFailed").ToString());
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!string.IsNullOrEmpty(this.Meeting.Password))
                {
                    this.lblMeetingPassword.Text = this.TryFindResource("inviteInMeeting_meetingPassword").ToString() + " " + Meeting.Password;
                }

                // Each visible tab button adds 180 to the menu width. With phone and room system
                // both supported and a border of 1 on each side: 180 + 180 + 180 + 2 = 542.
                int firstWidth = 180;
                int phoneLength = firstWidth;
                int roomSysLength = firstWidth;

                bool pstnSupported = Meeting.Pstn;
                int totalWidth = firstWidth;
                int btnPhoneContainerIndex = Grid.GetColumn(btnPhoneContainer);
                // A hidden tab gets a zero-pixel column as well as Collapsed visibility, so the
                // remaining star columns share the menu width.
                if (pstnSupported)
                {
                    totalWidth += phoneLength;
                    this.menuContainerGrid.ColumnDefinitions[btnPhoneContainerIndex].Width = new GridLength(1, GridUnitType.Star);
                    btnPhoneContainer.Visibility = Visibility.Visible;
                    
                }
                else
                {
                    this.menuContainerGrid.ColumnDefinitions[btnPhoneContainerIndex].Width = new GridLength(0, GridUnitType.Pixel);
                    btnPhoneContainer.Visibility = Visibility.Collapsed; 
                }

                int btnRoomSysContainerIndex = Grid.GetColumn(btnRoomSysContainer);
                if (this.supportRS)
                {
                    totalWidth += roomSysLength;
                    this.menuContainerGrid.ColumnDefinitions[btnRoomSysContainerIndex].Width = new GridLength(1, GridUnitType.Star);
                    btnRoomSysContainer.Visibility = Visibility.Visible;
                }
                else
                {
                    this.menuContainerGrid.ColumnDefinitions[btnRoomSysContainerIndex].Width = new GridLength(0, GridUnitType.Pixel);
                    btnRoomSysContainer.Visibility = Visibility.Collapsed;                    
                }

                // Adds the left and right border thickness, rounded to an int, so the borders do
                // not eat into the columns.
                totalWidth += Convert.ToInt32(menuContainer.BorderThickness.Left + menuContainer.BorderThickness.Right);
                this.menuContainer.Width = totalWidth;

                // Rounds the outer corners of whichever button ends up last. With phone only, the
                // phone button gets the right-side corners; with neither phone nor room system,
                // the email button stands alone and gets all four.
                if (pstnSupported && !this.supportRS)
                {
                    this.btnPhone.CornerRadius = new CornerRadius(0, 4, 4, 0);
                }
                else if(!pstnSupported && !this.supportRS)
                {
                    this.btnEmail.CornerRadius = new CornerRadius(4, 4, 4, 4);
                }
                this.txtIPAddress.Text = this.theIPAddress;

                // An empty device password hides both password elements; otherwise the password is
                // shown after a leading space.
                if (string.IsNullOrEmpty(this.devicePassword))
                {
                    this.devicePasswordContainer.Visibility = Visibility.Collapsed;
                    this.txtBlockItemPassword.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.lblDevicePassword.Text = " " + this.devicePassword;                   
                    this.devicePasswordContainer.Visibility = Visibility.Visible;
                    this.txtBlockItemPassword.Visibility = Visibility.Visible;
                }
            }));
        }
        #endregion

        #region Dependence Properties

        /// <summary>
        /// Dependency property that backs MeetingID, with an empty string as its default value.
        /// </summary>
        public static readonly DependencyProperty MeetingIDProperty =
            DependencyProperty.Register("MeetingID", typeof(string), typeof(InviteInMeeting), new PropertyMetadata(""));
        #endregion

        #region properties and events

        /// <summary>
        /// Tabs of the top menu, and the two sub-tabs of the room-system page.
        /// </summary>
        public enum InviteTabEnum { Email, Phone, RoomSystem };
        public enum RoomSystemTabEnum { Incoming, Outgoing };

        /// <summary>
        /// Country entries given to the country combo box; filled only once by InitCountryList.
        /// </summary>
        private List<CountryInfo> countryList = new List<CountryInfo>();

        /// <summary>
        /// Tab colours in ARGB hex: inactiveBrush has the same colour as activeBrush but alpha 00,
        /// so inactive tabs are fully transparent.
        /// </summary>
        private Brush activeBrush = (new BrushConverter().ConvertFrom("#ff279aff")) as Brush;
        private Brush inactiveBrush = (new BrushConverter().ConvertFrom("#00279aff")) as Brush;
        private Brush activeRoomSysBrush = (new BrushConverter().ConvertFrom("#ffffffff")) as Brush;
        private Brush inactiveRoomSysBrush = (new BrushConverter().ConvertFrom("#ffbdbdbd")) as Brush;
        /// <summary>
        /// Button colours: green for an enabled action, grey for a disabled one, and a darker green
        /// while pressed. Red (cancelBtnBGBrush) is used while a call can be cancelled.
        /// </summary>
        private Brush activeBtnFGColorBrush = (new BrushConverter().ConvertFromString("#ffffffff")) as Brush;
        private Brush activeBtnBGColorBrush = (new BrushConverter().ConvertFromString("#ff00BE3C")) as Brush;
        private Brush activeBtnBorderBrush = (new BrushConverter().ConvertFromString("#ff00823C")) as Brush;
        private Brush activeBtnBGClickedBrush = (new BrushConverter().ConvertFromString("#FF00A03C")) as Brush;
        private Brush inactiveBtnFGColorBrush = (new BrushConverter().ConvertFromString("#ff565656")) as Brush;
        private Brush inactiveBtnBGColorBrush = (new BrushConverter().ConvertFromString("#FFDCDCDC")) as Brush;
        private Brush cancelBtnBGBrush = Brushes.Red;

        /// <summary>
        /// Selecting a tab recolours all three tab buttons and indicators, shows only the matching
        /// page, hides both call notifications and resets the copy-success feedback.
        /// </summary>
        private InviteTabEnum _CurrentTab;
        public InviteTabEnum CurrentTab
        {
            get
            {
                return _CurrentTab;
            }

            set
            {
                // A repeated value is skipped only after loading has finished, so the
                // constructor's first assignment still paints the tabs.
                if (value == _CurrentTab && finishLoading)
                {
                    return;
                }
                // Switching tabs hides the phone and device call status areas but does not cancel
                // a call in progress, and the button keeps its Cancel state.
                notificatorContainer.Visibility = Visibility.Collapsed;
                deviceNotificatorContainer.Visibility = Visibility.Collapsed;
                _CurrentTab = value;
                switch (value)
                {
                    case InviteTabEnum.Email:
                        this.btnEmail.Background = activeBrush;
                        this.emailIndicator.Fill = activeBrush;
                        this.btnPhone.Background = inactiveBrush;
                        this.phoneIndicator.Fill = inactiveBrush;
                        this.btnRoomSys.Background = inactiveBrush;
                        this.roomSysIndicator.Fill = inactiveBrush;
                        this.emailContainer.Visibility = Visibility.Visible;
                        this.phoneContainer.Visibility = Visibility.Collapsed;
                        this.RoomSysContainer.Visibility = Visibility.Collapsed;
                        break;
                    case InviteTabEnum.Phone:
                        this.btnEmail.Background = inactiveBrush;
                        this.emailIndicator.Fill = inactiveBrush;
                        this.btnPhone.Background = activeBrush;
                        this.phoneIndicator.Fill = activeBrush;
                        this.btnRoomSys.Background = inactiveBrush;
                        this.roomSysIndicator.Fill = inactiveBrush;
                        this.emailContainer.Visibility = Visibility.Collapsed;
                        this.phoneContainer.Visibility = Visibility.Visible;
                        this.RoomSysContainer.Visibility = Visibility.Collapsed;
                        break;
                    case InviteTabEnum.RoomSystem:
                        this.btnEmail.Background = inactiveBrush;
                        this.emailIndicator.Fill = inactiveBrush;
                        this.btnPhone.Background = inactiveBrush;
                        this.phoneIndicator.Fill = inactiveBrush;
                        this.btnRoomSys.Background = activeBrush;
                        this.roomSysIndicator.Fill = activeBrush;
                        this.emailContainer.Visibility = Visibility.Collapsed;
                        this.phoneContainer.Visibility = Visibility.Collapsed;
                        this.RoomSysContainer.Visibility = Visibility.Visible;
                        break;
                }
                // Any pending copy-success message is dismissed at once; its timer later sets the
                // same visibilities again.
                this.copyURLSuccessContainer.Visibility = Visibility.Collapsed;
                this.copyButtonContainer.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// CLR wrapper over MeetingIDProperty; btnInviteRoomSys_Click parses this value as a
        /// number.
        /// </summary>
        public string MeetingID
        {
            get
            {
                return (string)GetValue(MeetingIDProperty);
            }
            set
            {
                SetValue(MeetingIDProperty, value);
            }
        }
        /// <summary>
        /// The meeting's join URL, set by LoadData; it stays null until a load succeeds, and
        /// btnCopyURL_Click copies it.
        /// </summary>
        public string MeetingLink { get; set; }
        /// <summary>
        /// Cached meeting model; LoadData assigns it at most once.
        /// </summary>
        private SydaTia.Models.Response.MeetingWithoutLoginModel Meeting { get; set; }

        private void btnEmail_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CurrentTab = InviteTabEnum.Email;
        }

        private void btnPhone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CurrentTab = InviteTabEnum.Phone;
        }

        private void btnRoomSys_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CurrentTab = InviteTabEnum.RoomSystem;
        }

        /// <summary>
        /// Hover effect for the email panel: swaps in the active image and colours the description
        /// text, and MouseLeave puts both back.
        /// </summary>
        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            ImageBrush myBrush = new ImageBrush();
            myBrush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/EmailInvite_Active.png"));
            myBrush.Stretch = Stretch.Uniform;
            this.border.Background = myBrush;
            this.txtEmailDesc.Foreground = activeBrush;
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            ImageBrush myBrush = new ImageBrush();
            myBrush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/EmailInvite.png"));
            myBrush.Stretch = Stretch.Uniform;
            this.border.Background = myBrush;
            this.txtEmailDesc.Foreground = new SolidColorBrush(Colors.Black);
        }

        /// <summary>
        /// Unlike CurrentTab, this setter has no equality guard, so every assignment repaints the
        /// sub-tabs.
        /// </summary>
        private RoomSystemTabEnum _CurrentRoomSystemTab;
        public RoomSystemTabEnum CurrentRoomSystemTab
        {
            get
            {
                return _CurrentRoomSystemTab;
            }

            set
            {
                _CurrentRoomSystemTab = value;
                switch (value)
                { 
                    case RoomSystemTabEnum.Incoming:
                        this.incomingTab.Background = activeRoomSysBrush;
                        this.outgoingTab.Background = inactiveRoomSysBrush;
                        this.incomingContainer.Visibility = Visibility.Visible;
                        this.outgoingContainer.Visibility = Visibility.Collapsed;
                        break;
                    case RoomSystemTabEnum.Outgoing:
                        this.incomingTab.Background = inactiveRoomSysBrush;
                        this.outgoingTab.Background = activeRoomSysBrush;
                        this.incomingContainer.Visibility = Visibility.Collapsed;
                        this.outgoingContainer.Visibility = Visibility.Visible;
                        break;
                }
            }        
        }

        private void incomingTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CurrentRoomSystemTab = RoomSystemTabEnum.Incoming;
        }

        private void outgoingTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CurrentRoomSystemTab = RoomSystemTabEnum.Outgoing;
        }

        /// <summary>
        /// Tag is 1 when a check method has enabled the button and 0 otherwise; TryParse leaves 0
        /// for a non-numeric tag. Only enabled buttons get the hover border.
        /// </summary>
        private void btnInvitePhone_MouseEnter(object sender, MouseEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Tag == null)
            {
                return;
            }

            int tag = 0;
            Int32.TryParse(btn.Tag.ToString(), out tag);
            if (tag == 1)
            {
                btn.BorderThickness = new System.Windows.Thickness(2);
                btn.BorderBrush = activeBtnBorderBrush;
            }
            // The hand cursor depends on the text of txtCode having non-blank content, whichever
            // button raised the event.
            if (this.txtCode.Text.Trim().Length > 0)
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            }
        }

        private void btnInvitePhone_MouseLeave(object sender, MouseEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Tag == null)
            {
                return;
            }

            int tag = 0;
            Int32.TryParse(btn.Tag.ToString(), out tag);
            if (tag == 1)
            {
                btn.BorderThickness = new System.Windows.Thickness(0);
                btn.BorderBrush = System.Windows.Media.Brushes.Transparent;
            }
            // The cursor override is cleared on every leave, even when it was never set.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Copies the join URL and shows the success text; clipboard errors are logged and nothing
        /// is shown.
        /// </summary>
        private void btnCopyURL_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetDataObject(MeetingLink);
                this.copySuccessInfo.Text = this.FindResource("inviteInMeeting_copyInviteURLSuccess").ToString();
                RefreshNotification();
            }
            catch (Exception ex)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(ex);
            }
        }

        /// <summary>
        /// Swaps the copy buttons for the success text and starts a new three-second one-shot
        /// timer. Each call creates its own timer, so the earliest pending tick restores the
        /// buttons.
        /// </summary>
        private void RefreshNotification()
        {
            this.copyButtonContainer.Visibility = Visibility.Collapsed;
            this.copyURLSuccessContainer.Visibility = Visibility.Visible;
            System.Windows.Threading.DispatcherTimer t = new System.Windows.Threading.DispatcherTimer();
            t.Tick += new EventHandler(Timer_Tick);
            t.Interval = new TimeSpan(0, 0, 3);
            t.Start();
        }

        /// <summary>
        /// The timer stops itself, which makes every timer fire once.
        /// </summary>
        void Timer_Tick(object sender, EventArgs e)
        {
            this.copyButtonContainer.Visibility = Visibility.Visible;
            this.copyURLSuccessContainer.Visibility = Visibility.Collapsed;
            ((System.Windows.Threading.DispatcherTimer)sender).Stop();
        }

        /// <summary>
        /// Copies the service's invitation template and shows a success message; an empty template
        /// does nothing, and any exception is swallowed without logging.
        /// </summary>
        private void btnCopyInviteInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string content = App.ConferenceService.GetInviteEmailTeamplate();
                if (!string.IsNullOrEmpty(content))
                {
                    Clipboard.SetDataObject(content);
                    this.copySuccessInfo.Text = this.FindResource("inviteInMeeting_copyInviteContentSuccess").ToString();
                    RefreshNotification();
                } 
            }
            catch(Exception)
            {
                // no log
            }
        }

        /// <summary>
        /// Starts an email invitation for the meeting, first as a meeting item in the mail client
        /// through interop, then as a mailto link. A null Meeting throws straight to the caller,
        /// because loading has not succeeded.
        /// </summary>
        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Meeting == null)
            {
                throw new RalbeVikNetworkException();
            }
            string title = App.ConferenceService.GetInviteEmailTitle();
            string content = Meeting.Content;
            // Without a start time, the invitation starts at the current local time.
            DateTime start = Meeting.StartTime == null ? DateTime.Now : Meeting.StartTime.Value.ToLocalTime();
            content = RalbeVikUtil.FormatMeetingContentByLocalTime(content, Meeting.StartTime, true);
            
            // DateTime.MinValue means "no end", and StartOutlookMeeting then leaves End unset.
            // With a start time of 10:00 and a Duration of 45, the end is 10:45.
            var end = DateTime.MinValue;
            if (Meeting.StartTime != null)
            {
                end = start.AddMinutes(Meeting.Duration);
            }
             
            // The meeting item uses the meeting name as its subject, while the mailto fallback
            // uses the service's invitation title.
            string subject = Meeting.ConfName;

            try
            {
                if(!StartOutlookMeeting(subject, content, Meeting.JoinUrl, start, end))
                {
                     // alternative solution without outlook InterOp DLL
                    try
                    {
                        // The fallback has no recipient. Subject and body are percent-encoded so
                        // spaces, ampersands and line breaks survive inside the mailto link.
                        System.Diagnostics.Process.Start(string.Format("mailto:{0}?subject={1}&body={2}", string.Empty,
                                Uri.EscapeDataString(title ?? string.Empty), Uri.EscapeDataString(content))
                            );
                    }
                    catch(Exception ex)
                    {
                        NLog.LogManager.GetCurrentClassLogger().Error(string.Format("Cannot start the default email APP:{0}", ex.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures that escape the fallback's own handler are logged and rethrown as a UI
                // business exception carrying a key string.
                NLog.LogManager.GetCurrentClassLogger().Error(string.Format("Cannot start the default email APP:{0}", ex.Message));
                throw new RalbeVikUIBizException("failedToStartEmailClient");
            }
        }

        /// <summary>
        /// Opens a new meeting item in the mail client through COM interop and displays it. It
        /// returns false when the client's ProgID is not registered or when any step throws, so the
        /// caller can use the mailto fallback.
        /// </summary>
        private bool StartOutlookMeeting(string subject, string body, string location, DateTime start, DateTime end)
        {
            if (Type.GetTypeFromProgID("Outlook.Application") == null)
            {
                return false;
            }

            try
            {
                // The application object is created from a fixed CLSID and cast with "as", so a
                // failed cast leaves null and the next line throws into the catch.
                var OutlookApp = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"))) as Microsoft.Office.Interop.Outlook.Application;
                var appointment = OutlookApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem) as Microsoft.Office.Interop.Outlook.AppointmentItem;

                appointment.Subject = subject;
                appointment.MeetingStatus = Microsoft.Office.Interop.Outlook.OlMeetingStatus.olMeeting;
                appointment.Location = location;

                appointment.Start = start;
                // The MinValue sentinel from the caller leaves the item's own default end time in
                // place.
                if (end != DateTime.MinValue)
                {
                    appointment.End = end;
                }
                appointment.Body = body;
                (appointment as Microsoft.Office.Interop.Outlook._AppointmentItem).Display(false);
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Toggles between placing a phone call-out and cancelling it, and only while the name and
        /// number are valid. isCancel records which action the next click performs; the status
        /// callback also clears it when a call ends.
        /// </summary>
        private void btnInvitePhone_Click(object sender, RoutedEventArgs e)
        {
            if (this.canInviteByPhone)
            {
                if (!isCancel)
                {
                    // Uses the combo box's full country code with the typed number and name; the
                    // outcome arrives through CalloutUserStatusChanged.
                    App.ConferenceService.InviteCallOutUser(countryComboBox.FullCountryCode, this.txtPhoneNum.Text, this.name.Text);
                    this.btnInvitePhone.Background = this.cancelBtnBGBrush;
                    this.btnInvitePhone.Content = this.TryFindResource("appointment_cancel").ToString();
                    this.notificatorContainer.Visibility = Visibility.Visible;
                    this.txtNotificator.Text = this.TryFindResource("inviteInMeeting_phoneCalling").ToString();
                }
                else
                {
                    App.ConferenceService.CancelCallOut();
                    this.btnInvitePhone.Background = this.activeBtnBGColorBrush;
                    this.btnInvitePhone.Content = this.TryFindResource("inviteInMeeting_inviteButton").ToString();
                    this.notificatorContainer.Visibility = Visibility.Collapsed;
                }
                isCancel = !isCancel;
            }
        }

        /// <summary>
        /// Phone and room-system state: isCancel marks a call-out in progress, and the two
        /// can-flags mirror the enabled state set by the check methods.
        /// </summary>
        bool isCancel = false;
        bool canInviteByPhone = false;
        bool canInviteByRoomSys = false;

        /// <summary>
        /// Placeholder handling: the localized hint text is cleared on focus and put back when the
        /// box is left empty.
        /// </summary>
        private void name_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.name.Text == this.FindResource("inviteInMeeting_inviteNameDesc").ToString())
            {
                this.name.Text = "";
            }
        }

        private void name_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.name.Text == "")
            {
                this.name.Text = this.FindResource("inviteInMeeting_inviteNameDesc").ToString();
            }
        }
        
        /// <summary>
        /// Enables the phone Invite button only when the name is neither empty nor the hint text
        /// and the number is not empty. It also sets Tag to 1 or 0 for the hover and press
        /// handlers.
        /// </summary>
        private void checkPhoneInput()
        {
            // TextChanged can be raised while InitializeComponent is still assigning initial text,
            // before this button field is set, so the check returns early then.
            if (this.btnInvitePhone != null)
            {
                if (name.Text != this.FindResource("inviteInMeeting_inviteNameDesc").ToString() && !String.IsNullOrEmpty(name.Text) && !String.IsNullOrEmpty(txtPhoneNum.Text))
                {
                    this.canInviteByPhone = true;
                    this.btnInvitePhone.Tag = 1;
                    this.btnInvitePhone.Foreground = activeBtnFGColorBrush;
                    this.btnInvitePhone.Background = activeBtnBGColorBrush;
                }
                else
                {
                    this.canInviteByPhone = false;
                    this.btnInvitePhone.Tag = 0;
                    this.btnInvitePhone.Foreground = inactiveBtnFGColorBrush;
                    this.btnInvitePhone.Background = inactiveBtnBGColorBrush;
                }
            }
        }

        private void name_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.checkPhoneInput();
        }

        private void txtPhoneNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.checkPhoneInput();
        }

        /// <summary>
        /// Re-checks the room-system button; checkRoomSysInput reads txtCode whichever box raised
        /// the event.
        /// </summary>
        private void textBox2_TextChanged(object sender, TextChangedEventArgs e)
        {
            checkRoomSysInput();
        }

        /// <summary>
        /// Enables the pairing-code button for any non-empty code, whitespace included, and sets
        /// the Tag flag used by the hover and press handlers.
        /// </summary>
        private void checkRoomSysInput()
        {
            if (this.btnInviteRoomSys != null)
            {
                if (!String.IsNullOrEmpty(txtCode.Text))
                {
                    this.canInviteByRoomSys = true;
                    this.btnInviteRoomSys.Tag = 1;
                    this.btnInviteRoomSys.Foreground = activeBtnFGColorBrush;
                    this.btnInviteRoomSys.Background = activeBtnBGColorBrush;
                }
                else
                {
                    this.canInviteByRoomSys = false;
                    this.btnInviteRoomSys.Tag = 0;
                    this.btnInviteRoomSys.Foreground = inactiveBtnFGColorBrush;
                    this.btnInviteRoomSys.Background = inactiveBtnBGColorBrush;
                }
            }
        }

        /// <summary>
        /// Sends the pairing code for this meeting; the result comes back through
        /// ParseH323Callback. ulong.Parse throws if MeetingID is not a plain non-negative number
        /// that fits in 64 bits.
        /// </summary>
        private void btnInviteRoomSys_Click(object sender, RoutedEventArgs e)
        {
            if (this.canInviteByRoomSys)
            {
                App.ConferenceService.SendMeetingParingCode(ulong.Parse(this.MeetingID), this.txtCode.Text);
            }
        }

        /// <summary>
        /// Same placeholder pattern as the name box, using the IP/E.164 hint text.
        /// </summary>
        private void txtIpAddr_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.txtIpAddr.Text == this.FindResource("inviteInMeeting_ipOre164").ToString())
            {
                this.txtIpAddr.Text = "";
            }
        }

        private void txtIpAddr_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.txtIpAddr.Text == "")
            {
                this.txtIpAddr.Text = this.FindResource("inviteInMeeting_ipOre164").ToString();
            }
        }

        /// <summary>
        /// Enables the Call button when the address box holds something other than empty text or
        /// the hint.
        /// </summary>
        private void checkCallInput()
        {
            if (this.btnCall != null)
            {
                if (this.txtIpAddr.Text != this.FindResource("inviteInMeeting_ipOre164").ToString() && !String.IsNullOrEmpty(txtIpAddr.Text))
                {
                    this.canCall = true;
                    this.btnCall.Tag = 1;
                    this.btnCall.Foreground = activeBtnFGColorBrush;
                    this.btnCall.Background = activeBtnBGColorBrush;
                }
                else
                {
                    this.canCall = false;
                    this.btnCall.Tag = 0;
                    this.btnCall.Foreground = inactiveBtnFGColorBrush;
                    this.btnCall.Background = inactiveBtnBGColorBrush;
                }
            }
        }

        private void txtIpAddr_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.checkCallInput();
        }

        /// <summary>
        /// The four checkbox handlers keep exactly one of SIP and H.323 checked. Checking one
        /// unchecks the other, and unchecking one checks the other; the null checks cover events
        /// raised during InitializeComponent.
        /// </summary>
        private void cbxSIP_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbxH323 != null)
            {
                this.cbxH323.IsChecked = false;
            }
        }

        private void cbxH323_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbxSIP != null)
            {
                this.cbxSIP.IsChecked = false;
            }
        }

        private void cbxH323_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.cbxSIP != null)
            {
                this.cbxSIP.IsChecked = true;
            }
        }

        private void cbxSIP_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.cbxH323 != null)
            {
                this.cbxH323.IsChecked = true;
            }
        }

        /// <summary>
        /// isCancelDeviceCall marks an outgoing device call that the next click on Call will
        /// cancel; canCall mirrors checkCallInput.
        /// </summary>
        bool isCancelDeviceCall = false;
        bool canCall = false;

        /// <summary>
        /// Toggles between starting and cancelling a device call. Both branches require canCall, so
        /// clearing the address box while a call is running makes the button do nothing until text
        /// is entered again.
        /// </summary>
        private void btnCall_Click(object sender, RoutedEventArgs e)
        {
            if (canCall && isCancelDeviceCall)
            {
                App.ConferenceService.CancelCallOutH323();
                this.btnCall.Background = this.activeBtnBGColorBrush;
                this.btnCall.Content = this.TryFindResource("inviteInMeeting_outgoingCallButton").ToString();
                this.deviceNotificatorContainer.Visibility = Visibility.Collapsed;
                isCancelDeviceCall = false;
            }
            else if (canCall)
            {
                // The call type is H.323 when its checkbox is checked and SIP otherwise; progress
                // arrives through CalloutStatusNotifyCallback.
                App.ConferenceService.CallOutH323(this.txtIpAddr.Text, this.cbxH323.IsChecked == true ? (int)ServiceLogic.CallDeviceTypeEnum.H323 : (int)ServiceLogic.CallDeviceTypeEnum.SIP);
                this.btnCall.Background = this.cancelBtnBGBrush;
                this.btnCall.Content = this.TryFindResource("appointment_cancel").ToString();
                this.deviceNotificatorContainer.Visibility = Visibility.Visible;
                this.txtDeviceCallNotificator.Text = this.TryFindResource("inviteInMeeting_phoneCalling").ToString();
                isCancelDeviceCall = true;
            }
        }

        /// <summary>
        /// Unless ForceClose is set, the close is cancelled and the window is only hidden, so the
        /// instance and its callback registration live on. A forced close unregisters the window
        /// from CallbackRegister.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!ForceClose)
            {
                if (this.Visibility == Visibility.Visible)
                {
                    this.Hide();
                }
                e.Cancel = true;
            }
            else
            {
                CallbackRegister.Instance.UnRegister(this);
            }
        }

        /// <summary>
        /// Pressed look for enabled buttons (Tag 1); btn_MouseUp puts back the normal green.
        /// </summary>
        private void btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Tag == null)
            {
                return;
            }

            int tag = 0;
            Int32.TryParse(btn.Tag.ToString(), out tag);
            if (tag == 1)
            {
                btn.Background = this.activeBtnBGClickedBrush;
            }
        }

        private void btn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Tag == null)
            {
                return;
            }

            int tag = 0;
            Int32.TryParse(btn.Tag.ToString(), out tag);
            if (tag == 1)
            {
                btn.Background = this.activeBtnBGColorBrush;
            }
        }

        /// <summary>
        /// Registers for service callbacks once the window has loaded; Window_Closing undoes this
        /// only on a forced close.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CallbackRegister.Instance.Register(this);
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both flags are checked so that a load already running, from the constructor's task
            // or an earlier show, is not started twice. Like the constructor, this runs LoadData
            // off the UI thread.
            if (this.Visibility == Visibility.Visible && !finishLoading && !isLoadingData)
            {
                // Set on the UI thread before the task is queued, so a quick second visibility
                // change cannot queue another load before LoadData sets the flag itself.
                isLoadingData = true;
                System.Threading.Tasks.Task.Factory.StartNew(mid =>
                {
                    LoadData(mid as string, LoadUIWithData);
                }, MeetingID);
            }
        }
        #endregion
    }
}
