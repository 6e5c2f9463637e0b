/*
 * Time-zone combo box whose code-behind only logs the start of construction and loads the XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using SydaTia.Models.Response;

namespace SydaTia.Controls
{
    /// <summary>
    /// TimeZoneComboBoxControl.xaml 的交互逻辑
    /// </summary>
    public partial class TimeZoneComboBoxControl : UserControl
    {

        public TimeZoneComboBoxControl()
        {
            BizDebugger.Instance.Debug("Start init TimeZoneComboBoxControl");
            InitializeComponent();
        }
    }
}
