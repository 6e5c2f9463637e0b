/*
 * Init copies the cached room, meeting number and options from App into the fields, and shows a
 * failure box when the cached meeting is missing. Saving checks the host key, builds a ZSConfModel
 * from the fields and sends it through App.AccountService, showing a loading box while it runs.
 * Quick start hands off to App.ConferenceService and calls App.ReleaseMeeting when that fails.
 * Every dialog goes through the MainWindow held in Tag, so Tag must be set before any of these
 * runs.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SydaTia.ViewModels;
using SydaTia.Models.Response;

namespace SydaTia.Controls
{
    /// <summary>
    /// Personal meeting room of an Exclusive account: shows its number and options, saves the options and starts the room.
    /// </summary>
    public partial class MyExclusiveMeetingRoomControl : UserControl, IControlBase
    {
        public MyExclusiveMeetingRoomControl()
        {
            BizDebugger.Instance.Debug("Start init MyExclusiveMeetingRoomControl");
            InitializeComponent();
        }

        /// <summary>
        /// App.PrivateMeetingRoom loads in the background, so the room may be empty on the first call.
        /// </summary>
        public void Init()
        {
            // Hands the quick-start button to App so code outside this control can reach it.
            App.QuickStartBtn = this.quickStartBtn;
            this.txtMeetingNumber.Text = App.PrivateMeetingNumber;
            MeetingRoom room = App.PrivateMeetingRoom;
            // The room shows as name and seat count, e.g. "Room A (12)"; with no room loaded yet
            // it stays empty.
            this.txtRoom.Text = room == null ? "" : string.Format("{0} ({1})", room.Name, room.SeatNumber);

            ConfigDataModel meeting = App.PrivateMeeting;
            if (meeting == null)
            {
                (Tag as MainWindow).ShowMessageBox(this.FindResource("common_failed").ToString(), "");
                return;
            }
            this.txtHostKey.Text = meeting.HostKey;
            // Each video option is a Yes/No radio pair, so both buttons are set explicitly and any
            // value other than Yes shows as No.
            bool hostVideo = meeting.optionVideoHost == OptionVideoHostStatus.Yes;
            this.hostChecked.IsChecked = hostVideo;
            this.hostUnchecked.IsChecked = !hostVideo;
            bool attendeeVideo = meeting.optionVideoParticipants == OptionVideoParticipantsStatus.Yes;
            this.attendeeChecked.IsChecked = attendeeVideo;
            this.attendeeUnchecked.IsChecked = !attendeeVideo;
            this.optionJbh.IsChecked = meeting.OptionJbh == OptionJbhStatus.Yes;
        }

        private void txtHostKey_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text is refused unless it starts with an ASCII letter or digit. For single
            // keystrokes, this limits the key to letters and digits.
            e.Handled = !Regex.IsMatch(e.Text, "^[a-zA-Z0-9]+");
        }

        private void txtHostKey_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and IME-processed keys are blocked at key-down, so spaces and IME composition
            // never reach the host key.
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
            {
                e.Handled = true;
            }
        }

        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = Tag as MainWindow;
            // The host key is optional, but if given it needs at least 6 characters.
            if (!string.IsNullOrEmpty(this.txtHostKey.Text) && this.txtHostKey.Text.Length < 6)
            {
                window.ShowMessageBox(this.FindResource("InvalidMeetingPassword").ToString(), "");
                return;
            }
            // IsChecked is a nullable bool, so comparing with true turns an unset radio or
            // checkbox into false.
            ZSConfModel model = new ZSConfModel
            {
                MeetingNumber = App.PrivateMeetingNumber,
                HostKey = this.txtHostKey.Text,
                OptionVideoHost = this.hostChecked.IsChecked == true,
                OptionVideoParticipants = this.attendeeChecked.IsChecked == true,
                OptionJbh = this.optionJbh.IsChecked == true
            };
            window.ShowLoadingBox();
            // The call is synchronous and runs between showing and hiding the loading box.
            bool result = App.AccountService.ModifyConfRoom(model);
            window.HideLoadingBox();
            if (result)
            {
                // The cached meeting is reloaded with the new options on its next use.
                App.PrivateMeeting = null;
                window.ShowMessageBox(this.FindResource("myRoom_saveSuccess").ToString(), "");
            }
            else
            {
                window.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
            }
        }

        private void quickStartBtn_Click(object sender, RoutedEventArgs e)
        {
            // A meeting that is already starting or running makes the click do nothing, so a
            // second start cannot begin.
            if (App.InMeetingProcess)
            {
                return;
            }
            MainWindow window = Tag as MainWindow;
            window.ShowLoadingBox();
            // On failure the buttons disabled by App.PrepareMeeting are enabled again.
            try
            {
                if (!App.ConferenceService.ExclusiveUserQuickStartConference())
                {
                    App.ReleaseMeeting();
                }
                window.HideLoadingBox();
            }
            catch (Exception)
            {
                // The meeting state and the loading box are cleaned up before the exception is
                // rethrown to the caller.
                App.ReleaseMeeting();
                window.HideLoadingBox();
                throw;
            }
        }
    }
}
