/*
 * Backs a campground detail page. It loads one campground by id, either from a local offline
 * database or from the remote data layer (passing the stored user's login id, or 0 when there is
 * none). From that result it sets the photo label, map pin, testimonial and update button
 * visibility and the banner ad, and finally sets CurrentState to choose the layout. The
 * constructor builds every command and starts InitializeAsync, exposing the running task through
 * Initialization. Favorite and visited status are read into FavoriteCheck and VisitedCheck during
 * initialization, and the toggle commands later flip those same objects in place. Remote calls are
 * used only when online with a logged-in user; every other case uses the local databases.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using System.ComponentModel.DataAnnotations;
using Xamarin.CommunityToolkit;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Essentials;
using static System.Net.WebRequestMethods;
using Xamarin.Forms.Maps;

namespace MelbeNor.ViewModels
{
    /// <summary>
    /// Exposes the load started in the constructor through Initialization, the member
    /// IAsyncInitialization asks for.
    /// </summary>
    public class CampgroundPageViewModel : BaseViewModel, IAsyncInitialization
    {
        /// <summary>
        /// Remote data access used for details, favorite and visited records, and the banner ad
        /// when not in offline mode.
        /// </summary>
        DataAccess da;
        /// <summary>
        /// Page whose ToolbarItems collection holds the favorite toggle icon; the favorite methods
        /// add to it and clear it.
        /// </summary>
        Page _Page;
        /// <summary>
        /// Campground id received at construction and used for every lookup and save, independent
        /// of the loaded Campground.
        /// </summary>
        int IdNumber;
        /// <summary>
        /// Set only by the online branch of InitializeAsync and null in offline mode; when it is
        /// null or not logged in, both toggles fall back to the local databases.
        /// </summary>
        UserAccount UserAccount;
        /// <summary>
        /// Current favorite flag and record id; filled during initialization and changed in place
        /// by each toggle, so the next tap knows whether to delete or save.
        /// </summary>
        FavoriteCheck FavoriteCheck;
        /// <summary>
        /// Current visited flag and record id, kept in step with IsVisited and VisitedButtonText by
        /// every method that changes it.
        /// </summary>
        UserRecentlyVisitedCGCheck VisitedCheck;
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Task for the load started in the constructor; it is never assigned when the constructor
        /// returns early to show the no-internet page.
        /// </summary>
        public Task Initialization { get; private set; }

        /// <summary>
        /// All commands are created in the constructor, and most of them read Campground, so they
        /// act on data only after InitializeAsync has loaded it.
        /// </summary>
        public ICommand Local1Command { get; set; }
        public ICommand Local2Command { get; set; }
        public ICommand TollFreeCommand { get; set; }
        public ICommand EmailCommand { get; set; }
        public ICommand FacebookCommand { get; set; }
        public ICommand WebsiteCommand { get; set; }
        public ICommand FavoriteCommand { get; set; }
        public ICommand ViewPhotosCommand { get; set; }
        public ICommand SaveTestimonialCommand { get; set; }
        public ICommand ShareCommand { get; set; }
        public ICommand ReadTestimonialsCommand { get; set; }
        public ICommand ViewCampgroundUpdatesCommand { get; set; }
        public ICommand GPSCommand { get; set; }
        public ICommand OfflineModeSettingsCommand { get; set; }
        public ICommand ViewMyCampgroundNotesCommand { get; set; }
        public ICommand VisitedCommand { get; set; }
        public ICommand BannerAdTappedCommand { get; set; }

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

        private Campground _Campground;
        public Campground Campground
        {
            get { return _Campground; }
            set
            {
                _Campground = value;
                OnPropertyChanged(nameof(Campground));
            }
        }

        private Map _Map;
        public Map Map
        {
            get { return _Map; }
            set
            {
                _Map = value;
                OnPropertyChanged(nameof(Map));
            }
        }

        private bool _HasPhotos;
        public bool HasPhotos
        {
            get { return _HasPhotos; }
            set
            {
                _HasPhotos = value;
                OnPropertyChanged(nameof(HasPhotos));
            }
        }

        private string _PhotoLabel;
        public string PhotoLabel
        {
            get { return _PhotoLabel; }
            set
            {
                _PhotoLabel = value;
                OnPropertyChanged(nameof(PhotoLabel));
            }
        }

        private bool _IsTestimonialButtonVisible;
        public bool IsTestimonialButtonVisible
        {
            get { return _IsTestimonialButtonVisible; }
            set
            {
                _IsTestimonialButtonVisible = value;
                OnPropertyChanged(nameof(IsTestimonialButtonVisible));
            }
        }

        private bool _IsUpdatesButtonVisible;
        public bool IsUpdatesButtonVisible
        {
            get { return _IsUpdatesButtonVisible; }
            set
            {
                _IsUpdatesButtonVisible = value;
                OnPropertyChanged(nameof(IsUpdatesButtonVisible));
            }
        }

        /// <summary>
        /// Names the custom layout to show while CurrentState is Custom; InitializeAsync sets it to
        /// NoOfflineData.
        /// </summary>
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

        /// <summary>
        /// Snapshot of the inherited OfflineMode flag, taken once in the constructor so the view
        /// can bind to it.
        /// </summary>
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

        /// <summary>
        /// True only when a map pin was placed, which needs online mode and a non-empty latitude.
        /// </summary>
        private bool _IsMapVisible;
        public bool IsMapVisible
        {
            get { return _IsMapVisible; }
            set
            {
                _IsMapVisible = value;
                OnPropertyChanged(nameof(IsMapVisible));
            }
        }

        /// <summary>
        /// True by default; the constructor hides these buttons in offline mode.
        /// </summary>
        private bool _IsTopButtonsVisible = true;
        public bool IsTopButtonsVisible
        {
            get { return _IsTopButtonsVisible; }
            set
            {
                _IsTopButtonsVisible = value;
                OnPropertyChanged(nameof(IsTopButtonsVisible));
            }
        }

        /// <summary>
        /// Holds "Mark as Visited" or "Remove as Visited", always set together with IsVisited.
        /// </summary>
        private string _VisitedButtonText;
        public string VisitedButtonText
        {
            get { return _VisitedButtonText; }
            set
            {
                _VisitedButtonText = value;
                OnPropertyChanged(nameof(VisitedButtonText));
            }
        }

        private bool _IsVisited;
        public bool IsVisited
        {
            get { return _IsVisited; }
            set
            {
                _IsVisited = value;
                OnPropertyChanged(nameof(IsVisited));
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

        /// <summary>
        /// Banner fetched online; BannerAdTappedCommand reads its NavigateURL and IsBannerAdVisible
        /// depends on its ImageURL.
        /// </summary>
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
        /// Stores the navigation, page and id and builds all commands. Online, it either replaces
        /// the main page when there is no connection or creates the map; offline, it hides the top
        /// buttons. It then starts the load.
        /// </summary>
        [Obsolete]
        public CampgroundPageViewModel(INavigation navigation, Page page, int idNumber)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            IdNumber = idNumber;

            // Copied before the commands so the view sees the mode from the start.
            InOfflineMode = OfflineMode;

            Local1Command = new Command(() =>
            {
                // Each dial command opens a tel: URI built from the matching phone number; for
                // example the number 555-0100 becomes tel:555-0100.
                Launcher.OpenAsync("tel:" + Campground.Local1.Number);
            });

            Local2Command = new Command(() =>
            {
                Launcher.OpenAsync("tel:" + Campground.Local2.Number);
            });

            TollFreeCommand = new Command(() =>
            {
                Launcher.OpenAsync("tel:" + Campground.TollFree.Number);
            });

            EmailCommand = new Command(() =>
            {
                Device.OpenUri(new Uri("mailto:" + Campground.Email));
            });

            WebsiteCommand = new Command(() =>
            {
                Device.OpenUri(new Uri(Campground.Website));
            });

            FacebookCommand = new Command(() =>
            {
                Device.OpenUri(new Uri(Campground.Facebook));
            });

            FavoriteCommand = new Command(async () =>
            {
                await AddDeleteFavorite();
            });

            ViewPhotosCommand = new Command(async () =>
            {
                // Opens the photos modally, passing the loaded photo collection.
                await Navigation.PushModalAsync(new PhotoViewerPage(Campground.Photos));
            });

            SaveTestimonialCommand = new Command(async () =>
            {
                await Navigation.PushModalAsync(new SaveCampgroundTestimonialPage(Campground.IdNumber));
            });

            ShareCommand = new Command(async () =>
            {
                // The share request carries the campground's URL together with a fixed title.
                var request = new ShareTextRequest { Uri = Campground.URL };
                request.Title = "Check out this RennoNor Campground!";

                await Share.RequestAsync(request);
            });

            ReadTestimonialsCommand = new Command(async () =>
            {
                await Navigation.PushAsync(new CampgroundTestimonialsPage(Campground.IdNumber));
            });

            ViewCampgroundUpdatesCommand = new Command(async () =>
            {
                await Navigation.PushAsync(new CampgroundUpdatesPage(Campground.IdNumber));
            });

            GPSCommand = new Command(() =>
            {
                // Builds a map place URL from the raw coordinate strings, with the pair repeated
                // after @ and a 12z zoom; latitude 44.1 and longitude -121.3 give
                // place/44.1+-121.3/@44.1,-121.3,12z.
                Device.OpenUri(new Uri("https://www.google.com/maps/place/" + Campground.Latitude + "+" + Campground.Longitude + "/@" + Campground.Latitude + "," + Campground.Longitude + ",12z"));
            });

            OfflineModeSettingsCommand = new Command(() =>
            {
                // Replaces the whole main page instead of pushing, so the user leaves this page's
                // navigation stack.
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());;
            });

            ViewMyCampgroundNotesCommand = new Command(async () =>
            {
                await Navigation.PushAsync(new CampgroundNotesPage(Campground));
            });

            VisitedCommand = new Command(async () =>
            {
                await AddDeleteVisited();
            });

            BannerAdTappedCommand = new Command(() =>
            {
                // Opens the link only when a banner was loaded and its NavigateURL is not empty.
                if (InHouseBanner != null && InHouseBanner.NavigateURL != "")
                {
                    Device.OpenUri(new Uri(InHouseBanner.NavigateURL));
                }
            });

            if (!OfflineMode)
            {
                // With no connection the app switches to the no-internet page and returns before
                // the map is created or the load is started.
                if (IsNotConnected)
                {
                    Application.Current.MainPage = new MainPage(new NoInternetPage());
                    return;
                }

                // The map exists only online, and InitializeAsync touches it only under the same
                // condition.
                Map = new Map();
            } else
            {
                IsTopButtonsVisible = false;
            }

            // Started last so that the commands and the map exist before any loaded data is
            // applied.
            Initialization = InitializeAsync();
        }

        /// <summary>
        /// Reads the stored user account from the local login database; the result may be null, and
        /// InitializeAsync checks for that.
        /// </summary>
        private async Task<UserAccount> GetLoggedInUser()
        {
            LoginDatabase database = new LoginDatabase();
            return await database.GetUserAccountAsync();
        }

        /// <summary>
        /// Loads the campground first and then fills the derived properties; the favorite and
        /// visited handlers, the map and the counts all read the loaded Campground.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (OfflineMode)
            {
                CampgroundDatabase database = new CampgroundDatabase();

                // When offline with no stored data, the layout switches to the NoOfflineData
                // custom state and nothing else is loaded.
                if (await database.HasOfflineData())
                {
                    Campground = await database.GetCampgroundDetails(IdNumber);
                } else
                {
                    CurrentState = LayoutState.Custom;
                    CustomState = "NoOfflineData";
                    return;
                }
            } else
            {
                UserAccount = await GetLoggedInUser();

                if (UserAccount != null)
                {
                    Campground = await da.GetCampgroundDetails(IdNumber, UserAccount.LoginId);
                }
                else
                {
                    // With no stored user, a login id of 0 is passed.
                    Campground = await da.GetCampgroundDetails(IdNumber, 0);
                }
            }

            // A returned IdNumber of 0 counts as not found and leads to the Error state.
            if (Campground.IdNumber != 0)
            {
                HasPhotos = Campground.Photos.Count > 0;

                if (HasPhotos)
                {
                    // For example, 3 photos give "View 3 photos"; with no photos the label is left
                    // unset.
                    PhotoLabel = "View " + Campground.Photos.Count.ToString() + " photos";
                }

                // Remote lookups need online mode and a logged-in user; offline, logged-out and
                // no-user cases read the local favorite and visited databases.
                if (OfflineMode)
                {
                    await HandleLocalFavorite();
                    await HandleLocalVisited();
                }
                else if (UserAccount != null)
                {
                    if (UserAccount.IsLoggedIn)
                    {
                        // The remote check returns the flag together with the record id that a
                        // later delete needs.
                        FavoriteCheck = await da.CheckIfFavorite(UserAccount.LoginId, IdNumber);

                        if (FavoriteCheck.IsFavorite)
                        {
                            ToolbarItem favoritedButton = new ToolbarItem
                            {
                                IconImageSource = ImageSource.FromFile("favorited.png"),
                                Command = FavoriteCommand
                            };
                            // Added without clearing on first load; the toggles clear the toolbar
                            // before adding the swapped icon.
                            _Page.ToolbarItems.Add(favoritedButton);
                        }
                        else
                        {
                            ToolbarItem favoriteButton = new ToolbarItem
                            {
                                IconImageSource = ImageSource.FromFile("favorite.png"),
                                Command = FavoriteCommand
                            };
                            _Page.ToolbarItems.Add(favoriteButton);
                        }

                        // The remote visited check sets both IsVisited and the button text from
                        // one result.
                        VisitedCheck = await da.CheckIfVisited(UserAccount.LoginId, IdNumber);
                        IsVisited = VisitedCheck.IsVisited;

                        if (VisitedCheck.IsVisited)
                        {
                            VisitedButtonText = "Remove as Visited";
                        } else
                        {
                            VisitedButtonText = "Mark as Visited";
                        }
                    } else
                    {
                        await HandleLocalFavorite();
                        await HandleLocalVisited();
                    }
                } else
                {
                    await HandleLocalFavorite();
                    await HandleLocalVisited();
                }

                // Coordinates are parsed with the invariant culture, so a value such as 44.5 reads
                // with a dot on any device locale. An empty latitude or offline mode hides the
                // map.
                if (Campground.Latitude != "" && !OfflineMode )
                {
                    var mapPosition = new Position(double.Parse(Campground.Latitude, CultureInfo.InvariantCulture), double.Parse(Campground.Longitude, CultureInfo.InvariantCulture));
                    // The span covers 0.01 degrees of latitude and longitude around the pin.
                    var mapSpan = new MapSpan(mapPosition, 0.01, 0.01);

                    Pin pin = new Pin
                    {
                        Label = Campground.Name,
                        Type = PinType.Place,
                        Position = mapPosition
                    };

                    Map.Pins.Add(pin);
                    Map.MoveToRegion(mapSpan);

                    IsMapVisible = true;
                } else
                {
                    IsMapVisible = false;
                }

                // Testimonial and update buttons appear only online, and only when their counts
                // are above zero.
                if (Campground.TestimonialCount > 0 && !OfflineMode)
                {
                    IsTestimonialButtonVisible = true;
                }

                if (Campground.UpdatesCount > 0 && !OfflineMode)
                {
                    IsUpdatesButtonVisible = true;
                }

                if (!OfflineMode)
                {
                    // Requests a random in-house banner with argument 0; it is shown only when one
                    // arrives with a non-empty image URL.
                    InHouseBanner = await da.GetRandomBannerAd(0);

                    if (InHouseBanner != null && InHouseBanner.ImageURL != "")
                    {
                        IsBannerAdVisible = true;
                    }
                }

                // Success is set only after every derived property is filled, so the view switches
                // layouts with complete data.
                CurrentState = LayoutState.Success;
            }
            else
            {
                CurrentState = LayoutState.Error;
            }
        }

        /// <summary>
        /// Reads the favorite state for IdNumber from the local favorite database and adds the icon
        /// that matches it.
        /// </summary>
        private async Task HandleLocalFavorite()
        {
            FavoriteDatabase database = new FavoriteDatabase();
            FavoriteCheck = await database.CheckIfFavorite(IdNumber);

            if (FavoriteCheck.IsFavorite)
            {
                ToolbarItem favoritedButton = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromFile("favorited.png"),
                    Command = FavoriteCommand
                };
                _Page.ToolbarItems.Add(favoritedButton);
            }
            else
            {
                ToolbarItem favoriteButton = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromFile("favorite.png"),
                    Command = FavoriteCommand
                };
                _Page.ToolbarItems.Add(favoriteButton);
            }
        }

        /// <summary>
        /// Toggles the favorite in the local database based on FavoriteCheck, which must already
        /// have been set during initialization.
        /// </summary>
        private async Task HandleLocalAddDeleteFavorite()
        {
            FavoriteDatabase database = new FavoriteDatabase();

            if (FavoriteCheck.IsFavorite)
            {
                // Deletes by the stored record id and then resets the id to 0 so the state reads
                // as not favorited.
                await database.DeleteFavorite(FavoriteCheck.FavoriteId);

                FavoriteCheck.IsFavorite = false;
                FavoriteCheck.FavoriteId = 0;

                // Clearing first leaves a single favorite icon in the toolbar after the swap.
                _Page.ToolbarItems.Clear();
                ToolbarItem favoriteButton = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromFile("favorite.png"),
                    Command = FavoriteCommand
                };
                _Page.ToolbarItems.Add(favoriteButton);
            }
            else
            {
                // Builds a local copy of the listing with LoginId 0 and a fixed bundled photo
                // name. Location joins city and abbreviation, so "Bend" and "OR" give "Bend, OR".
                Favorite favorite = new Favorite();
                favorite.FavoriteId = 0;
                favorite.LoginId = 0;
                favorite.IdNumber = Campground.IdNumber;
                favorite.Campground = Campground.Name;
                favorite.Location = Campground.City + ", " + Campground.Abrv;
                favorite.RegRates = Campground.RegRates;
                favorite.PARates = Campground.PARates;
                favorite.Photo = "circle_logo.png";
                favorite.DateFavorited = DateTime.Today;
                favorite.Country = Campground.Country;
                favorite.State = Campground.State;
                favorite.City = Campground.City;

                // A returned id of 0 means nothing was saved, so the flag and icon stay unchanged.
                int id = await database.SaveFavorite(favorite);

                if (id != 0)
                {
                    FavoriteCheck.IsFavorite = true;
                    FavoriteCheck.FavoriteId = id;

                    _Page.ToolbarItems.Clear();
                    ToolbarItem favoritedButton = new ToolbarItem
                    {
                        IconImageSource = ImageSource.FromFile("favorited.png"),
                        Command = FavoriteCommand
                    };
                    _Page.ToolbarItems.Add(favoritedButton);
                }
            }
        }

        /// <summary>
        /// Picks the store the same way InitializeAsync did, so the toggle writes where the state
        /// was read from.
        /// </summary>
        private async Task AddDeleteFavorite()
        {
            if (OfflineMode)
            {
                await HandleLocalAddDeleteFavorite();
            }
            else if (UserAccount != null)
            {
                if (UserAccount.IsLoggedIn)
                {
                    if (FavoriteCheck.IsFavorite)
                    {
                        // Remote delete by the id from the earlier check; the local flag and icon
                        // are reset after the call.
                        await da.DeleteFavorite(FavoriteCheck.FavoriteId);

                        FavoriteCheck.IsFavorite = false;
                        FavoriteCheck.FavoriteId = 0;

                        _Page.ToolbarItems.Clear();
                        ToolbarItem favoriteButton = new ToolbarItem
                        {
                            IconImageSource = ImageSource.FromFile("favorite.png"),
                            Command = FavoriteCommand
                        };
                        _Page.ToolbarItems.Add(favoriteButton);
                    }
                    else
                    {
                        // The remote save uses the login id and campground id; as with the local
                        // path, 0 leaves the state unchanged.
                        int id = await da.SaveFavorite(UserAccount.LoginId, IdNumber);

                        if (id != 0)
                        {
                            FavoriteCheck.IsFavorite = true;
                            FavoriteCheck.FavoriteId = id;

                            _Page.ToolbarItems.Clear();
                            ToolbarItem favoritedButton = new ToolbarItem
                            {
                                IconImageSource = ImageSource.FromFile("favorited.png"),
                                Command = FavoriteCommand
                            };
                            _Page.ToolbarItems.Add(favoritedButton);
                        }
                    }
                } else
                {
                    await HandleLocalAddDeleteFavorite();
                }
            } else
            {
                await HandleLocalAddDeleteFavorite();
            }
        }

        /// <summary>
        /// Reads the visited state for IdNumber from the local database and sets the flag and
        /// button text to match.
        /// </summary>
        private async Task HandleLocalVisited()
        {
            RecentlyVisitedDatabase database = new RecentlyVisitedDatabase();
            VisitedCheck = await database.CheckIfVisited(IdNumber);
            IsVisited = VisitedCheck.IsVisited;

            if (VisitedCheck.IsVisited)
            {
                VisitedButtonText = "Remove as Visited";
            }
            else
            {
                VisitedButtonText = "Mark as Visited";
            }
        }

        /// <summary>
        /// Uses the same store-selection rules as AddDeleteFavorite and changes VisitedCheck,
        /// IsVisited and VisitedButtonText together.
        /// </summary>
        private async Task AddDeleteVisited()
        {
            if (OfflineMode)
            {
                await HandleLocalAddDeleteVisited();
            }
            else if (UserAccount != null)
            {
                if (UserAccount.IsLoggedIn)
                {
                    if (VisitedCheck.IsVisited)
                    {
                        // Deletes by the id held in VisitedCheck, then marks the campground as not
                        // visited with id 0.
                        await da.DeleteUserRecentlyVisitedCG(VisitedCheck.RecentlyVisitedId);

                        IsVisited = false;
                        VisitedCheck.IsVisited = false;
                        VisitedCheck.RecentlyVisitedId = 0;
                        VisitedButtonText = "Mark as Visited";
                    }
                    else
                    {
                        // A nonzero returned id is kept so a later tap can delete that record.
                        int id = await da.SaveUserRecentlyVisitedCG(UserAccount.LoginId, IdNumber);

                        if (id != 0)
                        {
                            IsVisited = true;
                            VisitedCheck.IsVisited = true;
                            VisitedCheck.RecentlyVisitedId = id;

                            VisitedButtonText = "Remove as Visited";
                        }
                    }
                }
                else
                {
                    await HandleLocalAddDeleteVisited();
                }
            }
            else
            {
                await HandleLocalAddDeleteVisited();
            }
        }

        /// <summary>
        /// Toggles the visited record in the local database based on VisitedCheck, which must
        /// already be set during initialization.
        /// </summary>
        private async Task HandleLocalAddDeleteVisited()
        {
            RecentlyVisitedDatabase database = new RecentlyVisitedDatabase();

            if (VisitedCheck.IsVisited)
            {
                await database.DeleteUserRecentlyVisitedCG(VisitedCheck.RecentlyVisitedId);

                IsVisited = false;
                VisitedCheck.IsVisited = false;
                VisitedCheck.RecentlyVisitedId = 0;
                VisitedButtonText = "Mark as Visited";
            }
            else
            {
                // Local record built with LoginId 0, today's date and the same listing fields as
                // the local favorite.
                UserRecentlyVisitedCG visited = new UserRecentlyVisitedCG();
                visited.RecentlyVisitedId = 0;
                visited.LoginId = 0;
                visited.IdNumber = IdNumber;
                visited.Campground = Campground.Name;
                visited.Location = Campground.City + ", " + Campground.Abrv;
                visited.RegRates = Campground.RegRates;
                visited.PARates = Campground.PARates;
                visited.Photo = "circle_logo.png";
                visited.DateVisited = DateTime.Today;
                visited.Country = Campground.Country;
                visited.State = Campground.State;
                visited.City = Campground.City;

                // Only a nonzero id marks the campground as visited and changes the button text.
                int id = await database.SaveUserRecentlyVisitedCG(visited);

                if (id != 0)
                {
                    IsVisited = true;
                    VisitedCheck.IsVisited = true;
                    VisitedCheck.RecentlyVisitedId = id;

                    VisitedButtonText = "Remove as Visited";
                }
            }
        }
    }
}
