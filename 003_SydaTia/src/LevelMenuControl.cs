using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SydaTia
{
    /// <summary>
    /// Side menu: a StackPanel of SideMenuItems declared as its children; one item is selected at a time.
    /// </summary>
    public class LevelMenuControl : StackPanel
    {
        private int selectedMenuItemIndex = -1;

        /// <summary>
        /// oldIndex, newIndex, title of the new item, name of the new item.
        /// </summary>
        public event Action<int, int, string, string> MenuItenIndexChanged;

        private List<SideMenuItem> MenuItems
        {
            get { return this.Children.OfType<SideMenuItem>().ToList(); }
        }

        /// <summary>
        /// Selects the item with this index and raises MenuItenIndexChanged; the index already selected changes nothing.
        /// </summary>
        public int SelectedMenuItemIndex
        {
            get { return selectedMenuItemIndex; }
            set
            {
                if (value == selectedMenuItemIndex)
                {
                    return;
                }
                int oldIndex = selectedMenuItemIndex;
                selectedMenuItemIndex = value;
                List<SideMenuItem> items = MenuItems;
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].IsSelected = i == value;
                }
                if (this.MenuItenIndexChanged != null)
                {
                    this.MenuItenIndexChanged(oldIndex, value, items[value].Title, items[value].Name);
                }
            }
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            if (visualAdded is SideMenuItem)
            {
                (visualAdded as SideMenuItem).MouseLeftButtonUp += MenuItem_MouseLeftButtonUp;
            }
            if (visualRemoved is SideMenuItem)
            {
                (visualRemoved as SideMenuItem).MouseLeftButtonUp -= MenuItem_MouseLeftButtonUp;
            }
        }

        private void MenuItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SelectedMenuItemIndex = MenuItems.IndexOf(sender as SideMenuItem);
        }
    }
}
