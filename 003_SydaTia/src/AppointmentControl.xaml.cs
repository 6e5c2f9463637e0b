/*
 * Drives a WPF form for booking a new meeting or editing an existing one, and ControlStatus
 * switches between the two modes. Init resets the form for a new booking. It picks the next whole
 * hour with a one-hour duration, loads the month's meetings in a background task to mark dates on
 * meetingCalendar, and refreshes the room list from App.ConferenceService. Date, time and duration
 * changes all lead to UpdateAvailableRooms, which keeps RoomsCapacityList and the availableParties
 * items index-aligned. okBtn_Click validates the form into ConfInfo and calls the reservation or
 * modify service for the account type. It then passes the result to the MainWindow held in Tag for
 * the invitation step. A background thread keeps the time-zone label current for as long as the
 * process runs.
 */
using SydaTia.Controls;
using SydaTia.Models.Response;
using SydaTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace SydaTia
{
    /// <summary>
    /// AppointmentControl: select room, select date, fill topic and import, click ok to create appointment
    /// </summary>
    public partial class AppointmentControl : UserControl, IControlBase
    {
        /// <summary>
        /// The AddNew default only sets the stored value. The button text and layout change only
        /// when the ControlStatus setter runs.
        /// </summary>
        public static readonly DependencyProperty ControlStatusProperty =
            DependencyProperty.Register("ControlStatus", typeof(AppointmentControlStatus), typeof(AppointmentControl),
            new PropertyMetadata(AppointmentControlStatus.AddNew));

        #region prop
        public enum AppointmentControlStatus
        {
            AddNew,
            Edit,
        };

        public AppointmentControlStatus ControlStatus
        {
            get { return (AppointmentControlStatus)GetValue(ControlStatusProperty); }
            set
            {
                // SetValue comes before the switch because setEnabled reads ControlStatus to
                // choose which parties selector to show. The switch runs only on assignment
                // through this property, not through SetValue or a binding.
                SetValue(ControlStatusProperty, value);

                switch (value)
                {
                    case AppointmentControlStatus.AddNew:
                        okBtn.Content = FindResource("appointment_OK").ToString();
                        hostPassword.IsChecked = false;
                        // The handler ignores its arguments, so calling it with nulls just syncs
                        // txtHostPassword's visibility with the now cleared check box.
                        hostPassword_Checked(null, null);
                        setEnabled(true);
                        break;
                    case AppointmentControlStatus.Edit:
                        setEnabled(false);
                        okBtn.Content = FindResource("appointment_update").ToString();
                        break;
                    default:
                        break;
                }
            }
        }

        public static readonly DependencyProperty SelectedMeetingRoomProperty = DependencyProperty.Register("SelectedMeetingRoom", typeof(MeetingRoom),
           typeof(AppointmentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty confInfoProperty = DependencyProperty.Register("ConfInfo", 
            typeof(AppointmentDetails), typeof(AppointmentControl), new PropertyMetadata(new AppointmentDetails() ));

        public AppointmentDetails ConfInfo
        {
            get
            {
                return (AppointmentDetails)GetValue(confInfoProperty);
            }
            set 
            {
                // The old value is read before SetValue so the change notification can carry both
                // the old and the new object.
                AppointmentDetails orignal = this.ConfInfo;
                // An empty topic is filled on the passed object itself, so the caller's
                // AppointmentDetails also gets the default name: App.NickName followed by the
                // appointment_defaultMeetingName resource.
                if (string.IsNullOrEmpty(value.ConfName))
                    value.ConfName = App.NickName + FindResource("appointment_defaultMeetingName");
                SetValue(confInfoProperty, value);
                OnPropertyChanged(new DependencyPropertyChangedEventArgs(confInfoProperty, orignal, value));
            }
        }

        public static readonly DependencyProperty SelectedDateProperty =
             DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(AppointmentControl), new PropertyMetadata(DateTime.Now));

        public DateTime SelectedDate
        {
            get
            {
                return (DateTime)GetValue(SelectedDateProperty);
            }
            set
            {
                DateTime orignal = this.SelectedDate;

                SetValue(SelectedDateProperty, value);
                OnPropertyChanged(new DependencyPropertyChangedEventArgs(SelectedDateProperty, orignal, value));
                // Every assignment, including the one in SetAppointmentInfo, also moves datePicker
                // to the new value.
                datePicker.SetDate(value);
            }
        }
        #endregion

        /// <summary>
        /// Step of the minute selector. With four items the choices are 0, 15, 30 and 45.
        /// </summary>
        private const int kMinuteStep = 15;

        /// <summary>
        /// Start time of the meeting loaded by SetAppointmentInfo. A failed edit in okBtn_Click
        /// puts timeInput back to it.
        /// </summary>
        DateTime meetingStartTime = new DateTime();
        /// <summary>
        /// Rebuilt by each UpdateAvailableRooms call. Entry i describes item i of availableParties,
        /// and okBtn_Click relies on that pairing.
        /// </summary>
        List<RoomCapacityModel> RoomsCapacityList;

        public static string MeetingTheme = null;

        public AppointmentControl()
        {
            BizDebugger.Instance.Debug("Start init AppointmentControl");

            InitializeComponent();

            // Called after InitializeComponent because the watcher thread writes to timeZoneInfo,
            // which must exist by then.
            AutoRefreshTimeZone();

            //Initialize Hour selector
            for(int hour = 0; hour<24; hour++)
            {
                // Duration hours offered are 0 through 23.
                hourInput.AddItem(hour);
            }
            //Initialize Min selector
            for (int i = 0; i < 4; i++)
            {
                minuteInput.AddItem(i * kMinuteStep);
            }

            // Typed text is filtered by the preview handlers, but pasting bypasses them.
            // PasteHandler therefore applies a letters-and-digits rule to clipboard text.
            DataObject.AddPastingHandler(txtHostPassword, new DataObjectPastingEventHandler(PasteHandler));
        }

        /// <summary>
        /// Initialize the page after creating meeting
        /// </summary>
        public void Init()
        {
            var debugger = new BizDebugger("AppointmentControl.Init");
            // ignoreInit turns one Init call into a no-op. The reset is skipped, the cycle check
            // box is locked, and the flag is cleared so the next call resets again.
            if (!ignoreInit)
            {
                cbxIsCycle.IsEnabled = true;
               if (App.AccountType == AccountType.Sharing)
               {
                    cbxIsCycle.Visibility = System.Windows.Visibility.Collapsed;
                    meetingInfoContainer.Visibility = System.Windows.Visibility.Visible;
                }
                else if (App.AccountType == ViewModels.AccountType.Exclusive)
                {
                    meetingInfoContainer.Visibility = System.Windows.Visibility.Visible;
                }
                debugger.Debug("Finished the 1st step");
                // Assigning through the property runs its setter, which restores the OK text,
                // clears the host password choice and re-enables the add-mode layout.
                ControlStatus = AppointmentControlStatus.AddNew;
                // A fresh ConfInfo goes through the setter, so its empty topic receives the
                // nickname-based default name.
                ConfInfo = new ViewModels.AppointmentDetails();

                if (App.AccountType == AccountType.Sharing)
                {
                    partisContainer.Visibility = Visibility.Visible;

                    // Avoid to reload room capacity everytime.
                    if (inputPartis.numberList.Items.Count == 0)
                    {
                        // Runs on a pool thread so the service call stays off the UI thread. Each
                        // party count is posted back through the Dispatcher because the combo box
                        // may only be touched on the UI thread.
                        Action<object> delFillPartisAction = (theControl) =>
                        {
                            NumberComboBoxControl comboxControl = theControl as NumberComboBoxControl;
                            RoomNumParties responseModel = App.ConferenceService.GetRoomNumParties();
                            // A null response, null list or empty list adds nothing. The combo box
                            // then stays empty, so the next Init tries the load again.
                            if (responseModel != null && responseModel.NumParties != null && responseModel.NumParties.Any())
                            {
                                Action<int> actionFillParties = (parties) =>
                                {
                                    if (comboxControl != null)
                                    {
                                        comboxControl.AddItem(parties, parties);
                                    }
                                };
                                foreach (int parties in responseModel.NumParties)
                                {
                                    this.Dispatcher.BeginInvoke(actionFillParties, parties);
                                }
                            }
                        };
                        inputPartis.SelectItemIndex(0);

                        System.Threading.Tasks.Task.Factory.StartNew(delFillPartisAction, inputPartis);
                    }
                }
                else
                {
                    partisContainer.Visibility = Visibility.Collapsed;
                }
                debugger.Debug("Finished room list loading");
                meetingCalendar.SetSelectedDateByOtherEvent(DateTime.Now,false);
                debugger.Debug("Finished SetSelectedDateByOtherEvent");
                // Returns at once. The calendar marks appear later, when the background query
                // finishes and posts back to the UI thread.
                GetMeetingList(meetingCalendar.SelectedDate);
                debugger.Debug("Finished GetMeetingList");
                datePicker.SetDate(meetingCalendar.SelectedDate);
                debugger.Debug("Finished SetDate");

                DateTime nextHour;
                DateTime startTime;
                nextHour = DateTime.Now.AddHours(1);
                // Start defaults to the next whole hour. At 14:37, nextHour is 15:37 and startTime
                // is 15:00. At 23:37, AddHours rolls into the next day, giving 00:00 of that day.
                startTime = new DateTime(nextHour.Year, nextHour.Month, nextHour.Day, nextHour.Hour, 0, 0);
                timeInput.SetTime(startTime);
                // Default duration is 1 h 0 min.
                hourInput.SetNumber(1);
                minuteInput.SetNumber(0);
                scrollView.ScrollToTop();
                // Done last so the room query uses the start time and duration set just above.
                UpdateAvailableRooms();
            }
            else
            {
                cbxIsCycle.IsEnabled = false;
                ignoreInit = false;
            }
            debugger.Debug("Finished All");
        }

        private delegate void DelegateSetNewestTimeZone();
        private void RefreshTimeZone()
        {
            TimeZoneInfo.ClearCachedData();
            // ClearCachedData makes TimeZoneInfo.Local re-read the system setting. The label is
            // StandardName plus DisplayName cut after its first ')'. A display name like
            // "(UTC+01:00) City" keeps "(UTC+01:00)", which the Replace turns into "(GMT+01:00)".
            // Without a ')', IndexOf gives -1, the cut is empty, and only StandardName and a space
            // remain.
            string tz = TimeZoneInfo.Local.StandardName + " " + TimeZoneInfo.Local.DisplayName.Substring(0, TimeZoneInfo.Local.DisplayName.IndexOf(')') + 1);
            tz = tz.Replace("UTC", "GMT");
            timeZoneInfo.Text = tz;
        }
        /// <summary>
        /// start a thread to auto  refresh time zone
        /// </summary>
        private void AutoRefreshTimeZone()
        {
            // The loop never ends. Because IsBackground is set below, the thread does not keep the
            // process alive at exit.
            Thread refreshTimeZoneThread = new Thread(new ThreadStart(()=> 
            {
                while (true)
                {
                    // Invoke is synchronous and queued at SystemIdle priority. Each pass waits
                    // until the UI thread has nothing else to do, then the thread sleeps a second.
                    // The label is built the same way as in RefreshTimeZone.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new DelegateSetNewestTimeZone(
                    delegate { 
                        TimeZoneInfo.ClearCachedData();
                        string tz = TimeZoneInfo.Local.StandardName + " " + TimeZoneInfo.Local.DisplayName.Substring(0, TimeZoneInfo.Local.DisplayName.IndexOf(')') + 1);
                        tz = tz.Replace("UTC", "GMT");
                        // Writing only on change avoids touching the label every second.
                        if (tz != timeZoneInfo.Text)
                        {
                            timeZoneInfo.Text = tz;
                        }
                    }));
                    Thread.Sleep(1000);
                }
            }));
            refreshTimeZoneThread.Name = "TimeZoneWatcherThread";
            refreshTimeZoneThread.IsBackground = true;
            refreshTimeZoneThread.Start();
        }

        /// <summary>
        /// Gets meeting list of the given date
        /// </summary>
        /// <param name="date">the  date user selected in date selector</param>
        /// <param name="clearTimePicker">whether or not to clear the UTC picker</param>
        private void GetMeetingList(DateTime date, bool clearTimePicker = true)
        {
            // Queries a whole month for the current user, then marks each date that has at least
            // one meeting. Meetings on the 3rd at 09:00 and 14:00 plus one on the 10th give two
            // marked dates.
            Action get_Meeting_List = () =>
            {
                //Gets meeting list of the selected date
                var appointList = GetAppointmentListForCurrentUser(date);

                //Refresh calendar
                this.Dispatcher.BeginInvoke(new Action<List<Appointment>>((appointsForCalender) =>
                {
                    var appointDates = from a in appointsForCalender group a by a.StartTime.Date;
                    meetingCalendar.AppointmentDates = new System.Collections.ObjectModel.ObservableCollection<DateTime>(
                        from g in appointDates select g.Key);
                }), appointList);
            };
            System.Threading.Tasks.Task.Factory.StartNew(get_Meeting_List);
        }

        /// <summary>
        /// Reset settings on right panel including:
        /// Topic, start time , duration, HostChoice, AttendeeChoice, allow or not join before host, etc.
        /// </summary>
        private void ResetDetailsUI()
        {
            // Every reset, including the one after each OK click, sets the invitation choice back
            // to the email client.
            this.useEmailClient.IsChecked = true;
            scrollView.ScrollToTop();
            invitationExpander.IsExpanded = true;
            meetingExpander.IsExpanded = true;
            videoExpander.IsExpanded = true;
            // Passes the current moment as datePicker's start date on each reset.
            this.datePicker.SetStartDate(DateTime.Now);
        }

        private void meetingCalendar_SelectedDateChanged(DateTime selectedDate)
        {
            // Tag must hold the MainWindow. The loading box stays up around the synchronous room
            // query, while GetMeetingList finishes later in the background.
            MainWindow parent = Tag as MainWindow;
            parent.ShowLoadingBox();

            GetMeetingList(meetingCalendar.SelectedDate, true);
           
            DateTime selectValue = selectedDate;
            // A selected moment not later than now is replaced by the next whole hour, as in Init.
            // A later moment is used as it stands. The duration is then reset to 1 h 0 min before
            // the room list is refreshed.
            if (selectValue <= DateTime.Now)
            {
                DateTime now = DateTime.Now.AddHours(1);
                selectValue = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
            }
            SelectedDate = selectValue;
            timeInput.SetTime(selectValue);
            hourInput.SetNumber(1);
            minuteInput.SetNumber(0);
            ResetDetailsUI();
            UpdateAvailableRooms();
            parent.HideLoadingBox();
        }

        /// <summary>
        /// Triggered when year or month changed from pop-up calendar UI control.
        /// </summary>
        private void meetingCalendar_CalendarDateChanged()
        {
            // Same flow as meetingCalendar_SelectedDateChanged, but the date is read back from
            // meetingCalendar because this event carries none.
            MainWindow parent = Tag as MainWindow;
            parent.ShowLoadingBox();
           
            GetMeetingList(meetingCalendar.SelectedDate, true);
            DateTime selectValue = meetingCalendar.SelectedDate;
            if (selectValue <= DateTime.Now)
            {
                DateTime now = DateTime.Now.AddHours(1);
                selectValue = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
            }
            SelectedDate = selectValue;
            timeInput.SetTime(selectValue);
            hourInput.SetNumber(1);
            minuteInput.SetNumber(0);
            ResetDetailsUI();
            UpdateAvailableRooms();
            parent.HideLoadingBox();
        }

        private void meetingCalendar_CalendarDateChangedByOther()
        {
            
        }

        /// <summary>
        /// Called when reservation button is clicked.
        /// </summary>
        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only the reservation calls fill errorStatus. For edits it stays empty and is not
            // read.
            string errorStatus = "";
            // Tag must hold the MainWindow. All checks below run before ShowLoadingBox, so an
            // early return or the host-key exception leaves no loading box open.
            MainWindow parent = Tag as MainWindow;
            
            //Topic cannot be empty
            if (string.IsNullOrEmpty(txtTopic.Text))
            {
                parent.ShowMessageBox(FindResource("appointment_emptyTopic").ToString(), "");
                return;
            }

            //Start time
            ConfInfo.StartTime = timeInput.SelectedTime;
            //Duration
            int minutes = hourInput.SelectedNumber * 60 + minuteInput.SelectedNumber;
            // Duration is hours times 60 plus minutes. 1 h and 30 min give 90, so a 15:00 start
            // ends at 16:30. 0 h and 0 min make EndTime equal StartTime.
            ConfInfo.EndTime = ConfInfo.StartTime.Add(TimeSpan.FromMinutes(minutes));
            // Compared with the clock at click time, so a start chosen earlier that has since
            // passed is refused.
            if (ConfInfo.StartTime < DateTime.Now)
            {
                parent.ShowMessageBox(FindResource("appointment_pastBlock").ToString(), "");
                return;
            }
            // Placed after both times are set because it reads ConfInfo.Duration rather than the
            // selectors.
            if (ConfInfo.Duration.TotalMinutes == 0)
            {
                parent.ShowMessageBox(FindResource("appointment_invalidDuration").ToString(), "");
                return;
            }

            // An empty host key is accepted. A non-empty key shorter than six characters stops the
            // click by throwing instead of showing a message box.
            if (!string.IsNullOrEmpty(ConfInfo.HostKey) && ConfInfo.HostKey.Length < 6)
            {
                throw new RalbeVikUIBizException(TryFindResource("InvalidMeetingPassword").ToString());
            }

            // Video and join-before-host choices of the form.
            ConfInfo.OptionVideoHost = hostChecked.IsChecked == true ? (int)OptionVideoHostStatus.Yes : (int)OptionVideoHostStatus.No;
            ConfInfo.OptionVideoParticipants = attendeeChecked.IsChecked == true ? (int)OptionVideoParticipantsStatus.Yes : (int)OptionVideoParticipantsStatus.No;
            ConfInfo.OptionJbh = optionJbh.IsChecked == true ? (int)OptionJbhStatus.Yes : (int)OptionJbhStatus.No;

            BizDebugger debugger = new BizDebugger();

            parent.ShowLoadingBox();
            bool success = false;
            string tmpMeetingNumber = "";
            // AddNew reserves through the service for the account type and receives the new
            // meeting number. Edit modifies the meeting and reuses the number already in ConfInfo.
            // Any other account type leaves success false.
            switch (ControlStatus)
            {
                case AppointmentControlStatus.AddNew:
                    if (App.AccountType == AccountType.Sharing)
                    {
                        // availableParties and RoomsCapacityList are filled in the same loop, so
                        // the selected index maps one-to-one to a capacity entry. With no room
                        // selected, success stays false and the reservation error is shown.
                        if (availableParties.SelectedIndex >= 0)
                        {
                            ConfInfo.ConfNumParties = RoomsCapacityList[availableParties.SelectedIndex].Parties;
                            // tmpMeetingNumber receives the new meeting number used for the
                            // invitation. errorStatus is read only when the call fails.
                            success = App.ConferenceService.ShareUserConfReservation(ConfInfo, ref tmpMeetingNumber, out errorStatus);
                        }
                    }
                    else if (App.AccountType == AccountType.Exclusive)
                    {
                        // Exclusive accounts reserve without a room choice, so availableParties is
                        // not read.
                        success = App.ConferenceService.ConfReservation(ConfInfo, ref tmpMeetingNumber, out errorStatus);
                    }
                    break;
                case AppointmentControlStatus.Edit:
                    tmpMeetingNumber = ConfInfo.MeetingNumber;
                    if (App.AccountType == AccountType.Sharing)
                    {
                        success = App.ConferenceService.ShareconfModify(ConfInfo);
                    }
                    else if (App.AccountType == AccountType.Exclusive)
                    {
                        success = App.ConferenceService.ConfModify(ConfInfo);
                    }
                    break;
                default:
                    break;
            }
            debugger.Debug("---okBtn_Click--- Finished call ConfReservation API" );

            if (success)
            {
                // These values are set on the MainWindow before InvitationType and ShowInviteBox,
                // whichever invitation path follows.
                parent.InviteMeetingNumber = tmpMeetingNumber;
                parent.InviteMeetingName = txtTopic.Text;
                parent.InviteMeetingStartTime = ConfInfo.StartTime;
                parent.InviteMeetingDuration = (int)ConfInfo.Duration.TotalMinutes;

                if (useText.IsChecked.Value) //Show control to copy/send SMS
                {
                    parent.InvitationType = InvitationType.TextOnly;
                    parent.ShowInviteBox();
                }
                else if (useEmailClient.IsChecked.Value) //Start 3rd email client
                {
                    // InvitationType is assigned while IsStartMail is true, and the flag is
                    // cleared right after. No invite box is shown on this path.
                    parent.IsStartMail = true;
                    parent.InvitationType = InvitationType.Mail;
                    parent.IsStartMail = false;
                }
                else //Just copy info
                {
                    parent.InvitationType = InvitationType.CopyOnly;
                    parent.ShowInviteBox();
                }

                debugger.Debug("---okBtn_Click--- Finished start the 3rd library");

                switch (ControlStatus)
                {
                    // A new booking resets the form for the next one. An edit returns to the My
                    // Meetings view and reloads it.
                    case AppointmentControlStatus.AddNew:
                        Init();
                        break;
                    case AppointmentControlStatus.Edit:
                        SwitchToMyMeetingsTab();
                        UpdateMyMeetingsTab();
                        break;
                    default:
                        break;
                }
                debugger.Debug("---okBtn_Click--- Finished init()");
            }
            else
            {
                switch (ControlStatus)
                {
                    case AppointmentControlStatus.AddNew:
                        // An errorStatus of "202" shows the "already exists" message, whatever the
                        // account type.
                        if (errorStatus.Equals("202"))
                        {
                            parent.ShowMessageBox(FindResource("appointment_haveExisted").ToString(), "");
                        }
                        else if (App.AccountType == AccountType.Exclusive)
                        {
                            parent.ShowMessageBox(FindResource("appointment_reserveFailed").ToString(), "");
                        }
                        else
                        {
                            parent.ShowMessageBox(FindResource("ReserveRoomError").ToString(), FindResource("ReserveRoomErrorDescription").ToString());
                        }
                        break;
                    case AppointmentControlStatus.Edit:
                        parent.ShowMessageBox(FindResource("appointment_modifyFailed").ToString(), "");
                        // Puts the start time picker back to the value loaded by
                        // SetAppointmentInfo.
                        timeInput.SetTime(meetingStartTime);
                        break;
                    default:
                        parent.ShowMessageBox(FindResource("common_failed").ToString(), "");
                        break;
                }
            }
            debugger.Debug("---okBtn_Click--- start ResetDetailsUI");
            // Runs after both success and failure.
            ResetDetailsUI();
            debugger.Debug("---okBtn_Click--- Finished ResetDetailsUI");
            parent.HideLoadingBox();
        }

    
        //Update room list when date/time/topic changed to update room availablity for "my meetings" tab
        private void timeInput_SelectedTimeChanged(DateTime selectedTime)
        {
            // Each time, hour or duration change queries the service again for the rooms free in
            // the new window.
            UpdateAvailableRooms();
        }

        private void hourInput_SelectedNumberChanged(int selectedNumber)
        {
            UpdateAvailableRooms();
        }

        /// <summary>
        /// When true, the next Init call skips its reset and sets this back to false.
        /// </summary>
        public bool ignoreInit { get; set; }

        /// <summary>
        /// Gets all reservations for the room on the selected date.
        /// </summary>
        /// <param name="roomId">Room ID</param>
        /// <returns></returns>
        private List<Appointment> GetAppointmentsOfRoom(string roomId)
        {
            var resultList = new List<Appointment>();
            // Uses the calendar's selected date, not a parameter. EndTime is the start plus the
            // duration in minutes, so 09:00 with 45 gives 09:45.
            var roomConfs = App.ConferenceService.GetRoomConfs(roomId, meetingCalendar.SelectedDate.Date);
            foreach (var conf in roomConfs)
            {
                Appointment newInfo = new Appointment
                {
                    StartTime = conf.StartTime,
                    EndTime = conf.StartTime.AddMinutes(conf.Duration),
                    ConfName = conf.ConfName,
                };
                resultList.Add(newInfo);
            }
            return resultList;
        }
        private void hostPassword_Checked(object sender, RoutedEventArgs e)
        {
            // Visibility follows the check box state. The handler reads no arguments, which is why
            // other methods call it with nulls.
            txtHostPassword.Visibility = hostPassword.IsChecked.Value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        private void hostPassword_Unchecked(object sender, RoutedEventArgs e)
        {
            txtHostPassword.Visibility = hostPassword.IsChecked.Value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            // Unchecking also clears the typed password.
            txtHostPassword.Text = "";
        }

        /// <summary>
        /// Gets all meetings of the current user.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private List<Appointment> GetAppointmentListForCurrentUser(DateTime date)
        {
            List<Appointment> resultList = new List<Appointment>();
            // The time of day in date is ignored. For a 30-day month the range runs from day 1 at
            // 00:00:00 to day 30 at 23:59:59.
            var startDate = new DateTime(date.Year, date.Month, 1);
            var endDate = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), 23, 59, 59);

            var meetings = App.ConferenceService.GetConfsByLoginNameAndTime(startDate, endDate);

            foreach (var meeting in meetings)
            {
                // Each result becomes an Appointment whose EndTime is StartTime plus Duration
                // minutes. The token and user fields are copied along with it.
                Appointment itemInfo = new Appointment
                {
                    StartTime = meeting.StartTime,
                    EndTime = meeting.StartTime.AddMinutes(meeting.Duration),
                    MeetingNumber = meeting.MeetingNumber,
                    ConfName = meeting.ConfName,
                    HostName = meeting.HostName,
                    TToken = meeting.TToken,
                    TUserID = meeting.TUserID
                };
                resultList.Add(itemInfo);
            }
            return resultList;
        }
        private void cbxIsCycle_Checked(object sender, RoutedEventArgs e)
        {
            // Shows the cycle tip while the recurring option is checked and hides it when
            // unchecked.
            cycleMeetingTip.Visibility = System.Windows.Visibility.Visible;
        }

        private void cbxIsCycle_Unchecked(object sender, RoutedEventArgs e)
        {
            cycleMeetingTip.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Used to fill in ConfInfo when editing a meeting, called by MainWindow.
        /// </summary>
        public void SetAppointmentInfo(AppointmentDetails appointmentInfo, int seatNum = 0, string roomName = null)
        {
            // Edit status is set first. Its setter hides the calendar, shows the cancel button
            // and, for Sharing accounts, locks the time and parties inputs.
            ControlStatus = AppointmentControlStatus.Edit;
            if (App.AccountType == AccountType.Exclusive)
            {
                GetAppointmentListForCurrentUser(meetingCalendar.SelectedDate);
            }
            // Through the setter, an empty topic in appointmentInfo is filled with the default
            // name.
            ConfInfo = appointmentInfo;
            meetingStartTime = appointmentInfo.StartTime;
            if (App.AccountType == AccountType.Sharing)
            {
                cbxIsCycle.Visibility = System.Windows.Visibility.Collapsed;
            }
            meetingInfoContainer.Visibility = System.Windows.Visibility.Visible;

            // The password check box reflects whether a host key exists. The direct handler call
            // then syncs txtHostPassword's visibility.
            hostPassword.IsChecked = !string.IsNullOrEmpty(ConfInfo.HostKey);
            cbxIsCycle.IsChecked = appointmentInfo.IsCycle;
            hostPassword_Checked(null, null);
            // Checking one radio button of a group unchecks the other.
            (ConfInfo.OptionVideoHost == (int)OptionVideoHostStatus.Yes ? hostChecked : hostUnchecked).IsChecked = true;
            (ConfInfo.OptionVideoParticipants == (int)OptionVideoParticipantsStatus.Yes ? attendeeChecked : attendeeUnchecked).IsChecked = true;
            optionJbh.IsChecked = ConfInfo.OptionJbh == (int)OptionJbhStatus.Yes;

            //Time
            SelectedDate = appointmentInfo.StartTime;
            timeInput.SetTime(appointmentInfo.StartTime);
            // The stored duration is split into its hour and minute components, so 1 h 30 min sets
            // 1 and 30.
            hourInput.SetNumber(appointmentInfo.Duration.Hours);
            // Note : only integer can show properly.
            minuteInput.SetNumber(appointmentInfo.Duration.Minutes);
            //Partis seleced

            ConfigDataModel confModel = App.ConferenceService.GetConfBymeetingNumber(appointmentInfo.MeetingNumber);
            // The parties count comes from the server record for this meeting number, not from
            // appointmentInfo.
            inputPartis.SelectedNumberText = confModel.ConfNumParties.ToString();
          
            ResetDetailsUI();
        }

        private void setEnabled(bool isAdd)
        {
            // With isAdd true the calendar is shown, the top margin is zero and cancel is hidden.
            // With false the calendar is collapsed, the top margin is 20 and cancel is shown.
            meetingCalendar.Visibility = isAdd ? Visibility.Visible : System.Windows.Visibility.Collapsed;

            scrollView.Margin = isAdd ? new Thickness(0) : new Thickness(0, 20, 0, 0);
            cancelBtn.Visibility = isAdd ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            
            // These two read ControlStatus, not isAdd. inputPartis shows only outside AddNew, and
            // availableParties shows only outside Edit.
            inputPartis.Visibility = ControlStatus == AppointmentControlStatus.AddNew ?
         Visibility.Collapsed : Visibility.Visible;

            availableParties.Visibility = ControlStatus == AppointmentControlStatus.Edit ?
         Visibility.Collapsed : Visibility.Visible;
            // Sharing accounts cannot change date, time, duration or parties while editing. Other
            // account types keep these inputs enabled.
            if (App.AccountType == AccountType.Sharing)
            {
                datePicker.IsEnabled = isAdd;
                timeInput.IsEnabled = isAdd;
                hourInput.IsEnabled = isAdd;
                minuteInput.IsEnabled = isAdd;
                inputPartis.IsEnabled = isAdd;
            }
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            SwitchToMyMeetingsTab();
        }

        private void SwitchToMyMeetingsTab()
        {
            // Does nothing when Tag is not a MainWindow. Hidden, unlike Collapsed, keeps this
            // control's layout space while content_0 is shown.
            MainWindow parent = Tag as MainWindow;
            if (parent != null)
            {
                parent.content_0.Visibility = Visibility.Visible;
                this.Visibility = Visibility.Hidden;
            }
        }

        private void UpdateMyMeetingsTab()
        {
            MainWindow parent = Tag as MainWindow;
            if (parent != null)
            {
                // Calls content_0's Init after a successful edit.
                parent.content_0.Init();
            }
        }

        private void meetingRoomList_PageChanged(List<Appointment> appointmentList)
        {
            // Queries the month synchronously on the UI thread and re-marks the calendar dates. It
            // then hides the loading box shown by meetingRoomList_BeforePageChanged.
            var appointDates = from a in GetAppointmentListForCurrentUser(meetingCalendar.SelectedDate) group a by a.StartTime.Date;
            meetingCalendar.AppointmentDates = new System.Collections.ObjectModel.ObservableCollection<DateTime>(
                from g in appointDates select g.Key);

            MainWindow parent = Tag as MainWindow;
            if (parent != null)
            {
                parent.HideLoadingBox();
            }
        }

        private void meetingRoomList_BeforePageChanged()
        {
            MainWindow parent = Tag as MainWindow;
            if (parent != null)
            {
                parent.ShowLoadingBox();
            }
        }

        private void datePicker_SelectedDateChanged(DateTime selectedDate)
        {
            // Forwards a picker choice to the calendar.
            meetingCalendar.SetSelectedDate(selectedDate);
        }

        private void txtHostPassword_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern is anchored only at the start, so input goes through when it begins with
            // an ASCII letter or digit. Setting Handled to true drops it otherwise.
            Regex regex = new Regex(@"^[a-zA-Z0-9]+");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void txtHostPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and IME-processed keys are blocked at key level, keeping spaces and IME
            // composition out of the password box.
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
                e.Handled = true;
        }


        private void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            bool canPaste = false;

            // Non-text data is cancelled. Text passes only if every character is an ASCII letter
            // or digit, so "ab12" is accepted while "ab 12" and an empty string are refused.
            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                string text = e.DataObject.GetData(typeof(System.String)) as string;
                if (IsAlphabetic(text))
                    canPaste = true;
            }

            if (!canPaste) e.CancelCommand();
        }

        private bool IsAlphabetic(string s)
        {
            // Anchored at both ends with +, so digits are accepted too and an empty string returns
            // false.
            Regex regex = new Regex(@"^[a-zA-Z0-9]+$");
            return regex.IsMatch(s);
        }

        private void UpdateAvailableRooms()
        {
            // Uses the same duration formula as okBtn_Click, so the room query matches what a
            // reservation would use.
            int selectedDuration = hourInput.SelectedNumber * 60 + minuteInput.SelectedNumber;

            RoomsCapacityList = App.ConferenceService.GetAvailableRooms(timeInput.SelectedTime, selectedDuration);

            // SelectedIndex is saved before Clear because clearing the items resets the selection.
            int index = availableParties.SelectedIndex;
            availableParties.Items.Clear();
            foreach (var room in RoomsCapacityList)
            {
                string item;
                // A positive Count is shown as vacant and zero as engaged, each after the party
                // size. Parties 10 with Count 2 gives "10 " followed by the RoomVacant text.
                if (room.Count > 0)
                {
                    string vacant = FindResource("RoomVacant").ToString();
                    item = string.Format("{0} {1}", room.Parties, vacant);
                }
                else
                {
                    string engaged = FindResource("RoomEngaged").ToString();
                    item = string.Format("{0} {1}", room.Parties, engaged);
                }
                
              
                availableParties.Items.Add(item);
            }
            // With rooms present the earlier choice is kept. With none before, or one beyond the
            // new list, the first room is selected.
            if (RoomsCapacityList.Count > 0)
            {
                if (index < 0 || index >= RoomsCapacityList.Count)
                {
                    
                    availableParties.SelectedIndex = 0;
                }
                else
                {
                    availableParties.SelectedIndex = index;
                }
            }
        }

        private void ConfDurationChanged(int selectedNumber)
        {
            // A change to the duration minutes refreshes the room list, like time and hour changes
            // do.
            UpdateAvailableRooms();
        }

        private void timeZoneInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The watcher thread re-reads the zone once a second, so a change made in this dialog
            // reaches the label without further calls here.
            App.ConferenceService.DisplaySystemTimeZoneDialog();
        }
    }
}
