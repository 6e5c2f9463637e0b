/*
 * Lists meeting rooms with their booked conferences one page at a time and lets the user pick a
 * time span in one room. SearchMeetingRooms stores the search criteria and requests page 1, and
 * page changes from the paging bar request again with the same stored criteria. Each request calls
 * the service on a background task, then moves to the UI thread to rebuild one MeetingItemControl
 * per room and update the paging bar. It then either runs a caller-supplied refresh action or
 * raises PageChanged. Picking a span in one room clears the selections in all other rooms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using SydaTia.Models.Response;
using SydaTia.ServiceLogic;
using SydaTia.ViewModels;
using System.Collections.ObjectModel;

namespace SydaTia.Controls
{
	public partial class MeetingRoomSelectControl : UserControl
	{
		/// <summary>
		/// Until SearchMeetingRooms supplies real criteria, the duration is zero and the expected
		/// time is the moment of construction.
		/// </summary>
		public MeetingRoomSelectControl()
		{
			BizDebugger.Instance.Debug("Start init MeetingRoomSelectControl");
			InitializeComponent();
			this.ExpectedTime = DateTime.Now;
			this.Duration = 0;
		}

		/// <summary>
		/// The criteria are stored so later page changes can reuse them. The UI action runs only
		/// after the new rooms are built, so it resets paging and regenerates times on the fresh
		/// items. It also takes the place of PageChanged for this first page. The result is always
		/// null, because the request is asynchronous.
		/// </summary>
		public List<Appointment> SearchMeetingRooms(DateTime theStartTime, DateTime expectedTime, int duration, int participantNumber)
		{
			this.StartTime = theStartTime;
			this.ExpectedTime = expectedTime;
			this.Duration = duration;
			this.ParticipantNumber = participantNumber;

			Action UIAction = () =>
			{
				this.pagingBar.ResetPagingInfo();
				foreach (object child in meetingList.Children)
				{
					if (child is MeetingItemControl)
					{
						// For a day other than today the picker starts at 08:00 on that day. For
						// today it starts at theStartTime itself, so a search made at 14:20 today
						// starts the picker at 14:20.
						var tempTime = theStartTime.Date;
						if (theStartTime.Date != DateTime.Today)
						{
							tempTime = tempTime.Date.AddHours(8);
						}
						else
						{
							tempTime = theStartTime;
						}
						((MeetingItemControl)child).timePicker.GenerateTimes(tempTime, true);
					}
				}
			};
			return this.GetAppointments(this.StartTime, this.ExpectedTime, this.Duration, this.ParticipantNumber, 1, UIAction);
		}

		public DateTime StartTime { get; set; }

		public DateTime ExpectedTime { get; set; }

		public int Duration { get; set; }

		public int ParticipantNumber { get; set; }

		/// <summary>
		/// The arguments travel to the task as a single state object, and the task runs the
		/// synchronous overload off the UI thread. This returns null at once, so results arrive
		/// only through PageChanged or refreshUI.
		/// </summary>
		public List<Appointment> GetAppointments(DateTime startTime, DateTime expectedTime, int duration, int participantNumber, int pageIndex = 1, Action refreshUI = null)
		{
			var param = new RoomListParameterModel()
			{
				StartTime = startTime,
				ExpectedTime = expectedTime,
				Duration = duration,
				ParticipantNumber = participantNumber,
				PageIndex = pageIndex,
				NumberPerPage = this.NumberPerPage,
				RefreshUIAction = refreshUI
			};

			Task.Factory.StartNew((theModel) =>
			{
				if (theModel is RoomListParameterModel)
				{
					GetAppointments(theModel as RoomListParameterModel);
				}
			}, param);

			return null;
		}

		/// <summary>
		/// The service is called on the current thread, while every change to the controls happens
		/// in the BeginInvoke callback. The returned list is filled inside that callback, not
		/// before this method returns.
		/// </summary>
		public List<Appointment> GetAppointments(RoomListParameterModel model)
		{
			var svc = new ConferenceService();
			var meetingRooms = svc.GetRoomsAndConfs(model.StartTime, model.ExpectedTime, model.Duration, model.PageIndex, model.NumberPerPage, model.ParticipantNumber);
			var meetingRoomList = new List<MeetingRoom>();
			var allAppointment = new List<Appointment>();
			this.Dispatcher.BeginInvoke(new System.Action(() =>
			{
				// The list is cleared before the response is checked. A missing or empty response
				// therefore leaves the list blank, while MeetingRoomList keeps its earlier rooms.
				this.meetingList.Children.Clear();

				if (meetingRooms != null && meetingRooms.Data != null && meetingRooms.Data.Any())
				{
					MeetingRoom meetingRoomtemp = null;
					Appointment appointemtTemp = null;
					foreach (var meetingRoom in meetingRooms.Data)
					{
						meetingRoomtemp = new MeetingRoom()
						{
							ID = meetingRoom.RoomId,
							Name = meetingRoom.RoomName,
							SeatNumber = meetingRoom.RoomParties
						};
						if (meetingRoom.Confs.Any())
						{
							ObservableCollection<Appointment> appointmentList = new ObservableCollection<Appointment>();
							foreach (var conf in meetingRoom.Confs)
							{
								// End time is the start plus the duration in minutes, so a 09:00
								// conference of 90 minutes ends at 10:30. Each appointment goes
								// both to its room and to the page-wide list passed to
								// PageChanged.
								appointemtTemp = new Appointment()
								{
									StartTime = conf.StartTime,
									EndTime = conf.StartTime.AddMinutes(conf.Duration),
									ConfName = conf.ConfName,
									HostName = conf.HostName,
									IsMe = conf.IsMe
								};
								appointmentList.Add(appointemtTemp);
								allAppointment.Add(appointemtTemp);
							}
							meetingRoomtemp.AppointmentList = appointmentList;
						}
						var item = new MeetingItemControl() { DataContext = meetingRoomtemp };
						item.timePicker.AppointmentList = new ObservableCollection<Appointment>(meetingRoomtemp.AppointmentList);
						item.timePicker.ParentScroll = this.scrollViewer;
						item.timePicker.SelectedTimeBlockChangedWithSender += TimePicker_SelectedTimeBlockChanged;
						this.meetingList.Children.Add(item);
						meetingRoomList.Add(meetingRoomtemp);
					}
					this.MeetingRoomList = new ObservableCollection<MeetingRoom>(meetingRoomList);
					this.scrollViewer.ScrollToTop();
				}
				// Without a response the paging bar keeps its previous page counts.
				if (meetingRooms != null)
				{
					this.pagingBar.PageCount = meetingRooms.TotalPage;
					this.pagingBar.TotalNumber = meetingRooms.TotalNumber;
				}
				// A search supplies its own refresh action, so PageChanged fires only for pages
				// requested through the paging bar.
				if (model.RefreshUIAction != null)
				{
					model.RefreshUIAction();
				}
				else
				{
					if (this.PageChanged != null)
					{
						this.PageChanged(allAppointment);
					}
				}
			}));
			return allAppointment;
		}

		/// <summary>
		/// Keeps at most one room with a selected span: every picker other than the sender that has
		/// a non-empty SelectionPeriod is cleared.
		/// </summary>
		private void TimePicker_SelectedTimeBlockChanged(DateTime selectionStart, DateTime selectionEnd, TimePicker sender)
		{

			foreach (object child in meetingList.Children)
			{
				if (child is MeetingItemControl && ((MeetingItemControl)child).timePicker != sender)
				{
					MeetingItemControl item = (MeetingItemControl)child;
					if (item.timePicker.SelectionPeriod.Any())
					{
						item.timePicker.ClearSelectionPeriod(false);
					}
				}
			}
		}
		/// <summary>
		/// Unlike GetAppointments, this runs synchronously on the caller's thread through
		/// App.ConferenceService and leaves IsMe unset.
		/// </summary>
		public List<Appointment> GetAppointmentsByRoomId(int roomId, DateTime expectedTime)
		{
            List<Appointment> allAppointment = new List<Appointment>();
            var conferenceService = App.ConferenceService;
            var activeMeeting = conferenceService.GetRoomConfs(roomId.ToString(), expectedTime);
            foreach (var meetingBasic in activeMeeting)
            {
                var appointemtTemp = new Appointment()
                {
                    StartTime = meetingBasic.StartTime,
                    EndTime = meetingBasic.StartTime.AddMinutes(meetingBasic.Duration),
                    ConfName = meetingBasic.ConfName,
                    HostName = meetingBasic.HostName
                };
                allAppointment.Add(appointemtTemp);
            }

		    return allAppointment;

        }

		// Using a DependencyProperty as the backing store for NumberPerPage.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty NumberPerPageProperty =
			DependencyProperty.Register("NumberPerPage", typeof(int), typeof(MeetingRoomSelectControl), new PropertyMetadata(2));

		/// <summary>
		/// Sent as the page size with each request; the default is 2 rooms per page.
		/// </summary>
		public int NumberPerPage
		{
			get { return (int)GetValue(NumberPerPageProperty); }
			set { SetValue(NumberPerPageProperty, value); }
		}
		// Using a DependencyProperty as the backing store for MeetingRoomList.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty MeetingRoomListProperty =
			DependencyProperty.Register("MeetingRoomList", typeof(ObservableCollection<MeetingRoom>), typeof(MeetingRoomSelectControl), new PropertyMetadata(new ObservableCollection<MeetingRoom>()));

		public ObservableCollection<MeetingRoom> MeetingRoomList
		{
			get { return (ObservableCollection<MeetingRoom>)GetValue(MeetingRoomListProperty); }
			set { SetValue(MeetingRoomListProperty, value); }
		}

		public event Action<MeetingRoom, List<DateTime>, DateTime> MeetingRoomSelected;
		public event Action BeforePageChanged;

		/// <summary>
		/// The bar's index is zero-based while requests are one-based, so index 0 asks for page 1.
		/// Nothing happens until a search has loaded rooms. BeforePageChanged fires before the
		/// request starts.
		/// </summary>
		private void pagingBar_CurrentPagingNumberChanged(int currentPageIndex)
		{
			if (this.MeetingRoomList == null || !this.MeetingRoomList.Any()) return;
			if (this.BeforePageChanged != null)
			{
				this.BeforePageChanged();
			}
			this.GetAppointments(this.StartTime, this.ExpectedTime, this.Duration, this.ParticipantNumber, currentPageIndex + 1);
		}

		public event Action<List<Appointment>> PageChanged;

		/// <summary>
		/// Clicks bubble up from the items. Only a button named meetingListItemBtn whose Tag holds
		/// a MeetingRoom counts, and e.Source is cast to the owning MeetingItemControl to read its
		/// picker's selection and start time.
		/// </summary>
		private void meetingList_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (e.OriginalSource is Button)
			{
				var btn = e.OriginalSource as Button;
				if (btn.Name == "meetingListItemBtn")
				{
					if (btn.Tag is MeetingRoom)
					{
						if (this.MeetingRoomSelected != null)
						{
							this.MeetingRoomSelected(btn.Tag as MeetingRoom, (e.Source as MeetingItemControl).timePicker.SelectionPeriod, (e.Source as MeetingItemControl).timePicker.StartTime);
						}
					}
				}
			}
		}

		/// <summary>
		/// Carries the arguments of one request into the background task as a single state object.
		/// </summary>
		public class RoomListParameterModel
		{
			public DateTime StartTime { get; set; }

			public DateTime ExpectedTime { get; set; }

			public int Duration { get; set; }

			public int ParticipantNumber { get; set; }

			public int PageIndex { get; set; }

			public int NumberPerPage { get; set; }

			public Action RefreshUIAction { get; set; }
		}
	}
}
