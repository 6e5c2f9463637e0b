/*
 * Simple dialog that shows the message passed to its constructor and closes when OK is clicked.
 */
using System.Windows;

namespace SydaTia.Controls
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow(string message)
        {
            InitializeComponent();
            // The text box exists only after InitializeComponent, so the message is set
            // afterwards.
            this.txtMessage.Text = message;
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
