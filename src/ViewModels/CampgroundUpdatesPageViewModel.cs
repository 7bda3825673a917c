/*
 * Loads the directory updates for one campground id through DataAccess and reports Success or
 * Empty through CurrentState. When online mode is on and there is no connection, the constructor
 * swaps the main page for NoInternetPage and never sets Initialization.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class CampgroundUpdatesPageViewModel : BaseViewModel, IAsyncInitialization
    {
        private DataAccess da;
        private int IdNumber;

        public Task Initialization { get; private set; }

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

        private ObservableCollection<DirectoryUpdate> _DirectoryUpdates;
        public ObservableCollection<DirectoryUpdate> DirectoryUpdates
        {
            get { return _DirectoryUpdates; }
            set
            {
                _DirectoryUpdates = value;
                OnPropertyChanged(nameof(DirectoryUpdates));
            }
        }

        #endregion Bindable Properties

        public CampgroundUpdatesPageViewModel(int idNumber)
        {
            da = new DataAccess();
            IdNumber = idNumber;

            // Only online mode is blocked here; in offline mode InitializeAsync still calls
            // DataAccess.
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            Initialization = InitializeAsync();
        }

        /// <summary>
        /// There is no try/catch, so a failure in the call faults the Initialization task and
        /// CurrentState stays at Loading.
        /// </summary>
        private async Task InitializeAsync()
        {
            DirectoryUpdates = await da.GetCampgroundUpdates(IdNumber);
            // Zero updates gives the Empty layout instead of an empty list.
            CurrentState = DirectoryUpdates.Count > 0 ? LayoutState.Success : LayoutState.Empty;
        }
    }
}
