/*
 * Lets the user enter a meeting ID and display name and join that meeting, with a popup list of
 * earlier meeting IDs to pick from. Init must run first: it loads the history into the list box
 * and the listMeetingHistory field, fills both text boxes through RenderData and hands the join
 * button to App. Both text boxes show localized placeholder text when empty, and validation treats
 * that text as no input. button_Click asks ConferenceService for join info, then prepares and
 * joins the meeting while a loading box shows on the MainWindow held in Tag.
 */
using SydaTia.Service;
using SydaTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// 加入会议控件
    /// </summary>
    public partial class JoinMeetingControl : UserControl, IControlBase
    {
      /// <summary>
      /// Holds the same list that LoadListBoxData assigns as meetingListBox.ItemsSource, so the
      /// list box SelectedIndex can index it directly; each reload replaces the list rather than
      /// refilling it.
      /// </summary>
      List<MeetingHistoryItem> listMeetingHistory = new List<MeetingHistoryItem>();
   
        public JoinMeetingControl()
        {
            BizDebugger.Instance.Debug("Start init JoinMeetingControl");
            
            InitializeComponent();
        }
        /// <summary>
        /// The name comes from App.NickName when no join name is saved in settings; otherwise it is
        /// the name LoginService remembers, and the box is left alone if that is empty. The meeting
        /// ID becomes the first history entry, or the placeholder text when there is none.
        /// </summary>
        private void RenderData()
        {
            // 记住上次名称
            if (string.IsNullOrEmpty(Properties.Settings.Default.JoinMeetingName))
            {
                txtName.Text = App.NickName;
            }
            else
            {
                string joinName;
                App.LoginService.GetRemeberedJoinMeetingName(out joinName);
                if (!string.IsNullOrEmpty(joinName))
                {
                    txtName.Text = joinName;
                }
            }

            //和选择会议ID的区域绑定数据
            var listMeetingHistory = App.ConferenceService.GetHistoryConferenceIDs("");
            if (listMeetingHistory != null && listMeetingHistory.Any())
            {
                txtMeetingID.Text = listMeetingHistory.First().MeetingID;
            }

            if (string.IsNullOrEmpty(txtMeetingID.Text))
            {
                txtMeetingID.Text = FindResource("joinMeeting_meetingID").ToString();
            }
        }

        /// <summary>
        /// A click anywhere outside a list item toggles the popup; SelectedIndex is reset first so
        /// that choosing the same entry again still raises SelectionChanged.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!(e.Source is ListBoxItem))//如果不是单击的列表项
            {
                meetingListBox.SelectedIndex = -1;
                meetingListPopup.IsOpen = !meetingListPopup.IsOpen;
            }
        }

        private void meetingListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (meetingListBox.SelectedItem != null)
            {
                txtMeetingID.Text = listMeetingHistory[meetingListBox.SelectedIndex].MeetingID;
                meetingListPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// The history is reloaded after clearing so the list and the dropdown follow the now empty
        /// history.
        /// </summary>
        private void ClearHistory_Click(object sender, RoutedEventArgs e)
        {
            meetingListPopup.IsOpen = false;
            txtMeetingID.Text = "";
            App.ConferenceService.ClearMeetingIDHistory();
            LoadListBoxData();
        }

        private void txtMeetingID_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            var window = this.Tag as MainWindow;

            // Input counts as missing when either box is empty or still shows its placeholder
            // resource text.
            if (string.IsNullOrEmpty(txtMeetingID.Text)
        || txtMeetingID.Text == FindResource("joinMeeting_meetingID").ToString()
        || string.IsNullOrEmpty(txtName.Text)
        || txtName.Text == FindResource("joinMeeting_name").ToString())
            {
                if (Tag is MainWindow)
                {
                    window.ShowMessageBox(FindResource("login_meetingIDPrompt").ToString(),"");
                  
                    return;
                }
            }

            window.ShowLoadingBox();

            try
            {
                var conferenceId = txtMeetingID.Text;

                string message = "";
                string title = "";
                // On false the service fills message with the text to show; PrepareMeeting has not
                // run yet, so nothing needs releasing.
                if (!App.ConferenceService.GetJoinInfo(conferenceId, ref message, ref title))
                {
                    window.HideLoadingBox();
                    window.ShowMessageBox(message,"");
                  
                    return;
                }

                App.PrepareMeeting(conferenceId);

                // 开始会议
                App.ConferenceService.JoinConference(conferenceId, txtName.Text, false, false, null, "");

                window.HideLoadingBox();
            }
            catch (RalbeVikInternalServerException)
            {
                // For this exception type the join is still attempted with the typed ID and name.
                App.ConferenceService.JoinConference(txtMeetingID.Text, txtName.Text, false, false, null, "");
              
                window.HideLoadingBox();
            }
            catch (Exception)
            {
                // Undoes PrepareMeeting and hides the loading box before the exception propagates.
                App.ReleaseMeeting();

                window.HideLoadingBox();

                throw;
            }

            // Reached only after a join attempt; the reload puts the first history entry into the
            // meeting ID box.
            LoadListBoxData();
        }

        /// <summary>
        /// With entries, the dropdown shows and the meeting ID box takes the first entry; with
        /// none, the dropdown is hidden.
        /// </summary>
        private void LoadListBoxData()
        {
            listMeetingHistory.Clear();
            listMeetingHistory = App.ConferenceService.GetHistoryConferenceIDs("");
            if (listMeetingHistory != null && listMeetingHistory.Any())
            {
                meetingDrowDown.Visibility = Visibility.Visible;
                meetingListPopup.Visibility = Visibility.Visible;

                meetingListBox.ItemsSource = listMeetingHistory;
                txtMeetingID.Text = listMeetingHistory.First().MeetingID;
            }
            else
            {
                meetingDrowDown.Visibility = Visibility.Hidden;
                meetingListPopup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Order matters: LoadListBoxData writes the ID box, then both boxes are blanked so
        /// RenderData sets both values from scratch.
        /// </summary>
        public void Init()
        {
            LoadListBoxData();
            txtMeetingID.Text = "";
            txtName.Text = "";
            RenderData();
            App.JoinMeetingControlBtn = this.button;
        }

        /// <summary>
        /// Takes the ID from the clicked item's displayed content, not from listMeetingHistory.
        /// </summary>
        private void meetingListBox_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            if (e.Source is ListBoxItem)
            {
                txtMeetingID.Text = (e.Source as ListBoxItem).Content.ToString();
                meetingListPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Focus clears the placeholder, and losing focus with an empty box restores it, so
        /// button_Click can compare against the resource text.
        /// </summary>
        private void txtName_GotFocus(object sender, RoutedEventArgs e)
        {
            if (txtName.Text == FindResource("joinMeeting_name").ToString())
            {
                txtName.Text = "";
            }
        }

        private void txtName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtName.Text))
            {
                txtName.Text = FindResource("joinMeeting_name").ToString();
            }
        }

        /// <summary>
        /// The pattern matches any text that contains a non-digit, and setting Handled to true
        /// drops that input, so typing "7" goes through while "a" or "7a" is discarded.
        /// </summary>
        private void txtMeetingID_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);

        }

        private void txtMeetingID_GotFocus(object sender, RoutedEventArgs e)
        {
            if (txtMeetingID.Text == FindResource("joinMeeting_meetingID").ToString())
            {
                txtMeetingID.Text = "";
            }
        }

        private void txtMeetingID_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtMeetingID.Text))
            {
                txtMeetingID.Text = FindResource("joinMeeting_meetingID").ToString();
            }
        }

    }
}
