/*
 * Shows the user's UserRecentlyVisitedCG entries and lets them delete one. Entries come from the
 * server for a logged-in user outside offline mode, and from the local RecentlyVisitedDatabase
 * otherwise; deletes go to the same store. InitializeAsync loads the stored user account before
 * the first list load. Each delete shows Loading, removes the entry and reloads the whole list.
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
    public class MyRecentlyVisitedCGsViewModel : BaseViewModel, IAsyncInitialization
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
        public ICommand DeleteCGCommand { get; set; }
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

        private ObservableCollection<UserRecentlyVisitedCG> _RecentlyVisitedCGs;
        public ObservableCollection<UserRecentlyVisitedCG> RecentlyVisitedCGs
        {
            get { return _RecentlyVisitedCGs; }
            set
            {
                _RecentlyVisitedCGs = value;
                OnPropertyChanged(nameof(RecentlyVisitedCGs));
            }
        }

        private UserRecentlyVisitedCG _SelectedVisitedCG;
        public UserRecentlyVisitedCG SelectedVisitedCG
        {
            get { return _SelectedVisitedCG; }
            set
            {
                _SelectedVisitedCG = value;
                OnPropertyChanged(nameof(SelectedVisitedCG));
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

        public MyRecentlyVisitedCGsViewModel(INavigation navigation, Page page)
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

            // The command parameter is the entry's recently-visited id; the async lambda returns
            // to the command at its first await.
            DeleteCGCommand = new Command<int>(async (recentlyVisitedId) => await DeleteVisitedCG(recentlyVisitedId));

            Initialization = InitializeAsync();
        }

        /// <summary>
        /// Chooses the store: true only outside offline mode with a loaded, logged-in account.
        /// Example: a user who is not logged in gives false even online, so the local database is
        /// used.
        /// </summary>
        private bool UseAccount
        {
            get { return !OfflineMode && UserAccount != null && UserAccount.IsLoggedIn; }
        }

        private async Task InitializeAsync()
        {
            // Must finish before LoadRecentlyVisitedCGs, since UseAccount reads UserAccount.
            UserAccount = await new LoginDatabase().GetUserAccountAsync();
            await LoadRecentlyVisitedCGs();
        }

        private async Task LoadRecentlyVisitedCGs()
        {
            if (UseAccount)
            {
                RecentlyVisitedCGs = await da.GetUserRecentlyVisitedCGs(UserAccount.LoginId);
            }
            else
            {
                RecentlyVisitedCGs = await new RecentlyVisitedDatabase().GetUserRecentlyVisitedCGs();
            }

            // Zero entries gives the Empty layout. There is no try/catch, so a failed load leaves
            // CurrentState unchanged and faults the awaiting task.
            CurrentState = RecentlyVisitedCGs.Count > 0 ? LayoutState.Success : LayoutState.Empty;
        }

        private async Task DeleteVisitedCG(int recentlyVisitedId)
        {
            // Loading is shown first so the list is hidden while the delete and reload run.
            CurrentState = LayoutState.Loading;

            // UseAccount is read again here, so the delete goes to whichever store the current
            // mode and account select.
            if (UseAccount)
            {
                await da.DeleteUserRecentlyVisitedCG(recentlyVisitedId);
            }
            else
            {
                await new RecentlyVisitedDatabase().DeleteUserRecentlyVisitedCG(recentlyVisitedId);
            }

            // Reloads from the store instead of removing the entry locally, so the list matches
            // what the store holds.
            await LoadRecentlyVisitedCGs();
        }
    }
}
