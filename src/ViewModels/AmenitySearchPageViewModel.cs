/*
 * Drives the amenity search form: it loads countries and amenities, refreshes the state list
 * whenever a country is picked, and on search hands the selections to AmenitySearchResultsPage.
 * Each load reads the local CampgroundDatabase when OfflineMode is on and DataAccess otherwise.
 * Page status is reported through CurrentState, with CustomState "NoOfflineData" when offline mode
 * has nothing stored. If online mode is on and the device has no connection, the constructor swaps
 * the main page for NoInternetPage and never starts loading, so Initialization stays null.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class AmenitySearchPageViewModel : BaseViewModel, IAsyncInitialization
    {
        DataAccess da;
        private Page _Page;
        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }

        #region Commands
        public ICommand SearchCommand { get; set; }
        public ICommand OfflineModeSettingsCommand { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Starts as Loading so the view shows its loading layout until InitializeAsync sets
        /// Success, Error or Custom.
        /// </summary>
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

        private Country _SelectedCountry;
        public Country SelectedCountry
        {
            get { return _SelectedCountry; }
            set
            {
                _SelectedCountry = value;
                OnPropertyChanged(nameof(SelectedCountry));

                // Picking a country starts LoadStates without awaiting it, so the setter returns
                // at once and the state list fills in later; a null country leaves the current
                // states in place.
                if (value != null)
                {
                    _ = LoadStates(value.Id);
                }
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

        private State _SelectedState;
        public State SelectedState
        {
            get { return _SelectedState; }
            set
            {
                _SelectedState = value;
                OnPropertyChanged(nameof(SelectedState));
            }
        }

        private ObservableCollection<Amenity> _Amenities;
        public ObservableCollection<Amenity> Amenities
        {
            get { return _Amenities; }
            set
            {
                _Amenities = value;
                OnPropertyChanged(nameof(Amenities));
            }
        }

        /// <summary>
        /// BroadMatch and ExactMatch are never both true: setting either one to true sets the other
        /// to false. Setting one to false leaves the other alone, so both can end up false.
        /// </summary>
        private bool _BroadMatch = true;
        public bool BroadMatch
        {
            get { return _BroadMatch; }
            set
            {
                _BroadMatch = value;
                OnPropertyChanged(nameof(BroadMatch));

                // The chain stops here: ExactMatch = false does not enter its own if block, so it
                // never sets BroadMatch back.
                if (value)
                {
                    ExactMatch = false;
                }
            }
        }

        private bool _ExactMatch;
        public bool ExactMatch
        {
            get { return _ExactMatch; }
            set
            {
                _ExactMatch = value;
                OnPropertyChanged(nameof(ExactMatch));

                if (value)
                {
                    BroadMatch = false;
                }
            }
        }
        #endregion

        public AmenitySearchPageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            InOfflineMode = OfflineMode;

            SearchCommand = new Command(async () =>
            {
                // Collects the amenities the view has marked IsSelected; for example, three ticked
                // out of twenty gives a list of three.
                List<Amenity> selectedAmenities = Amenities.Where(x => x.IsSelected).ToList();

                // A state is not required: a null SelectedState is passed on, and the results page
                // treats it as state 0.
                if (SelectedCountry == null || selectedAmenities.Count == 0)
                {
                    await _Page.DisplayAlert("Amenity Search", "Please select a country and at least one amenity.", "OK");
                    return;
                }

                await Navigation.PushAsync(new AmenitySearchResultsPage(SelectedCountry, SelectedState, selectedAmenities, BroadMatch, ExactMatch));
            });

            OfflineModeSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });

            // The commands are built before this check, but Initialization is only set after it.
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

                    // With no offline data stored, Countries and Amenities stay unset and the view
                    // shows its NoOfflineData custom layout.
                    if (!await database.HasOfflineData())
                    {
                        CurrentState = LayoutState.Custom;
                        CustomState = "NoOfflineData";
                        return;
                    }

                    Countries = await database.GetCountriesWithCampgrounds();
                    Amenities = await database.GetAmenities();
                }
                else
                {
                    Countries = await da.GetCountriesWithCampgrounds();
                    Amenities = await da.GetAmenities();
                }

                CurrentState = LayoutState.Success;
            }
            catch (Exception)
            {
                // Any failure from either source shows the error layout; the exception itself is
                // discarded.
                CurrentState = LayoutState.Error;
            }
        }

        /// <summary>
        /// Reloads States for one country from the source that OfflineMode selects at the time of
        /// the call.
        /// </summary>
        private async Task LoadStates(int countryId)
        {
            try
            {
                ObservableCollection<State> states = OfflineMode
                    ? await new CampgroundDatabase().GetStatesWithCampgrounds(countryId)
                    : await da.GetStatesWithCampgrounds(countryId);

                // Adds a first entry with Id 0, which the results page reads as no state filter;
                // it is inserted into the returned list before that list is bound.
                states.Insert(0, new State { Id = 0, Name = "All States" });
                States = states;
                // Selecting entry 0 makes "All States" the default after each country change.
                SelectedState = states[0];
            }
            catch (Exception)
            {
                // A failed state load switches the whole page to its error layout, not just the
                // state picker.
                CurrentState = LayoutState.Error;
            }
        }
    }
}
