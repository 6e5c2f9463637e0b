/*
 * Menu item that shows BtnText and changes color on hover: the pointer entering the border paints
 * a light blue background with blue text, and leaving restores white with grey text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SydaTia.Controls
{
    /// <summary>
    /// ContextMenuItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class ContextMenuItemControl : UserControl
    {
        /// <summary>
        /// Defaults to an empty string, so an item that is never given text shows nothing.
        /// </summary>
        public static readonly DependencyProperty BtnTextProperty = DependencyProperty.Register("BtnText", typeof(string), typeof(ContextMenuItemControl),
            new PropertyMetadata(""));

        public ContextMenuItemControl()
        {
            BizDebugger.Instance.Debug("Start init ContextMenuItemControl");
            InitializeComponent();
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each hover event creates new brushes, which replace whatever the XAML set until
            // MouseLeave paints the resting colors.
            this.border.Background = new SolidColorBrush(Color.FromArgb(0xff, 0xdd, 0xee, 0xff));
            this.text.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x3d, 0x86, 0xeb));
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            this.border.Background = new SolidColorBrush(Colors.White);
            this.text.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x56, 0x56, 0x56));
        }

        public string BtnText
        {
            get { return (string)GetValue(BtnTextProperty); }
            set { SetValue(BtnTextProperty, value); }
        }
    }
}
