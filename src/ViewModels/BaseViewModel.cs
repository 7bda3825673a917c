/*
 * Base for the view models: OnPropertyChanged raises PropertyChanged for bound properties,
 * OfflineMode is stored in Preferences under "OfflineMode" and reads false when unset, and
 * IsNotConnected inverts ConnectionHelper.IsConnected.
 */
using MelbeNor.Helpers;
using System.ComponentModel;
using Xamarin.Essentials;

namespace MelbeNor.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool OfflineMode
        {
            // Read from Preferences on every access, never cached.
            get { return Preferences.Get("OfflineMode", false); }
            set
            {
                Preferences.Set("OfflineMode", value);
                OnPropertyChanged(nameof(OfflineMode));
            }
        }

        public bool IsNotConnected
        {
            get { return !ConnectionHelper.IsConnected(); }
        }
    }
}
