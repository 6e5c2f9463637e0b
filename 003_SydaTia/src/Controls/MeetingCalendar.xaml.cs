/*
 * Draws a one-month calendar as day buttons in the calendarItemContainer grid and tracks a
 * selected date and time. RanderDays rebuilds the grid from CurrentDate, AppointmentDates and
 * SelectedDate, and the CLR setters of CurrentDate and AppointmentDates call it on each
 * assignment. A day click or an outside call reaches SetSelectedDate or
 * SetSelectedDateByOtherEvent, which change the shown month if needed and normalize the time of
 * day; the SelectedDate setter then moves the blue highlight border. The previous and next month
 * buttons change CurrentDate, pick a date in the new month and raise CalendarDateChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SydaTia.Controls
{
    /// <summary>
    /// MeetingCalendar.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingCalendar : UserControl
    {
        /// <summary>
        /// Defaults are evaluated once, when the properties are registered: DateTime.Now is taken
        /// at that moment, and the single default ObservableCollection is shared by every instance
        /// that never assigns its own AppointmentDates.
        /// </summary>
        public static readonly DependencyProperty CurrentDateProperty = DependencyProperty.Register("CurrentDate", typeof(DateTime), typeof(MeetingCalendar), new PropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(MeetingCalendar), new PropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty AppointmentDatesProperty = DependencyProperty.Register("AppointmentDates", typeof(System.Collections.ObjectModel.ObservableCollection<DateTime>), typeof(MeetingCalendar), new PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<DateTime>()));

        /// <summary>
        /// SelectedDateChanged fires only from SetSelectedDate, CalendarDateChanged only from the
        /// month buttons, and CalendarDateChangedByOther only when SetSelectedDateByOtherEvent
        /// switches months with withEvent true.
        /// </summary>
        public event Action<DateTime> SelectedDateChanged;
        public event Action CalendarDateChanged;
        public event Action CalendarDateChangedByOther;

        public MeetingCalendar()
        {
            BizDebugger.Instance.Debug("Start init MeetingCalendar");
            
            InitializeComponent();

            RanderDays();
        }

        /// <summary>
        /// Places buttons from row 1 onward in column weekday + 1 (Sunday 0 goes to column 1,
        /// Saturday 6 to column 7) and moves to the next row after each Saturday. For a month that
        /// starts on a Wednesday, days 1 to 4 fill columns 4 to 7 of row 1 and day 5 opens row 2.
        /// Days that would need a row past RowDefinitions.Count are not drawn.
        /// </summary>
        private void RanderDays()
        {
            var currentDate = new DateTime(this.CurrentDate.Year, this.CurrentDate.Month, 1);
            var row = 1;
            var weekday = (int)currentDate.DayOfWeek;

            #region 清除按钮
            // Walks backwards so RemoveAt does not shift indices still to be visited; only Button
            // children are removed, and other grid children stay.
            for (var i = this.calendarItemContainer.Children.Count - 1; i >= 0; i--)
            {
                if (this.calendarItemContainer.Children[i] is Button)
                {
                    this.calendarItemContainer.Children.RemoveAt(i);
                }
            }
            #endregion

            #region 设置上月按钮是否是可用状态，
            // The previous-month button is hidden only while the current month of the current year
            // is shown.
            if (currentDate.Year == DateTime.Now.Year)
                if (currentDate.Month == DateTime.Now.Month)
                {
                    this.subMonthBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.subMonthBtn.Visibility = Visibility.Visible;
                }
            else
            {
                this.subMonthBtn.Visibility = Visibility.Visible;
            }
            #endregion

            while (currentDate.Year == this.CurrentDate.Year && currentDate.Month == this.CurrentDate.Month && row < this.calendarItemContainer.RowDefinitions.Count)
            {
                var button = new Button();
                button.Tag = currentDate.Date;

                // DataContext carries a Visibility, which is Visible only for appointment dates
                // from today onward.
                if (AppointmentDates.Contains(currentDate.Date))
                {
                    if (currentDate.Date >= DateTime.Now.Date)
                    {
                        button.DataContext = Visibility.Visible;
                    }
                    else
                    {
                        //过去的时间不显示
                        button.DataContext = Visibility.Collapsed;
                    }
                }
                else
                {
                    button.DataContext = Visibility.Collapsed;
                }

                button.Style = this.Resources["CalendarItemWithStatusStyle"] as Style;

                if (currentDate.DayOfWeek == DayOfWeek.Saturday || currentDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    button.Foreground = new SolidColorBrush(Color.FromArgb(255, 177, 177, 177));
                }

                // Only today's button keeps the style's border; the selected day then overrides it
                // with blue and becomes selectedItem.
                if (currentDate.Date != DateTime.Now.Date)
                {
                    button.BorderBrush = null;
                }
                if (currentDate.Date == this.SelectedDate.Date)
                {
                    selectedItem = button;
                    selectedItem.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 97, 228));
                }

                button.Content = currentDate.Day.ToString();

                if (currentDate.Date < DateTime.Now.Date)
                {
                    button.IsEnabled = false;
                }
                this.calendarItemContainer.Children.Add(button);
                Grid.SetColumn(button, weekday + 1);
                Grid.SetRow(button, row);

                if (weekday == (int)DayOfWeek.Saturday)
                {
                    row = row + 1;
                }
                currentDate = currentDate.AddDays(1);
                weekday = (int)currentDate.DayOfWeek;
            }
        }

        public DateTime CurrentDate
        {
            get { return (DateTime)GetValue(CurrentDateProperty); }
            set
            {
                SetValue(CurrentDateProperty, value);
                RanderDays();
            }
        }

        /// <summary>
        /// Set by RanderDays and by the SelectedDate setter, which resets this button's border
        /// before moving the highlight.
        /// </summary>
        private Button selectedItem
        {
            get;
            set;
        }
        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            // Finds the drawn button whose Tag holds the new day. The old selectedItem goes back
            // to a gray border if it is today, or to no border otherwise, and the new one gets the
            // blue border. If no button matches, the highlight stays where it was, but the value
            // still changes.
            set
            {
                var oldVal = this.SelectedDate;
                SetValue(SelectedDateProperty, value);

                foreach (var item in this.calendarItemContainer.Children)
                {
                    if (item is Button && (item as Button).Tag is DateTime
                        && value.Date == ((DateTime)(item as Button).Tag).Date)
                    {
                        if (selectedItem != null)
                        {
                            if (((DateTime)selectedItem.Tag).Date == DateTime.Now.Date)
                            {
                                selectedItem.BorderBrush =  new SolidColorBrush(Color.FromArgb(255, 177, 177, 177));
                            }
                            else
                            {
                                selectedItem.BorderBrush = null;
                            }
                        }
                        selectedItem = item as Button;
                        selectedItem.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 97, 228));
                        break;
                    }
                }

                this.OnPropertyChanged(new DependencyPropertyChangedEventArgs(SelectedDateProperty, oldVal, value));
            }
        }

        /// <summary>
        /// Click bubbles up from the day buttons; clicking the day that is already selected does
        /// nothing, so its time is kept.
        /// </summary>
        private void calendarItemContainer_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Button)
            {
                var button = e.OriginalSource as Button;
                if (button.Tag is DateTime)
                {
                    var date = (DateTime)button.Tag;

                    if (this.SelectedDate.Date != date.Date)
                    {
                        this.SetSelectedDate(date);
                    }
                }
            }
        }

        /// <summary>
        /// Past dates are clamped to today. The grid is redrawn first, then the selection is
        /// applied with withEvent false, so only SelectedDateChanged fires, carrying the normalized
        /// value rather than the argument.
        /// </summary>
        public void SetSelectedDate(DateTime date)
        {
            if (date.Date < DateTime.Now.Date)
            {
                date = DateTime.Now.Date;
            }

            this.RanderDays();
            this.SetSelectedDateByOtherEvent(date, false);
            if (this.SelectedDateChanged != null)
            {
                this.SelectedDateChanged(this.SelectedDate);
            }
        }

        /// <summary>
        /// When the date is in another month, CurrentDate is set first so that the grid shows that
        /// month before SelectedDate looks for the matching button.
        /// </summary>
        public void SetSelectedDateByOtherEvent(DateTime date, bool withEvent = true)
        {
            var oldSelectedDate = this.SelectedDate.Date;
            if (date.Year != this.CurrentDate.Year || date.Month != this.CurrentDate.Month)
            {
                this.CurrentDate = date;
                if (withEvent && this.CalendarDateChangedByOther != null)
                {
                    this.CalendarDateChangedByOther();
                }
                this.SelectedDate = date;
            }
            if (date.Date == DateTime.Now.Date)
            {
                // Today keeps the given hour and minute with seconds dropped, or the current ones
                // if the given time has passed; other new days default to 08:00; re-selecting the
                // same day keeps its time.
                var time = date < DateTime.Now ? DateTime.Now : date;
                // For example, at 10:15:42 a request for today at 09:00 gives 10:15:00, and one
                // for today at 16:45:30 gives 16:45:00.
                this.SelectedDate = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
            }
            else if (date.Date == oldSelectedDate)
            {
                this.SelectedDate = date;
            }
            else
            {
                this.SelectedDate = new DateTime(date.Year, date.Month, date.Day, 8, 0, 0);
            }
        }

        /// <summary>
        /// Unlike SetSelectedDateByOtherEvent, today always takes the current hour and minute and
        /// the given time is ignored; the shown month never changes, and none of the control's
        /// Action events is raised.
        /// </summary>
        public void ResetSelectedDateWithoutEvent(DateTime date)
        {
            if (date.Date == DateTime.Now.Date)
            {
                var now = DateTime.Now;
                this.SelectedDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            }
            else
            {
                this.SelectedDate = new DateTime(date.Year, date.Month, date.Day, 8, 0, 0);
            }
        }

        /// <summary>
        /// Only assigning a new collection redraws; adding to or removing from the existing
        /// collection does not, because nothing here listens to its changes.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DateTime> AppointmentDates
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<DateTime>)GetValue(AppointmentDatesProperty); }
            set
            {
                SetValue(AppointmentDatesProperty, value);
                RanderDays();
            }
        }

        /// <summary>
        /// The CurrentDate setter redraws the new month before RanderNewMonth picks a date in it.
        /// </summary>
        private void subMonthBtn_Click(object sender, RoutedEventArgs e)
        {
            this.CurrentDate = this.CurrentDate.Date.AddMonths(-1);
            RanderNewMonth();

            if (this.CalendarDateChanged != null)
            {
                this.CalendarDateChanged();
            }
        }

        /// <summary>
        /// Selects now when the current month is shown, and otherwise the 1st, which gets 08:00
        /// unless it was already the selected day. The date already lies in CurrentDate's month, so
        /// SetSelectedDateByOtherEvent neither redraws nor raises CalendarDateChangedByOther here.
        /// </summary>
        private void RanderNewMonth()
        {
            if (this.CurrentDate.Year == DateTime.Now.Year && this.CurrentDate.Month == DateTime.Now.Month)
            {
                this.SetSelectedDateByOtherEvent(DateTime.Now, true);
            }
            else
            {
                this.SetSelectedDateByOtherEvent(new DateTime(this.CurrentDate.Date.Year, this.CurrentDate.Date.Month, 1), true);
            }
        }

        /// <summary>
        /// Moving forward has no upper limit, unlike the previous-month button.
        /// </summary>
        private void addMonthBtn_Click(object sender, RoutedEventArgs e)
        {
            this.CurrentDate = this.CurrentDate.Date.AddMonths(1);
            RanderNewMonth();

            if (this.CalendarDateChanged != null)
            {
                this.CalendarDateChanged();
            }
        }
    }
}
