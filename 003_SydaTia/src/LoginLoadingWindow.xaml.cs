/*
 * Window whose content and look come entirely from its XAML; it has no logic.
 */
using System.Windows;

namespace SydaTia
{
    /// <summary>
    /// LoginLoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginLoadingWindow : Window
    {
        public LoginLoadingWindow()
        {
            InitializeComponent();
        }
    }
}
