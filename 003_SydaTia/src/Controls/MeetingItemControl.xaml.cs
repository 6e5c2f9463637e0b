/*
 * Backs the MeetingItemControl XAML layout, logging a debug message before InitializeComponent
 * builds it, with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// MeetingItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingItemControl : UserControl
    {
        public MeetingItemControl()
        {
            BizDebugger.Instance.Debug("Start init MeetingItemControl");

            InitializeComponent();          
        }      
    }
}
