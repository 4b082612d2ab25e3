/*
 * Raises PropertyChanged with the given property name; the handler is copied to a local first, and
 * nothing happens without subscribers.
 */
using System;
using System.ComponentModel;

namespace AutoBuddy.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
