/*
 * Loads the countries that have campgrounds, from CampgroundDatabase in offline mode or from
 * DataAccess online; online it also fetches an in-house banner ad. CurrentState ends as Success,
 * Empty or Error, or as Custom with CustomState "NoOfflineData". The banner command opens the ad's
 * link, and the settings command swaps the main page for the offline data settings.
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
    public class CountriesPageViewModel : BaseViewModel, IAsyncInitialization
    {
        DataAccess da;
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

        private ObservableCollection<Country> _Countries;
        public ObservableCollection<Country> Countries
        {
            get { return _Countries; }
            set
            {
                _Countries = value;
                OnPropertyChanged(nameof(Countries));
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

        /// <summary>
        /// Stays false in offline mode and whenever the banner has no image URL, so the view hides
        /// the ad.
        /// </summary>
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

        public CountriesPageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            da = new DataAccess();
            InOfflineMode = OfflineMode;

            OfflineModeSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });

            // Does nothing when no banner was loaded or the banner has no link, so a tap in
            // offline mode or on an ad without a link is ignored.
            BannerAdTappedCommand = new Command(() =>
            {
                if (InHouseBanner != null && !string.IsNullOrEmpty(InHouseBanner.NavigateURL))
                {
                    Device.OpenUri(new Uri(InHouseBanner.NavigateURL));
                }
            });

            // Both commands are built before this check; when it fires, the page is replaced and
            // Initialization stays null.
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

                    // With no stored offline data, Countries stays null and the view shows its
                    // NoOfflineData layout.
                    if (!await database.HasOfflineData())
                    {
                        CurrentState = LayoutState.Custom;
                        CustomState = "NoOfflineData";
                        return;
                    }

                    Countries = await database.GetCountriesWithCampgrounds();
                }
                else
                {
                    Countries = await da.GetCountriesWithCampgrounds();

                    // The banner is requested after the countries, so a banner failure still
                    // reaches the catch and turns the whole page to Error even though the
                    // countries loaded.
                    InHouseBanner = await da.GetRandomBannerAd(0);
                    // Visibility needs both a banner and a non-empty ImageURL; a banner that has
                    // only a link stays hidden.
                    IsBannerAdVisible = InHouseBanner != null && !string.IsNullOrEmpty(InHouseBanner.ImageURL);
                }

                // Zero countries shows the Empty layout instead of an empty list.
                CurrentState = Countries.Count > 0 ? LayoutState.Success : LayoutState.Empty;
            }
            catch (Exception)
            {
                // Any exception from either source shows the error layout; the exception is not
                // kept.
                CurrentState = LayoutState.Error;
            }
        }
    }
}
