/*
 * Backs a page that lists the states of one country that have campgrounds. In offline mode it
 * reads them from the local database, and otherwise it reads them from DataAccess along with a
 * random in-house banner ad. The constructor wires two commands, replaces the whole app with a
 * no-internet page when online mode has no connection, and otherwise starts InitializeAsync, whose
 * task is kept in Initialization. CurrentState drives the layout: it starts as Loading and ends as
 * Success, Empty, Error, or Custom, with CustomState naming the custom view.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class StatesPageViewModel : BaseViewModel, IAsyncInitialization
    {
        DataAccess da;
        int CountryId;
        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }

        #region Commands
        public ICommand OfflineModeSettingsCommand { get; set; }
        public ICommand BannerAdTappedCommand { get; set; }
        #endregion

        #region Properties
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

        private string _CustomState;
        public string CustomState
        {
            get { return _CustomState; }
            set
            {
                _CustomState = value;
                OnPropertyChanged(nameof(CustomState));
            }
        }

        private ObservableCollection<State> _States;
        public ObservableCollection<State> States
        {
            get { return _States; }
            set
            {
                _States = value;
                OnPropertyChanged(nameof(States));
            }
        }

        private bool _InOfflineMode;
        public bool InOfflineMode
        {
            get { return _InOfflineMode; }
            set
            {
                _InOfflineMode = value;
                OnPropertyChanged(nameof(InOfflineMode));
            }
        }

        private BannerAd _InHouseBanner;
        public BannerAd InHouseBanner
        {
            get { return _InHouseBanner; }
            set
            {
                _InHouseBanner = value;
                OnPropertyChanged(nameof(InHouseBanner));
            }
        }

        private bool _IsBannerAdVisible;
        public bool IsBannerAdVisible
        {
            get { return _IsBannerAdVisible; }
            set
            {
                _IsBannerAdVisible = value;
                OnPropertyChanged(nameof(IsBannerAdVisible));
            }
        }
        #endregion

        public StatesPageViewModel(INavigation navigation, Page page, int countryId)
        {
            Navigation = navigation;
            da = new DataAccess();
            CountryId = countryId;
            // InOfflineMode is a snapshot of OfflineMode taken at construction and is not
            // refreshed if the setting changes later.
            InOfflineMode = OfflineMode;

            // Replaces the app's root page instead of pushing onto Navigation, so the offline
            // settings page opens inside a fresh flyout shell.
            OfflineModeSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });

            BannerAdTappedCommand = new Command(() =>
            {
                // Both checks keep new Uri from receiving a null or empty string, which it rejects
                // with an exception.
                if (InHouseBanner != null && !string.IsNullOrEmpty(InHouseBanner.NavigateURL))
                {
                    Device.OpenUri(new Uri(InHouseBanner.NavigateURL));
                }
            });

            // Offline mode needs no connection, so only online mode without one bails out here;
            // returning leaves Initialization null, and anything awaiting it has to allow for
            // that.
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            Initialization = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            try
            {
                if (OfflineMode)
                {
                    CampgroundDatabase database = new CampgroundDatabase();

                    // Without downloaded data the page shows the custom NoOfflineData view and
                    // stops before States is assigned, so States stays null on this path.
                    if (!await database.HasOfflineData())
                    {
                        CurrentState = LayoutState.Custom;
                        CustomState = "NoOfflineData";
                        return;
                    }

                    States = await database.GetStatesWithCampgrounds(CountryId);
                }
                else
                {
                    States = await da.GetStatesWithCampgrounds(CountryId);

                    InHouseBanner = await da.GetRandomBannerAd(0);
                    // The banner is shown only when an ad came back with a non-empty image URL; an
                    // ad without an image stays hidden even if it has a link.
                    IsBannerAdVisible = InHouseBanner != null && !string.IsNullOrEmpty(InHouseBanner.ImageURL);
                }

                // A result with zero states gives the Empty layout rather than Success.
                CurrentState = States.Count > 0 ? LayoutState.Success : LayoutState.Empty;
            }
            catch (Exception)
            {
                CurrentState = LayoutState.Error;
            }
        }
    }
}
