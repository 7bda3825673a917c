/*
 * Backs the home screen. The constructor builds fixed navigation cards and featured-state cards,
 * then wires commands that each swap Application.Current.MainPage for a MainPage wrapping the
 * target page. It then chooses a path from the inherited OfflineMode and IsNotConnected flags. In
 * the connected path, InitializeAsync starts in the background and its task is exposed through
 * Initialization. It reads the stored login, loads member data and favorites, sets the
 * card-visibility flags, loads new campgrounds, counts app sessions in Preferences and checks how
 * old the offline campground data is, finishing by moving CurrentState from Loading to Success.
 */
using System;
using MelbeNor.Helpers;
using MelbeNor.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelbeNor.Views;
using MelbeNor.Controls;
using Xamarin.Essentials;
using Plugin.StoreReview;

namespace MelbeNor.ViewModels
{
    /// <summary>
    /// Implementing IAsyncInitialization exposes the load started in the constructor as a task, so
    /// a caller can await it instead of the constructor blocking.
    /// </summary>
    public class HomePageViewModel : BaseViewModel, IAsyncInitialization
    {
        /// <summary>
        /// Single data-access instance shared by InitializeAsync for the member record, favorites
        /// and new campgrounds.
        /// </summary>
        DataAccess da;
        private Page _Page;
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Assigned only in the connected branch of the constructor; in the offline and
        /// no-connection branches it keeps its default value.
        /// </summary>
        public Task Initialization { get; private set; }
        /// <summary>
        /// Filled by InitializeAsync from the login store; RenewNowCommand reads its GUID when
        /// building the renewal address.
        /// </summary>
        private UserAccount UserAccount;
        public ICommand LoginCommand { set; get; }
        public ICommand RegisterCommand { set; get; }
        public ICommand JoinCommand { set; get; }
        public ICommand HomeCardTappedCommand { set; get; }
        public ICommand NewCampgroundTappedCommand { set; get; }
        public ICommand FeaturedLocationTappedCommand { set; get; }
        public ICommand SearchCommand { set; get; }
        public ICommand ViewAccountCommand { set; get; }
        public ICommand RenewNowCommand { set; get; }
        public ICommand BrowseCampgrounds { set; get; }
        public ICommand FavoriteTappedCommand { set; get; }
        public ICommand OfflineDataSettingsCommand { set; get; }
        private readonly IMessageService _messageService;

        /// <summary>
        /// Starts at Loading, so the view shows its loading layout until InitializeAsync sets
        /// Success or the constructor switches to the offline custom state.
        /// </summary>
        private LayoutState _CurrentState = LayoutState.Loading;
        /// <summary>
        /// Each bindable property here raises change notification with a hard-coded name string, so
        /// renaming a property also means updating that string or the bindings stop refreshing.
        /// </summary>
        public LayoutState CurrentState
        {
            get { return _CurrentState; }
            set
            {
                _CurrentState = value;
                OnPropertyChanged("CurrentState");
            }
        }

        private ObservableCollection<HomeCard> _HomeCards;
        public ObservableCollection<HomeCard> HomeCards
        {
            get { return _HomeCards; }
            set
            {
                _HomeCards = value;
                OnPropertyChanged("HomeCards");
            }
        }

        private ObservableCollection<StateCampground> _NewCampgrounds;
        public ObservableCollection<StateCampground> NewCampgrounds
        {
            get { return _NewCampgrounds; }
            set
            {
                _NewCampgrounds = value;
                OnPropertyChanged("NewCampgrounds");
            }
        }

        private ObservableCollection<HomeCard> _FeaturedLocations;
        public ObservableCollection<HomeCard> FeaturedLocations
        {
            get { return _FeaturedLocations; }
            set
            {
                _FeaturedLocations = value;
                OnPropertyChanged("FeaturedLocations");
            }
        }

        private ObservableCollection<Favorite> _Favorites;
        public ObservableCollection<Favorite> Favorites
        {
            get { return _Favorites; }
            set
            {
                _Favorites = value;
                OnPropertyChanged("Favorites");
            }
        }

        private bool _IsJoinCardVisible;
        public bool IsJoinCardVisible
        {
            get { return _IsJoinCardVisible; }
            set
            {
                _IsJoinCardVisible = value;
                OnPropertyChanged("IsJoinCardVisible");
            }
        }

        private bool _IsLoginFrameVisible;
        public bool IsLoginFrameVisible
        {
            get { return _IsLoginFrameVisible; }
            set
            {
                _IsLoginFrameVisible = value;
                OnPropertyChanged("IsLoginFrameVisible");
            }
        }

        private bool _IsMemberCardVisible;
        public bool IsMemberCardVisible
        {
            get { return _IsMemberCardVisible; }
            set
            {
                _IsMemberCardVisible = value;
                OnPropertyChanged("IsMemberCardVisible");
            }
        }

        private bool _IsExpiredMemberCardVisible;
        public bool IsExpiredMemberCardVisible
        {
            get { return _IsExpiredMemberCardVisible; }
            set
            {
                _IsExpiredMemberCardVisible = value;
                OnPropertyChanged("IsExpiredMemberCardVisible");
            }
        }

        private string _SearchText;
        public string SearchText
        {
            get { return _SearchText; }
            set
            {
                _SearchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        private string _MemberAccount;
        public string MemberAccount
        {
            get { return _MemberAccount; }
            set
            {
                _MemberAccount = value;
                OnPropertyChanged("MemberAccount");
            }
        }

        private string _MemberName;
        public string MemberName
        {
            get { return _MemberName; }
            set
            {
                _MemberName = value;
                OnPropertyChanged("MemberName");
            }
        }

        private string _MemberSpouseName;
        public string MemberSpouseName
        {
            get { return _MemberSpouseName; }
            set
            {
                _MemberSpouseName = value;
                OnPropertyChanged("MemberSpouseName");
            }
        }

        private string _MemberExpirationDate;
        public string MemberExpirationDate
        {
            get { return _MemberExpirationDate; }
            set
            {
                _MemberExpirationDate = value;
                OnPropertyChanged("MemberExpirationDate");
            }
        }

        private string _MemberJoinDate;
        public string MemberJoinDate
        {
            get { return _MemberJoinDate; }
            set
            {
                _MemberJoinDate = value;
                OnPropertyChanged("MemberJoinDate");
            }
        }

        /// <summary>
        /// Persisted through Xamarin.Essentials Preferences under the key "SessionCount" and read
        /// back as 0 when never stored. Because it lives in preferences, the value carries across
        /// app launches and view model instances.
        /// </summary>
        private static int SessionCount
        {
            get
            {
                return Preferences.Get(nameof(SessionCount), 0);
            }

            set
            {
                Preferences.Set(nameof(SessionCount), value);
            }
        }

        private bool _IsFavoritesVisible;
        public bool IsFavoritesVisible
        {
            get { return _IsFavoritesVisible; }
            set
            {
                _IsFavoritesVisible = value;
                OnPropertyChanged("IsFavoritesVisible");
            }
        }

        private bool _HasFavorites;
        public bool HasFavorites
        {
            get { return _HasFavorites; }
            set
            {
                _HasFavorites = value;
                OnPropertyChanged("HasFavorites");
            }
        }

        private bool _NoFavorites;
        public bool NoFavorites
        {
            get { return _NoFavorites; }
            set
            {
                _NoFavorites = value;
                OnPropertyChanged("NoFavorites");
            }
        }

        /// <summary>
        /// Built in code by CreateFavoritesGrid instead of a data template, and handed to the view
        /// as a ready-made Grid through binding.
        /// </summary>
        private Grid _FavoritesGrid;
        public Grid FavoritesGrid
        {
            get { return _FavoritesGrid; }
            set
            {
                _FavoritesGrid = value;
                OnPropertyChanged("FavoritesGrid");
            }
        }

        /// <summary>
        /// Names the custom layout the view should show when CurrentState is Custom; the only value
        /// set in this class is "InOfflineMode".
        /// </summary>
        private string _CustomState;
        public string CustomState
        {
            get { return _CustomState; }
            set
            {
                _CustomState = value;
                OnPropertyChanged("CustomState");
            }
        }

        private bool _IsUpdateCampgroundDataCardVisible;
        public bool IsUpdateCampgroundDataCardVisible
        {
            get { return _IsUpdateCampgroundDataCardVisible; }
            set
            {
                _IsUpdateCampgroundDataCardVisible = value;
                OnPropertyChanged("IsUpdateCampgroundDataCardVisible");
            }
        }

        private string _UpdateCampgroundDataCardText;
        public string UpdateCampgroundDataCardText
        {
            get { return _UpdateCampgroundDataCardText; }
            set
            {
                _UpdateCampgroundDataCardText = value;
                OnPropertyChanged("UpdateCampgroundDataCardText");
            }
        }

        [Obsolete]
        public HomePageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            // GlobalInstance asks the DependencyService for its shared instance rather than a new
            // one per request.
            _messageService = DependencyService.Get<IMessageService>(DependencyFetchTarget.GlobalInstance);

            // Each card holds an already constructed page, so every destination page is created
            // when this view model is built. HomeCardTappedCommand later receives that same
            // instance as its parameter.
            HomeCards = new ObservableCollection<HomeCard>();

            HomeCards.Add(new HomeCard
            {
                Title = "Find Parks Nearby",
                Description = "Find participating campgrounds near your location.",
                ImageSource = "go_gold_lifetime.png",
                NavigatePage = new ParksNearbyPage()
            });
            HomeCards.Add(new HomeCard
            {
                Title = "Trip Routing",
                Description = "Plan your next trip and visit Trailwise Affiliated campgrounds along the way.",
                ImageSource = "trip_routing2.png",
                NavigatePage = new TripRoutingPage()
            });
            HomeCards.Add(new HomeCard
            {
                Title = "Discount Campgrounds",
                Description = "We offer our members 50% savings on nightly fees at over 1,200+ participating parks in the US, Canada, and Mexico.",
                ImageSource = "a2022_Directory_Cover.png",
                NavigatePage = new CountriesPage()
            });

            // Featured cards work like the home cards: each StatePage is built here with its
            // numeric argument and state name, and FeaturedLocationTappedCommand navigates to the
            // instance it is handed.
            FeaturedLocations = new ObservableCollection<HomeCard>();

            FeaturedLocations.Add(new HomeCard
            {
                Title = "FLORIDA",
                Description = "The Sunshine State",
                ImageSource = "featured_florida.png",
                NavigatePage = new StatePage(4159, "Florida")
            });
            FeaturedLocations.Add(new HomeCard
            {
                Title = "TEXAS",
                Description = "The Lone Star State",
                ImageSource = "featured_texas.png",
                NavigatePage = new StatePage(4193, "Texas")
            });
            FeaturedLocations.Add(new HomeCard
            {
                Title = "CALIFORNIA",
                Description = "The Golden State",
                ImageSource = "featured_cali.png",
                NavigatePage = new StatePage(4154, "California")
            });

            SearchCommand = new Command(() =>
            {
                // Only null falls back to the country list. An empty string is not null, so it
                // still opens SearchPage with empty search text.
                if (SearchText != null)
                {
                    Application.Current.MainPage = new MainPage(new SearchPage(SearchText));
                }
                else
                {
                    Application.Current.MainPage = new MainPage(new CountriesPage());
                }
            });

            LoginCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new LoginPage());
            });

            RegisterCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new LocateAccountPage());
            });

            JoinCommand = new Command(() =>
            {
                // Opens the membership join page outside the app through Device.OpenUri.
                Device.OpenUri(new Uri("https://www.trailwise.example/members/join"));
            });

            // The parameter is the NavigatePage of the tapped card, passed from the view, so no
            // page is created at tap time.
            HomeCardTappedCommand = new Command<ContentPage>(x =>
            {
                Application.Current.MainPage = new MainPage(x);
            });

            // The int parameter is the campground identifier handed to CampgroundPage.
            NewCampgroundTappedCommand = new Command<int>(x =>
            {
                Application.Current.MainPage = new MainPage(new CampgroundPage(x));
            });

            FeaturedLocationTappedCommand = new Command<ContentPage>(x =>
            {
                Application.Current.MainPage = new MainPage(x);
            });

            ViewAccountCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new MyAccountPage());
            });

            RenewNowCommand = new Command(() =>
            {
                // Appends UserAccount.GUID as the spc query value, so this depends on
                // InitializeAsync having already set UserAccount.
                Device.OpenUri(new Uri("https://www.trailwise.example/members/join?spc=" + UserAccount.GUID));
            });

            BrowseCampgrounds = new Command(() => 
            { 
                Application.Current.MainPage = new MainPage(new CountriesPage());
            });

            // Each favorite tile created in CreateFavoritesGrid sets its own f.IdNumber as this
            // command's parameter. This command must be assigned before that grid is built, which
            // the constructor ensures by creating it before InitializeAsync starts.
            FavoriteTappedCommand = new Command<int>(x =>
            {
                Application.Current.MainPage = new MainPage(new CampgroundPage(x));
            });

            OfflineDataSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });

            // Offline mode is checked before connectivity, so an offline user with no connection
            // gets the offline layout instead of the no-internet page, and no data load starts in
            // either of these first two branches.
            if (OfflineMode)
            {
                CurrentState = LayoutState.Custom;
                CustomState = "InOfflineMode";
            }
            else if (IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
            }
            else
            {
                // Not awaited: the constructor returns right away and the load continues in the
                // background, updating bound properties as each step completes.
                Initialization = InitializeAsync();
            }
        }

        async Task InitializeAsync()
        {
            // A null result (no stored account) falls through to the signed-out layout at the
            // bottom of this method.
            UserAccount = await GetLoggedInUser();
            if (UserAccount != null)
            {
                if (UserAccount.IsLoggedIn)
                {
                    Member m = await da.GetMemberDataForMobileHome(UserAccount.IdNumber);
                    // A null Account means the login has no member record, which gets the same
                    // join and login layout as a signed-out user. The dates below are formatted as
                    // the full month name followed by a four-digit year.
                    if (m.Account != null)
                    {
                        MemberAccount = m.MemberType + "-" + m.Account;
                        MemberName = m.FirstName + " " + m.LastName;
                        MemberSpouseName = m.SpouseFirstName + " " + m.SpouseLastName;
                        MemberExpirationDate = m.ExpirationDate.ToString("MMMM yyyy");
                        MemberJoinDate = m.JoinDate.ToString("MMMM yyyy");
                        Favorites = await da.GetUserFavoritesForMobileHome(UserAccount.LoginId);
                        // The grid is built before the visibility flags are raised, so the
                        // favorites section already has content when the view shows it. With no
                        // favorites, the section still shows, but with its empty-state flag set.
                        if (Favorites.Count > 0)
                        {
                            CreateFavoritesGrid();
                            IsFavoritesVisible = true;
                            HasFavorites = true;
                            NoFavorites = false;
                        } else
                        {
                            IsFavoritesVisible = true;
                            HasFavorites = false;
                            NoFavorites = true;
                        }
                    }
                    else
                    {
                        IsJoinCardVisible = true;
                        IsLoginFrameVisible = true;
                        IsMemberCardVisible = false;
                        IsExpiredMemberCardVisible = false;
                        IsFavoritesVisible = false;
                    }
                    // This second check overrides the visibility flags chosen above, based on
                    // expiration. Because the comparison is strict, an expiration date equal to
                    // today counts as expired and shows the expired card. The favorites section
                    // stays as set above in both cases.
                    if (m.Account != null && m.ExpirationDate > DateTime.Today)
                    {
                        IsMemberCardVisible = true;
                        IsLoginFrameVisible = false;
                        IsJoinCardVisible = false;
                        IsExpiredMemberCardVisible = false;
                        
                    }
                    else if (m.Account != null)
                    {
                        IsLoginFrameVisible = false;
                        IsJoinCardVisible = false;
                        IsMemberCardVisible = false;
                        IsExpiredMemberCardVisible = true;
                    }
                }
                else
                {
                    IsJoinCardVisible = true;
                    IsLoginFrameVisible = true;
                    IsMemberCardVisible = false;
                    IsExpiredMemberCardVisible = false;
                    IsFavoritesVisible = false;
                }
            }
            else
            {
                IsJoinCardVisible = true;
                IsLoginFrameVisible = true;
                IsMemberCardVisible = false;
                IsExpiredMemberCardVisible = false;
                IsFavoritesVisible = false;
            }
            // New campgrounds are loaded whatever the login outcome, so signed-out users see them
            // too.
            NewCampgrounds = await da.GetNewCampgroundsForHome();

            // Read, increment, compare, then store. For example, a stored 4 becomes 5 and triggers
            // the review request; the next launch gives 6, so the request fires only on the fifth
            // counted session.
            int count = SessionCount;
            count++;

            if (count == 5)
            {
                await CrossStoreReview.Current.RequestReview(false);
            }

            // Saved only after the review request has been awaited, so an exception from that
            // request leaves the stored count unchanged.
            SessionCount = count;

            // The prompt to refresh offline data is only considered outside offline mode.
            if (!OfflineMode)
            {
                CampgroundDatabase database = new CampgroundDatabase();
                string lastUpdate = await database.GetLastUpdateDate();
                // The database reports a never-updated state with this exact sentence, so the
                // comparison must match it character for character.
                if (lastUpdate.Equals("Database not yet updated."))
                {
                    UpdateCampgroundDataCardText = "You have not updated your offline campground data.";
                    IsUpdateCampgroundDataCardVisible = true;
                }
                else
                {
                    // A value that is neither the sentinel nor a parseable date leaves the update
                    // card hidden.
                    if (DateTime.TryParse(lastUpdate, out DateTime result))
                    {
                        // For example, a last update 40 days ago is earlier than now minus 30 days
                        // and shows the card, while one 20 days ago does not.
                        if (result < DateTime.Now.AddDays(-30))
                        {
                            UpdateCampgroundDataCardText = "You have not updated your offline campground data in over 30 days.";
                            IsUpdateCampgroundDataCardVisible = true;
                        }
                    }
                }
            }

            // Set only after every await above has finished, so the view stays in its loading
            // layout for the whole load.
            CurrentState = LayoutState.Success;
        }

        /// <summary>
        /// Opens a new LoginDatabase on each call and returns whatever account it has stored, which
        /// may be null.
        /// </summary>
        async Task<UserAccount> GetLoggedInUser()
        {
            LoginDatabase database = new LoginDatabase();
            return await database.GetUserAccountAsync();
        }

        /// <summary>
        /// Replaces FavoritesGrid with a new single-row grid that gets one star-width column per
        /// favorite, so tiles share the width equally. For example, three favorites give three
        /// columns, each a third of the width.
        /// </summary>
        void CreateFavoritesGrid()
        {
            FavoritesGrid = new Grid();
            int i = 0;
            foreach (var f in Favorites)
            {
                ColumnDefinition c = new ColumnDefinition();
                c.Width = GridLength.Star;
                FavoritesGrid.ColumnDefinitions.Add(c);

                CustomFrame frame = new CustomFrame();
                frame.HasShadow = true;
                frame.CornerRadius = 5;
                frame.IsClippedToBounds = true;
                frame.Padding = 0;
                // Tiles are 200 units tall on phones and 300 on every other device idiom.
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    frame.HeightRequest = 200;
                } else
                {
                    frame.HeightRequest = 300;
                }
                // Tapping a tile runs FavoriteTappedCommand with this favorite's IdNumber, which
                // opens its CampgroundPage.
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Command = FavoriteTappedCommand;
                tapGestureRecognizer.CommandParameter = f.IdNumber;
                frame.GestureRecognizers.Add(tapGestureRecognizer);

                RelativeLayout rl = new RelativeLayout();

                FFImageLoading.Forms.CachedImage image = new FFImageLoading.Forms.CachedImage();
                image.Source = f.Photo;
                image.Aspect = Aspect.AspectFill;
                // Null x and y place the child at the layout origin, and the width and height
                // constraints track the parent. The three children are stacked in the order they
                // are added: photo, gradient, then text.
                rl.Children.Add(image, null, null, Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));

                CustomFrame frame2 = new CustomFrame();
                frame2.HasShadow = false;
                frame2.CornerRadius = 5;
                frame2.BackgroundColor = Color.Transparent;

                // The gradient runs top to bottom from (0,0) to (0,1). It is clear down to 10
                // percent of the height, about half-opaque black at the middle and about 90
                // percent opaque black at the bottom, which darkens the area behind the white
                // labels.
                LinearGradientBrush s = new LinearGradientBrush();
                s.StartPoint = new Point(0, 0);
                s.EndPoint = new Point(0, 1);
                s.GradientStops.Add(new GradientStop
                {
                    Color = Color.Transparent,
                    Offset = 0.1f
                });
                s.GradientStops.Add(new GradientStop
                {
                    Color = Color.FromHex("#80000000"),
                    Offset = 0.5f
                });
                s.GradientStops.Add(new GradientStop
                {
                    Color = Color.FromHex("#E6000000"),
                    Offset = 1.0f
                });
                frame2.Background = s;

                rl.Children.Add(frame2, null, null, Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));

                StackLayout s1 = new StackLayout();
                StackLayout s2 = new StackLayout();
                // EndAndExpand pushes the labels to the bottom of the tile, over the darkest part
                // of the gradient, with 10 units of bottom padding.
                s2.VerticalOptions = LayoutOptions.EndAndExpand;
                s2.Padding = new Thickness(0, 0, 0, 10);

                Label l1 = new Label();
                l1.Text = f.Campground;
                l1.TextColor = Color.White;
                l1.FontSize = 12;
                l1.FontAttributes = FontAttributes.Bold;
                l1.Padding = new Thickness(10, 0, 10, 0);
                // The negative bottom margin pulls the city line up closer to the campground name.
                l1.Margin = new Thickness(0, 0, 0, -5);

                Label l2 = new Label();
                l2.Text = f.City + ", " + f.State;
                l2.TextColor = Color.White;
                l2.FontSize = 12;
                l2.Padding = new Thickness(10, 0, 10, 0);

                s2.Children.Add(l1);
                s2.Children.Add(l2);
                s1.Children.Add(s2);
                rl.Children.Add(s1, null, null, Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
                frame.Content = rl;
                Grid.SetRow(frame, 0);
                // Column index i matches the column definition added earlier in this same
                // iteration, so tile n lands in column n.
                Grid.SetColumn(frame, i);
                FavoritesGrid.Children.Add(frame);
                i++;
            }
        }
    }
}
