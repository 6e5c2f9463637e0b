using System;
using System.Linq;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// Combo box of integers: each item shows a number and carries a value in its Tag.
    /// Only a selection made by the user raises SelectedNumberChanged.
    /// </summary>
    public partial class NumberComboBoxControl : UserControl
    {
        private bool selectingByCode = false;

        public NumberComboBoxControl()
        {
            BizDebugger.Instance.Debug("Start init NumberComboBoxControl");
            InitializeComponent();
        }

        public event Action<int> SelectedNumberChanged;

        /// <summary>
        /// The value of the selected item, 0 while nothing is selected.
        /// </summary>
        public int SelectedNumber
        {
            get
            {
                var item = this.numberList.SelectedItem as ComboBoxItem;
                return item == null ? 0 : (int)item.Tag;
            }
        }

        /// <summary>
        /// Selects the item showing this text; no match leaves nothing selected.
        /// </summary>
        public string SelectedNumberText
        {
            set { Select(this.numberList.Items.Cast<ComboBoxItem>().FirstOrDefault(i => (string)i.Content == value)); }
        }

        public void AddItem(int number)
        {
            AddItem(number, number);
        }

        public void AddItem(int number, int value)
        {
            this.numberList.Items.Add(new ComboBoxItem { Content = number.ToString(), Tag = value });
        }

        public void SelectItemIndex(int index)
        {
            Select(index < this.numberList.Items.Count ? this.numberList.Items[index] : null);
        }

        /// <summary>
        /// Selects the item whose value is number.
        /// </summary>
        public void SetNumber(int number)
        {
            Select(this.numberList.Items.Cast<ComboBoxItem>().FirstOrDefault(i => (int)i.Tag == number));
        }

        private void Select(object item)
        {
            selectingByCode = true;
            this.numberList.SelectedItem = item;
            selectingByCode = false;
        }

        private void numberList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!selectingByCode && this.SelectedNumberChanged != null)
            {
                this.SelectedNumberChanged(this.SelectedNumber);
            }
        }
    }
}
