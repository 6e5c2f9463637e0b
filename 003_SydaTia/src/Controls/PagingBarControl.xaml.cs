/*
 * Keeps a zero-based page index, the page count and the total item count. Setting PageCount or
 * TotalNumber only redraws the buttons and page text. The buttons move the index by one and then
 * raise CurrentPagingNumberChanged, so the listener loads that page.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// Pager with previous/next buttons; CurrentPagingNumberChanged passes the zero-based page index.
    /// </summary>
    public partial class PagingBarControl : UserControl
    {
        private int currentIndex = 0;
        private int pageCount = 0;
        private int totalNumber = 0;

        public PagingBarControl()
        {
            BizDebugger.Instance.Debug("Start init PagingBarControl");
            InitializeComponent();
        }

        public event Action<int> CurrentPagingNumberChanged;

        public int PageCount
        {
            set { pageCount = value; UpdatePagingInfo(); }
        }

        public int TotalNumber
        {
            set { totalNumber = value; UpdatePagingInfo(); }
        }

        /// <summary>
        /// Back to the first page, without raising CurrentPagingNumberChanged.
        /// </summary>
        public void ResetPagingInfo()
        {
            currentIndex = 0;
            UpdatePagingInfo();
        }

        private void UpdatePagingInfo()
        {
            this.prevBtn.IsEnabled = currentIndex > 0;
            // With a page count of 0 or 1, both buttons end up disabled, because 0 < -1 and 0 < 0
            // are false.
            this.nextBtn.IsEnabled = currentIndex < pageCount - 1;
            // The text resource takes the current page, page count and total. Math.Min shows page
            // 0 when there are no pages: index 0 with count 0 gives min(1, 0) = 0.
            this.pageText.Text = string.Format(FindResource("pagingBar_pageInfo").ToString(), Math.Min(currentIndex + 1, pageCount), pageCount, totalNumber);
        }

        private void ChangePage(int step)
        {
            // Only the button states set in UpdatePagingInfo keep the index within 0..pageCount-1;
            // no bounds check is done here.
            currentIndex += step;
            UpdatePagingInfo();
            if (this.CurrentPagingNumberChanged != null)
            {
                this.CurrentPagingNumberChanged(currentIndex);
            }
        }

        private void prevBtn_Click(object sender, RoutedEventArgs e)
        {
            ChangePage(-1);
        }

        private void nextBtn_Click(object sender, RoutedEventArgs e)
        {
            ChangePage(1);
        }
    }
}
