/*
 * Shows the user's favorites and lets them delete one. Favorites come from the server for a
 * logged-in user outside offline mode, and from the local FavoriteDatabase otherwise; deletes go
 * to the same store. InitializeAsync loads the stored user account before the first list load.
 * Each delete shows Loading, removes the item and reloads the whole list.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class FavoritesPageViewModel : BaseViewModel, IAsyncInitialization
    {
        private DataAccess da;
        private Page _Page;
        /// <summary>
        /// Loaded from LoginDatabase in InitializeAsync; it is null until then, which makes
        /// UseAccount false.
        /// </summary>
        private UserAccount UserAccount;

        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }

        #region Commands
        public ICommand DeleteFavoriteCommand { get; set; }
        public ICommand OfflineModeSettingsCommand { get; set; }
        #endregion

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

        private ObservableCollection<Favorite> _Favorites;
        public ObservableCollection<Favorite> Favorites
        {
            get { return _Favorites; }
            set
            {
                _Favorites = value;
                OnPropertyChanged(nameof(Favorites));
            }
        }

        private Favorite _SelectedFavorite;
        public Favorite SelectedFavorite
        {
            get { return _SelectedFavorite; }
            set
            {
                _SelectedFavorite = value;
                OnPropertyChanged(nameof(SelectedFavorite));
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

        #endregion Bindable Properties

        public FavoritesPageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            InOfflineMode = OfflineMode;

            // This check runs before the commands are created, so when it fires both commands and
            // Initialization stay null.
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            OfflineModeSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });

            DeleteFavoriteCommand = new Command<int>(async (favoriteId) => await DeleteFavorite(favoriteId));

            Initialization = InitializeAsync();
        }

        /// <summary>
        /// Chooses the store: true only outside offline mode with a loaded, logged-in account.
        /// Example: logged in but with offline mode on gives false, so the local database is used.
        /// </summary>
        private bool UseAccount
        {
            get { return !OfflineMode && UserAccount != null && UserAccount.IsLoggedIn; }
        }

        private async Task InitializeAsync()
        {
            // Must finish before LoadFavorites, since UseAccount reads UserAccount.
            UserAccount = await new LoginDatabase().GetUserAccountAsync();
            await LoadFavorites();
        }

        private async Task LoadFavorites()
        {
            if (UseAccount)
            {
                Favorites = await da.GetUserFavoritesForMobileHome(UserAccount.LoginId);
            }
            else
            {
                Favorites = await new FavoriteDatabase().GetFavorites();
            }

            // Zero favorites gives the Empty layout. There is no try/catch, so a failed load
            // leaves CurrentState unchanged and faults the awaiting task.
            CurrentState = Favorites.Count > 0 ? LayoutState.Success : LayoutState.Empty;
        }

        private async Task DeleteFavorite(int favoriteId)
        {
            // Loading is shown first so the list is hidden while the delete and reload run.
            CurrentState = LayoutState.Loading;

            // UseAccount is read again here, so the delete goes to whichever store the current
            // mode and account select.
            if (UseAccount)
            {
                await da.DeleteFavorite(favoriteId);
            }
            else
            {
                await new FavoriteDatabase().DeleteFavorite(favoriteId);
            }

            // Reloads from the store instead of removing the item locally, so the list matches
            // what the store holds.
            await LoadFavorites();
        }
    }
}
