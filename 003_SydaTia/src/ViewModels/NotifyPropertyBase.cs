/*
 * Base for bindable objects. OnPropertyChanged raises PropertyChanged with the given sender and
 * does nothing when there are no subscribers.
 */
using System;
using System.ComponentModel;

namespace SydaTia.ViewModels
{
    public class NotifyPropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(Object sender, PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, args);
            }
        }
    }
}
