/*
 * Date picker in which a button opens a popup calendar. Picking a day writes SelectedDate, raises
 * SelectedDateChanged and closes the popup. When the popup closes, ignoreClick is set for about
 * 100 ms, and an expand-button click that arrives in that window is swallowed instead of reopening
 * the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// DateComboBox.xaml 的交互逻辑
    /// </summary>
    public partial class DateComboBox : UserControl
    {

        /// <summary>
        /// The default is read once, when the static field is initialized, so every instance starts
        /// from the date on which the type was first loaded.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(DateComboBox),
            new PropertyMetadata(DateTime.Now.Date));

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(DateComboBox),
            new PropertyMetadata(false));

        private bool ignoreClick = false;

        public DateComboBox()
        {
            BizDebugger.Instance.Debug("Start init DateComboBox");
            InitializeComponent();
            // The calendar offers nothing before the moment of construction unless SetStartDate
            // moves the limit.
            this.calendar.DisplayDateStart = DateTime.Now;
        }

        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            // The setter also opens or closes the popup. calendarPopup_Closed calls SetValue
            // directly so that the flag is cleared without touching IsOpen again.
            set { SetValue(IsExpandedProperty, value); this.calendarPopup.IsOpen = value; }
        }

        private void expandBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!ignoreClick)
            {
                IsExpanded = true;
            }
            else
            {
                ignoreClick = false;
            }
        }

        private void calendarPopup_Closed(object sender, EventArgs e)
        {
            this.SetValue(IsExpandedProperty, false);
            ignoreClick = true;
            // A background task clears the flag after 100 ms. A click that reaches expandBtn_Click
            // first is consumed there and clears the flag itself.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(100);
                ignoreClick = false;
            });

        }

        private void calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only dates are compared, so picking the day already held keeps its time and raises
            // no event, although the popup still closes. For example, today takes the current
            // clock time, while any other day gets 08:00:00.
            if (this.SelectedDate.Date != this.calendar.SelectedDate.Value.Date)
            {                
                DateTime time;
                if (this.calendar.SelectedDate.Value.Date == DateTime.Now.Date)
                {
                    time = new DateTime(this.calendar.SelectedDate.Value.Year, this.calendar.SelectedDate.Value.Month, this.calendar.SelectedDate.Value.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                }
                else
                {
                    time = new DateTime(this.calendar.SelectedDate.Value.Year, this.calendar.SelectedDate.Value.Month, this.calendar.SelectedDate.Value.Day, 8, 0, 0);
                }
                this.SelectedDate = time;
                if (this.SelectedDateChanged != null)
                    this.SelectedDateChanged(this.SelectedDate);
            }
            if (this.calendarPopup.IsOpen)
            {
                this.calendarPopup.IsOpen = false;
            }
        }

        public event Action<DateTime> SelectedDateChanged;

        /// <summary>
        /// Setting calendar.SelectedDate raises SelectedDatesChanged. Because SelectedDate already
        /// matches, that handler raises no event and only closes the popup if it is open.
        /// </summary>
        public void SetDate(DateTime date)
        {
            SelectedDate = date;
            this.calendar.SelectedDate = date;
            this.calendar.DisplayDate = date;
        }

        public void SetStartDate(DateTime date)
        {
            this.calendar.DisplayDateStart = date;

        }
    }
}
