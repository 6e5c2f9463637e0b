/*
 * Backs one side-menu entry as a WPF user control whose title, icon base name and selection flag
 * are dependency properties, so XAML bindings and styles can set and observe them. The constructor
 * logs through BizDebugger before InitializeComponent builds the markup, and SetAvatarMargin then
 * works directly on the named avatar element from that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SydaTia
{
    /// <summary>
    /// Item of the side menu (LevelMenuControl): an icon above a title.
    /// </summary>
    public partial class SideMenuItem : UserControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SideMenuItem),
            new PropertyMetadata(""));

        public static readonly DependencyProperty AvatarNameProperty = DependencyProperty.Register("AvatarName", typeof(string), typeof(SideMenuItem),
            new PropertyMetadata(""));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(SideMenuItem),
            new PropertyMetadata(false));

        public SideMenuItem()
        {
            BizDebugger.Instance.Debug("Start init SideMenuItem");
            InitializeComponent();
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Base name of the icon: images/&lt;name&gt;.png, images/&lt;name&gt;_Active.png when selected.
        /// </summary>
        public string AvatarName
        {
            get { return (string)GetValue(AvatarNameProperty); }
            set { SetValue(AvatarNameProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Applies one value to all four sides of the avatar; for example, 4 gives a margin of 4 on
        /// the left, top, right and bottom. It needs InitializeComponent to have run first, because
        /// avatar is created from the markup.
        /// </summary>
        public void SetAvatarMargin(double margin)
        {
            this.avatar.Margin = new Thickness(margin);
        }
    }
}
