using System;
using System.Linq;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// Start time editor: the date comes in through SetTime, the user picks hour and minute.
    /// Only a change made by the user raises SelectedTimeChanged.
    /// </summary>
    public partial class TimeInputControl : UserControl
    {
        private DateTime date = DateTime.Now.Date;
        private bool settingTime = false;

        public TimeInputControl()
        {
            BizDebugger.Instance.Debug("Start init TimeInputControl");
            InitializeComponent();
            this.hourList.ItemsSource = Enumerable.Range(0, 24).ToList();
            this.minuteList.ItemsSource = Enumerable.Range(0, 60).ToList();
        }

        public event Action<DateTime> SelectedTimeChanged;

        /// <summary>
        /// The date given to SetTime with the chosen hour and minute, seconds dropped.
        /// </summary>
        public DateTime SelectedTime
        {
            get { return this.date.AddHours(this.hourList.SelectedIndex).AddMinutes(this.minuteList.SelectedIndex); }
        }

        public void SetTime(DateTime time)
        {
            settingTime = true;
            this.date = time.Date;
            this.hourList.SelectedIndex = time.Hour;
            this.minuteList.SelectedIndex = time.Minute;
            settingTime = false;
        }

        private void timeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!settingTime && this.SelectedTimeChanged != null)
            {
                this.SelectedTimeChanged(this.SelectedTime);
            }
        }
    }
}
