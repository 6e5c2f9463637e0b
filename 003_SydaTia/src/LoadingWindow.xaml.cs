/*
 * Window whose content and look come entirely from its XAML; it has no logic.
 */
using System.Windows;

namespace SydaTia
{
    /// <summary>
    /// LoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingWindow : Window
    {
        public LoadingWindow()
        {
            InitializeComponent();
        }
    }
}
