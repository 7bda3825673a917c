/*
 * Loads the signed-in user's saved trip routes into TripRoutes. CurrentLoadingState moves from
 * Loading to Success when there is at least one route, to Empty when there are none or no account
 * is logged in, and to Error on any exception. The constructor starts loading and stores the task
 * in Initialization, unless it has redirected to NoInternetPage.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class SavedTripRoutesPageViewModel : BaseViewModel, IAsyncInitialization
    {
        private DataAccess da;
        private Page _Page;

        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }

        #region Bindable Properties

        private LayoutState _CurrentLoadingState = LayoutState.Loading;
        public LayoutState CurrentLoadingState
        {
            get { return _CurrentLoadingState; }
            set
            {
                _CurrentLoadingState = value;
                OnPropertyChanged(nameof(CurrentLoadingState));
            }
        }

        private ObservableCollection<TripRoute> _TripRoutes;
        public ObservableCollection<TripRoute> TripRoutes
        {
            get { return _TripRoutes; }
            set
            {
                _TripRoutes = value;
                OnPropertyChanged(nameof(TripRoutes));
            }
        }

        private TripRoute _SelectedTripRoute;
        public TripRoute SelectedTripRoute
        {
            get { return _SelectedTripRoute; }
            set
            {
                _SelectedTripRoute = value;
                OnPropertyChanged(nameof(SelectedTripRoute));
            }
        }

        #endregion Bindable Properties

        public SavedTripRoutesPageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();

            // On this redirect Initialization stays null and CurrentLoadingState stays Loading.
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
                UserAccount userAccount = await new LoginDatabase().GetUserAccountAsync();

                // A missing or logged-out local account shows Empty rather than Error, and no
                // network call is made.
                if (userAccount == null || !userAccount.IsLoggedIn)
                {
                    CurrentLoadingState = LayoutState.Empty;
                    return;
                }

                TripRoutes = await da.GetTripRoutes(userAccount.LoginId);
                // If GetTripRoutes returns null, reading Count throws and the catch shows Error.
                CurrentLoadingState = TripRoutes.Count > 0 ? LayoutState.Success : LayoutState.Empty;
            }
            catch (Exception)
            {
                CurrentLoadingState = LayoutState.Error;
            }
        }
    }
}
