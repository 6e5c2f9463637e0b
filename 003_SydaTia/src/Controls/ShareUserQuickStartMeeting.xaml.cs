/*
 * Quick-start form for an immediate meeting, built from a topic, a duration picked in hours and
 * quarter-hours, an optional host password and a room size. Init selects a default of 1 h 0 min
 * and loads the rooms. UpdateAvailableRooms queries the service with the duration in minutes and
 * fills the combo box in the same order as RoomsCapacityList, so one SelectedIndex serves both.
 * The start button validates the input, reserves the meeting with ShareUserConfReservation, and
 * then prepares and starts it, releasing it if starting throws.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Text.RegularExpressions;
using SydaTia.ViewModels;
using SydaTia.Models.Request;
using SydaTia.Models.Response;

namespace SydaTia.Controls
{
    /// <summary>
    /// 即时会议。
    /// 参会
    /// 我做主持人。
    /// </summary>
    public partial class ShareUserQuickStartMeeting : UserControl, IControlBase
    {
        /// <summary>
        /// Kept in the same order as the items in availableParties, so
        /// availableParties.SelectedIndex is also an index into this list.
        /// </summary>
        private List<RoomCapacityModel> RoomsCapacityList;
        public ShareUserQuickStartMeeting()
        {
            InitializeComponent();

            // The default topic is the user's nickname followed by the localized default meeting
            // name.
            this.txtTopic.Text = App.NickName + this.FindResource("appointment_defaultMeetingName");

            // The hours run from 0 to 23, and the minutes offer 0, 15, 30 and 45.
            for (int i = 0; i < 24; i++) {
                this.hourInput.AddItem(i);
            }
            for (int i = 0; i < 4; i++) {
                this.minuteInput.AddItem(i*15);
            }
        }

        public void Init()
        {
            // Index 1 is the second hour added, which is 1, and index 0 is 0 minutes, so the
            // default duration is 60 minutes.
            this.hourInput.SelectItemIndex(1);
            this.minuteInput.SelectItemIndex(0);
            this.UpdateAvailableRooms();
            App.QuickStartBtn = this.quickStartBtn;
        }

        private void textHostPassword_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //限制不允许输入
            System.Text.RegularExpressions.Regex re = new Regex("^[a-zA-Z0-9]+");
            // Input whose text does not begin with an ASCII letter or digit is marked handled and
            // never reaches the box.
            e.Handled = !re.IsMatch(e.Text);
        }

        private void textHostPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and IME-processed keys are blocked at key-down level.
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
            {
                e.Handled = true;
            }
        }

        private void quickStartBtn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = Tag as MainWindow;
            if (string.IsNullOrEmpty(this.txtTopic.Text))
            {
                window.ShowMessageBox(this.FindResource("appointment_emptyTopic").ToString(), "");
                return;
            }
            // Only 0 h 0 min is rejected, so 0 h 15 min is accepted.
            if (this.hourInput.SelectedNumber == 0 && this.minuteInput.SelectedNumber == 0) {
                window.ShowMessageBox(this.FindResource("appointment_invalidDuration").ToString(), "");
                return;
            }
            // An empty password is allowed, and any other password needs at least six characters.
            if (!string.IsNullOrEmpty(this.textHostPassword.Text) && this.textHostPassword.Text.Length < 6)
            {
                window.ShowMessageBox(this.FindResource("InvalidMeetingPassword").ToString(), "");
                return;
            }
            if (this.availableParties.SelectedIndex < 0)
            {
                window.ShowMessageBox(this.FindResource("ReserveRoomError").ToString(), this.FindResource("ReserveRoomErrorDescription").ToString());
                return;
            }

            AppointmentDetails appointment = new AppointmentDetails
            {
                ConfName = this.txtTopic.Text,
                HostName = App.NickName,
                HostKey = this.textHostPassword.Text,
                StartTime = DateTime.Now,
                ConfNumParties = this.RoomsCapacityList[this.availableParties.SelectedIndex].Parties
            };
            // The end time is now plus the picked hours and minutes. For example, starting at
            // 10:00 with 1 h 30 min gives 11:30.
            appointment.EndTime = appointment.StartTime.AddHours((double)this.hourInput.SelectedNumber).AddMinutes((double)this.minuteInput.SelectedNumber);
            ConfigDataModel confConfig = null;
            string confErrorMsg = "";

            bool result = App.ConferenceService.ShareUserConfReservation(appointment, out confConfig, out confErrorMsg);
            //防呆处理：1.账号会议存在
            if (confErrorMsg.Equals("202"))
            {
                window.ShowMessageBox(this.FindResource("appointment_haveExisted").ToString(), "");
                return;
            }

            // Both a true result and a returned config are required. Anything else falls through
            // to the generic reservation error below.
            if (result && confConfig != null)
            {
                App.PrepareStartMeeting(confConfig.MeetingNumber);
                // On failure the buttons disabled by App.PrepareMeeting are enabled again.
                try
                {
                    App.StartMeeting(confConfig.UserId, App.NickName, confConfig.Token, confConfig.MeetingNumber, "");
                    App.PrepareInviteWindow();
                }
                catch (Exception)
                {
                    App.ReleaseMeeting();
                    // The meeting is released first, and the rethrow then passes the original
                    // exception on to the caller.
                    throw;
                }
                return;
            }
            window.ShowMessageBox(this.FindResource("ReserveRoomError").ToString(), this.FindResource("ReserveRoomErrorDescription").ToString());

        }

        private void UpdateAvailableRooms() {
            // The duration is in minutes. For example, 2 h 45 min gives 165.
            int duration = this.hourInput.SelectedNumber * 60 + this.minuteInput.SelectedNumber;
            this.RoomsCapacityList = App.ConferenceService.GetAvailableRooms(DateTime.Now, duration);
            // The index is saved before Items.Clear, because clearing a ComboBox resets its
            // selection to -1.
            int oldSelectedIndex = this.availableParties.SelectedIndex;
            this.availableParties.Items.Clear();
            foreach (RoomCapacityModel item in this.RoomsCapacityList) {
                string itemDisplayMsg = "";
                // A positive Count shows the vacant label and zero shows the engaged label. Both
                // kinds of entry stay selectable.
                if (item.Count > 0)
                {
                    string vacant = this.FindResource("RoomVacant").ToString();
                    itemDisplayMsg = string.Format("{0} {1}", item.Parties, vacant);
                }
                else
                {
                    string engaged = this.FindResource("RoomEngaged").ToString();
                    itemDisplayMsg = string.Format("{0} {1}", item.Parties, engaged);
                }

                this.availableParties.Items.Add(itemDisplayMsg);
            }

            // An empty list leaves nothing selected, and the start button then shows the
            // reservation error.
            if (this.RoomsCapacityList.Count > 0)
            {
                if (oldSelectedIndex < 0 || oldSelectedIndex >= this.RoomsCapacityList.Count)
                {
                    this.availableParties.SelectedIndex = 0;
                }
                else { 
                    // The old index is kept by position; one outside a shorter new list selects
                    // the first size instead.
                    this.availableParties.SelectedIndex = oldSelectedIndex;                
                }

            }
        }

        /// <summary>
        /// Ignores selectedNumber and reads both pickers again, so a change to either the hours or
        /// the minutes refreshes the room list.
        /// </summary>
        private void ConfDurationChanged(int selectedNumber) {
            UpdateAvailableRooms();
        }
    }
}
