/*
 * Builds the recorded-video list. Init clears the panel, fetches every record from
 * App.RecordService and sorts the records by RecordDateTime. It adds one VideoInfoControl per
 * calendar day, and each one holds a VideoInfoItemControl per record. The owning MainWindow is
 * read from Tag, so Tag must hold a MainWindow before Init runs. When MainWindow raises
 * DelVideoFileFinsihed, the whole list is rebuilt while the loading box is shown.
 */
using SydaTia.Models.Response;
using SydaTia.Service;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// VideoFileListControl.xaml 的交互逻辑
    /// </summary>
    public partial class VideoFileListControl : UserControl, IControlBase
    {
        public VideoFileListControl()
        {
            BizDebugger.Instance.Debug("Start init VideoFileListControl");
            this.InitializeComponent();
        }

        private MainWindow mainWindow
        {
            get => this.Tag as MainWindow;
        }

        public void Init()
        {
            this.videoInfoContainer.Children.Clear();
            // Removing the handler before adding it keeps exactly one subscription however often
            // Init runs, so one deletion triggers only one rebuild.
            mainWindow.DelVideoFileFinsihed -= MainWindow_DelVideoFileFinsihed;
            mainWindow.DelVideoFileFinsihed += MainWindow_DelVideoFileFinsihed;
            var fileList = App.RecordService.GetAllRecords();
            if (fileList.Any())
            {
                DateTime? currentGroup = null;
                VideoInfoControl vc = null;
                VideoInfoItemControl vic = null;
                foreach (var item in fileList.OrderBy(g => g.RecordDateTime))
                {
                    // Because the records are sorted, records of the same day sit next to each
                    // other, and a new group starts only when the date part changes. For example,
                    // records at 09:00 and 18:00 on one day and 08:00 on the next day give two
                    // groups, holding two items and one item.
                    if (!currentGroup.HasValue || currentGroup.Value.Date != item.RecordDateTime.Date)
                    {
                        currentGroup = item.RecordDateTime.Date;
                        vc = new VideoInfoControl();
                        vc.GroupDate = item.RecordDateTime.Date;
                        this.videoInfoContainer.Children.Add(vc);
                    }
                    // Each item gets the window so that its context menu can show message boxes
                    // and loading boxes.
                    vic = new VideoInfoItemControl()
                    {
                        FileName = item.RecordName,
                        FullName = item.RecordPath,
                        TimeDescription = item.RecordTime,
                        MainWindow = this.mainWindow
                    };
                    vc.VideoInfoItemContainer.Children.Add(vic);

                    // Hides the empty-list placeholder as soon as any record is added; the else
                    // branch shows it when there are no records.
                    this.NoFilesContainer.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.NoFilesContainer.Visibility = Visibility.Visible;
            }
        }

        private void MainWindow_DelVideoFileFinsihed()
        {
            this.mainWindow.ShowLoadingBox();
            this.Init();
            this.mainWindow.HideLoadingBox();
        }
    }
}
