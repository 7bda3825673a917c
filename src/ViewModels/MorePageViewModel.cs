/*
 * Exposes whether the app is in offline mode, copied once at construction, and a command that
 * replaces the main page with the offline data settings page.
 */
using MelbeNor.Models;
using MelbeNor.Views;
using System.Windows.Input;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class MorePageViewModel : BaseViewModel
    {      
        public ICommand OfflineModeSettingsCommand { get; set; }

        private bool _InOfflineMode;
        public bool InOfflineMode
        {
            get
            {
                return _InOfflineMode;
            }
            set
            {
                _InOfflineMode = value;
                OnPropertyChanged("InOfflineMode");
            }
        }       

        public MorePageViewModel()
        {
            // A one-time copy, so later changes to OfflineMode do not reach this property.
            InOfflineMode = OfflineMode;

            OfflineModeSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });
        }
    }
}
