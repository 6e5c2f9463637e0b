/*
 * Runs the application's main window, where a side menu decides which content panel is visible and
 * overlay containers in the same window act as dialogs for messages, password and avatar changes,
 * meeting invitations, deletions and updates. An overlay opens when its container's Visibility is
 * set to Visible and closes when it is collapsed. Server work goes through App's static services;
 * slow calls run on Task pool threads, and any result that touches controls comes back through
 * Dispatcher.BeginInvoke. InviteMeetingNumber and the other invitation properties must hold values
 * before InvitationType is assigned, because its setter uses them to build mail or copy text. For
 * updates, the window checks for the newest version, downloads the installer with a WebClient that
 * reports progress through the window's IProgress<double>.Report, then starts the installer and
 * ends the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SydaTia.ViewModels;
using SydaTia.Controls;
using System.Threading.Tasks;
using System.Net;
using System.IO;
using System.ComponentModel;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using SydaTia.Service;
using NLog;
using SydaTia.Models.Response;

namespace SydaTia
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, IProgress<double>
    {
        /// <summary>
        /// Next Index for a new TextMsgInfo entry. It starts at 1 and only grows, and neither
        /// ShowInviteBox nor a successful send resets it, so each entry added while this window
        /// exists gets a distinct Index that listBox_MouseLeftButtonUp can match against a Border's
        /// Tag.
        /// </summary>
        private int phoneNumberListIndex = 1;                
        /// <summary>
        /// Kept so that the next menu switch can hide the panel being replaced. It also receives
        /// this window in its Tag and is initialised when it becomes current.
        /// </summary>
        private Control currentDisplayingContent;    //当前正在显示的内容
        /// <summary>
        /// Backing value for InvitationType. Writing this field directly skips all the panel
        /// switching and the mail or copy work that the property setter does.
        /// </summary>
        private InvitationType _invitationType;      //要发送的邀请方式，短信、邮件、复制到剪贴板
        /// <summary>
        /// Parsed once from hex. The ff alpha byte makes it opaque, and StackPanel_MouseEnter uses
        /// it as the hover colour of the email-invite label.
        /// </summary>
        private Brush activeBrush = new BrushConverter().ConvertFrom("#ff279aff") as Brush;
        private Brush inactiveBrush = new BrushConverter().ConvertFrom("#00279aff") as Brush;
        public MainWindow()
        {
            BizDebugger.Instance.Debug("Start init MainWindow");
            InitializeComponent();
            BizDebugger.Instance.Debug("Finished MainWindow.InitializeComponent");
            // When App was started through its protocol handler, the window is built but kept
            // hidden and off the taskbar. window_StateChanged puts it back on the taskbar once the
            // window returns to Normal.
            if ((Application.Current as App).AppStartedByProtocal)
            {
                this.Hide();
                this.ShowInTaskbar = false;
            }
            // The choose-image button takes its icon brush from DataContext.
            // btnChooseImg_MouseEnter and MouseLeave replace it with the active or the normal
            // icon, and this line sets the starting normal icon.
            this.btnChooseImg.DataContext = new ImageBrush()
            {
                ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/ChangeAvatar.png")),
                Stretch = Stretch.UniformToFill
            };

            //主菜单下面三个按钮,去掉图标大小的空白部分
            foreach (var control in tabMenu.Children)
            {
                // Only SideMenuItem children are adjusted; the type test skips any other element
                // in tabMenu.Children.
                if (control is SideMenuItem)
                {
                    (control as SideMenuItem).SetAvatarMargin(0);
                }
            }

            //按协议启动和外壳启动时软件程序都在内存中，所以检查更新(限定每次启动程序只检查更新一次)
            Task.Factory.StartNew(() =>
            {
                // Runs on a thread-pool thread, so the one-second Sleep delays the check without
                // blocking the window, and AutoCheckUpdate must send its control changes through
                // the Dispatcher. The AutoUpdaterPrompted flag lives on the App instance, so once
                // an update has been announced, later MainWindow instances in the same process
                // skip the check.
                System.Threading.Thread.Sleep(1000);
                if (!(Application.Current as App).AutoUpdaterPrompted)
                {
                    AutoCheckUpdate();                    
                }
            });
            BizDebugger.Instance.Debug("Finished MainWindow.Constructor function");

        }
        #region 主菜单
        /// <summary>
        /// 检查更新，有可用更新弹出提示使能更新按钮，无法检查是否可用更新不做任何事情
        /// </summary>
        private void AutoCheckUpdate()
        {
            string currentVersion = App.AppService.GetAppCurrentVersion();                        
            var updateInfo = App.AppService.GetNewestVersionInformation();
            // When Result is false or the versions match, nothing is shown and AutoUpdaterPrompted
            // stays unset, so the next MainWindow construction checks again.
            if (updateInfo.Result && currentVersion != updateInfo.Data.NewVersionId)
            {
                // Controls belong to the UI thread, so every assignment goes through BeginInvoke.
                // newVersionUrl is set in the same block because autoUpdateBtn_Click reads it on
                // the UI thread once the box is visible.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.autoUpdateVersion.Text = updateInfo.Data.NewVersionId;
                    this.newVersionUrl = updateInfo.Data.UpdateUrl;
                    this.autoUpdateDownloadingContainer.Visibility = System.Windows.Visibility.Collapsed;
                    this.autoUpdateBtn.Visibility = System.Windows.Visibility.Visible;
                    this.updateContent.Visibility = System.Windows.Visibility.Visible;
                    this.alreadyLatestGrid.Visibility = System.Windows.Visibility.Collapsed;
                    this.autoUpdateContainer.Visibility = Visibility.Visible;
                }));
                (Application.Current as App).AutoUpdaterPrompted = true;
            }
        }


        /// <summary>
        /// Written by AutoCheckUpdate and ShowAutoUpdateBox only when a different version is found,
        /// in the same steps that make autoUpdateBtn visible. autoUpdateBtn_Click builds a Uri from
        /// it, which needs an absolute URI, so the empty default must not reach that click.
        /// </summary>
        private string newVersionUrl = "";

        /// <summary>
        /// Called from window_Loaded and ForceRefresh to reset the side menu to its first item.
        /// </summary>
        private void InitMenu()
        {
            this.tabMenu.SelectedMenuItemIndex = 0;            
        }


        /// <summary>
        /// The setter also writes the brush straight onto avatar.Background. WPF bypasses CLR
        /// wrappers for bindings and direct SetValue calls, so only assignments through this
        /// property change the visible avatar.
        /// </summary>
        public ImageBrush avatarImageBrush
        {
            get { return (ImageBrush)GetValue(avatarImageBrushProperty); }
            set
            {
                SetValue(avatarImageBrushProperty, value);
                avatar.Background = value;
            }
        }
        public static readonly DependencyProperty avatarImageBrushProperty =
            DependencyProperty.Register("avatarImageBrush", typeof(ImageBrush), typeof(MainWindow), new PropertyMetadata(null));


        /// <summary>
        /// Setting a text avatar first paints avatar gray (RGB 153,153,153) and then stores the
        /// text, so any later image brush has to be assigned after this one.
        /// </summary>
        public string avatarTextImage
        {
            get { return (string)GetValue(avatarTextImageProperty); }
            set {
                avatar.Background = new SolidColorBrush(Color.FromArgb(255,153,153,153));
                SetValue(avatarTextImageProperty, value);
            }
        }
        public static readonly DependencyProperty avatarTextImageProperty =
            DependencyProperty.Register("avatarTextImage", typeof(string), typeof(MainWindow), new PropertyMetadata(null));



        /// <summary>
        /// While no image avatar is loaded, the first character of the new name becomes the text
        /// avatar: 'Alice' gives 'A', and null or empty gives an empty string. Substring(0, 1)
        /// takes one UTF-16 unit.
        /// </summary>
        public string NickName
        {
            get { return (string)GetValue(NickNameProperty); }
            set
            {
                if (this.avatarImageBrush == null || this.avatarImageBrush.ImageSource == null)
                {
                    avatarTextImage = string.IsNullOrEmpty(value) ? "" : value.Substring(0, 1);
                    this.avatarTextSmall.Text = avatarTextImage;
                }
                SetValue(NickNameProperty, value);
            }
        }
        public static readonly DependencyProperty NickNameProperty =
            DependencyProperty.Register("NickName", typeof(string), typeof(MainWindow), new PropertyMetadata(""));

        public string LoginName
        {
            get { return (string)GetValue(LoginNameProperty); }
            set
            {
                SetValue(LoginNameProperty, value);
            }
        }
        public static readonly DependencyProperty LoginNameProperty =
            DependencyProperty.Register("LoginName", typeof(string), typeof(MainWindow), new PropertyMetadata(""));

        private void button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void tabMenu_MenuItenIndexChanged(int oldIndex, int newIndex, string titleText, string itemName)
        {
            // Logs the raw menu arguments before anything changes, so a failure inside a panel's
            // Init can be matched to the selection that caused it.
            BizDebugger.Instance.Debug(string.Format("start secondLevelMenu_MenuItemIndexChanged:{0},{1},{2},{3}", oldIndex, newIndex, titleText, itemName));
            // The settings icon goes back to its unselected image on every menu switch. The wait
            // cursor stays on until the new panel's Init returns.
            ResetSettingStatus();
            ShowLoadingBox();
            try
            {
                this.titleText.Text = titleText;

                // Taken before the switch so the previous panel is hidden only after the new one
                // is already visible.
                Control oldContent = currentDisplayingContent;
                switch (newIndex)
                {
                    case 0:
                        content_0.Visibility = Visibility.Visible;
                        currentDisplayingContent = content_0;
                        break;
                    case 1:
                        content_1.Visibility = Visibility.Visible;
                        currentDisplayingContent = content_1;
                        break;
                    case 2:
                        content_2.Visibility = Visibility.Visible;
                        currentDisplayingContent = content_2;
                        break;
                    case 3:
                        // Menu index 3 maps to one of two panels, chosen by App.AccountType:
                        // content_3_1 for Exclusive accounts and content_3_2 for every other type.
                        if (App.AccountType == AccountType.Exclusive)
                        {
                            this.content_3_1.Visibility = Visibility.Visible;
                            currentDisplayingContent = this.content_3_1;
                        }
                        else
                        {
                            this.content_3_2.Visibility = Visibility.Visible;
                            currentDisplayingContent = this.content_3_2;
                        }
                        break;
                    case 4:
                        content_4.Visibility = Visibility.Visible;
                        currentDisplayingContent = content_4;
                        break;
                    default:
                        break;
                }

                if (oldContent != null)
                {
                    // Hidden, not Collapsed, so the old panel keeps its layout space reserved
                    // while it is out of view.
                    oldContent.Visibility = Visibility.Hidden;
                }
                // The edit form of my meetings is content_1 shown without a tab change.
                if (currentDisplayingContent != content_1)
                {
                    content_1.Visibility = Visibility.Hidden;
                }

                if (currentDisplayingContent != null)
                {
                    currentDisplayingContent.Tag = this; //传递MainWindow,用于异步调用完成后更新MainWindow
                    // Init runs every time a panel is switched to, not only the first time, so
                    // IControlBase implementations reload their state on each selection of their
                    // tab.
                    if (currentDisplayingContent is IControlBase)
                    {
                        (currentDisplayingContent as IControlBase).Init();
                    }
                }

                HideLoadingBox();
            }
            catch (Exception)
            {
                // On failure the cursor is restored before the exception is rethrown, so the wait
                // cursor is not left on. The closing debug line is written only on success.
                HideLoadingBox();
                throw;
            }
            BizDebugger.Instance.Debug("Finished secondLevelMenu_MenuItemIndexChanged");
        }
        #endregion

        #region 系统设置
        public Visibility ShowLoading
        {
            get { return (Visibility)GetValue(ShowLoadingProperty); }
            set { SetValue(ShowLoadingProperty, value); }
        }

        public static readonly DependencyProperty ShowLoadingProperty =
            DependencyProperty.Register("ShowLoading", typeof(Visibility), typeof(MainWindow),
            new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Puts back the unselected settings icon. A new ImageBrush and BitmapImage are built on
        /// every call rather than reused.
        /// </summary>
        private void ResetSettingStatus()
        {
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/Setting.png"));
            brush.Stretch = Stretch.Uniform;
            this.settingContainer.Background = brush;
        }
        #endregion

        #region 鼠标相关
        #region 标题栏移动窗体
        private void titleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left button is still down,
                // and the empty catch absorbs that. The ChangedButton test keeps right and middle
                // clicks from starting a drag.
                if (e.ChangedButton == MouseButton.Left)
                {
                    this.DragMove();
                }
            }
            catch { }
        }
        #endregion

        #region 系统设置
        /// <summary>
        /// Shows the selected settings icon only while the button is held. The matching
        /// MouseLeftButtonUp restores the normal icon and opens the dialog.
        /// </summary>
        private void settingContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //设置
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/Setting-Selected.png"));
            brush.Stretch = Stretch.Uniform;
            this.settingContainer.Background = brush;
        }

        private void settingContainer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/Setting.png"));
            brush.Stretch = Stretch.Uniform;
            this.settingContainer.Background = brush;

            // The native handle lets ConferenceService open its settings dialog owned by this
            // window. The dialog is placed at the main window's top edge, and at its left edge
            // shifted 90 units right after truncation to int: Left 100.6 gives 190.
            var unmanagedWindowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            App.ConferenceService.ShowSettingDlg(unmanagedWindowHandle, (int)Application.Current.MainWindow.Top, (int)Application.Current.MainWindow.Left + 90, true);
        }
        #endregion

        #region 消息框
        private void msgHideButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.messageBoxContainer.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void msgHideBtn_Click(object sender, RoutedEventArgs e)
        {
            this.messageBoxContainer.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Collapsing first and then showing again means a box that is already open is shown again
        /// with the new texts, and every call produces a fresh change to Visible. An empty
        /// description clears any text left over from an earlier call.
        /// </summary>
        public void ShowMessageBox(string content, string description = "")
        {
            this.messageBoxContainer.Visibility = System.Windows.Visibility.Collapsed;
            this.msgContent.Text = content;
            this.msgDescription.Text = description;
            this.messageBoxContainer.Visibility = System.Windows.Visibility.Visible;
        }
        #endregion

        #region 加载框
        //隐藏加载提示
        private void loadingHideButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.HideLoadingBox();
        }

        /// <summary>
        /// Mouse.OverrideCursor is application-wide and is not counted, so a single HideLoadingBox
        /// undoes any number of ShowLoadingBox calls.
        /// </summary>
        public void ShowLoadingBox()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void HideLoadingBox()
        {
            Mouse.OverrideCursor = null;
        }
        #endregion

        #region 账户相关

        /// <summary>
        /// 点击头像弹出菜单
        /// </summary>
        private void avatar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //菜单弹出
            this.accountSettingPopup.IsOpen = !this.accountSettingPopup.IsOpen;
            // The work runs off the UI thread because GetUserLogo is a service call; only the
            // final avatar update is sent back through the avatar's Dispatcher.
            Task.Factory.StartNew(() =>
            {
                var remotePicturUrl = App.AccountService.GetUserLogo();
                var local_PicturUrl = App.HeadPictureUrl;
                if (!string.IsNullOrEmpty(local_PicturUrl))
                {
                    local_PicturUrl = local_PicturUrl.Replace("http://", "");
                }
                if (!string.IsNullOrEmpty(remotePicturUrl))
                {
                    remotePicturUrl = remotePicturUrl.Replace("http://", "");
                }


                //网络图片有更新
                if (!string.IsNullOrEmpty(local_PicturUrl) && !string.IsNullOrEmpty(remotePicturUrl) && !remotePicturUrl.Equals(local_PicturUrl))
                {
                    // A refresh happens only when both the local and the remote URL are non-empty
                    // and differ; with no cached local URL nothing changes. The stripped remote
                    // URL becomes App.HeadPictureUrl, and what GetRealHeadUrl returns for it is
                    // what RefreshHeadPicture receives.
                    Action<string> updateHeadPictureAction = (imgUrl) =>
                    {
                        App.HeadPictureUrl = imgUrl;
                        imgUrl = RalbeVikUtil.GetRealHeadUrl(imgUrl);
                        //刷新头像缓存
                        App.RefreshHeadPicture(imgUrl);
                        //刷新主界面上的头像Brush
                        ImageBrush imageBrush = new ImageBrush();
                        imageBrush.ImageSource = App.HeadPicutureBitmapImage;
                        imageBrush.Stretch = Stretch.UniformToFill;
                        // If the cache holds no image after the refresh, the current avatar brush
                        // stays in place.
                        if (imageBrush.ImageSource != null)
                        {
                            avatarImageBrush = imageBrush;
                        }
                    };
                    // The URL is passed as the Action<string> argument. The whole update runs on
                    // the UI thread because it creates brushes and assigns avatarImageBrush.
                    this.avatar.Dispatcher.BeginInvoke(updateHeadPictureAction, remotePicturUrl);
                }
            });
        }

        private void UpdateData(ImageBrush imageBrush)
        {
            avatar.Background = imageBrush;
        }

        private void pwHideButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.wrongOldPWContainer.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void pwCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.wrongOldPWContainer.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void changePWConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            // isValided gathers the field errors so that every empty box turns red at once.
            // pwValid is a separate gate, and when it fails the method returns immediately with
            // the rule message.
            bool isValided = true;
            if (string.IsNullOrEmpty(this.txtOldPW.Password))
            {
                this.txtOldPW.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);
                isValided = false;
            }
            if (string.IsNullOrEmpty(this.txtNewPW.Password))
            {
                this.txtNewPW.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);
                isValided = false;
            }

            //规则
            bool pwValid = true;
            if (this.txtNewPW.Password.Length < 8)
            {
                pwValid = false;
            }
            // Each negative lookahead rejects a password built from one or two classes only:
            // digits with lowercase, digits with uppercase, digits with symbols (\W), lowercase
            // with symbols, letters only, or uppercase with symbols. 'Abcdefg1' passes and
            // 'abcdefg1' fails. An underscore falls in no excluded class, so 'abcdefg_' passes. A
            // letter outside a-z and A-Z is a word character but not in the final class, so it
            // fails.
            string pattern = @"^(?![0-9a-z]+$)(?![0-9A-Z]+$)(?![0-9\W]+$)(?![a-z\W]+$)(?![a-zA-Z]+$)(?![A-Z\W]+$)[a-zA-Z0-9\W_]+$";
            if (!Regex.IsMatch(this.txtNewPW.Password, pattern))
            {
                pwValid = false;
            }

            // The rule check runs before the confirmation and old-password checks, so a weak new
            // password shows only the rule message even when other fields are also wrong. An empty
            // new password fails here as well, since its length is 0.
            if (!pwValid)
            {
                this.ShowMessageBox(this.FindResource("account_pwRule").ToString(), "");
                return;
            }

            if (this.txtCheckPW.Password != this.txtNewPW.Password)
            {
                this.txtCheckPW.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);
                isValided = false;
            }

            //校验原始密码是否正确
            if (isValided && SydaTia.Models.Request.BaseTokenDataModel.MD5Hash(this.txtOldPW.Password) != App.Password)
            {
                // The old password is checked only when every other check has passed. Its MD5Hash
                // is compared with App.Password, so that value must be held in the same hashed
                // form. A mismatch replaces the form with wrongOldPWContainer, and pwOKBtn_Click
                // brings the form back with the typed values still in place.
                this.changePWContainer.Visibility = System.Windows.Visibility.Collapsed;
                this.wrongOldPWContainer.Visibility = System.Windows.Visibility.Visible;
                isValided = false;
            }



            if (!isValided)
                return;

            // ChangePassword receives the plain old and new passwords. On success the boxes are
            // emptied, the form closes and the side menu is set back to its first item.
            if (App.AccountService.ChangePassword(this.txtOldPW.Password, this.txtNewPW.Password))
            {
                this.ShowMessageBox(this.FindResource("changePW_success").ToString(), "");
                this.changePWContainer.Visibility = System.Windows.Visibility.Collapsed;
                this.txtOldPW.Password = "";
                this.txtNewPW.Password = "";
                this.txtCheckPW.Password = "";

                this.tabMenu.SelectedMenuItemIndex = 0;

            }
            else
            {
                this.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
            }

        }

        /// <summary>
        /// Cancel and the hide button both empty all three password boxes before hiding, so these
        /// two exits leave no earlier input behind.
        /// </summary>
        private void cancelChangePWBtn_Click(object sender, RoutedEventArgs e)
        {
            this.txtOldPW.Password = "";
            this.txtNewPW.Password = "";
            this.txtCheckPW.Password = "";
            this.changePWContainer.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void changePWHideButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.txtOldPW.Password = "";
            this.txtNewPW.Password = "";
            this.txtCheckPW.Password = "";
            this.changePWContainer.Visibility = System.Windows.Visibility.Collapsed;
        }


        /// <summary>
        /// Closing the invite box also sets the name and phone borders back to the gray (RGB
        /// 86,86,86) that addTextMsgPhone_MouseLeftButtonUp uses for valid input, which removes any
        /// red error state.
        /// </summary>
        private void sendInviteMsgHideButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.sendInviteMsgContainer.Visibility = System.Windows.Visibility.Collapsed;
            this.textMsgNameTxt.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 86, 86, 86));
            this.textMsgPhoneNumTxt.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 86, 86, 86));
        }



        private void sendInviteMsgCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.sendInviteMsgContainer.Visibility = System.Windows.Visibility.Collapsed;
        }



        /// <summary>
        /// Raised when the binding pushes the new text to its source. The window's NickName changes
        /// at once, before the server answers. App.NickName is updated only after ModifyUserInfo
        /// succeeds; a failure only shows the common failure message.
        /// </summary>
        private void txtNewNickName_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtNewNickName.Text))
            {
                this.NickName = this.txtNewNickName.Text;
                //更改昵称
                //修改服务器User昵称
                Task.Factory.StartNew((_nickName) =>
                {
                    // The name arrives as the task's state object, taken when the task was
                    // created, so later edits of NickName don't change what is sent.
                    bool result = App.AccountService.ModifyUserInfo(_nickName as string);
                    this.Dispatcher.BeginInvoke(new Action<bool>((success) =>
                    {
                        if (!success)
                        {
                            this.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
                        }
                        else
                        {
                            App.NickName = _nickName as string;
                        }
                    }), result);
                }, this.NickName);
            }
        }

        private void txtNewNickName_KeyUp(object sender, KeyEventArgs e)
        {
            // Moving focus to the window raises LostFocus on the box, and txtNewNickName_LostFocus
            // refills an emptied box, before the box is collapsed.
            if (e.Key == Key.Return)
            {
                this.Focus();
                this.txtNewNickName.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks whose source is a Border or a TextBox are excluded, because a Border click
            // opens the nickname box (Border_MouseLeftButtonUp) and a TextBox click is editing it.
            // Any other click in the grid ends editing.
            if (!(e.OriginalSource is TextBox) && !(e.OriginalSource is Border))
            {
                this.Focus();
                this.txtNewNickName.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Shows the nickname box and gives it keyboard focus so typing starts at once. Enter,
            // a click elsewhere in the grid or closing the popup hides it again.
            this.txtNewNickName.Visibility = System.Windows.Visibility.Visible;
            this.txtNewNickName.Focus();
        }

        private void accountSettingPopup_Closed(object sender, EventArgs e)
        {
            // Closing the account popup ends any nickname edit the same way Enter does.
            this.Focus();
            this.txtNewNickName.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion
        #endregion

        #region 发送邀请 相关
        /// <summary>
        /// Returns true once the appointment window is displayed. It returns false when no
        /// Outlook.Application ProgID is registered or when any COM call throws, and callers then
        /// fall back to a mailto link.
        /// </summary>
        private bool StartOutlookMeeting(string subject, string body, string location, DateTime start, DateTime end)
        {
            //如果没有在系统中注册Outlook.Application，则不是用Outlook的会议功能
            if (Type.GetTypeFromProgID("Outlook.Application") == null)
            {
                return false;
            }

            Microsoft.Office.Interop.Outlook.Application outlookApplication = null;
            Microsoft.Office.Interop.Outlook.AppointmentItem appointment = null;
            try
            {
                outlookApplication = new Microsoft.Office.Interop.Outlook.Application();
                appointment = outlookApplication.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem) as Microsoft.Office.Interop.Outlook.AppointmentItem;

                appointment.Subject = subject;

                //是否将Appointment转换为Meeting(如果有几个与会者，可以生成与会者的邮件发送；如果没有与会者，则直接判断为Appointment)
                appointment.MeetingStatus = Microsoft.Office.Interop.Outlook.OlMeetingStatus.olMeeting;

                // Location gets whatever the caller passes; both callers pass the name that
                // EmailInfo returns, while the subject is InviteMeetingName.
                appointment.Location = location;
                appointment.Start = start;
                appointment.End = end;
                appointment.Body = body;


                //发送邀请邮件的对象框，bool型是指是否在发送之前编辑邮件，bool="ture",则是打开Outlook编辑邮件界面，bool="false",则是直接发送邮件。
                appointment.Display(false);

                // Display(false) opens the item non-modally, so this returns while the invitation
                // window is still open for the user.
                return true;

            }
            catch
            {
            }

            return false;
        }
        /// <summary>
        /// Decides whether the Mail case of InvitationType starts a mail task. When it is false,
        /// choosing Mail only switches the panels.
        /// </summary>
        public bool IsStartMail { get; set; }

        public InvitationType InvitationType
        {
            get
            {
                return _invitationType;
            }
            set
            {
                // Every assignment reruns the matching case below, even when the value is
                // unchanged, so clicking the Mail tab again queues another mail task and Copy
                // fetches its text again.
                _invitationType = value;

                //获取当前文化
                string culture = "zh";
                // After trimming and lower-casing, 'zh-cn' maps to 'zh' and any other setting maps
                // to 'en': ' ZH-CN ' gives 'zh' and 'zh-tw' gives 'en'. sendInviteMsgOKBtn_Click
                // and StackPanel_MouseLeftButtonUp repeat the same mapping.
                string culture_app = SydaTia.Properties.Settings.Default.Culture.Trim().ToLower();
                if (culture_app == "zh-cn")
                {
                    culture = "zh";
                }
                else
                {
                    culture = "en";
                }

                switch (value)
                {
                    // Text marks its own tab purple (RGB 138,0,208) with white text and the other
                    // two tabs light gray with black text. The send button is shown because
                    // sendInviteMsgOKBtn_Click sends SMS for this type.
                    case SydaTia.InvitationType.Text:
                        this.inviteTabContainer.Visibility = Visibility.Visible;
                        this.emailContainer.Visibility = Visibility.Collapsed;
                        this.txtSuccessMsg.Visibility = Visibility.Collapsed;
                        this.copyMsgContainer.Visibility = Visibility.Collapsed;

                        textMsgBtn.Background = new SolidColorBrush(Color.FromArgb(255, 138, 0, 208));
                        sendInviteMsgTextBlock1.Foreground = Brushes.White;
                        mailMsgBtn.Background = new SolidColorBrush(Color.FromArgb(255, 246, 246, 246));
                        sendInviteMsgTextBlock2.Foreground = Brushes.Black;
                        copyMsgBtn.Background = new SolidColorBrush(Color.FromArgb(255, 246, 246, 246));
                        sendInviteMsgTextBlock3.Foreground = Brushes.Black;
                        this.sendTextMsgContainer.Visibility = Visibility.Visible;

                        this.sendInviteMsgOKBtn.Visibility = System.Windows.Visibility.Visible;
                        this.copyInviteMsgBtn.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    // Mail hides both the send and the copy buttons; the email panel is the only
                    // action offered.
                    case SydaTia.InvitationType.Mail:
                        this.inviteTabContainer.Visibility = Visibility.Visible;
                        this.emailContainer.Visibility = Visibility.Visible;
                        this.txtSuccessMsg.Visibility = Visibility.Collapsed;
                        this.copyMsgContainer.Visibility = Visibility.Collapsed;
                        this.sendTextMsgContainer.Visibility = Visibility.Collapsed;

                        this.sendInviteMsgOKBtn.Visibility = System.Windows.Visibility.Collapsed;
                        this.copyInviteMsgBtn.Visibility = System.Windows.Visibility.Collapsed;
                        mailMsgBtn.Background = new SolidColorBrush(Color.FromArgb(255, 138, 0, 208));
                        sendInviteMsgTextBlock2.Foreground = Brushes.White;
                        textMsgBtn.Background = new SolidColorBrush(Color.FromArgb(255, 246, 246, 246));
                        sendInviteMsgTextBlock1.Foreground = Brushes.Black;
                        copyMsgBtn.Background = new SolidColorBrush(Color.FromArgb(255, 246, 246, 246));
                        sendInviteMsgTextBlock3.Foreground = Brushes.Black;

                        //发送outlook
                        if (IsStartMail)
                        {
                            // Number and culture travel as one ';'-joined state string and are
                            // split apart in the task, so InviteMeetingNumber must not contain ';'
                            // or the parts shift. InviteMeetingName, the start time and the
                            // duration are read when the task runs, not when it is queued.
                            string meetingParas = InviteMeetingNumber + ";" + culture;
                            Action<object> outlookSender = meetingInfo =>
                                                              {
                                                                  string[] paras = (meetingInfo as string).Split(';');
                                                                  string meetingName;
                                                                  // EmailInfo returns the mail body and, through its
                                                                  // out parameter, the name used as the appointment's
                                                                  // Location.
                                                                  var mailBody = App.ConferenceService.EmailInfo(paras[0], paras[1],out meetingName); 
                                                                 

                                                                  // The appointment ends InviteMeetingDuration minutes
                                                                  // after the start: a 10:00 start with 90 gives
                                                                  // 11:30.
                                                                  if (!StartOutlookMeeting(InviteMeetingName, mailBody, meetingName,InviteMeetingStartTime , InviteMeetingStartTime.AddMinutes(InviteMeetingDuration)))
                                                                  {
                                                                      try
                                                                      {
                                                                          Func<string, string, bool> StartDefaultEmailApp = (body, title) =>
                                                                          {
                                                                              // Body and subject are percent-encoded so spaces,
                                                                              // '&' and line breaks survive inside the mailto
                                                                              // query. The recipient stays empty, which gives
                                                                              // 'mailto:?subject=...&body=...', and Process.Start
                                                                              // passes that to the registered mail handler. A null
                                                                              // subject becomes an empty string.
                                                                              body = Uri.EscapeDataString(body);
                                                                              string subject = Uri.EscapeDataString(title ?? string.Empty);
                                                                              string mailtoUrl = string.Format(@"mailto:{0}?subject={1}&body={2}",
                                                                                      string.Empty,
                                                                                      subject,
                                                                                      body
                                                                                      );
                                                                              System.Diagnostics.Process.Start(mailtoUrl);      
                                                                              return true;
                                                                          };
                                                                          StartDefaultEmailApp(mailBody, InviteMeetingName);     
                                                                      }
                                                                      catch (Exception ex)
                                                                      {
                                                                          // A mail handler that fails to start is only logged.
                                                                          // The user sees no message, since this code runs on
                                                                          // a pool thread away from the controls.
                                                                          var _nlog = LogManager.GetCurrentClassLogger();
                                                                          _nlog.Error(string.Format("Cannot start the default email APP:{0}", ex.Message));
                                                                      }
                                                                  }
                                                              };
                            // The COM automation and the service call both run on a pool thread,
                            // which keeps the window responsive; StartOutlookMeeting touches no
                            // WPF controls.
                            Task.Factory.StartNew(outlookSender, meetingParas);
                        }                         
                        break;
                    case SydaTia.InvitationType.Copy:
                        // Copy restores the title, URL and link rows and the 1-unit border that
                        // CopyOnly hides, because the two cases share copyMsgContent and the rows
                        // around it.
                        this.inviteTabContainer.Visibility = Visibility.Visible;
                        this.emailContainer.Visibility = Visibility.Collapsed;
                        this.txtSuccessMsg.Visibility = Visibility.Collapsed;

                        this.inviteMsgTitle.Visibility = Visibility.Visible;
                        this.inviteMsgURL.Visibility = Visibility.Visible;
                        this.inviteMsgLink.Visibility = Visibility.Visible;
                        this.copyMsgContent.BorderThickness = new Thickness(1);
                        // The background alpha is 233, not 255, so the gray fill is slightly
                        // see-through.
                        this.copyMsgContent.Background = new SolidColorBrush(Color.FromArgb(233, 233, 233, 233));
                        this.copyMsgContent.Foreground = Brushes.Black;

                        this.sendTextMsgContainer.Visibility = Visibility.Collapsed;

                        this.sendInviteMsgOKBtn.Visibility = System.Windows.Visibility.Collapsed;
                        this.copyInviteMsgBtn.Visibility = System.Windows.Visibility.Collapsed;
                        mailMsgBtn.Background = new SolidColorBrush(Color.FromArgb(255, 246, 246, 246));
                        sendInviteMsgTextBlock2.Foreground = Brushes.Black;
                        textMsgBtn.Background = new SolidColorBrush(Color.FromArgb(255, 246, 246, 246));
                        sendInviteMsgTextBlock1.Foreground = Brushes.Black;
                        copyMsgBtn.Background = new SolidColorBrush(Color.FromArgb(255, 138, 0, 208));
                        sendInviteMsgTextBlock3.Foreground = Brushes.White;
                        this.copyMsgContainer.Visibility = Visibility.Visible;

                        // Here '$' is the separator, so InviteMeetingNumber must not contain '$'.
                        // Only the number part is used inside the task.
                        string inviteMeetingParam = InviteMeetingNumber + "$" + culture;

                        Task.Factory.StartNew(meetingInfo =>
                        {
                            var paras = meetingInfo.ToString().Split('$');
                            var meetingNumber = paras[0];
                            // The meeting is fetched without login and its Content is rewritten
                            // into local time with the flag set to true, all on the pool thread.
                            // Only the finished model goes to the UI thread.
                            var meetingDetail = App.ConferenceService.GetConfByMeetingNumberWithoutLogin(meetingNumber);

                            if (meetingDetail != null)
                            {
                                string localTimeContent = RalbeVikUtil.FormatMeetingContentByLocalTime(meetingDetail.Content, InviteMeetingStartTime, true);
                                meetingDetail.Content = localTimeContent;
                            }

                            this.Dispatcher.BeginInvoke(new Action<MeetingWithoutLoginModel>(detail =>
                            {
                                // A null model, from a failed lookup, leaves the previous copy
                                // text in place and shows the failure message.
                                if (detail == null)
                                {
                                    this.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
                                    return;
                                }
                                // The content replaces every block of the RichTextBox as one
                                // paragraph, and the join URL goes to copyMsgLink.
                                Paragraph para = new Paragraph();
                                para.Inlines.Add(detail.Content);
                                this.copyMsgContent.Document.Blocks.Clear();
                                this.copyMsgContent.Document.Blocks.Add(para);

                                this.copyMsgLink.Text = detail.JoinUrl;
                            }), meetingDetail);
                        }, inviteMeetingParam);
                        break;
                    case SydaTia.InvitationType.TextOnly:
                        // TextOnly and CopyOnly hide the tab strip, so one way of inviting is
                        // offered, and they show txtSuccessMsg.
                        this.inviteTabContainer.Visibility = Visibility.Collapsed;
                        this.copyMsgContainer.Visibility = Visibility.Collapsed;
                        this.txtSuccessMsg.Visibility = Visibility.Visible;
                        this.sendTextMsgContainer.Visibility = Visibility.Visible;

                        this.sendInviteMsgOKBtn.Visibility = System.Windows.Visibility.Visible;
                        this.copyInviteMsgBtn.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case SydaTia.InvitationType.CopyOnly:
                        this.inviteTabContainer.Visibility = Visibility.Collapsed;
                        this.emailContainer.Visibility = Visibility.Collapsed;
                        this.txtSuccessMsg.Visibility = Visibility.Visible;

                        // Hidden rather than Collapsed keeps the space these rows take up, and the
                        // content border is removed.
                        this.inviteMsgTitle.Visibility = Visibility.Hidden;
                        this.inviteMsgURL.Visibility = Visibility.Hidden;
                        this.inviteMsgLink.Visibility = Visibility.Hidden;
                        this.copyMsgContent.BorderThickness = new Thickness(0);
                        this.copyMsgContent.Background = new SolidColorBrush(Color.FromArgb(233, 233, 233, 233));
                        this.copyMsgContent.Foreground = Brushes.Black;

                        this.sendTextMsgContainer.Visibility = Visibility.Collapsed;

                        this.sendInviteMsgOKBtn.Visibility = System.Windows.Visibility.Collapsed;
                        this.copyInviteMsgBtn.Visibility = System.Windows.Visibility.Visible;
                        this.copyMsgContainer.Visibility = Visibility.Visible;

                        // Unlike Copy, this lookup runs synchronously on the UI thread, the
                        // local-time formatting uses false, and no join link is set. A null
                        // meeting or an empty formatted text shows the failure message and
                        // returns, with _invitationType already set to CopyOnly.
                        MeetingWithoutLoginModel copyOnlyMeeting = App.ConferenceService.GetConfByMeetingNumberWithoutLogin(InviteMeetingNumber);
                        string txtContent = copyOnlyMeeting == null ? string.Empty : RalbeVikUtil.FormatMeetingContentByLocalTime(copyOnlyMeeting.Content, InviteMeetingStartTime, false);
                        if (string.IsNullOrEmpty(txtContent))
                        {
                            this.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
                            return;
                        }
                        Paragraph paraph = new Paragraph();
                        paraph.Inlines.Add(txtContent);
                        this.copyMsgContent.Document.Blocks.Clear();
                        this.copyMsgContent.Document.Blocks.Add(paraph);
                        break;
                }




            }
        }

        private void textMsgBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Each tab click only assigns InvitationType; its setter does all the switching and
            // starts any mail or copy work.
            this.InvitationType = SydaTia.InvitationType.Text;

        }

        private void mailMsgBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.InvitationType = SydaTia.InvitationType.Mail;

        }

        private void copyMsgBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.InvitationType = SydaTia.InvitationType.Copy;

        }

        private void pwOKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Returns from the wrong-old-password notice to the password form; the three boxes
            // keep what was typed.
            this.wrongOldPWContainer.Visibility = System.Windows.Visibility.Collapsed;
            this.changePWContainer.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// The metadata default is one ObservableCollection created when the property is
        /// registered, shared by every MainWindow that never assigns its own. Additions and
        /// removals go to that instance.
        /// </summary>
        public ObservableCollection<TextMsgInfo> TextMessagePhoneList
        {
            get
            {
                return (ObservableCollection<TextMsgInfo>)GetValue(TextMessagePhoneListProperty);
            }
            set
            {
                ObservableCollection<TextMsgInfo> oldValue = TextMessagePhoneList;
                SetValue(TextMessagePhoneListProperty, value);
                OnPropertyChanged(new DependencyPropertyChangedEventArgs(TextMessagePhoneListProperty, oldValue, value));
            }
        }
        public static readonly DependencyProperty TextMessagePhoneListProperty =
            DependencyProperty.Register("TextMessagePhoneList", typeof(ObservableCollection<TextMsgInfo>), typeof(MainWindow), new PropertyMetadata(new ObservableCollection<TextMsgInfo>()));


        /// <summary>
        /// Invitation data read by the InvitationType setter, sendInviteMsgOKBtn_Click and
        /// StackPanel_MouseLeftButtonUp, so it must be filled before those run. Duration is in
        /// minutes, as AddMinutes uses it.
        /// </summary>
        public string InviteMeetingNumber { get; set; }
        public string InviteMeetingName { get; set; }
        public DateTime InviteMeetingStartTime { get; set; }
        public int InviteMeetingDuration { get; set; }
        private void addTextMsgPhone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            bool isValidValue = true;
            // A box that still shows its placeholder resource text counts as empty, the same as a
            // truly empty one. Both fields are checked before returning, so both borders show
            // their state when the message appears.
            if (string.IsNullOrEmpty(this.textMsgNameTxt.Text) || this.textMsgNameTxt.Text == this.FindResource("sendInviteMsg_name").ToString())
            {
                this.textMsgNameTxt.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);
                isValidValue = false;
            }
            else
            {
                this.textMsgNameTxt.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 86, 86, 86));
            }
            if (string.IsNullOrEmpty(this.textMsgPhoneNumTxt.Text) || this.textMsgPhoneNumTxt.Text == this.FindResource("sendInviteMsg_phoneNO").ToString())
            {
                this.textMsgPhoneNumTxt.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);
                isValidValue = false;
            }
            else
            {
                this.textMsgPhoneNumTxt.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 86, 86, 86));
            }

            if (!isValidValue)
            {
                this.ShowMessageBox(this.FindResource("sendInviteMsg_wrongInput").ToString(), "");
                return;
            }

            // Index is read and then incremented: the first entry gets 1 and the counter becomes
            // 2. listBox_MouseLeftButtonUp compares this Index with a Border's Tag.
            var tmi = new TextMsgInfo()
            {
                Index = phoneNumberListIndex++,
                Name = this.textMsgNameTxt.Text,
                PhoneNum = this.textMsgPhoneNumTxt.Text
            };
            this.TextMessagePhoneList.Add(tmi);

            //清空数据
            this.textMsgPhoneNumTxt.Text = "";
            // The fields are emptied, not reset to their placeholders, so the next entry starts
            // blank.
            this.textMsgNameTxt.Text = "";
        }

        private void listBox_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            // Only a click whose original source is a Border with a Tag removes anything. The Tag
            // is unboxed as int, and the first entry with that Index is removed. Any is checked
            // first, so a Tag with no matching entry does nothing instead of making First throw.
            if (e.OriginalSource is Border)
            {
                var btn = e.OriginalSource as Border;
                if (btn.Tag != null)
                {
                    if (this.TextMessagePhoneList.Any(tmi => tmi.Index == (int)btn.Tag))
                    {
                        this.TextMessagePhoneList.Remove(this.TextMessagePhoneList.First(tmi => tmi.Index == (int)btn.Tag));
                    }
                }
            }
        }
        private void sendInviteMsgOKBtn_Click(object sender, RoutedEventArgs e)
        {
            //获取当前文化
            string culture = "zh";
            string culture_app = SydaTia.Properties.Settings.Default.Culture.Trim().ToLower();
            if (culture_app == "zh-cn")
            {
                culture = "zh";
            }
            else
            {
                culture = "en";
            }

            // Only Text and TextOnly send anything. For every other type the switch does nothing
            // and the box is simply closed.
            switch (this.InvitationType)
            {
                case SydaTia.InvitationType.Text:
                case SydaTia.InvitationType.TextOnly:
                    // An empty recipient list returns early and leaves the box open; every other
                    // outcome, success or failure, ends by closing it.
                    if (!this.TextMessagePhoneList.Any())
                    {
                        this.ShowMessageBox(this.FindResource("sendInviteMsg_noPhoneNumber").ToString(), "");
                        return;
                    }
                    // SMSInfo's result is used only to test that message text exists for this
                    // meeting and culture. An empty result stops the send before SendMSM.
                    if (string.IsNullOrEmpty(App.ConferenceService.SMSInfo(this.InviteMeetingNumber, culture)))
                    {
                        this.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
                    }
                    else if (App.ConferenceService.SendMSM(this.InviteMeetingNumber, culture,
                      Models.Response.ConfStatus.Success,
                      this.TextMessagePhoneList.Select(tmi => tmi.PhoneNum).ToList()))
                    {
                        // The recipient list is emptied only after SendMSM reports success.
                        this.TextMessagePhoneList.Clear();
                        this.ShowMessageBox(this.FindResource("sendInviteMsg_textMsgSuccess").ToString(), "");
                    }
                    else
                    {
                        this.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
                    }

                    break;
            }

            this.sendInviteMsgContainer.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion

        #region 修改头像 相关
        /// <summary>
        /// The brush shown in the change-avatar dialog. It differs from avatarImageBrush until an
        /// upload succeeds.
        /// </summary>
        public ImageBrush PreviewAvatarImageBrush
        {
            get { return (ImageBrush)GetValue(PreviewAvatarImageBrushProperty); }
            set { SetValue(PreviewAvatarImageBrushProperty, value); }
        }
        public static readonly DependencyProperty PreviewAvatarImageBrushProperty =
            DependencyProperty.Register("PreviewAvatarImageBrush", typeof(ImageBrush), typeof(MainWindow), new PropertyMetadata(null));


        private void changeAvatarBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The preview starts as the cached head picture when one exists and otherwise keeps
            // its previous brush. The confirm button stays disabled until btnChooseImg_Click picks
            // a file, so NewAvatarPath is set before an upload can be requested.
            ImageBrush imageBrush = new ImageBrush();
            if (App.HeadPicutureBitmapImage != null)
            {
                imageBrush.ImageSource = App.HeadPicutureBitmapImage;
            }
            imageBrush.Stretch = Stretch.UniformToFill;
            if (imageBrush.ImageSource != null)
            {
                this.PreviewAvatarImageBrush = imageBrush;
            }

            this.changeAvatarHideBtn.IsEnabled = false;
            this.changeAvatarContainer.Visibility = System.Windows.Visibility.Visible;
            this.accountSettingPopup.IsOpen = false;
        }
        private void delAppointmentHideButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.delAppointmentContainer.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void delAppointmentCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.delAppointmentContainer.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The delete dialog is shared. DeleteOperType records which action OK performs, and the OK
        /// button's Tag carries its argument: a meeting number here, a file path for video files.
        /// Opening the dialog through these two methods keeps both values in step.
        /// </summary>
        public void ShowDelAppointmentConfirm(string meetingNumber)
        {
            DeleteOperType = DeleteOperationType.Appointment;

            this.delAppointmentContent.Text = this.FindResource("delAppointment").ToString();
            this.delAppointmentOKBtn.Tag = meetingNumber;
            this.delAppointmentContainer.Visibility = Visibility.Visible;
        }

        public void ShowDelVideoFileConfirm(string fullName)
        {
            this.delAppointmentContent.Text = this.FindResource("delVideoFile").ToString();
            DeleteOperType = DeleteOperationType.VideoFile;
            this.delAppointmentOKBtn.Tag = fullName;
            this.delAppointmentContainer.Visibility = Visibility.Visible;
        }

        public DeleteOperationType DeleteOperType { get; set; }

        private void delAppointmentOKBtn_Click(object sender, RoutedEventArgs e)
        {
            switch (DeleteOperType)
            {
                case DeleteOperationType.Appointment:
                    // CancelConf returns a status code string: '100' is success, '206' shows the
                    // MeetingIsLive message and anything else shows the common failure. The dialog
                    // closes and DelAppointmentFinsihed is raised in every case, so listeners
                    // refresh even after a failed cancel.
                    var cancelResult = App.ConferenceService.CancelConf(this.delAppointmentOKBtn.Tag.ToString());
                    if (!cancelResult.Equals("100"))
                    {
                        if (cancelResult.Equals("206"))
                        {
                            this.ShowMessageBox(this.FindResource("MeetingIsLive").ToString(), "");
                        }
                        else
                        {
                            this.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
                        }
                    }
                    this.delAppointmentContainer.Visibility = System.Windows.Visibility.Collapsed;
                    if (this.DelAppointmentFinsihed != null)
                        this.DelAppointmentFinsihed();
                    break;
                case DeleteOperationType.VideoFile:
                    {
                        // The result of DeleteRecord is not checked; the dialog closes and
                        // DelVideoFileFinsihed is raised regardless.
                        App.RecordService.DeleteRecord(this.delAppointmentOKBtn.Tag.ToString());
                        this.delAppointmentContainer.Visibility = System.Windows.Visibility.Collapsed;

                        if (this.DelVideoFileFinsihed != null)
                            this.DelVideoFileFinsihed();
                        break;
                    }
            }
        }

        /// <summary>
        /// Raised after the matching OK action finishes. Both stay null until someone subscribes,
        /// which the raising code checks first.
        /// </summary>
        public event Action DelAppointmentFinsihed;
        public event Action DelVideoFileFinsihed;


        /// <summary>
        /// Works through sender, so one handler can serve any PasswordBox. Typing sets the red
        /// error border from changePWConfirmBtn_Click back to gray #FFBFBFBF.
        /// </summary>
        private void txtOldPW_PasswordChanged(object sender, RoutedEventArgs e)
        {
            (sender as PasswordBox).BorderBrush = new BrushConverter().ConvertFrom("#FFBFBFBF") as SolidColorBrush;
        }

        private void textMsgNameTxt_GotFocus(object sender, RoutedEventArgs e)
        {
            // The box is cleared on focus only while it still holds exactly the placeholder
            // resource text, so real input is kept.
            if (this.textMsgNameTxt.Text == this.FindResource("sendInviteMsg_name").ToString())
            {
                this.textMsgNameTxt.Text = "";
            }
        }

        private void textMsgPhoneNumTxt_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same placeholder rule as the name box, using the phone-number resource text.
            if (this.textMsgPhoneNumTxt.Text == this.FindResource("sendInviteMsg_phoneNO").ToString())
            {
                this.textMsgPhoneNumTxt.Text = "";
            }
        }
        private void btnChooseImg_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover puts the active icon into DataContext and turns the text purple; MouseLeave
            // restores the normal icon and gray #ff565656.
            this.btnChooseImg.DataContext = new ImageBrush()
            {
                ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/ChangeAvatar_Active.png")),
                Stretch = Stretch.UniformToFill
            };
            this.btnChooseImg.Foreground = new BrushConverter().ConvertFrom("#8a00d0") as System.Windows.Media.Brush;
        }

        private void btnChooseImg_MouseLeave(object sender, MouseEventArgs e)
        {
            this.btnChooseImg.DataContext = new ImageBrush()
            {
                ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/ChangeAvatar.png")),
                Stretch = Stretch.UniformToFill
            };
            this.btnChooseImg.Foreground = new BrushConverter().ConvertFrom("#ff565656") as System.Windows.Media.Brush;
        }

        private void changeAvatarHideButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.changeAvatarContainer.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void changeAvatarCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.changeAvatarContainer.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void btnChooseImg_Click(object sender, RoutedEventArgs e)
        {
            //选择文件
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Only .jpg and .png files are offered in the dialog.
            openFileDialog.Filter = @"image|*.jpg;*.png";
            if (openFileDialog.ShowDialog() == true)
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // IgnoreImageCache makes WPF decode the file again even when the same path was
                // loaded before, so an edited file shows its current content.
                bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmapImage.UriSource = new Uri(openFileDialog.FileName);
                bitmapImage.EndInit();

                ImageBrush imageBrush = new ImageBrush();
                imageBrush.ImageSource = bitmapImage;
                imageBrush.Stretch = Stretch.UniformToFill;

                this.PreviewAvatarImageBrush = imageBrush;
                // The path is kept for the upload on confirm. Enabling the confirm button is the
                // last step, so it can't be pressed before a path exists.
                NewAvatarPath = openFileDialog.FileName;


                this.changeAvatarHideBtn.IsEnabled = true;
            }
        }

        private string NewAvatarPath { get; set; }
        private void changeAvatarHideBtn_Click(object sender, RoutedEventArgs e)
        {
            // UploadUserLogo receives the local file path. Success needs both a path and a
            // non-empty result from the service.
            string uploadedLogo = App.AccountService.UploadUserLogo(this.NewAvatarPath);

            //刷新头像缓存
            if (!string.IsNullOrEmpty(this.NewAvatarPath) && !string.IsNullOrEmpty(uploadedLogo))
            {
                // The main avatar, the preview and App.HeadPicutureBitmapImage all get the same
                // image, decoded fresh from the local file rather than downloaded from the server.
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmapImage.UriSource = new Uri(this.NewAvatarPath);
                bitmapImage.EndInit();

                //如果不对缓存赋值,主界面会走刷新图片逻辑
                App.HeadPicutureBitmapImage = bitmapImage;

                ImageBrush imageBrush = new ImageBrush();
                imageBrush.ImageSource = bitmapImage;
                imageBrush.Stretch = Stretch.UniformToFill;

                // Order matters here: the avatarTextImage setter paints a gray background, and the
                // image brush assigned next replaces it. The reverse order would leave the avatar
                // gray.
                avatarTextImage = "";
                //刷新主界面上的头像Brush
                this.avatarImageBrush = imageBrush;
                this.PreviewAvatarImageBrush = imageBrush;
                this.changeAvatarContainer.Visibility = System.Windows.Visibility.Collapsed;
                this.ShowMessageBox(this.FindResource("changeAvatar_success").ToString(), "");
            }
            else
            {
                this.ShowMessageBox(this.FindResource("changeAvatar_failed").ToString(), "");
            }
        }

        private void changePWBtn_ImageBtnClick()
        {
            //菜单收起
            this.accountSettingPopup.IsOpen = false;
            // The account popup is closed before the password form is shown.
            this.changePWContainer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Clears the cached App.UserName, then hides and closes this window.
        /// </summary>
        private void logoutBtn_ImageBtnClick()
        {
            //清除缓存的用户名
            App.UserName = "";

            //关闭主框架
            this.Hide();
            this.Close();


        }

        private void exitBtn_ImageBtnClick()
        {
            //清除打开的会议
            BizVCInitTask.ExitApplication();
        }
        #endregion

        #region 发送邀请 相关
        public void ShowInviteBox()
        {
            // Both fields are reset to their placeholder resources, which the GotFocus handlers
            // clear and addTextMsgPhone_MouseLeftButtonUp treats as empty. The list is emptied,
            // but phoneNumberListIndex keeps counting.
            this.textMsgNameTxt.Text = this.FindResource("sendInviteMsg_name").ToString();
            this.textMsgPhoneNumTxt.Text = this.FindResource("sendInviteMsg_phoneNO").ToString();
            this.TextMessagePhoneList.Clear();
            this.sendInviteMsgContainer.Visibility = System.Windows.Visibility.Visible;

        }

        private void copyInviteMsgBtn_Click(object sender, RoutedEventArgs e)
        {
            // Selecting everything and calling Copy puts the whole RichTextBox content on the
            // clipboard, replacing the user's selection.
            this.copyMsgContent.SelectAll();
            this.copyMsgContent.Copy();
            this.ShowMessageBox(this.FindResource("sendInviteMsg_copyToClipboardSuccess").ToString(), "");
        }
        #endregion

        #region 升级相关
        ///<summary>显示升级窗体</summary>
        public void ShowAutoUpdateBox()
        {
            // Both service calls run on the UI thread, so the window waits for them. The version
            // text first shows the current version and is overwritten only when a different one is
            // available. Unlike AutoCheckUpdate, this path also shows the already-latest grid and
            // never sets AutoUpdaterPrompted.
            string currentVersion = App.AppService.GetAppCurrentVersion();
            this.autoUpdateVersion.Text = currentVersion;
            //检查新版本
            var updateInfo = App.AppService.GetNewestVersionInformation();
            if (updateInfo.Result && currentVersion != updateInfo.Data.NewVersionId)
            {
                this.autoUpdateVersion.Text = updateInfo.Data.NewVersionId;
                this.newVersionUrl = updateInfo.Data.UpdateUrl;
                this.autoUpdateDownloadingContainer.Visibility = System.Windows.Visibility.Collapsed;
                this.autoUpdateBtn.Visibility = System.Windows.Visibility.Visible;
                this.updateContent.Visibility = System.Windows.Visibility.Visible;
                this.alreadyLatestGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.updateContent.Visibility = System.Windows.Visibility.Collapsed;
                this.alreadyLatestGrid.Visibility = System.Windows.Visibility.Visible;
            }
            this.autoUpdateContainer.Visibility = Visibility.Visible;
        }

        private void autoUpdateHideButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.autoUpdateContainer.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Held in fields for the length of a download: OnDownloadComplete reads _tempPath to start
        /// the downloaded file.
        /// </summary>
        private WebClient _webClient;
        private string _tempPath;
        /// <summary>开始下载</summary>
        private void autoUpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            // A WebClient created on the UI thread raises DownloadProgressChanged and
            // DownloadFileCompleted on that thread, which lets Report and OnDownloadComplete
            // change controls directly.
            _webClient = new WebClient();
            string url = newVersionUrl;
            Uri u = new Uri(url);
            // GetFileName runs synchronously and can make several HTTP requests before the
            // download begins. Its result names the file in the temp folder: a URL ending in
            // /pkg/setup.exe with no Content-Disposition header gives setup.exe there.
            _tempPath = Path.Combine(Path.GetTempPath(), GetFileName(url));

            _webClient.DownloadProgressChanged += OnDownloadProgressChanged;
            _webClient.DownloadFileCompleted += OnDownloadComplete;
            // DownloadFileAsync returns at once; progress and completion arrive later through the
            // two handlers attached above.
            _webClient.DownloadFileAsync(u, _tempPath);
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage is already a whole number from 0 to 100, passed to Report as a
            // double.
            Report(e.ProgressPercentage);
        }

        ///<summary>下载完成</summary>
        private void OnDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {


            // Only a download that finished with no error and no cancellation starts the file,
            // through the shell, so an installer type such as .msi opens with its registered
            // program. The loop finds the current process among those that share its name by
            // comparing Id and kills it, and Environment.Exit(0) follows.
            if (!e.Cancelled && e.Error == null)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = _tempPath, UseShellExecute = true });

                System.Diagnostics.Process CurrentProcess = System.Diagnostics.Process.GetCurrentProcess();

                //查找与指定进程名称相同的进程资源、如果没有运行的进程、则此数组的长度为零

                foreach (Process p in System.Diagnostics.Process.GetProcessesByName(CurrentProcess.ProcessName))
                {
                    //比较进程ID，如果是正在执行的进程则关闭
                    if (p.Id == CurrentProcess.Id)
                    {
                        p.Kill();
                    }
                }

                //退出进程
                Environment.Exit(0);
            }
            else
            {
                // A cancelled or failed download hides the progress and shows the start button
                // again for another attempt.
                this.autoUpdateDownloadingContainer.Visibility = System.Windows.Visibility.Collapsed;
                this.autoUpdateBtn.Visibility = System.Windows.Visibility.Visible;
                this.ShowMessageBox(this.FindResource("common_failed").ToString(), "");
            }
        }

        private static string GetFileName(string url, string httpWebRequestMethod = "HEAD")
        {
            try
            {
                string result = string.Empty;
                Uri u = new Uri(url);
                // Only http and https URLs are queried; any other scheme goes straight to the name
                // in the URL's path.
                if (u.Scheme == Uri.UriSchemeHttp || u.Scheme == Uri.UriSchemeHttps)
                {
                    HttpWebRequest httpRequest = (HttpWebRequest)HttpWebRequest.Create(u);
                    // NoCacheNoStore with a HEAD request fetches fresh headers without the body.
                    // AllowAutoRedirect is off so that redirects are followed here by hand.
                    httpRequest.CachePolicy =
                        new System.Net.Cache.HttpRequestCachePolicy(
                            System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
                    httpRequest.Method = httpWebRequestMethod;
                    httpRequest.AllowAutoRedirect = false;
                    using (HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse())
                    {
                        //页面有重新定向
                        if (httpResponse.StatusCode == HttpStatusCode.Found || httpResponse.StatusCode == HttpStatusCode.MovedPermanently
                            || httpResponse.StatusCode == HttpStatusCode.Moved)
                        {
                            // For 301 or 302 with a Location header, the header is resolved
                            // against the current URL, so a relative '/dl/x.exe' works, and the
                            // lookup starts again from there with HEAD. HttpStatusCode.Moved and
                            // MovedPermanently are the same value, 301.
                            if (httpResponse.Headers["Location"] != null)
                            {
                                return GetFileName(new Uri(u, httpResponse.Headers["Location"]).AbsoluteUri, "HEAD");
                            }
                        }

                        var contentDispositionHeader = httpResponse.Headers["content-disposition"];
                        if (!string.IsNullOrEmpty(contentDispositionHeader))
                        {
                            // For 'attachment; filename="setup.exe"', the text after 'filename='
                            // up to the next ';' is '"setup.exe"'. The quote pair is stripped to
                            // 'setup.exe', and ToPlainFileName then cleans it. A header without
                            // 'filename=' leaves the result empty.
                            int index = contentDispositionHeader.IndexOf("filename=", StringComparison.CurrentCultureIgnoreCase);
                            if (index >= 0)
                            {
                                result = contentDispositionHeader.Substring(index + "filename=".Length).Split(';')[0].Trim();
                            }

                            if (result.StartsWith("\"") && result.EndsWith("\""))
                            {
                                result = result.Substring(1, result.Length - 2);
                            }

                            result = ToPlainFileName(result);
                        }
                    }

                }
                // An empty name from the headers falls back to the last segment of the URL path:
                // /files/app.msi gives app.msi, while a path ending in '/' gives an empty name.
                if (string.IsNullOrEmpty(result))
                {
                    result = Path.GetFileName(u.LocalPath);
                }
                return result;
            }
            catch (WebException)
            {
                // GetResponse throws WebException for failed requests and error statuses, so a
                // server that rejects HEAD gets one retry with GET. If GET also fails, the name
                // comes from the URL path alone.
                if (httpWebRequestMethod == "GET")
                {
                    return Path.GetFileName(new Uri(url).LocalPath);
                }
                return GetFileName(url, "GET");
            }
        }

        private static string ToPlainFileName(string name)
        {
            // Keeps only what follows the last '/' or '\', drops characters that are invalid in
            // file names, then trims spaces and trailing dots. '..\bin\setup.exe. ' becomes
            // 'setup.exe', so the name joined to the temp path carries no directory part.
            int separator = name.LastIndexOfAny(new[] { '/', '\\' });
            if (separator >= 0)
            {
                name = name.Substring(separator + 1);
            }
            char[] invalidChars = Path.GetInvalidFileNameChars();
            name = new string(name.Where(c => !invalidChars.Contains(c)).ToArray());
            return name.Trim().TrimEnd('.', ' ');
        }

        ///<summary>显示更新进度</summary>
        ///<param name="value">进度值</param>
        public void Report(double value)
        {
            // Casting truncates, so 42.9 shows '42%'. Each report also hides the start button and
            // shows the progress area, so the button stays hidden from the first progress event
            // on.
            this.autoUpdateDLPercent.Text = ((int)value).ToString() + "%";
            this.autoUpdateBtn.Visibility = System.Windows.Visibility.Collapsed;
            this.autoUpdateDownloadingContainer.Visibility = System.Windows.Visibility.Visible;
        }
        #endregion

        #region 设置菜单相关
        private void updateBtn_ImageBtnClick()
        {
            //菜单收起
            this.accountSettingPopup.IsOpen = false;
            // The account popup closes before the update box is filled and shown.
            ShowAutoUpdateBox();
        }

        private void window_Activated(object sender, EventArgs e)
        {
        }

        private void txtNewNickName_LostFocus(object sender, RoutedEventArgs e)
        {
            // An emptied nickname box gets the current NickName back, so blank names never stay in
            // it; txtNewNickName_SourceUpdated ignores empty text as well.
            if (string.IsNullOrEmpty(this.txtNewNickName.Text))
            {
                this.txtNewNickName.Text = this.NickName;
            }
        }

        private void helpBtn_ImageBtnClick()
        {
            try
            {
                // The help page opens through the shell's URL handler. Any failure is rethrown as
                // RalbeVikSerivceBizException carrying the 'openHelpFailed' key.
                System.Diagnostics.Process.Start("http://support.example/help/vc");
            }
            catch (Exception)
            {
                throw new RalbeVikSerivceBizException("openHelpFailed");
            }
        }
        #endregion

        private void profileSubMenu_MenuItemIndexChanged(int arg1, string arg2, string arg3)
        {
        }

        private void textMsgPhoneNumTxt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // A typed chunk containing any non-digit is rejected whole: 'a' or '+' is dropped
            // while '5' goes through.
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void minBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            //关闭Window时,会释放掉资源,导致下载断开连接
            this.WindowState = System.Windows.WindowState.Minimized;
            // Minimizing and dropping the window from the taskbar stands in for closing.
            // window_StateChanged adds it back to the taskbar once it returns to Normal.
            this.ShowInTaskbar = false;
        }

        public void SetTitleBarDisplay(string title)
        {
            // Used by panels to replace the title text that tabMenu_MenuItenIndexChanged set from
            // the menu item.
            this.titleText.Text = title;
        }

        public void ForceRefresh()
        {
            this.InitMenu();
            if (App.AccountType == AccountType.Exclusive)
            {
                // The value is thrown away; the read only makes the App.PrivateMeetingRoom getter
                // run for Exclusive accounts.
                var tmp = App.PrivateMeetingRoom;
            }
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            BizDebugger.Instance.Debug("Start MainWindow.window_Loaded");
            this.InitMenu();
            BizDebugger.Instance.Debug("Finished MainWindow.window_Loaded.InitMenu");
            if (App.AccountType == AccountType.Exclusive)
            {
                // The same getter read as in ForceRefresh, done once the window has loaded.
                var tmp = App.PrivateMeetingRoom;
            }
            BizDebugger.Instance.Debug("Finished MainWindow.window_Loaded.PrivateMeetingRoom");
        }

        private void window_StateChanged(object sender, EventArgs e)
        {
            // The taskbar button comes back only on a return to Normal, which covers both the
            // close button's minimize and the hidden protocol start in the constructor.
            if (this.WindowState == WindowState.Normal && !this.ShowInTaskbar)
            {
                this.ShowInTaskbar = true;
            }
        }


        /// <summary>
        /// Starts the mail invitation directly in the same way as the Mail case of InvitationType,
        /// but without switching panels and without checking IsStartMail.
        /// </summary>
        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //获取当前文化
            string culture = "zh";
            string culture_app = SydaTia.Properties.Settings.Default.Culture.Trim().ToLower();
            if (culture_app == "zh-cn")
            {
                culture = "zh";
            }
            else
            {
                culture = "en";
            }
            // The ';'-joined state string has the same rule as in the InvitationType setter: the
            // meeting number must not contain ';'.
            string meetingParas = InviteMeetingNumber + ";" + culture;
            Action<object> outlookSender = meetingInfo =>
            {
                string[] paras = (meetingInfo as string).Split(';');

                string meetingName;
                var mailBody = App.ConferenceService.EmailInfo(paras[0], paras[1], out meetingName);


                if (!StartOutlookMeeting(InviteMeetingName, mailBody, meetingName, InviteMeetingStartTime, InviteMeetingStartTime.AddMinutes(InviteMeetingDuration)))
                {
                    //尝试调用默认邮件客户端
                    try
                    {
                        // mailBody is replaced by its encoded form. A null InviteMeetingName gives
                        // an empty subject.
                        mailBody = Uri.EscapeDataString(mailBody);
                        string subject = Uri.EscapeDataString(InviteMeetingName ?? string.Empty);
                        System.Diagnostics.Process.Start(string.Format(@"mailto:{0}?subject={1}&body={2}",
                                                                        string.Empty,
                                                                        subject,
                                                                        mailBody));                      
                    }
                    catch (Exception ex)
                    {
                        var _nlog = LogManager.GetCurrentClassLogger();
                        _nlog.Error(string.Format("Cannot start the default email APP:{0}", ex.Message));
                    }
                }
            };
            // Runs on a pool thread so the Outlook COM calls and the EmailInfo request don't block
            // the window.
            Task.Factory.StartNew(outlookSender, meetingParas);            
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            ImageBrush brush = new ImageBrush();
            // Hover shows the active email icon and colours the label with activeBrush; MouseLeave
            // restores the normal icon and plain black.
            brush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/EmailInvite_Active.png"));
            brush.Stretch = Stretch.Uniform;
            this.border.Background = brush;
            txtEmailDesc.Foreground = activeBrush;
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/images/EmailInvite.png"));
            brush.Stretch = Stretch.Uniform;
            this.border.Background = brush;
            txtEmailDesc.Foreground = new SolidColorBrush(Colors.Black);
        }

        private void copyMsgContent_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void copyMsgContent_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void copyMsgLink_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering the link selects all of it and gives it focus, so it can be copied at once.
            this.copyMsgLink.SelectAll();
            this.copyMsgLink.Focus();
        }

        private void copyMsgLink_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void avatar_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering the avatar opens the account popup, and leaving the popup closes it again
            // (accountSettingPopup_MouseLeave). The IsOpen check skips reassigning a popup that is
            // already open.
            if (this.accountSettingPopup.IsOpen)
                return;
            this.accountSettingPopup.IsOpen = true;
        }

        private void avatar_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void avatar_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void accountSettingPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            this.accountSettingPopup.IsOpen = false;
        }

    }
}
