using SydaTia.ViewModels;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// CountryComboBoxControl.xaml 的交互逻辑
    /// </summary>
    public partial class CountryComboBoxControl : UserControl
    {
        public CountryComboBoxControl()
        {
            BizDebugger.Instance.Debug("Start init CountryComboBoxControl");
            InitializeComponent();
        }

        /// <summary>
        /// Selection is by item, since USA and Canada share +1. The first entry is selected.
        /// </summary>
        public void SetCountrySource(List<CountryInfo> countries)
        {
            this.comboBox.ItemsSource = countries;
            this.comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// International prefix of the selected country, e.g. "+86".
        /// </summary>
        public string FullCountryCode
        {
            get
            {
                CountryInfo country = this.comboBox.SelectedItem as CountryInfo;
                return country == null ? null : country.PhonePrefix;
            }
        }
    }
}
