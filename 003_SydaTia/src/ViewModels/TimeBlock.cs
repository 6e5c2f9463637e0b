/*
 * One time slot with a status, label, tip and visibility. Only Status raises PropertyChanged, so
 * bound views refresh when it changes; the other properties change without notice after binding.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace SydaTia.ViewModels
{
    public class TimeBlock : NotifyPropertyBase
    {
        private AppointmentTypeEnum _Status;
        public AppointmentTypeEnum Status 
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;

                OnPropertyChanged(this, new PropertyChangedEventArgs("Status"));
            }
        }
        public string DisplayText { get; set; }

        public DateTime Time { get; set; }

        public bool Enabled { get; set; }

        public string Tip { get; set; }

        public Visibility BlockVisibility { get; set; }
    }
}
