/*
 * Builds a row of six party-size buttons, keeps the chosen size in the CurrentNumberParty
 * dependency property, and on commit asks the conference service to create a room of that size.
 * Init must run before the control is used. The first call creates the buttons, and every later
 * call only clears the highlight. A click parses the button's Tag and hands the number to
 * ResetButtonStatus, which stores it and recolors the buttons so that only the matching one stands
 * out. Commit refuses a value of zero or less, wraps CreateRoom in the loading box, reports the
 * outcome and then sets the selection back to 0.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using SydaTia.ViewModels;
using SydaTia.Models.Request;

namespace SydaTia.Controls
{
    /// <summary>
    /// ApplyMeetingRoomControl.xaml 的交互逻辑
    /// </summary>
    public partial class ApplyMeetingRoomControl : UserControl, IControlBase
    {
        /// <summary>
        /// Set at the end of the first Init, so the buttons are added to numberPartiesContainer
        /// only once.
        /// </summary>
        private bool _initialized = false;
        public int loadParties { get; set; }

        /// <summary>
        /// The four brushes are shared by all the buttons, and ResetButtonStatus switches each
        /// button between the default pair and the selected pair.
        /// </summary>
        private readonly Brush defaultBackground = new SolidColorBrush(Color.FromRgb(0xeb, 0xeb, 0xeb));
        private readonly Brush selectedBackground = new SolidColorBrush(Color.FromRgb(0x00, 0x60, 0xe5));
        private readonly Brush selectedForeground = new SolidColorBrush(Colors.White);
        private readonly Brush defaultForeground = new SolidColorBrush(Colors.Black);

        public ApplyMeetingRoomControl()
        {
            BizDebugger.Instance.Debug("Start init ApplyMeetingRoomControl");
            InitializeComponent();
        }

        /// <summary>
        /// Stores the party first, then repaints the buttons by comparing each numeric Tag with it.
        /// Children that are not buttons, or whose Tag is null or not numeric, are left alone. For
        /// example, party 50 gives only the "50" button the blue background and white text, while
        /// -1 matches no button and turns them all back to grey.
        /// </summary>
        private void ResetButtonStatus(int party)
        {
            CurrentNumberParty = party;
            foreach (object item in this.numberPartiesContainer.Children)
            {
                if (item is Button)
                {
                    Button btn = item as Button;
                    if (btn.Tag != null)
                    {
                        int buttonNum = 0;
                        if (int.TryParse(btn.Tag.ToString(), out buttonNum))
                        {
                            if (buttonNum == party)
                            {
                                btn.Background = this.selectedBackground;
                                btn.Foreground = this.selectedForeground;
                            }
                            else
                            {
                                btn.Background = this.defaultBackground;
                                btn.Foreground = this.defaultForeground;
                            }
                        }
                    }
                }
            }
        }

        public void Init()
        {
            if (this._initialized)
            {
                ResetButtonStatus(-1);
                return;
            }
            // Each size becomes both the Tag and the Content of its button. The Tag is what
            // Button_Click and ResetButtonStatus parse back into a number.
            List<int> numbers = new List<int> { 10, 25, 50, 100, 200, 500 };
            for (int i = 0; i < numbers.Count; i++)
            {
                int leftgap = 16;
                int rightgap = 16;
                int topgap = 20;
                int bottomgap = 20;
                // With six sizes and six per row, only index 0 drops its left gap, and only row 0
                // (i / 6 == 0) drops its top gap.
                if (i % 6 == 0)
                {
                    leftgap = 0;
                }
                if (i / 6 < 1)
                {
                    topgap = 0;
                }

                Button btn = new Button();
                btn.Background = this.defaultBackground;
                btn.Width = 48;
                btn.Height = 40;
                btn.FontSize = 20;
                btn.BorderThickness = new Thickness(0, 0, 0, 0);
                btn.Tag = numbers[i].ToString();
                btn.Click += Button_Click;
                btn.Margin = new Thickness(leftgap, topgap, rightgap, bottomgap);

                btn.Content = numbers[i].ToString();
                this.numberPartiesContainer.Children.Add(btn);
            }
            // -1 means that nothing is selected, and commitBtn_Click rejects any value of 0 or
            // less.
            CurrentNumberParty = -1;
            _initialized = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            int buttonNum = 0;
            if (btn.Tag != null && int.TryParse(btn.Tag.ToString(), out buttonNum))
            {
                ResetButtonStatus(buttonNum);
            }
        }
        public int CurrentNumberParty
        {
            get { return (int)GetValue(CurrentNumberPartyProperty); }
            set { SetValue(CurrentNumberPartyProperty, value); }
        }

        /// <summary>
        /// Defaults to 0, which the commit check also treats as no selection.
        /// </summary>
        public static readonly DependencyProperty CurrentNumberPartyProperty =
            DependencyProperty.Register("CurrentNumberParty", typeof(int), typeof(ApplyMeetingRoomControl),
            new PropertyMetadata(0));

        private void commitBtn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = Tag as MainWindow;
            //防呆： 必选
            if (this.CurrentNumberParty <= 0) {
                window.ShowMessageBox(this.FindResource("applyMeetingRoom_failed").ToString(), this.FindResource("applyMeetingRoom_NoPartySelected").ToString());
                return;
            }
            // CreateRoom returns its int before HideLoadingBox runs, so the loading box covers the
            // whole request.
            window.ShowLoadingBox();
            int result = App.ConferenceService.CreateRoom(this.CurrentNumberParty);
            window.HideLoadingBox();
            if (Tag is MainWindow)
            {
                // A positive result counts as success. Zero or a negative result shows the failure
                // text, and both messages append the party count.
                if (result > 0)
                {
                    window.ShowMessageBox(this.FindResource("applyMeetingRoom_success").ToString(), this.FindResource("applyMeetingRoom_parties").ToString() + this.CurrentNumberParty.ToString());
                }
                else
                {
                    window.ShowMessageBox(this.FindResource("applyMeetingRoom_failed").ToString(), this.FindResource("common_failed").ToString() + this.CurrentNumberParty.ToString());
                }
            }
            // Only the property is reset here. The highlighted button keeps its colors until the
            // next click or Init, and a commit without a new pick is refused because the value is
            // 0.
            this.CurrentNumberParty = 0;
        }
    }
}
