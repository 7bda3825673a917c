/*
 * Backs the offline-data settings screen. It shows when the local campground store was last
 * refreshed, downloads a fresh copy on request, and switches offline mode on or off. The
 * constructor starts InitializeAsync, which reads the last update date and then leaves the Loading
 * state. UpdateOfflineData fetches remote data through DataAccess and writes it into the
 * CampgroundDatabase. Toggling IsOfflineModeOn runs SetOfflineMode. A successful update or mode
 * change sends a "reload" message from this type through MessagingCenter.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class OfflineDataSettingsPageViewModel : BaseViewModel, IAsyncInitialization
    {
        private DataAccess da;
        private Page _Page;
        private CampgroundDatabase database;

        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }

        public ICommand UpdateOfflineDataCommand { get; set; }

        #region Bindable Properties

        private LayoutState _CurrentState = LayoutState.Loading;
        public LayoutState CurrentState
        {
            get { return _CurrentState; }
            set
            {
                _CurrentState = value;
                OnPropertyChanged(nameof(CurrentState));
            }
        }

        private string _LastUpdateDate;
        public string LastUpdateDate
        {
            get { return _LastUpdateDate; }
            set
            {
                _LastUpdateDate = value;
                OnPropertyChanged(nameof(LastUpdateDate));
            }
        }

        private bool _IsOfflineModeOn;
        public bool IsOfflineModeOn
        {
            get { return _IsOfflineModeOn; }
            set
            {
                // The equality check stops a repeated assignment of the same value from raising
                // the event and calling SetOfflineMode a second time.
                if (_IsOfflineModeOn == value)
                    return;

                _IsOfflineModeOn = value;
                OnPropertyChanged(nameof(IsOfflineModeOn));
                // SetOfflineMode is async void, so the setter returns before the offline-data
                // check finishes, and a bound switch can show on briefly before it flips back.
                SetOfflineMode(value);
            }
        }

        #endregion Bindable Properties

        public OfflineDataSettingsPageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            database = new CampgroundDatabase();
            // Writes the backing field rather than the property, so building the view model does
            // not run SetOfflineMode or send a reload message.
            _IsOfflineModeOn = OfflineMode;

            UpdateOfflineDataCommand = new Command(async () =>
            {
                await UpdateOfflineData();
            });

            Initialization = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            LastUpdateDate = await database.GetLastUpdateDate();
            CurrentState = LayoutState.Success;
        }

        private async Task UpdateOfflineData()
        {
            // Checked before the Loading state is set, so with no connection the layout stays as
            // it is and only the alert appears.
            if (IsNotConnected)
            {
                await _Page.DisplayAlert("Offline Data", "No internet connection. Please connect to the internet to update your offline data.", "OK");
                return;
            }

            CurrentState = LayoutState.Loading;

            try
            {
                OfflineCampgroundData data = await da.GetOfflineData();
                await database.UpdateOfflineData(data.Campgrounds, data.Countries, data.States, data.Addresses, data.Amenities);
                LastUpdateDate = await database.GetLastUpdateDate();
                CurrentState = LayoutState.Success;
            }
            catch (Exception)
            {
                // On failure the state returns to Success so the loading view is dismissed, and
                // the early return skips the reload message because nothing was stored.
                CurrentState = LayoutState.Success;
                await _Page.DisplayAlert("Offline Data", "Unable to update your offline data, please try again.", "OK");
                return;
            }

            MessagingCenter.Send<OfflineDataSettingsPageViewModel>(this, "reload");
        }

        private async void SetOfflineMode(bool on)
        {
            if (on && !await database.HasOfflineData())
            {
                // Reverts through the backing field so the setter does not run SetOfflineMode
                // again, while the explicit event moves the bound switch back to off.
                _IsOfflineModeOn = false;
                OnPropertyChanged(nameof(IsOfflineModeOn));
                await _Page.DisplayAlert("Offline Data", "No offline data found. Please update your offline data before turning on offline mode.", "OK");
                return;
            }

            OfflineMode = on;
            MessagingCenter.Send<OfflineDataSettingsPageViewModel>(this, "reload");
        }
    }
}
