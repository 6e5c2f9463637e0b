/*
 * Loads conferences for the month shown in the calendar and lists those that fall on the selected
 * day. Init loads the month and subscribes once to the main window's deletion event, so a finished
 * delete reloads the list. GetMeetingList fills MyAppointment, gives the calendar the days that
 * have meetings, and reassigns SelectedDate, whose setter filters DisplayMyAppointment and toggles
 * the panels. Buttons in the list are routed by their Content text to start, edit, delete or
 * invite actions on the MainWindow held in Tag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using SydaTia.Service;
using SydaTia.ViewModels;
using SydaTia.Models.Response;

namespace SydaTia.Controls
{
	public partial class MyAppointmentControl : UserControl, IControlBase
	{
		public MyAppointmentControl()
		{
			BizDebugger.Instance.Debug("Start init MyAppointmentControl");
			InitializeComponent();
		}

		private void MainWindow_DelAppointmentFinsihed()
		{
			this.Init();
		}

		/// <summary>
		/// Tag must hold the MainWindow, because the loading box is shown without a null check. The
		/// query range runs from the first day of the selected month to the first day of the next
		/// month.
		/// </summary>
		private void GetMeetingList()
		{
			var mainWin = this.Tag as MainWindow;
			mainWin.ShowLoadingBox();
			var firstDate = new DateTime(this.meetingCalendar.SelectedDate.Year, this.meetingCalendar.SelectedDate.Month, 1);
			var nextMonthFirstDate = firstDate.AddMonths(1);
			var meetingList = App.ConferenceService.GetConfsByLoginNameAndTime(firstDate, nextMonthFirstDate);
			MyAppointment.Clear();
			foreach (var conf in meetingList)
			{
				Appointment appointmentTemp = new Appointment()
				{
					StartTime = conf.StartTime,
					EndTime = conf.StartTime.AddMinutes(conf.Duration),
					MeetingNumber = conf.MeetingNumber,
					IsCycleMeeting = conf.ConfType == 2,
					ConfName = conf.ConfName,
					TToken = conf.TToken,
					TUserID = conf.TUserID
				};
				this.MyAppointment.Add(appointmentTemp);
			}

			// The distinct start days become the calendar's AppointmentDates. Reassigning
			// SelectedDate then filters the day view against the freshly loaded list.
			var groups = this.MyAppointment.GroupBy(a => a.StartTime.Date);
			this.meetingCalendar.AppointmentDates = new ObservableCollection<DateTime>(groups.Select(g => g.Key));
			this.SelectedDate = this.meetingCalendar.SelectedDate;

			mainWin.HideLoadingBox();
		}
		public static readonly DependencyProperty SelectedDateProperty =
			DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(MyAppointmentControl), new PropertyMetadata(DateTime.Now.Date));

		/// <summary>
		/// Only assignments through this wrapper refresh DisplayMyAppointment and infoContainer.
		/// WPF bindings and SetValue write the dependency property directly and skip this logic.
		/// The filter compares dates only, so any time of day matches.
		/// </summary>
		public DateTime SelectedDate
		{
			get { return (DateTime)GetValue(SelectedDateProperty); }
			set
			{
				SetValue(SelectedDateProperty, value);
				this.DisplayMyAppointment = new ObservableCollection<Appointment>(this.MyAppointment.Where(a => a.StartTime.Date == value.Date));
				if (this.DisplayMyAppointment.Any())
				{
					this.infoContainer.Visibility = Visibility.Visible;
					return;
				}
				this.infoContainer.Visibility = Visibility.Collapsed;
			}
		}

		// Using a DependencyProperty as the backing store for MyAppointment.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty MyAppointmentProperty =
			DependencyProperty.Register("MyAppointment", typeof(ObservableCollection<Appointment>), typeof(MyAppointmentControl), new PropertyMetadata(new ObservableCollection<Appointment>()));

		public ObservableCollection<Appointment> MyAppointment
		{
			get { return (ObservableCollection<Appointment>)GetValue(MyAppointmentProperty); }
			set { SetValue(MyAppointmentProperty, value); }
		}

		// Using a DependencyProperty as the backing store for DisplayMyAppointment.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty DisplayMyAppointmentProperty =
			DependencyProperty.Register("DisplayMyAppointment", typeof(ObservableCollection<Appointment>), typeof(MyAppointmentControl), new PropertyMetadata(new ObservableCollection<Appointment>()));

		/// <summary>
		/// The list box collapses when the day has no appointments, so an empty day shows neither
		/// the list nor the info container.
		/// </summary>
		public ObservableCollection<Appointment> DisplayMyAppointment
		{
			get { return (ObservableCollection<Appointment>)GetValue(DisplayMyAppointmentProperty); }
			set
			{
				SetValue(DisplayMyAppointmentProperty, value);
				if (value.Any())
				{
					this.listBox.Visibility = Visibility.Visible;
					return;
				}
				this.listBox.Visibility = Visibility.Collapsed;

			}
		}

		private void meetingCalendar_SelectedDateChanged(DateTime newSelectedDate)
		{
			SelectedDate = newSelectedDate.Date;
		}

		private bool attachedDelEvent = false;
		/// <summary>
		/// Init runs again from the deletion handler and from ShowMessage, so the flag keeps that
		/// handler from being added more than once. At the first call, Tag must already hold the
		/// MainWindow.
		/// </summary>
		public void Init()
		{
			GetMeetingList();
			if (!attachedDelEvent)
			{
				attachedDelEvent = true;
				mainWindow.DelAppointmentFinsihed += MainWindow_DelAppointmentFinsihed;
			}
		}

		/// <summary>
		/// Buttons are told apart by their Content text, not by their Name, and each button's Tag
		/// carries the Appointment for its row.
		/// </summary>
		private void btnComtainer_Click(object sender, RoutedEventArgs e)
		{
			if (e.OriginalSource is Button)
			{
				var btn = e.OriginalSource as Button;
				switch (btn.Content.ToString())
				{
					case "startMeetingBtn":
						if (this.mainWindow != null)
						{
							var messageKey = string.Empty;
							// While App.InMeetingProcess is set, the click is dropped before any
							// loading box appears.
							if (App.InMeetingProcess)
							{
								return;
							}
							this.mainWindow.ShowLoadingBox();
							var appointment = (Appointment)btn.Tag;
							// A false result or any message key counts as failure. A message box
							// appears only when a key was set, so a plain false just hides the
							// loading box.
							if (!App.ConferenceService.StartConference(appointment, ref messageKey) || !string.IsNullOrEmpty(messageKey))
							{
								this.mainWindow.HideLoadingBox();
								if (!string.IsNullOrEmpty(messageKey)) {
									this.mainWindow.ShowMessageBox(this.FindResource(messageKey).ToString());
								}
							}
							else
							{
								App.PrepareStartMeeting(appointment.MeetingNumber);
								
								App.PrepareInviteWindow();
								this.mainWindow.HideLoadingBox();
							}
						}
						break;
					case "editMeetingBtn":
						if (this.mainWindow != null)
						{
							var content = this.mainWindow.content_1;
							var appointment = btn.Tag as Appointment;
							// Meetings whose start time has passed are refused, and so is a
							// conference the service reports as InMeeting. If the service returns
							// no conference, only the loading box is hidden.
							if (appointment != null && appointment.StartTime < DateTime.Now)
							{
								mainWindow.ShowMessageBox(this.FindResource("MeetingTimeOver").ToString());
								return;
							}
							this.mainWindow.ShowLoadingBox();
							var conf = App.ConferenceService.GetConfBymeetingNumber(appointment.MeetingNumber);
							if (conf != null && conf.ConfStatus == ConfStatus.InMeeting)
							{
								this.mainWindow.HideLoadingBox();
								mainWindow.ShowMessageBox(this.FindResource("MeetingIsLive").ToString());
								return;
							}
							if (conf != null)
							{
								var appointmentDetailTemp = new AppointmentDetails()
								{
									AppointmentType = AppointmentTypeEnum.Selection,
									ConfName = conf.MeetingName,
									HostKey = conf.HostKey,
									MeetingNumber = conf.MeetingNumber,
									OptionJbh = (int)conf.OptionJbh,
									OptionVideoHost = (int)conf.optionVideoHost,
									OptionVideoParticipants = (int)conf.optionVideoParticipants,
									StartTime = conf.StartTime,
									EndTime = conf.StartTime.AddMinutes(conf.Duration),
									ConfStatus = conf.ConfStatus,
									IsCycle = conf.ConfType == 2
								};
								// The edit panel gets its Tag, the ignoreInit flag and the
								// appointment details before Init runs on it. Then the two views
								// swap and the title changes.
								content.Tag = this.mainWindow;
								content.ignoreInit = true;
								content.SetAppointmentInfo(appointmentDetailTemp);
								content.Init();
								content.Visibility = Visibility.Visible;
								this.Visibility = Visibility.Collapsed;
								mainWindow.titleText.Text = this.FindResource("myAppointment_composeIconTooltip").ToString();
							}
							this.mainWindow.HideLoadingBox();
						}
						break;
					case "delMeetingBtn":
						// This step only asks the main window for confirmation. The handler added
						// in Init reloads the list when DelAppointmentFinsihed is raised.
						var appointmentToDelete = btn.Tag as Appointment;
						this.mainWindow.ShowDelAppointmentConfirm(appointmentToDelete.MeetingNumber.ToString());
						break;
					case "inviteMeetingBtn":
						this.mainWindow.InvitationType = InvitationType.Mail;
						this.mainWindow.InviteMeetingNumber = ((Appointment)btn.Tag).MeetingNumber.ToString();
						this.mainWindow.InviteMeetingName = ((Appointment)btn.Tag).ConfName.ToString();
						this.mainWindow.InviteMeetingStartTime = ((Appointment)btn.Tag).StartTime;
						// The cast truncates, so a duration of 90.5 minutes becomes 90.
						this.mainWindow.InviteMeetingDuration = (int)((Appointment)btn.Tag).Duration.TotalMinutes;
						this.mainWindow.ShowInviteBox();
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Returns null whenever Tag holds anything other than a MainWindow, and the start and edit
		/// actions then do nothing.
		/// </summary>
		private MainWindow mainWindow
		{
			get
			{
				if (this.Tag is MainWindow)
				{
					return this.Tag as MainWindow;
				}

				return null;
			}
		}


		/// <summary>
		/// Reloads the month first, then shows either the success resource text or common_failed.
		/// Nothing is shown without a main window.
		/// </summary>
		private void ShowMessage(bool result, string successResourceKey)
		{
			this.Init();
			if (this.mainWindow != null)
			{
				if (result)
				{
					this.mainWindow.ShowMessageBox(this.FindResource(successResourceKey).ToString());
				}
				else
				{
					this.mainWindow.ShowMessageBox(this.FindResource("common_failed").ToString());
				}
			}
		}

		/// <summary>
		/// The query covers a whole month, so moving the calendar reloads the whole month.
		/// </summary>
		private void meetingCalendar_CalendarDateChanged()
		{
			this.GetMeetingList();
		}
	}
}
