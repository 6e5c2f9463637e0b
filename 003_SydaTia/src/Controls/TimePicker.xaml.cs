using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SydaTia.ViewModels;

namespace SydaTia.Controls
{
    /// <summary>
    /// One room's time slots from StartTime to the end of that day. Slots overlapping a booked
    /// meeting are Booked; the user drags over free slots to select one contiguous period.
    /// </summary>
    public partial class TimePicker : UserControl
    {
        private const int SlotMinutes = 15;

        private List<TimeBlock> blocks = new List<TimeBlock>();

        /// <summary>
        /// The slot where the current drag started; null while no drag is running.
        /// </summary>
        private TimeBlock anchor;

        public TimePicker()
        {
            BizDebugger.Instance.Debug("Start init TimePicker");
            InitializeComponent();
            AppointmentList = new ObservableCollection<Appointment>();
            SelectionPeriod = new List<DateTime>();
        }

        public event Action<DateTime, DateTime, TimePicker> SelectedTimeBlockChangedWithSender;

        /// <summary>
        /// Booked meetings of the room; read by GenerateTimes.
        /// </summary>
        public ObservableCollection<Appointment> AppointmentList { get; set; }

        /// <summary>
        /// The room list's scroll viewer; mouse wheel over the picker scrolls it.
        /// </summary>
        public ScrollViewer ParentScroll { get; set; }

        /// <summary>
        /// Start times of the selected slots, in order.
        /// </summary>
        public List<DateTime> SelectionPeriod { get; private set; }

        public DateTime StartTime { get; private set; }

        /// <summary>
        /// Rebuilds the slots from start to midnight and drops the selection. alignToSlot rounds
        /// start up to a slot boundary (14:07 gives 14:15).
        /// </summary>
        public void GenerateTimes(DateTime start, bool alignToSlot)
        {
            var end = start.Date.AddDays(1);
            if (alignToSlot)
            {
                start = start.Date.AddMinutes(Math.Ceiling(start.TimeOfDay.TotalMinutes / SlotMinutes) * SlotMinutes);
            }
            StartTime = start;
            SelectionPeriod = new List<DateTime>();
            blocks = new List<TimeBlock>();
            for (var time = start; time < end; time = time.AddMinutes(SlotMinutes))
            {
                var booked = AppointmentList.FirstOrDefault(a => a.StartTime < time.AddMinutes(SlotMinutes) && a.EndTime > time);
                blocks.Add(new TimeBlock
                {
                    Time = time,
                    DisplayText = time.Minute == 0 ? time.ToString("HH") : "",
                    Enabled = booked == null,
                    Tip = booked == null ? null : booked.ConfName,
                    Status = booked == null ? AppointmentTypeEnum.Available : AppointmentTypeEnum.Booked
                });
            }
            this.blockList.ItemsSource = blocks;
        }

        public void ClearSelectionPeriod(bool raiseEvent)
        {
            foreach (var block in blocks.Where(b => b.Status == AppointmentTypeEnum.Selection))
            {
                block.Status = AppointmentTypeEnum.Available;
            }
            SelectionPeriod = new List<DateTime>();
            if (raiseEvent && this.SelectedTimeBlockChangedWithSender != null)
            {
                this.SelectedTimeBlockChangedWithSender(DateTime.MinValue, DateTime.MinValue, this);
            }
        }

        /// <summary>
        /// Selects the slots from anchor to block; a range crossing a booked slot is ignored.
        /// </summary>
        private void SelectRange(TimeBlock block)
        {
            int from = blocks.IndexOf(anchor), to = blocks.IndexOf(block);
            var range = blocks.GetRange(Math.Min(from, to), Math.Abs(to - from) + 1);
            if (range.Any(b => !b.Enabled) || range.Select(b => b.Time).SequenceEqual(SelectionPeriod))
            {
                return;
            }
            foreach (var item in blocks.Where(b => b.Enabled))
            {
                item.Status = range.Contains(item) ? AppointmentTypeEnum.Selection : AppointmentTypeEnum.Available;
            }
            SelectionPeriod = range.Select(b => b.Time).ToList();
            if (this.SelectedTimeBlockChangedWithSender != null)
            {
                this.SelectedTimeBlockChangedWithSender(SelectionPeriod.First(), SelectionPeriod.Last().AddMinutes(SlotMinutes), this);
            }
        }

        private TimeBlock BlockAt(MouseEventArgs e)
        {
            var element = this.blockList.InputHitTest(e.GetPosition(this.blockList)) as FrameworkElement;
            return element == null ? null : element.DataContext as TimeBlock;
        }

        private void blockList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var block = BlockAt(e);
            if (block == null || !block.Enabled)
            {
                return;
            }
            // Clicking a selected slot drops the selection.
            if (block.Status == AppointmentTypeEnum.Selection)
            {
                ClearSelectionPeriod(true);
                return;
            }
            anchor = block;
            this.blockList.CaptureMouse();
            SelectRange(block);
        }

        private void blockList_MouseMove(object sender, MouseEventArgs e)
        {
            var block = anchor == null ? null : BlockAt(e);
            if (block != null)
            {
                SelectRange(block);
            }
        }

        private void blockList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.blockList.ReleaseMouseCapture();
        }

        private void blockList_LostMouseCapture(object sender, MouseEventArgs e)
        {
            anchor = null;
        }

        /// <summary>
        /// The picker's own scroll viewer would swallow the wheel; it is passed on to the room list.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (ParentScroll != null)
            {
                ParentScroll.ScrollToVerticalOffset(ParentScroll.VerticalOffset - e.Delta);
                e.Handled = true;
            }
        }
    }
}
