/*
 * Heads one day's group in the video list and exposes that day as the GroupDate dependency
 * property, which stays DateTime.MinValue until it is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// VideoInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class VideoInfoControl : UserControl
    {
        public VideoInfoControl()
        {
            BizDebugger.Instance.Debug("Start init VideoInfoControl");
            this.InitializeComponent();
        }

        public DateTime GroupDate
        {
            get { return (DateTime)GetValue(GroupDateProperty); }
            set
            {
                // The old value is read before SetValue so that the change notification raised
                // below carries both the old date and the new date.
                var oldValue = this.GroupDate;
                SetValue(GroupDateProperty, value);
                this.OnPropertyChanged(new DependencyPropertyChangedEventArgs(GroupDateProperty, oldValue, value));
            }
        }

        public static readonly DependencyProperty GroupDateProperty = DependencyProperty.Register("GroupDate", typeof(DateTime), typeof(VideoInfoControl), new PropertyMetadata(DateTime.MinValue));
    }
}
