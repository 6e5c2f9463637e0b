/*
 * Shows one recording in the video list and handles its mouse actions. The avatar's background
 * comes from a MultiBinding of AvatarName and IsActive through MenuItemAvatarConverter. Mouse
 * enter and mouse leave flip IsActive, so the background is re-evaluated on hover. A right-click
 * opens a popup whose items open the file's folder, play its audio or start deleting it, and a
 * double-click plays the video. Every action works on FullName and needs MainWindow to be set for
 * message boxes and loading boxes.
 */
using SydaTia.Converters;
using SydaTia.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace SydaTia.Controls
{
    /// <summary>
    /// VideoInfoItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class VideoInfoItemControl : UserControl
    {
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(VideoInfoItemControl), new PropertyMetadata(""));
        public static readonly DependencyProperty FullNameProperty = DependencyProperty.Register("FullName", typeof(string), typeof(VideoInfoItemControl), new PropertyMetadata(""));
        public static readonly DependencyProperty TimeDescriptionProperty = DependencyProperty.Register("TimeDescription", typeof(string), typeof(VideoInfoItemControl), new PropertyMetadata(""));
        /// <summary>
        /// AvatarName and IsActive are the two inputs read by the avatar converter. IsActive starts
        /// as false, so an item is drawn inactive until it is hovered.
        /// </summary>
        public static readonly DependencyProperty AvatarNameProperty = DependencyProperty.Register("AvatarName", typeof(string), typeof(VideoInfoItemControl), new PropertyMetadata(""));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(VideoInfoItemControl), new PropertyMetadata(false));

        public VideoInfoItemControl()
        {
            BizDebugger.Instance.Debug("Start init VideoInfoItemControl");
            this.InitializeComponent();

            // Because this is set before the binding is attached, the converter's first evaluation
            // already sees the icon name.
            this.AvatarName = "VideoFileIcon";
            MultiBinding mb = new MultiBinding();
            // Both bindings use the control itself as their source, so a change to either property
            // reruns the converter with the current pair of values.
            Binding avatarNameBinding = new Binding("AvatarName") { Source = this };
            Binding isActiveBinding = new Binding("IsActive") { Source = this };
            mb.Bindings.Add(avatarNameBinding);
            mb.Bindings.Add(isActiveBinding);
            mb.Converter = new MenuItemAvatarConverter();
            this.avatar.SetBinding(Border.BackgroundProperty, mb);
        }

        public string FileName
        {
            get => (string)GetValue(FileNameProperty);
            set => SetValue(FileNameProperty, value);
        }

        public string FullName
        {
            get => (string)GetValue(FullNameProperty);
            set => SetValue(FullNameProperty, value);
        }

        public string TimeDescription
        {
            get => (string)GetValue(TimeDescriptionProperty);
            set => SetValue(TimeDescriptionProperty, value);
        }

        public string AvatarName
        {
            get => (string)GetValue(AvatarNameProperty);
            set => SetValue(AvatarNameProperty, value);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            this.IsActive = true;
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            this.IsActive = false;
        }

        private void Border_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The popup opens when the right button is released; the soundOnly failure branch and
            // the del branch below close it again.
            this.contextMenuPopup.IsOpen = true;
        }

        public MainWindow MainWindow { get; set; }

        private void ContextMenuItemControl_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The loading box is shown for every menu action and hidden after the switch,
            // including when the Tag matches no case.
            this.MainWindow.ShowLoadingBox();

            // Each menu item is identified by the string in its Tag.
            switch ((sender as Control).Tag.ToString())
            {
                case "openDir":
                    // Any exception from opening the folder is turned into the FailedOpenFolder
                    // message instead of propagating.
                    try
                    {
                        App.RecordService.OpenFolder(this.FullName);
                    }
                    catch (Exception)
                    {
                        this.MainWindow.ShowMessageBox(this.FindResource("FailedOpenFolder").ToString(), "");
                    }
                    break;
                case "soundOnly":
                    // A false return from PlayVoice is reported with the videoList_fileNotFound
                    // message, and the popup is closed before that message is shown.
                    if (!App.RecordService.PlayVoice(this.FullName))
                    {
                        this.contextMenuPopup.IsOpen = false;
                        this.MainWindow.ShowMessageBox(this.FindResource("videoList_fileNotFound").ToString(), "");
                    }
                    break;
                case "del":
                    this.contextMenuPopup.IsOpen = false;
                    // Deletion continues in MainWindow; the list is rebuilt by
                    // VideoFileListControl when MainWindow raises DelVideoFileFinsihed.
                    this.MainWindow.ShowDelVideoFileConfirm(this.FullName);
                    break;
            }

            this.MainWindow.HideLoadingBox();
        }

        private void userControl_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Plays the video at FullName and, like the soundOnly item, shows the file-not-found
            // message when PlayVideo returns false.
            if (!App.RecordService.PlayVideo(this.FullName))
            {
                this.MainWindow.ShowMessageBox(this.FindResource("videoList_fileNotFound").ToString(), "");
            }
        }
    }
}
