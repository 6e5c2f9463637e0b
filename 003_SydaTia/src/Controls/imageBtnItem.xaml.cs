/*
 * Text and image are dependency properties, so they can be set or bound from markup. Entering the
 * border paints a light blue background with blue text. Leaving it restores a white background and
 * grey text. A left-button release on the border raises ImageBtnClick, which owners subscribe to
 * in place of a Click event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SydaTia.Controls
{
    /// <summary>
    /// Button of the account popup: an image and a text.
    /// </summary>
    public partial class imageBtnItem : UserControl
    {
        /// <summary>
        /// Defaults to an empty string, so the button shows no text until BtnText is set.
        /// </summary>
        public static readonly DependencyProperty BtnTextProperty = DependencyProperty.Register("BtnText", typeof(string), typeof(imageBtnItem),
            new PropertyMetadata(""));

        /// <summary>
        /// Defaults to null, so no image is shown until ImageSource is set.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(imageBtnItem),
            new PropertyMetadata(null));

        public event Action ImageBtnClick;

        public imageBtnItem()
        {
            BizDebugger.Instance.Debug("Start init imageBtnItem");
            InitializeComponent();
        }

        public string BtnText
        {
            get { return (string)GetValue(BtnTextProperty); }
            set { SetValue(BtnTextProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // Brushes are built on every enter and leave event instead of being shared.
            this.border.Background = new SolidColorBrush(Color.FromArgb(0xff, 0xdd, 0xee, 0xff));
            this.text.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x3d, 0x86, 0xeb));
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            this.border.Background = new SolidColorBrush(Colors.White);
            this.text.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x56, 0x56, 0x56));
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The release alone fires the event, so pressing elsewhere and releasing over the
            // border still counts as a click.
            if (this.ImageBtnClick != null)
            {
                this.ImageBtnClick();
            }
        }
    }
}
